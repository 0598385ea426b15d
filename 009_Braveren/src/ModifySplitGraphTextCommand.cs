using Braveren;
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using vfcore;
using System.Windows;

/// <summary>
///  This command will sync the pip clip's property to its parent split graph shape
/// </summary>
[Serializable]
internal class SyncPipWithSplitShapeCommand : BaseSplitGraphCommand, ISyncPipWithSplitShapeCommand
{
    /// <summary>
    /// Both indexes start at -1, and OnIsInitialized requires each to be zero or more before the
    /// command can run.
    /// </summary>
    public virtual int TrackIndex { set => _trackIndex = value; }
    public virtual int ClipIndex { set => _clipIndex = value; }

    private int _trackIndex = -1;
    private int _clipIndex = -1;
    public override bool ProvidesProgress => false;

    public override bool SubCommand => false;

    public override bool ProtectDocumentVesion => false;

    /// <summary>
    /// Name of the compound command
    /// </summary>
    /// <remarks>Appears in the Edit Menu next to Undo/Redo descriptions</remarks>
    public override string Name => Resources.COMMANDS.Name;

    /// <summary>
    /// Description of the compound command
    /// </summary>
    /// <remarks>Appears in the Edit Menu next to Undo/Redo descriptions</remarks>
    public override string Description => Resources.COMMANDS.Description;

    /// <summary>
    /// Constructor for this compound edit sequence command type
    /// </summary>
    /// <remarks>Must be public</remarks>
    public SyncPipWithSplitShapeCommand()
    {
    }

    public override Type GetPublicType() => typeof(ISyncPipWithSplitShapeCommand);

    /// <summary>
    /// Check for edit arguments.
    /// </summary>
    public override bool OnIsInitialized() => _trackIndex >= 0 && _clipIndex >= 0;

    /// <summary>
    /// Width and height are set up first because the sync step works from them.
    /// </summary>
    public override unsafe bool OnDoEditSequence(SequenceHandle* iSequence)
    {
        InitWidthAndHeight(iSequence);
        // Casting to uint is safe here only because OnIsInitialized has already rejected negative
        // indexes.
        return SyncPipWithSplitShape(iSequence, (uint)_trackIndex, (uint)_clipIndex, _currentTime);
    }

    /// <summary>
    /// Whether the pip clip's values are those that its track's split shape gives at the current
    /// time; false for an id that names no sequence.
    /// </summary>
    public virtual unsafe bool IsPipSyncWithSplitShape(IDocument document, ID id, uint uTrackIndex, uint uClipIndex)
    {
        SequenceHandle* iSequence = GetSequenceHandle(id);
        if (iSequence == null)
        {
            return false;
        }
        InitWidthAndHeight(iSequence);
        return IsPipSyncWithSplitShape(iSequence, uTrackIndex, uClipIndex, _currentTime);
    }

    public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }

    public virtual MTime CurrentTime
    {
        set { _currentTime = value; }
    }

    public virtual MTime Duration
    {
        set { _duration = value; }
    }

    public virtual bool DynamicSplitScreenFeatureEnable
    {
        set { _dynamicSplitScreenFeatureEnable = value; }
    }
}

[Serializable]
internal class SetMotionTrackPathCommand : BaseSplitGraphCommand, ISetMotionTrackPathCommand
{
    /// <summary>
    /// The edit state is marked NonSerialized, so a serialized copy comes back with default values
    /// and not the ones set by the constructor.
    /// </summary>
    [NonSerialized]
    private int _trackIndex;
    [NonSerialized]
    private OperatorInterpolationAction[] _actions = null;

    //关键帧
    [NonSerialized]
    private bool _isNeedDeleteKeyFrames;
    [NonSerialized]
    private bool _isNeedSyncKeyFrames;
    [NonSerialized]
    private MTime _newAddedStartTime;
    [NonSerialized]
    private MTime _newAddedEndTime;

    //路径
    [NonSerialized]
    private bool _isCanceled;
    [NonSerialized]
    private MTime _modifyStartTime;
    [NonSerialized]
    private MTime _modifyEndTime;
    [NonSerialized]
    private HashSet<int> _trackIndexSet;

    //propagate
    [NonSerialized]
    private IDocument _srcDocument;
    [NonSerialized]
    private ID _srcID;


    //高度与宽度
    private class SplitGraphParameter
    {
        public double mSplitGraphWidthRatio;
        public double mSplitGraphHeightRatio;
        public double mSplitGraphWidthOffsetRatio;
        public double mSplitGraphHeightOffsetRatio;
    }

