using System.ComponentModel;
using System.Windows.Input;

namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;
    using System.Windows;

    /// <summary>
    /// Defines the view interface for a source transport control
    /// </summary>
    public interface ISourceTransportView : IView, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the command to execute when the insert to timeline button is clicked
        /// </summary>
        ICommand InsertToTimelineCommand { set; }

        /// <summary>
        /// Gets or sets a value indicating whether the timeline transport should be shown and enabled or not
        /// </summary>
        bool IsTimelineEnabled { get; set; }
    }
}
