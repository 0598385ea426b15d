using System;
using Braveren.TaltaNia;

////*********** Edit commands (triggers the Undo/Redo framework) **********\\\\

[Serializable]
class MultiCamTrackCommand : BaseSingleObjectCommand, IMultiCamTrackCommand
{

    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return false; } }
    public override bool ProtectDocumentVesion { get { return false; } }
    public override string Name { get { return "\"MultiCamTrackCommand\""; } }
    public override string Description { get { return "\"MultiCamTrackCommand\""; } }
    public override Type GetPublicType() { return typeof(IMultiCamTrackCommand); }

    /// <summary>
    /// Returning true marks the command as simulate-absolute.
    /// </summary>
    public override bool OnIsSimulateAbsolute()
    {
        return true;
    }
    //
    // Summary:
    //     Set Track action
    public virtual IMultiCamTrackAction TrackAction
    {
        set
        {
            _TrackAction = value;
        }
    }
    //
    // Summary:
    //     Set track parameter
    public virtual MultiCamTrackParam TrackParam
    {
        set
        {
            _TrackParam = value;
        }
    }

    private IMultiCamTrackAction _TrackAction;
    private MultiCamTrackParam _TrackParam;

    public override bool Undo()
    {
        // A NullReferenceException is thrown if TrackAction was never set.
        return _TrackAction.Undo(_TrackParam);
    }

    public override bool Redo()
    {
        return _TrackAction.Redo(_TrackParam);
    }

    public override bool CanDo()
    {
        return true;
    }

    /// <summary>
    /// Do only flags success. The real edit happens in the track action's Undo and Redo.
    /// </summary>
    public override void Do()
    {
        Success = true;
    }

    public virtual bool OnDoEditTrack()
    {
        return true;
    }

    // The track edit needs no native target of its own; the track action carries it.
    public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditTrack() ? cpTarget : null; }
    public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditTrack() ? cpTarget : null; }

    public virtual bool OnIsInitialized()
    {
        return true;
    }

    public override bool IsInitialized { get { return true; } }

    //
    // Summary:
    //     Gets a value indicating whether the command may have been purged.
    public override bool IsPurged { get { return false; } }
}
