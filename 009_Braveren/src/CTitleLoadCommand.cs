/*
 * A title command whose only payload is a list of untyped insert-info objects, handed in through a
 * write-only setter and published as ITitleLoadCommand.
 */
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;

[Serializable]
class CTitleLoadCommand : CBaseTitleCommand, ITitleLoadCommand {
    protected IList<object> _InsertInfos;

    public override bool ProvidesProgress => false;
    public override bool SubCommand => false;
    public override bool ProtectDocumentVesion => false;
    public override string Name => "\"TitleLoadCommand\"";
    public override string Description => "\"TitleLoadCommand\"";

    public override Type GetPublicType() {
        return typeof(ITitleLoadCommand);
    }

    public CTitleLoadCommand() {
    }

    public override unsafe bool OnCanDoEditTitle(vfcore.ColorPair* iTitle) {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized() {
        // Null and empty lists both leave the command not ready; a list with one entry, even a
        // null entry, is enough.
        return _InsertInfos != null && _InsertInfos.Count > 0;
    }
    public virtual IList<object> InsertInfos {
        set {
            _InsertInfos = value;
        }
    }
}
