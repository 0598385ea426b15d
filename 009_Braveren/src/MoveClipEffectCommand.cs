/*
 * A move-effect command needs both a source and a target index, and is initialized only once both
 * setters have run. Everything else comes from BaseClipEffectCommand.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.ElrenoServices.Commands.Sequence;

/// <summary>
/// Moves one effect of a source from Position to TargetPosition within the chosen list.
/// </summary>
[Serializable]
internal class MoveClipEffectCommand : BaseClipEffectCommand, IMoveClipEffectCommand
{
    public override string Name
    {
        get { return ("\"Move Effect\""); }
    }

    public override string Description
    {
        get { return ("\"Move Effect\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(IMoveClipEffectCommand);
    }

    /// <summary>
    /// Both indexes are nullable so an unset index is distinguishable from index 0.
    /// </summary>
    protected int? _position;
    protected int? _targetPosition;

    public virtual int Position
    {
        set { _position = value; }
    }

    public virtual int TargetPosition
    {
        set { _targetPosition = value; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return _position != null && _targetPosition != null;
    }
}
