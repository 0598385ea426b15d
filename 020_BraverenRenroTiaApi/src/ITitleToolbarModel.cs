namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;
    using System.ComponentModel;

    /// <summary>
    /// The model for title editor toolbar
    /// </summary>
    public interface ITitleToolbarModel : IModel, INotifyPropertyChanged, IBaseTitleEditorModel
    {
        /// <summary>
        /// Gets or sets the IMG Player model which should be seeked on library item changes.
        /// </summary>
        IIMGPlayerModel IMGPlayerModel { set; }
        /// <summary>
        /// Transport model that the toolbar buttons drive.
        /// </summary>
        ITransportModel TransportModel { get;}
        /// <summary>
        /// counting paramter for received messages from player
        /// </summary>
        bool IsPlaying { set; }

        /// <summary>
        /// Write-only state the player pushes so the toolbar can show position, length and frame
        /// rate.
        /// </summary>
        MTime Position { set; }

        MTime Duration { set; }

        double FrameRate { set; }

        /// <summary>
        /// Tells the toolbar the titler was opened from the timeline, which may change which
        /// buttons it offers.
        /// </summary>
        bool IsOpenFromTimeline { set; }

        /// <summary>
        /// Enables or hides the resolution settings control.
        /// </summary>
        bool IsResolutionSettingsAvailable { set; }
    }
}
