/*
 * A panel-source command that holds an integer function type and a to-mat flag, both set through
 * write-only properties and starting at 0 and false; its other members only describe the command.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class SequencePanelSourceCommand_SetFunctionType : SequencePanelSourceCommandBase, ISequencePanelSourceCommand_SetFunctionType
{
    private int _funType;
    private bool _isToMat;

    public SequencePanelSourceCommand_SetFunctionType()
        : base()
    {
        _funType = 0;
        _isToMat = false;
    }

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
        // Name and Description return the same quoted text.
        get { return "\"set fun type\""; }
    }

    public override String Description
    {
        get { return "\"set fun type\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequencePanelSourceCommand_SetFunctionType);
    }

    /// <summary>
    /// Any int is accepted; no range check is made.
    /// </summary>
    public virtual int FunctionType
    {
        set { _funType = value; }
    }

    public virtual bool IsToMat
    {
        set { _isToMat = value; }
    }
}
