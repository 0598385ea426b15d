using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface ISpeed : IObjectSnapshot, IQueryInterface
    {
        /// <summary>
        /// 变速就会改变anchor点，unkeyframe speed 要自己计算才可以。
        /// </summary>
        double Anchor
        {
            get;
        }
        bool Reverse
        {
            get;
        }
        bool Stretch
        {
            get;
        }
        /// <summary>
        /// Speed used when SpeedType is not keyframed.
        /// </summary>
        double ConstSpeed
        {
            get;
        }
        double OMarkIn
        {
            get;
        }
        double OMarkOut
        {
            get;
        }
        SpeedTypes SpeedType
        {
            get;
        }

        SpeedOptions SpeedOption
        {
            get;
        }
        IList<ISpeedKeyframe> Keyframes
        {
            get;
        }

        /// <summary>
        /// offset and duration are filled in for the source range given; they apply only when this
        /// returns true.
        /// </summary>
        bool GetOffsetAndDuration(double tSourceStart, double tSourceEnd, ref double offset, ref double duration);

        /// <summary>
        /// Converts from a source time to a timeline time
        /// </summary>
        double SourceTimeToTimelineTime(double sourceTime
                                        , double tSourceStart
                                        );
    }

    /// <summary>
    /// Interfcae that exposes the relavent information about a
    /// specific speed keyframe
    /// </summary>
    public interface ISpeedKeyframe
    {
        /// <summary>
        /// Timeline position of this keyframe (0 based)
        /// </summary>
        double TLPos
        {
            get;
            set;
        }

        /// <summary>
        /// Source position of the keyframe
        /// </summary>
        double SrcPos
        {
            get;
            set;
        }

        /// <summary>
        /// Speed at this keyframe
        /// </summary>
        double Speed
        {
            get;
            set;
        }
    }
}
