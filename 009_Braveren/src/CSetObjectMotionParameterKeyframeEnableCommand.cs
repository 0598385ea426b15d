/*
 * A title command that carries a list of parameter IDs, a keyframe-enable flag, an image object ID
 * and a time, each written through its own write-only setter and kept in a nullable or reference
 * field.
 */
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;

[Serializable]
class CSetObjectMotionParameterKeyframeEnableCommand : CBaseTitleCommand, ISetObjectMotionParameterKeyframeEnableCommand {
    protected IList<int> _ParameterID;
    protected bool? _KeyframeEnable;
    protected int? _IMGObjectID;
    protected double? _Time;

    public override bool ProvidesProgress => false;
    public override bool SubCommand => false;
    public override bool ProtectDocumentVesion => false;
    public override string Name => "\"Set Object Motion Parameter KeyframeEnable\"";
    public override string Description => "\"Set Object Motion Parameter KeyframeEnable\"";

    public override Type GetPublicType() {
        return typeof(ISetObjectMotionParameterKeyframeEnableCommand);
    }

    public CSetObjectMotionParameterKeyframeEnableCommand() {
    }

    public override unsafe bool OnCanDoEditTitle(vfcore.ColorPair* iTitle) {
        return OnDoEditTitle(iTitle);
    }

    /// <summary>
    /// Readiness here is unconditional: it returns true even if none of the four setters ran, so
    /// anything reading these fields must handle a null list and empty nullables.
    /// </summary>
    public override bool OnIsInitialized() {
        return true;
    }
    public virtual IList<int> ParameterID {
        set {
            _ParameterID = value;
        }
    }
    public virtual bool KeyframeEnable {
        set {
            _KeyframeEnable = value;
        }
    }
    public virtual int IMGObjectID {
        set {
            _IMGObjectID = value;
        }
    }
    public virtual double Time {
        set {
            _Time = value;
        }
    }
}
