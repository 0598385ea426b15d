namespace Braveren.RenroTia.Api
{
    using System.ComponentModel;

    using Braveren.AppFramework.WPF;
    
    /// <summary>
    /// Defines an interface for a timeline view.
    /// </summary>
    public interface ITimelineView : IView, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when the width of the track header column changes, so the layout can realign.
        /// </summary>
        event TrackWidthChangedEventHandler TrackHeaderWidthChanged;

        /// <summary>
        /// Raised when the width of the track area changes.
        /// </summary>
        event TrackWidthChangedEventHandler TrackWidthChanged;
    }
}
