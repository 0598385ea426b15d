using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

public class CNGObjPlayee : CPlayee
{
    protected readonly NativeRootObject _cpObject;

    protected rtObject _rtObject;

    protected MTime _tDefMarkIn;

    protected MTime _tDefMarkOut;

    /// <summary>
    /// A playee of an asset database record: the engine's raw clip of the record's media, with no
    /// default marks of its own.
    /// </summary>
    public unsafe CNGObjPlayee(System.Guid guidDB)
    {
        CDBGuidPlayeeId playeeId = new CDBGuidPlayeeId();
        playeeId.GUID = guidDB;
        _playeeId = playeeId;
        _cpObject = new NativeRootObject();
        _cpObject.op_Assign(NativeMethods.GetDbRecordObject(guidDB));
        _rtObject = new rtObject((ChannelHandle*)_cpObject.W());
        _tDefMarkIn = MTime.Unassigned;
        _tDefMarkOut = MTime.Unassigned;
    }

    /// <summary> Whether the engine makes a raw clip of the record's media. </summary>
    public static unsafe bool CanHandle(System.Guid guidDB)
    {
        return guidDB != System.Guid.Empty && NativeMethods.GetDbRecordObject(guidDB) != null;
    }

    /// <summary>
    /// Start and End come straight from the raw clip's in and out points on every read; they are
    /// not cached.
    /// </summary>
    public override MTime Start => _rtObject.As<rtiRawClip>().GetClipIn();

    public override MTime End => _rtObject.As<rtiRawClip>().GetClipOut();

    public override void InitializeUpdateForThisThread()
    {
    }

    public override void UninitializeUpdate()
    {
    }

    public override void ActivateListen()
    {
    }

    public override void StopListen()
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Update()
    {
        _changedEvent.Reset();
        return false;
    }

    public override CPlayeeId PlayeeId => _playeeId;

    /// <summary>
    /// Precedence is the default mark-in, then the clip's Start, then zero. Unassigned and
    /// minus-infinite values are skipped at each step.
    /// </summary>
    public override MTime DefaultViewStart
    {
        get
        {
            MTime result = default(MTime);
            if (!_tDefMarkIn.IsMInfinity && _tDefMarkIn.IsAssigned)
            {
                result = _tDefMarkIn;
            }
            else if (Start.IsAssigned && !Start.IsMInfinity)
            {
                result = Start;
            }
            else
            {
                MTime mTime = new MTime(0.0);
                result = mTime;
            }

            return result;
        }
    }

    /// <summary>
    /// Same order for the end. With no usable mark-out or End, the view spans ten time units from
    /// DefaultViewStart; for example, a start of 3.0 gives 13.0.
    /// </summary>
    public override MTime DefaultViewEnd
    {
        get
        {
            MTime result = default(MTime);
            if (!_tDefMarkOut.IsPInfinity && _tDefMarkOut.IsAssigned)
            {
                result = _tDefMarkOut;
            }
            else if (End.IsAssigned && !End.IsPInfinity)
            {
                result = End;
            }
            else
            {
                MTime mTime = new MTime(10.0);
                result = DefaultViewStart + mTime;
            }

            return result;
        }
    }

    /// <summary> The categories the raw clip reports; none when it offers no rtiGetCategories. </summary>
    public override Braveren.TaltaNia.SourceCategories Categories
    {
        get
        {
            rtiGetCategories spInterface = _rtObject.As<rtiGetCategories>();
            return spInterface == null ? Braveren.TaltaNia.SourceCategories.None : spInterface.GetCategories();
        }
    }

    /// <summary> The routings the raw clip uses for the categories; none when it offers no rtiGetRouting. </summary>
    public override Routings GetRoutings(Braveren.TaltaNia.SourceCategories categories)
    {
        rtiGetRouting spInterface = _rtObject.As<rtiGetRouting>();
        return spInterface == null ? Routings.None : spInterface.GetRouting((eSourceCategory)categories);
    }

    /// <summary> The raw clip's video format at the position; false when it offers no rtiGetResolution or does not tell. </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool GetVideoSourceInfo(MTime position, out VideoSourceInfo info)
    {
        return ReadVideoSourceInfo(_rtObject, position, out info);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool GetAudioSourceInfo(MTime position, out AudioSourceInfo info)
    {
        return ReadAudioSourceInfo(_rtObject, position, out info);
    }

    /// <summary> The run-time object the player plays: the native root object. </summary>
    public override unsafe vfcore.CPRTObject* GetRTObject(vfcore.CPRTObject* p0)
    {
        NativeModule.AssignPrtObject(p0, _cpObject.W());
        return p0;
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
        {
            base.Dispose(false);
            return;
        }

        try
        {
            base.Dispose(true);
        }
        finally
        {
            // The native root object is released after the base, even when base disposal throws.
            _cpObject.Dispose();
        }
    }
}
