using System.Windows;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Dictates how and where a layer will be added to the hierarchical list
    /// </summary>
    public enum AddLayerLocation
    {
        /// <summary>
        /// When the user is dragging a layer onto a specific layer
        /// </summary>
        Onto,
        /// <summary>
        /// When the user is dragging a layer above a specific layer
        /// </summary>
        Above,
        /// <summary>
        /// When the user is dragging a layer below a specific layer
        /// </summary>
        Below
    }

    /// <summary>
    /// Time change types messages
    /// </summary>
    public enum TimeChangeTypes
    {
        /// <summary>
        /// Translation change has occurred
        /// </summary>
        Translation,
        /// <summary>
        /// Start Time has occurred
        /// </summary>
        StartTime,
        /// <summary>
        /// End Time has occurred
        /// </summary>
        EndTime,
        /// <summary>
        /// Open Duration has occurred
        /// </summary>
        OpenDuration,
        /// <summary>
        /// Close Duration has occurred
        /// </summary>
        CloseDuration
    }
}
