/*
 * Built the same way as the 3D add-motion command, with one nullable image object ID filled
 * through a write-only setter and public type IAddMotionCommand. Readiness needs the inherited
 * instance ID and the object ID both set, and the can-do check returns the edit call's result.
 */
using Braveren.TaltaNia;
using System;

[Serializable]
class CAddMotionCommand : CBaseTitleCommand, IAddMotionCommand {
    protected int? _IMGObjectID;

    public override bool ProvidesProgress => false;
    public override bool SubCommand => false;
    public override bool ProtectDocumentVesion => false;
    public override string Name => "\"Add motion\"";
    public override string Description => "\"Add motion\"";

    public override Type GetPublicType() {
        return typeof(IAddMotionCommand);
    }

    public CAddMotionCommand() {
    }

    public override unsafe bool OnCanDoEditTitle(vfcore.ColorPair* iTitle) {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized() {
        return _instanceId.HasValue && _IMGObjectID.HasValue;
    }
    public virtual int IMGObjectID {
        set {
            _IMGObjectID = value;
        }
    }
}
