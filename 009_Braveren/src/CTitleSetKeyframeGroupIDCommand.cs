/*
 * A title command carrying an array of TitleSetGroupIDParameter entries, an image object ID and a
 * group ID, each filled through a write-only setter and published as
 * ITitleSetKeyframeGroupIDCommand.
 */
using Braveren.TaltaNia;
using System;

[Serializable]
class CTitleSetKeyframeGroupIDCommand : CBaseTitleCommand, ITitleSetKeyframeGroupIDCommand {
    protected TitleSetGroupIDParameter[] _Keyframes;
    protected int? _IMGObjectID;
    protected int? _GroupID;

    public override bool ProvidesProgress => false;
    public override bool SubCommand => false;
    public override bool ProtectDocumentVesion => false;
    public override string Name => "\"TitleSetKeyframeGroupIDCommand\"";
    public override string Description => "\"TitleSetKeyframeGroupIDCommand\"";

    public override Type GetPublicType() {
        return typeof(ITitleSetKeyframeGroupIDCommand);
    }

    public CTitleSetKeyframeGroupIDCommand() {
    }

    public override unsafe bool OnCanDoEditTitle(vfcore.ColorPair* iTitle) {
        return OnDoEditTitle(iTitle);
    }

    /// <summary>
    /// Only the object ID and group ID are checked: the keyframe array may be null and the
    /// inherited instance ID is not consulted, unlike the motion commands above.
    /// </summary>
    public override bool OnIsInitialized() {
        return _IMGObjectID.HasValue && _GroupID.HasValue;
    }
    public virtual TitleSetGroupIDParameter[] Keyframes {
        set {
            _Keyframes = value;
        }
    }
    public virtual int IMGObjectID {
        set {
            _IMGObjectID = value;
        }
    }
    public virtual int GroupID {
        set {
            _GroupID = value;
        }
    }
}
