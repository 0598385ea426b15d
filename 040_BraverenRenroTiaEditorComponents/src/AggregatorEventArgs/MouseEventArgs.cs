using System.Drawing;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Util.AggregatorEventArgs
{
    /// <summary>
    /// player mode changed event args
    /// </summary>
    public class OnPlayerModeChangedArgs
    {
        /// <summary>
        /// constructor.
        /// </summary>
        public OnPlayerModeChangedArgs(PlaybackDisplayMode displayMode, int invokedID)
        {
            // Both properties keep public setters, so a handler receiving this object can
            // overwrite the mode or the invoker key seen by later handlers of the same event.
            this.DisplayMode = displayMode;
            // The invoker key is stored as given; no uniqueness or range is checked, so telling
            // invokers apart relies on each caller picking its own value.
            this.InvokedID = invokedID;
        }

        /// <summary>
        /// gets the type of display mode this executed in.
        /// </summary>
        public PlaybackDisplayMode DisplayMode { get; set; }

        /// <summary>
        /// gets an identifying key, set by the invoker, to identify who
        /// invoked this.
        /// </summary>
        public int InvokedID { get; set; }
    }

    /// <summary>
    /// Define a remote inlay mouse event args
    /// </summary>
    public class RemoteInlayMouseEventArgs
    {
        /// <summary>
        /// The RCM event.
        /// </summary>
        public eRCMEvent RCMEvent { get; private set; }

        /// <summary>
        /// The mouse position.
        /// </summary>
        public System.Drawing.Point MousePosition { get; private set; }

        /// <summary>
        /// The inlay dimension.
        /// </summary>
        public System.Drawing.Point InlayDimension { get; private set; }

        /// <summary>
        /// The job id.
        /// </summary>
        public uint JobID { get; private set; }

        /// <summary>
        /// Constructonr of RemoteInlayMouseEventArgs
        /// </summary>
        /// <param name="eventType">The RCM event.</param>
        /// <param name="mousePosition">The mouse position.</param>
        /// <param name="inlayDimension">The inlay dimension.</param>
        /// <param name="jobID">The job id.</param>
        public RemoteInlayMouseEventArgs(
            eRCMEvent eventType,
            Point mousePosition,
            Point inlayDimension,
            uint jobID)
        {
            // Every property has a private setter, so once constructed these event args are
            // read-only to subscribers.
            RCMEvent = eventType;
            MousePosition = mousePosition;
            // InlayDimension reuses a Point, so its X and Y carry the inlay width and height
            // rather than a position.
            InlayDimension = inlayDimension;
            // The job id is stored unchecked; zero is accepted like any other value.
            JobID = jobID;
        }
    }
}
