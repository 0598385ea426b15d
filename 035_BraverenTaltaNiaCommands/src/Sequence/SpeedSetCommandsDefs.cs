using System;
using Braveren.AppFramework;
using System.Security.Permissions;

namespace Braveren.TaltaNia.Commands.Sequence
{
    #region SpeedSetCommandBase
    /// <summary>
    /// Common base of the speed-setting payloads; each subclass carries exactly one kind of change.
    /// </summary>
    [Serializable]
    public class SpeedSetCommandBase
    {
        /// <summary>
        /// Speeds below this value count as a time freeze rather than slow motion.
        /// </summary>
        public static readonly double TimeFreezeMinSpeed = 0.001;        //  时间冻结的最小的速度，速度再低就是冻结了
        /// <summary>
        /// Tolerance for comparing a speed against the freeze threshold, so rounding in double
        /// arithmetic does not flip a clip between frozen and moving.
        /// </summary>
        public static readonly double TimeFreezeDelt = 0.000001;         //  判断时间冻结和非冻结的临界值
    }
    #endregion

    #region SpeedSetCommandDoubleSet
    [Serializable]
    public class SpeedSetCommandDoubleSet : SpeedSetCommandBase
    {
        /// <summary>
        /// Selects which double-valued speed property the value below is written to.
        /// </summary>
        public SpeedDoubleSetType Type;       // SpeedCommandMode
        public double value;
    }
    #endregion

    #region SpeedSetCommandBoolSet
    [Serializable]
    public class SpeedSetCommandBoolSet : SpeedSetCommandBase
    {
        /// <summary>
        /// Selects which boolean speed property the value below is written to.
        /// </summary>
        public SpeedBoolSetType Type;   // SpeedCommandMode
        public bool value;
    }
    #endregion

    #region SpeedSetCommandOrigionMarkSet
    [Serializable]
    public class SpeedSetCommandOrigionMarkSet : SpeedSetCommandBase
    {
        /// <summary>
        /// Mark-in and mark-out are plain doubles here, not MTime, so the caller must use the same
        /// time unit the speed code expects.
        /// </summary>
        public double MarkIn;
        public double MarkOut;
    }
    #endregion

    #region SpeedSetCommandSpeedTypesSet
    [Serializable]
    public class SpeedSetCommandSpeedTypesSet : SpeedSetCommandBase
    {
        public SpeedTypes value;  //  SpeedTypes
    }
    #endregion

    #region SpeedSetCommandSpeedOptionsSet
    [Serializable]
    public class SpeedSetCommandSpeedOptionsSet : SpeedSetCommandBase
    {
        public SpeedOptions value;
    }
    #endregion

    #region  SpeedSetCommandSpeedReset
    /// <summary>
    /// Carries no data; the type alone requests the reset.
    /// </summary>
    [Serializable()]
    public class SpeedSetCommandSpeedReset : SpeedSetCommandBase
    {
    }
    #endregion
    #region SpeedSetCommandSpeedResetKeyframe
    [Serializable()]
    public class SpeedSetCommandSpeedResetKeyframe : SpeedSetCommandBase
    {
    }
    #endregion
    #region SpeedSetCommandKeyframeSet
    [Serializable]
    public class SpeedSetCommandKeyframeSet : SpeedSetCommandBase
    {
        /// <summary>
        /// Key is the keyframe acted on; ModifyKey supplies the new values when the action changes
        /// an existing keyframe.
        /// </summary>
        public ISpeedKeyframe Key;
        public ISpeedKeyframe ModifyKey;
        public KeyframeSetAction action;
    }
    #endregion

    #region class MarkRange
    /// <summary>
    /// Start and duration stay MTime.Unassigned unless a constructor sets them, so readers must
    /// check for that before using either value.
    /// </summary>
    [Serializable]
    public class MarkRange
    {
        public MTime Start
        {
            get { return _start; }
        }

        public MTime Duration
        {
            get { return _duration; }
        }

        private MTime _start = MTime.Unassigned;
        private MTime _duration = MTime.Unassigned;

        public MarkRange()
        {
        }

        /// <summary> Constructor </summary>
        /// <param name="start">Place where the insert should happen.</param>
        public MarkRange(MTime start)
        {
            _start = start;
        }

        /// <summary> Constructor </summary>
        /// <param name="start">Place where the insert should happen.</param>
        /// <param name="duration">Duration of what is being inserted.</param>
        public MarkRange(MTime start, MTime duration)
        {
            _start = start;
            _duration = duration;
        }

        /// <summary> Calls base method plus object specific methods. </summary>
        /// <returns> 32 bit unique integer. </returns>
        public override int GetHashCode()
        {
            // Equals is not overridden, so this hash only helps hashed lookups that also compare
            // by reference; equal ranges still compare unequal.
            return _start.GetHashCode() ^ _duration.GetHashCode();
        }
    }
    #endregion

