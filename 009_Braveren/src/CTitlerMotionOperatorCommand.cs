/*
 * Holds the same three inputs as the general operator command (an interpolation action array, an
 * image object ID and a duration) but is published as ITitlerMotionOperatorCommand.
 */
using Braveren.TaltaNia;
using System;

[Serializable]
class CTitlerMotionOperatorCommand : CBaseTitleCommand, ITitlerMotionOperatorCommand {
    protected OperatorInterpolationAction[] _Actions;
    protected int? _IMGObjectID;
    protected double? _Duration;

    public override bool ProvidesProgress => false;
    public override bool SubCommand => false;
    public override bool ProtectDocumentVesion => false;
    public override string Name => "\"TitlerMotionOperatorCommand\"";
    public override string Description => "\"TitlerMotionOperatorCommand\"";

    public override Type GetPublicType() {
        return typeof(ITitlerMotionOperatorCommand);
    }

    public CTitlerMotionOperatorCommand() {
    }

    public override unsafe bool OnCanDoEditTitle(vfcore.ColorPair* iTitle) {
        return OnDoEditTitle(iTitle);
    }

    /// <summary>
    /// A non-null action array is the whole readiness test, even a zero-length one; the nullable
    /// object ID and duration can remain empty when this returns true.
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
