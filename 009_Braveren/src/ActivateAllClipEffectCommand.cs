using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.ElrenoServices.Commands.Sequence;

/// <summary>
/// Activates or deactivates all the effects, protocols or overrides in the chosen list of a source.
/// </summary>
[Serializable]
internal class ActivateAllClipEffectCommand : BaseClipEffectCommand, IActivateAllClipEffectCommand
{
    public override string Name
    {
        get { return ("\"(De)Activate all Effects\""); }
    }

    public override string Description
    {
        get { return ("\"(De)Activate all Effects\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(IActivateAllClipEffectCommand);
    }

    /// <summary>
    /// Null until Active is set, so that deactivate-all (false) counts as set up.
    /// </summary>
    protected bool? _active;

    public virtual bool Active
    {
        set { _active = value; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return _active != null;
    }
}
