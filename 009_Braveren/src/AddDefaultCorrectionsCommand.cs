/*
 * A clip effect command with a fixed name, reporting IAddDefaultCorrectionsCommand as its public
 * type. It counts as initialized without any parameters.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.ElrenoServices.Commands.Sequence;

/// <summary>
/// Adds the default corrections to the chosen list of a source.
/// </summary>
[Serializable]
internal class AddDefaultCorrectionsCommand : BaseClipEffectCommand, IAddDefaultCorrectionsCommand
{
    public override string Name
    {
        // Name and Description return the same text, double quotes included.
        get { return ("\"Add default corrections\""); }
    }

    public override string Description
    {
        get { return ("\"Add default corrections\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(IAddDefaultCorrectionsCommand);
    }

    /// <summary>
    /// U1 marshals the bool as a single byte for native callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Nothing must be set before running, so this is always true.
        return true;
    }
}