    public override bool ProvidesProgress => false;

    public override bool SubCommand => false;

    public override bool ProtectDocumentVesion => false;

    /// <summary>
    /// Name of the compound command
    /// </summary>
    /// <remarks>Appears in the Edit Menu next to Undo/Redo descriptions</remarks>
    public override string Name => Resources.COMMANDS.Name;

    /// <summary>
    /// Description of the compound command
    /// </summary>
    /// <remarks>Appears in the Edit Menu next to Undo/Redo descriptions</remarks>
    public override string Description => Resources.COMMANDS.Description;
    public override Type GetPublicType() => typeof(ISetMotionTrackPathCommand);

    /// <summary>
    /// Constructor for this compound edit sequence command type
    /// </summary>
    /// <remarks>Must be public</remarks>
    public SetMotionTrackPathCommand()
    {
        _trackIndex = -1;
        _actions = null;
        _isNeedDeleteKeyFrames = false; ;
        _isNeedSyncKeyFrames = false;
        _newAddedStartTime = MTime.Unassigned;
        _newAddedEndTime = MTime.Unassigned;

        _modifyStartTime = MTime.Unassigned;
        _modifyEndTime = MTime.Unassigned;
        _trackIndexSet = new HashSet<int>();
    }

    /// <summary>
    /// Check for edit arguments.
    /// </summary>
    public override bool OnIsInitialized() => _srcDocument != null && _srcID != null;

    /// <summary>
    /// The edit carries the motion-track paths that SetMotionTrackPath set in the source document
    /// into this sequence.
    /// </summary>
    public override unsafe bool OnDoEditSequence(SequenceHandle* iSequence)
    {
        return Module1.CopyMotionTrackPaths(GetSequenceHandle(_srcID), iSequence);
    }

    /// <summary>
    /// The track's motion-track path: its points per time, read from the path data; false (and
    /// null) when the track has none.
    /// </summary>
    public virtual unsafe bool GetMotionTrackPath(IDocument document, ID id, UInt32 uTrackIndex, ref List<Tuple<List<Point>, MTime>> motionTrackPath)
    {
        SequenceHandle* iSequence = GetSequenceHandle(id);
        byte[] data = iSequence == null ? null : Module1.GetMotionTrackPath(iSequence, uTrackIndex);
        motionTrackPath = data == null ? null : GetMotionTrackPathFromBinaryData(data);
        return motionTrackPath != null;
    }

    /// <summary>
    /// Sets the track's motion-track path to the path data that the actions carry (the action
    /// whose key holds a byte array) and keeps the edit's keyframe times; nothing is set once the
    /// run is cancelled.
    /// </summary>
    public virtual unsafe bool SetMotionTrackPath(IDocument document, ID id, Int32 trackIndex, OperatorInterpolationAction[] actions, bool isNeedDeleteKeyFrames, bool isNeedSyncKeyFrames, MTime newAddedStartTime, MTime newAddedEndTime, MTime modifyStartTime, MTime modifyEndTime)
    {
        _trackIndex = trackIndex;
        _actions = actions;
        _isNeedDeleteKeyFrames = isNeedDeleteKeyFrames;
        _isNeedSyncKeyFrames = isNeedSyncKeyFrames;
        _newAddedStartTime = newAddedStartTime;
        _newAddedEndTime = newAddedEndTime;
        _modifyStartTime = modifyStartTime;
        _modifyEndTime = modifyEndTime;
        SequenceHandle* iSequence = GetSequenceHandle(id);
        if (_isCanceled || trackIndex < 0 || actions == null || iSequence == null)
        {
            return false;
        }
        foreach (OperatorInterpolationAction action in actions)
        {
            TypedParameterValue<byte[]> pathData = action.key.key.Value as TypedParameterValue<byte[]>;
            if (pathData != null)
            {
                _trackIndexSet.Add(trackIndex);
                return Module1.SetMotionTrackPath(iSequence, (uint)trackIndex, pathData.Value);
            }
        }
        return false;
    }

    public virtual IDocument SrcDocument { set => _srcDocument = value; }
    public virtual ID SrcID { set => _srcID = value; }
    public virtual bool IsCanceled { get => _isCanceled; set => _isCanceled = value; }

