/*
 * A title command carrying an image object ID, a Motion3DSelectType and a flatness flag, all
 * nullable and each set through a write-only property, published as ITitlerSetFlatCommand.
 */
using Braveren.TaltaNia;
using System;

[Serializable]
class CTitlerSetFlatCommand : CBaseTitleCommand, ITitlerSetFlatCommand {
    protected int? _IMGObjectID;
    protected Motion3DSelectType? _Type;
    protected bool? _IsFlat;

    public override bool ProvidesProgress => false;
    public override bool SubCommand => false;
    public override bool ProtectDocumentVesion => false;
    public override string Name => "\"TitlerSetFlatCommand\"";
    public override string Description => "\"TitlerSetFlatCommand\"";

    public override System.Type GetPublicType() {
        return typeof(ITitlerSetFlatCommand);
    }

    public CTitlerSetFlatCommand() {
    }

    public override unsafe bool OnCanDoEditTitle(vfcore.ColorPair* iTitle) {
        return OnDoEditTitle(iTitle);
    }

    /// <summary>
    /// All three must be set, and IsFlat = false counts as set because HasValue is tested; the
    /// inherited instance ID is not part of the check.
    /// </summary>
    public override bool OnIsInitialized() {
        return _IMGObjectID.HasValue && _Type.HasValue && _IsFlat.HasValue;
    }
    public virtual int IMGObjectID {
        set {
            _IMGObjectID = value;
        }
    }
    public virtual Motion3DSelectType Type {
        set {
            _Type = value;
        }
    }
    public virtual bool IsFlat {
        set {
            _IsFlat = value;
        }
    }
}
