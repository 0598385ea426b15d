/*
 * A title command naming an image object and an array of index values, both given through
 * write-only setters and published as IMotion3DIndexSelectCommand.
 */
using Braveren.TaltaNia;
using System;

[Serializable]
class CMotion3DIndexSelectCommand : CBaseTitleCommand, IMotion3DIndexSelectCommand {
    protected int[] _Index;
    protected int? _IMGObjectID;

    public override bool ProvidesProgress => false;
    public override bool SubCommand => false;
    public override bool ProtectDocumentVesion => false;
    public override string Name => "\"Motion 3D Index Select Command\"";
    public override string Description => "\"Motion 3D Index Select Command\"";

    public override Type GetPublicType() {
        return typeof(IMotion3DIndexSelectCommand);
    }

    public CMotion3DIndexSelectCommand() {
    }

    public override unsafe bool OnCanDoEditTitle(vfcore.ColorPair* iTitle) {
        return OnDoEditTitle(iTitle);
    }

    /// <summary>
    /// Ready needs the inherited instance ID, the object ID and a non-null array; an empty array
    /// such as new int[0] passes, since only null is rejected.
    /// </summary>
    public override bool OnIsInitialized() {
        return _instanceId.HasValue && _IMGObjectID.HasValue && _Index != null;
    }
    public virtual int[] Index {
        set {
            _Index = value;
        }
    }
    public virtual int IMGObjectID {
        set {
            _IMGObjectID = value;
        }
    }
}
