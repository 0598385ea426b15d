using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.ElrenoServices.Commands.Sequence;

/// <summary>
/// Activates or deactivates the effect at Position in the chosen list of a source.
/// </summary>
[Serializable]
internal class ActiavteClipEffectCommand : BaseClipEffectCommand, IActivateClipEffectCommand
{
    public override string Name
    {
        get { return ("\"(De)Activate Effect\""); }
    }

    public override string Description
    {
        get { return ("\"(De)Activate Effect\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(IActivateClipEffectCommand);
    }

    protected int? _position;

    /// <summary>
    /// Nullable so that "never set" can be told apart from false.
    /// </summary>
    protected bool? _active;

    public virtual bool Active
    {
        set { _active = value; }
    }

    public virtual int Position
    {
        set { _position = value; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return _active != null && _position != null;
    }
}
