/*
 * Wraps a multicam parameter block: callers set Param, call OpenMultiCamSDK, then read Param back
 * for the results. The sequence edit itself changes nothing and returns true.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.MultiCamSDK;
using vfcore;

[Serializable]
class MultiCamSDKCommand : BaseSequenceCommand, IMultiCamSDKCommand
{
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return false; } }
    public override bool ProtectDocumentVesion { get { return false; } }
    public override string Name { get { return "\"MultiCam\""; } }
    public override string Description { get { return "\"MultiCam\""; } }
    public override Type GetPublicType() { return typeof(IMultiCamSDKCommand); }

    public virtual MULTICAM_DB_PARAM Param
    {
        get { return _Param; }
        set { _Param = value; }
    }
    private MULTICAM_DB_PARAM _Param;

    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        // Unlike most commands here, this defers to IsInitialized instead of answering true
        // outright.
        return this.IsInitialized;
    }

    public override unsafe bool OnDoEditSequence(SequenceHandle* iSequence)
    {
        // Returns true without touching the sequence, because the multicam work happens in
        // OpenMultiCamSDK and not in the edit.
        return true;
    }

    public override bool OnIsInitialized()
    {
        return true;
    }

    /// <summary>
    /// Runs the multicam plug-in with Param; it hands back Param with its result and output files.
    /// </summary>
    public virtual void OpenMultiCamSDK()
    {
        _Param = Module1.OpenMultiCamSDK(_Param);
    }
}
