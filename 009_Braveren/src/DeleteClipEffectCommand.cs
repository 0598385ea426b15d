/*
 * A delete-effect command counts as initialized only after Position has been set. It reports
 * IDeleteClipEffectCommand as its public type and takes everything else from
 * BaseClipEffectCommand.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.ElrenoServices.Commands.Sequence;

/// <summary>
/// Deletes the effect at Position from the chosen list of a source.
/// </summary>
[Serializable]
internal class DeleteClipEffectCommand : BaseClipEffectCommand, IDeleteClipEffectCommand
{
    public override string Name
    {
        get { return ("\"Delete Effect\""); }
    }

    public override string Description
    {
        get { return ("\"Delete Effect\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(IDeleteClipEffectCommand);
    }

    /// <summary>
    /// Null until the Position setter runs, which lets OnIsInitialized tell an unset index from
    /// index 0.
    /// </summary>
    protected int? _position;

    public virtual int Position
    {
        set { _position = value; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return _position != null;
    }
}
