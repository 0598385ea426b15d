/*
 * Acts as a playee with no media. It plays an empty engine object and reports fixed values: a span
 * from 0 to 1, fixed video and audio formats, video and audio categories and no routings. Its
 * update hooks do nothing, and Update only resets the change event, so it never reports a change.
 */
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

internal class CNullPlayee : CPlayee
{
    protected rtObject _clipObject;

    public CNullPlayee()
    {
        // Uses the same guard as the other playees: if construction throws before the flag is set,
        // the base is disposed before the exception leaves.
        bool constructed = false;
        try
        {
            _updateThreadId = int.MaxValue;
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                base.Dispose(disposing: true);
            }
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool CanHandle(string fileName)
    {
        return true;
    }

    public override bool IsNullPlayee
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return true;
        }
    }

    public override MTime Start
    {
        get
        {
            return new MTime(0.0);
        }
    }

    public override MTime End
    {
        get
        {
            return new MTime(1.0);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool GetVideoSourceInfo(MTime position, out VideoSourceInfo info)
    {
        // For any position this reports 720 by 480 progressive video with square pixels and a zero
        // frame length and start, and it always succeeds.
        info = new VideoSourceInfo();
        info.VideoFormat.FrameLength = (MTime)0.0;
        info.FrameStart = (MTime)0.0;
        info.VideoFormat.InterlacedType = InterlacedType.Progressive;
        info.VideoFormat.PixelAspect = 1.0;
        info.VideoFormat.PixelX = 720u;
        info.VideoFormat.PixelY = 480u;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool GetAudioSourceInfo(MTime position, out AudioSourceInfo info)
    {
        // For any position this reports two channels of 16-bit PCM at a rate of 44000, and it
        // always succeeds.
        info = new AudioSourceInfo();
        info.Channels = 2u;
        info.SampleType = AudioType.TYPE_PCM_16BIT;
        info.SamplingRate = 44000u;
        return true;
    }

    public override Routings GetRoutings(Braveren.TaltaNia.SourceCategories categories)
    {
        return Routings.None;
    }

    public override Braveren.TaltaNia.SourceCategories Categories => Braveren.TaltaNia.SourceCategories.Video | Braveren.TaltaNia.SourceCategories.Audio;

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
        // Only clears the change event; returning false means a caller never sees a change from
        // this playee.
        _changedEvent.Reset();
        return false;
    }

    /// <summary>
    /// A new id object is created on each read.
    /// </summary>
    public override CPlayeeId PlayeeId => new CNullPlayeeId();

    public override MTime DefaultViewStart
    {
        get
        {
            return new MTime(0.0);
        }
    }

    public override MTime DefaultViewEnd
    {
        get
        {
            return new MTime(1.0);
        }
    }

    /// <summary>
    /// A null playee plays no engine object: the returned run-time object is empty.
    /// </summary>
    public override unsafe vfcore.CPRTObject* GetRTObject(vfcore.CPRTObject* p0)
    {
        NativeModule.AssignPrtObject(p0, null);
        return p0;
    }
}
