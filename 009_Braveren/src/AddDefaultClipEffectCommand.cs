using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.ElrenoServices.Commands.Sequence;

/// <summary>
/// Adds one operator, or the operators of OperatorIdList, with their default or preset parameters to
/// the chosen list of a source, at Position.
/// </summary>
[Serializable]
internal class AddDefaultClipEffectCommand : BaseClipEffectCommand, IAddDefaultClipEffectCommand
{
    public override string Name
    {
        get { return ("\"Add Effect\""); }
    }

    public override string Description
    {
        get { return ("\"Add Effect\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(IAddDefaultClipEffectCommand);
    }

    protected int? _position;
    protected OperatorId? _effectId;
    protected List<OperatorId> _operatorIdList;
    protected int _presetId;
    protected OperatorInterpolationAction[] _actions;

    public virtual int Position
    {
        set { _position = value; }
    }

    public virtual OperatorId OperatorId
    {
        set { _effectId = value; }
    }

    public virtual List<OperatorId> OperatorIdList
    {
        set { _operatorIdList = value; }
    }

    public virtual int PresetId
    {
        set { _presetId = value; }
    }

    public virtual OperatorInterpolationAction[] Actions
    {
        set { _actions = value; }
    }

    /// <summary>
    /// Ready once an operator is named, singly or as a list; without a Position the effect goes to
    /// the end of the list.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return _effectId != null || (_operatorIdList != null && _operatorIdList.Count > 0);
    }
}
