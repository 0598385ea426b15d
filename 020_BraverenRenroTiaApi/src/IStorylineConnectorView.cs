using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Defines an interface for the view component of a storyline connector model
    /// </summary>
    public interface IStorylineConnectorView
    {
        /// <summary>
        /// Sets the connection pin references on the view
        /// </summary>
        /// <param name="storylinePin">the storyline connection pin</param>
        /// <param name="timelinePin">the timeline connection pin</param>
        void SetConnectionPins(IViewRangeConnectionPin<MTime> storylinePin, IViewRangeConnectionPin<MTime> timelinePin);
    }
}
