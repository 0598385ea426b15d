using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Preview view that switches between source and timeline.
    /// </summary>
    public interface IGenericPreviewView : IView, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Determines whether control is the source or the timeline controller.
        /// </summary>
        bool IsSourceSelected { get; }

        /// <summary>
        /// Turns on or off the dual mode button
        /// </summary>
        bool IsDualModeButtonVisible { get; set; }
    }
}
