using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Provides interface for providing surround specific information and accepting changes to it
    /// </summary>
    public interface ISurroundTrackData : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the index of the current track
        /// </summary>
        uint TrackIndex { get; }
        /// <summary>
        /// Gets or sets the value indicating if simulation mode is activated
        /// </summary>
        bool IsSimulationMode { get; set; }
        /// <summary>
        /// Gets or sets the value for the Surround Angle (from 0-360)
        /// </summary>
        double Angle { get; set; }
        /// <summary>
        /// Gets or sets the position of the point in the Rotating Polar Panner (from 0.0-1.0)
        /// </summary>
        System.Windows.Point PannerPosition { get; set; }
        /// <summary>
        /// Gets or sets the value for the Surround Spread (percentage 0-100)
        /// </summary>
        double Spread { get; set; }
        /// <summary>
        /// Gets Center value (percentage 0-1200)
        /// </summary>
        double Center { get; set; }
        /// <summary>
        /// Gets the LFE value (percentage 0-100)
        /// </summary>
        double LFE { get; set; }
        /// <summary>
        /// Gets the LFE only value (boolean value)
        /// </summary>
        bool LFEonly { get; set; }
        /// <summary>
        /// Gets the Focus value (percentage 0-100)
        /// </summary>
        uint Focus { get; set; }

        /// <summary>
        /// Determines whether there is a key frame at the given position
        /// </summary>
        /// <param name="time">time where to check</param>
        /// <returns>true if there is a keyframes at the given position, false otherwise</returns>
        bool IsOverKeyFrame(double time);

        /// <summary>
        /// Toggles a key frame at the given position
        /// </summary>
        /// <param name="timePosition">the time</param>
        void ToggleKeyFrame(double timePosition);

        /// <summary>
        /// Sets a key frame at the given time
        /// </summary>
        /// <param name="time">the time</param>
        void SetKeyFrame(double time);

        /// <summary>
        /// Deletes all key frames at the given time
        /// </summary>
        /// <param name="time">the time</param>
        void DeleteKeyFrame(double time);

        /// <summary>
        /// Deletes AllKeys (Key frames) for the surround panner values.
        /// </summary>
        /// <param name="time">the time</param>
        void DeleteAllKeyFrames(double time);

        /// <summary>
        /// Moves the edit marker to the next keyframe to the left (where present)
        /// </summary>
        /// <param name="initialTime">current edit position</param>
        void MoveToLeftKeyFrame(double initialTime);

        /// <summary>
        /// Moves the edit marker to the next keyframe to the right (where present)
        /// </summary>
        /// <param name="initialTime">current edit position</param>
        void MoveToRightKeyFrame(double initialTime);
    }
}