    #region class RecordInsertInfo
    [Serializable]
    public partial class RecordInsertInfo : MarkRange
    {
        /// <summary> Constructor. </summary>
        /// <param name="recordGuid">Record Guid.</param>
        public RecordInsertInfo(System.Guid recordGuid)
        {
            _recordGuid = recordGuid;
        }

        /// <summary> Constructor. </summary>
        /// <param name="recordGuid">Record Guid.</param>
        /// <param name="start">Place where the insert should happen.</param>
        public RecordInsertInfo(System.Guid recordGuid, MTime start)
            : base(start)
        {
            _recordGuid = recordGuid;
        }

        /// <summary> Constructor </summary>
        /// <param name="recordGuid">Record Guid.</param>
        /// <param name="start">Place where the insert should happen.</param>
        /// <param name="duration">Duration of what is being inserted.</param>
        public RecordInsertInfo(System.Guid recordGuid, MTime start, MTime duration)
            : base(start, duration)
        {
            _recordGuid = recordGuid;
        }

        /// <summary> Calls base method plus object specific methods. </summary>
        /// <returns> 32 bit unique integer. </returns>
        public override int GetHashCode()
        {
            // Folds the record Guid into the start and duration hash.
            return base.GetHashCode() ^ _recordGuid.GetHashCode();
        }

        /// <summary> Gets the Record Guid. </summary>
        public System.Guid RecordGuid { get { return _recordGuid; } }

        private System.Guid _recordGuid;
    } // RecordInsertInfo
    #endregion

    #region class SceneInsertInfo
    [Serializable]
    public class SceneInsertInfo : RecordInsertInfo
    {
        /// <summary> Constructor. </summary>
        /// <param name="recordGuid">Record Guid.</param>
        /// <param name="subIdPath">Path to selected object in the document.</param>
        public SceneInsertInfo(System.Guid recordGuid, uint[] subIdPath)
            : base(recordGuid)
        {
            _subIDPath = (uint[])subIdPath.Clone();
        }

        /// <summary> Constructor. </summary>
        /// <param name="recordGuid">Record Guid.</param>
        /// <param name="subIdPath">Path to selected object in the document.</param>
        /// <param name="start">Place where the insert should happen.</param>
        public SceneInsertInfo(System.Guid recordGuid, uint[] subIdPath, MTime start)
            : base(recordGuid, start)
        {
            _subIDPath = (uint[])subIdPath.Clone();
        }

        /// <summary> Constructor </summary>
        /// <param name="recordGuid">Record Guid.</param>
        /// <param name="subIdPath">Path to selected object in the document.</param>
        /// <param name="start">Place where the insert should happen.</param>
        /// <param name="duration">Duration of what is being inserted.</param>
        public SceneInsertInfo(System.Guid recordGuid, uint[] subIdPath, MTime start, MTime duration)
            : base(recordGuid, start, duration)
        {
            _subIDPath = (uint[])subIdPath.Clone();
        }

        /// <summary> Calls base method plus object specific methods. </summary>
        /// <returns> 32 bit unique integer. </returns>
        public override int GetHashCode()
        {
            // Arrays hash by reference, so two objects with equal path contents but different
            // arrays usually hash differently.
            return base.GetHashCode() ^ _subIDPath.GetHashCode();
        }

        /// <summary> Gets the Sub ID Path. </summary>
        public uint[] SubIDPath { get { return (uint[])_subIDPath.Clone(); } }

        /// <summary> Path to selected object in the document. </summary>
        private uint[] _subIDPath;
    } // SceneInsertInfo
    #endregion

    #region class IDInsertInfo
    [Serializable]
    public class IDInsertInfo : MarkRange
    {
        /// <summary> Constructor. </summary>
        /// <param name="objectId">Object Id.</param>
        public IDInsertInfo(ID objectId)
        {
            _objectId = objectId;
        }

        /// <summary> Constructor. </summary>
        /// <param name="objectId">Object Id.</param>
        /// <param name="start">Place where the insert should happen.</param>
        public IDInsertInfo(ID objectId, MTime start)
            : base(start)
        {
            _objectId = objectId;
        }

        /// <summary> Constructor </summary>
        /// <param name="objectId">Object Id.</param>
        /// <param name="start">Place where the insert should happen.</param>
        /// <param name="duration">Duration of what is being inserted.</param>
        public IDInsertInfo(ID objectId, MTime start, MTime duration)
            : base(start, duration)
        {
            _objectId = objectId;
        }

        /// <summary> Calls base method plus object specific methods. </summary>
        /// <returns> 32 bit unique integer. </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ _objectId.GetHashCode();
        }

        /// <summary> Gets the Object Id. </summary>
        public ID ObjectId { get { return _objectId; } }

        private ID _objectId;
    } // IDInsertInfo
    #endregion
}
