using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

internal class CFilePlayee : CPlayee
{
    protected readonly RtObjectHandle _clipObject;

    protected VideoSourceInfo? _videoSourceInfoCache;

    protected AudioSourceInfo? _audioSourceInfoCache;

    /// <summary>
    /// A playee of a media file: the engine's clip of the file, spanning the clip's in and out
    /// points (unassigned when the engine opens no clip of it).
    /// </summary>
    public unsafe CFilePlayee(string fileName)
    {
        CFileNamePlayeeId playeeId = new CFileNamePlayeeId();
        playeeId.FileName = fileName;
        _playeeId = playeeId;
        _clipObject = new RtObjectHandle();
        _clipObject.op_Assign(NativeMethods.OpenFileClip(fileName));
        rtiRawClip rawClip = new rtObject(_clipObject.GetRtObject()).As<rtiRawClip>(true);
        _start = rawClip == null ? MTime.Unassigned : rawClip.GetClipIn();
        _end = rawClip == null ? MTime.Unassigned : rawClip.GetClipOut();
    }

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
        // File playees never report a change. The change event is cleared and Update returns false
        // on every call.
        _changedEvent.Reset();
        return false;
    }

    public override CPlayeeId PlayeeId => base.PlayeeId;

    /// <summary>
    /// An unassigned or minus-infinite Start falls back to time zero.
    /// </summary>
    public override MTime DefaultViewStart
    {
        get
        {
            MTime result = default(MTime);
            if (!Start.IsMInfinity && Start.IsAssigned)
            {
                return Start;
            }

            result = new MTime(0.0);
            return result;
        }
    }

    public override MTime DefaultViewEnd
    {
        get
        {
            MTime result = default(MTime);
            // An open or unassigned End is replaced by Start plus the default duration. For
            // example, Start 2.0 with a default duration of 5.0 gives 7.0.
            if (!End.IsPInfinity && End.IsAssigned)
            {
                return End;
            }

            result = OnGetDefaultDuration();
            return Start + result;
        }
    }

    /// <summary> The categories the file's clip reports; none when it offers no rtiGetCategories. </summary>
    public override unsafe Braveren.TaltaNia.SourceCategories Categories
    {
        get
        {
            rtiGetCategories spInterface = new rtObject(_clipObject.GetRtObject()).As<rtiGetCategories>();
            return spInterface == null ? Braveren.TaltaNia.SourceCategories.None : spInterface.GetCategories();
        }
    }

    /// <summary> The routings the file's clip uses for the categories; none when it offers no rtiGetRouting. </summary>
    public override unsafe Routings GetRoutings(Braveren.TaltaNia.SourceCategories categories)
    {
        rtiGetRouting spInterface = new rtObject(_clipObject.GetRtObject()).As<rtiGetRouting>();
        return spInterface == null ? Routings.None : spInterface.GetRouting((eSourceCategory)categories);
    }

    /// <summary>
    /// The file's video format at the position, kept once known (a file does not change);
    /// false when its clip offers no rtiGetResolution or does not tell.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool GetVideoSourceInfo(MTime position, out VideoSourceInfo info)
    {
        if (_videoSourceInfoCache.HasValue)
        {
            info = _videoSourceInfoCache.Value;
            return true;
        }

        if (!ReadVideoSourceInfo(new rtObject(_clipObject.GetRtObject()), position, out info))
            return false;

        _videoSourceInfoCache = info;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool GetAudioSourceInfo(MTime position, out AudioSourceInfo info)
    {
        if (_audioSourceInfoCache.HasValue)
        {
            info = _audioSourceInfoCache.Value;
            return true;
        }

        if (!ReadAudioSourceInfo(new rtObject(_clipObject.GetRtObject()), position, out info))
            return false;

        _audioSourceInfoCache = info;
        return true;
    }

    /// <summary> The run-time object the player plays: the file's clip. </summary>
    public override unsafe vfcore.CPRTObject* GetRTObject(vfcore.CPRTObject* p0)
    {
        NativeModule.AssignPrtObject(p0, _clipObject.GetRtObject());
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
            // Runs in finally so the clip object is released even if base disposal throws. It is
            // skipped on the finalizer path.
            _clipObject.Dispose();
        }
    }
}
