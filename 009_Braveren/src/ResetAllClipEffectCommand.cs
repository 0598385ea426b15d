using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.ElrenoServices.Commands.Sequence;

/// <summary>
/// Resets all effects in the chosen list of one source to their defaults.
/// </summary>
[Serializable]
internal class ResetAllClipEffectCommand : BaseClipEffectCommand, IResetAllClipEffectCommand
{
    public override string Name
    {
        get { return ("\"Reset all effects to default\""); }
    }

    public override string Description
    {
        get { return ("\"Reset all effects to default\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(IResetAllClipEffectCommand);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }
}
