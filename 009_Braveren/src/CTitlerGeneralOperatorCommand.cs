/*
 * A title command holding an array of interpolation actions plus an image object ID and a
 * duration, each filled through a write-only setter and published as
 * ITitlerGeneralOperatorCommand.
 */
using Braveren.TaltaNia;
using System;

[Serializable]
class CTitlerGeneralOperatorCommand : CBaseTitleCommand, ITitlerGeneralOperatorCommand {
    protected OperatorInterpolationAction[] _Actions;
    protected int? _IMGObjectID;
    protected double? _Duration;

    public override bool ProvidesProgress => false;
    public override bool SubCommand => false;
    public override bool ProtectDocumentVesion => false;
    public override string Name => "\"TitlerGeneralOperatorCommand\"";
    public override string Description => "\"TitlerGeneralOperatorCommand\"";

    public override Type GetPublicType() {
        return typeof(ITitlerGeneralOperatorCommand);
    }

    public CTitlerGeneralOperatorCommand() {
    }

    public override unsafe bool OnCanDoEditTitle(vfcore.ColorPair* iTitle) {
        return OnDoEditTitle(iTitle);
    }

    /// <summary>
    /// Only the action array decides readiness; an empty array passes, and the object ID and
    /// duration may still be unset, so readers must check HasValue before using them.
    /// </summary>
    public override bool OnIsInitialized() {
        return _Actions != null;
    }
    public virtual OperatorInterpolationAction[] Actions {
        set {
            _Actions = value;
        }
    }
    public virtual int IMGObjectID {
        set {
            _IMGObjectID = value;
        }
    }
    public virtual double Duration {
        set {
            _Duration = value;
        }
    }
}