    /// <summary>
    /// Each entry is written as its time in float32, then X,Y float32 pairs, then the float 2^32
    /// (4294967296) as an end marker. For example, one entry with two points takes 4 + 16 + 4 = 24
    /// bytes.
    /// </summary>
    private List<Byte> GetMotionTrackPathBinaryData(List<Tuple<List<Point>, MTime>> motionInfoList)
    {
        List<Byte> binaryDataList = new List<byte>();

        for (int i = 0; i < motionInfoList.Count; ++i)
        {
            Single midVal_time = (Single)motionInfoList[i].Item2;
            binaryDataList.AddRange(BitConverter.GetBytes(midVal_time));
            for (int j = 0; j < motionInfoList[i].Item1.Count; ++j)
            {
                binaryDataList.AddRange(BitConverter.GetBytes((Single)motionInfoList[i].Item1[j].X));
                binaryDataList.AddRange(BitConverter.GetBytes((Single)motionInfoList[i].Item1[j].Y));
            }
            // A point coordinate equal to 2^32 would be read back as the end of the entry.
            binaryDataList.AddRange(BitConverter.GetBytes(4.294967296e9f));
        }

        return binaryDataList;
    }

    /// <summary>
    /// Input that is empty or whose length is not a multiple of 4 yields an empty list. A trailing
    /// entry with no end marker is dropped.
    /// </summary>
    private List<Tuple<List<Point>, MTime>> GetMotionTrackPathFromBinaryData(Byte[] binaryData)
    {
        List<Tuple<List<Point>, MTime>> motionInfoList = new List<Tuple<List<Point>, MTime>>();
        int midVal_dataLen = binaryData.Length;
        if (midVal_dataLen > 0 && midVal_dataLen % 4 == 0)
        {
            int midVal_floatNum = midVal_dataLen / 4;
            double midVal_time = 0;
            double midVal_value;
            List<Point> midVal_pointList = new List<Point>();
            Boolean midVal_pointListEndFlag = true;
            for (int i = 0; i < midVal_floatNum; ++i)
            {
                if (midVal_pointListEndFlag)
                {
                    midVal_time = BitConverter.ToSingle(binaryData, i * 4);
                    midVal_pointList = new List<Point>();
                    midVal_pointListEndFlag = false;
                    continue;
                }
                else
                {
                    midVal_value = BitConverter.ToSingle(binaryData, i * 4);
                    // The marker is compared with a tolerance because the value goes through
                    // float32 and double.
                    if (Math.Abs(midVal_value - 4.294967296e9f) < 0.00001)
                    {
                        midVal_pointListEndFlag = true;
                        motionInfoList.Add(new Tuple<List<Point>, MTime>(midVal_pointList, (MTime)midVal_time));
                        continue;
                    }
                    else
                    {
                        // This reads the Y value that goes with X. If the data ends after a lone
                        // X, that X is discarded.
                        i++;
                        if (i >= midVal_floatNum)
                            break;
                        double midVal_secondValue = BitConverter.ToSingle(binaryData, i * 4);
                        Point midVal_point = new Point(midVal_value, midVal_secondValue);
                        midVal_pointList.Add(midVal_point);
                    }
                }
            }
            GC.KeepAlive(this);
            return motionInfoList;
        }
        return motionInfoList;
    }


    /// <summary>
    /// A duration longer than ten frame lengths counts as one to skip.
    /// </summary>
    private Boolean IsSkipEnableDuration(MTime duration)
    {
        return duration.Seconds > _frameLength * 10;
    }

    /// <summary>
    /// rotateAngle is in degrees and turns around (centerX, centerY). For example, (1,0) rotated 90
    /// degrees about the origin gives (0,1), apart from rounding.
    /// </summary>
    private TGPoint RotatePoint(TGPoint point, double centerX, double centerY, double rotateAngle)
    {
        //360转到2PI
        rotateAngle = rotateAngle / 180 * Math.PI;

        double x = point.X - centerX;
        double y = point.Y - centerY;

        double cos = Math.Cos(rotateAngle);
        double sin = Math.Sin(rotateAngle);
        return new TGPoint(cos * x - sin * y + centerX, sin * x + cos * y + centerY);
    }

    public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }

    public virtual MTime CurrentTime
    {
        set { _currentTime = value; }
    }

    public virtual MTime Duration
    {
        set { _duration = value; }
    }

    public virtual bool DynamicSplitScreenFeatureEnable
    {
        set { _dynamicSplitScreenFeatureEnable = value; }
    }
}
