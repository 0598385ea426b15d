/*
 * A title command whose single input is an array of TitlerOperatorAction values, set through a
 * write-only property and published as ITitlerOperatorCommand.
 */
using Braveren.TaltaNia;
using System;

[Serializable]
class CTitlerOperatorCommand : CBaseTitleCommand, ITitlerOperatorCommand {
    protected TitlerOperatorAction[] _Actions;

    public override bool ProvidesProgress => false;
    public override bool SubCommand => false;
    public override bool ProtectDocumentVesion => false;
    public override string Name => "\"TitlerOperatorCommand\"";
    public override string Description => "\"TitlerOperatorCommand\"";

    public override Type GetPublicType() {
        return typeof(ITitlerOperatorCommand);
    }

    public CTitlerOperatorCommand() {
    }

    public override unsafe bool OnCanDoEditTitle(vfcore.ColorPair* iTitle) {
        return OnDoEditTitle(iTitle);
    }

    /// <summary>
    /// Any non-null array, including an empty one, makes the command ready; no instance ID is
    /// required.
    /// </summary>
    public override bool OnIsInitialized() {
        return _Actions != null;
    }
    public virtual TitlerOperatorAction[] Actions {
        set {
            _Actions = value;
        }
    }
}
