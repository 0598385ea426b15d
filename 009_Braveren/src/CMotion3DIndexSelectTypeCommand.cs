/*
 * A title command that pairs an image object ID with a Motion3DSelectType choice, both stored as
 * nullable values so an unset one can be told apart from a default one, and is published as
 * IMotion3DIndexSelectTypeCommand.
 */
using Braveren.TaltaNia;
using System;

[Serializable]
class CMotion3DIndexSelectTypeCommand : CBaseTitleCommand, IMotion3DIndexSelectTypeCommand {
    protected int? _IMGObjectID;
    protected Motion3DSelectType? _SelectType;

    public override bool ProvidesProgress => false;
    public override bool SubCommand => false;
    public override bool ProtectDocumentVesion => false;
    public override string Name => "\"Motion 3D Select Type Command\"";
    public override string Description => "\"Motion 3D Select Type Command\"";

    public override Type GetPublicType() {
        return typeof(IMotion3DIndexSelectTypeCommand);
    }

    public CMotion3DIndexSelectTypeCommand() {
    }

    public override unsafe bool OnCanDoEditTitle(vfcore.ColorPair* iTitle) {
        return OnDoEditTitle(iTitle);
    }

    /// <summary>
    /// All three values must be set; an enum value equal to zero still counts as set, because
    /// HasValue is tested, not the value.
    /// </summary>
    public override bool OnIsInitialized() {
        return _instanceId.HasValue && _IMGObjectID.HasValue && _SelectType.HasValue;
    }
    public virtual int IMGObjectID {
        set {
            _IMGObjectID = value;
        }
    }
    public virtual Motion3DSelectType SelectType {
        set {
            _SelectType = value;
        }
    }
}
