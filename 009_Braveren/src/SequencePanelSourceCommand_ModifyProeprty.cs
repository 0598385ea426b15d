/*
 * A panel-source command that records a direction flag, an effect duration and an array of
 * interpolation actions through setters; its filter-source edit hook always returns false, and it
 * reports no progress.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class SequencePanelSourceCommand_ModifyProeprty : SequencePanelSourceCommandBase, ISequencePanelSourceCommand_ModifyProeprty
{
    private Boolean _toProperty = false;
    private MTime _effectDuration;
    /// <summary>
    /// SetActions keeps the caller's array reference as it is, so later changes to that array show
    /// up here; null stays null.
    /// </summary>
    private OperatorInterpolationAction[] _actions = null;

    public override Boolean ProvidesProgress
    {
        get { return false; }
    }

    public override Boolean SubCommand
    {
        get { return _isSub; }
    }

    public override Boolean ProtectDocumentVesion
    {
        get { return false; }
    }

    public override String Name
    {
        get { return "\"panel source modify property\""; }
    }

    public override String Description
    {
        get { return "\"panel source modify property\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequencePanelSourceCommand_ModifyProeprty);
    }

    public SequencePanelSourceCommand_ModifyProeprty() : base()
    {
        // Repeats the field initializer, so the flag is false either way.
        _toProperty = false;
    }

    public override unsafe Boolean OnDoEditFilterSource(PenHandle* iSource)
    {
        return false;
    }

    public virtual Boolean ToProperty
    {
        set { _toProperty = value; }
    }

    public virtual MTime EffectDuration
    {
        set { _effectDuration = value; }
    }

    public virtual Boolean SetActions(OperatorInterpolationAction[] Actions)
    {
        _actions = Actions;
        // Returns true for any array, null included.
        return true;
    }
}
