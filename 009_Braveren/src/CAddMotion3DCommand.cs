/*
 * A serializable title command that carries one image object ID, set through a write-only
 * property, reports no progress and is not a sub-command. It counts as ready only once both the
 * inherited instance ID and that object ID hold values.
 */
using Braveren.TaltaNia;
using System;

[Serializable]
class CAddMotion3DCommand : CBaseTitleCommand, IAddMotion3DCommand {
    protected int? _IMGObjectID;

    public override bool ProvidesProgress => false;
    public override bool SubCommand => false;
    public override bool ProtectDocumentVesion => false;
    public override string Name => "\"Add 3d motion\"";
    public override string Description => "\"Add 3d motion\"";

    public override Type GetPublicType() {
        return typeof(IAddMotion3DCommand);
    }

    public CAddMotion3DCommand() {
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
