using Braveren;
using Braveren.TaltaNia;
using System;
using vfcore;
using System.Windows;

/// <summary>
/// Reset the document duration.
/// </summary>
[Serializable]
internal class ResetDocumentDurationCommand : BaseSplitGraphCommand, IResetDocumentDurationCommand
{
    /// <summary>
    /// Unassigned until NewDuration is set, and OnIsInitialized stays false until then.
    /// </summary>
    private MTime _newDocumentDuration;
    public override bool ProvidesProgress => false;

    public override bool SubCommand => false;

    public override bool ProtectDocumentVesion => false;

    /// <summary>
    /// Name of the compound command
    /// </summary>
    /// <remarks>Appears in the Edit Menu next to Undo/Redo descriptions</remarks>
    public override string Name => Resources.COMMANDS.Name;

    /// <summary>
    /// Description of the compound command
    /// </summary>
    /// <remarks>Appears in the Edit Menu next to Undo/Redo descriptions</remarks>
    public override string Description => Resources.COMMANDS.Description;

    public override Type GetPublicType() => typeof(IResetDocumentDurationCommand);

    /// <summary>
    /// Constructor for this compound edit sequence command type
    /// </summary>
    /// <remarks>Must be public</remarks>
    public ResetDocumentDurationCommand()
    {
        _newDocumentDuration = MTime.Unassigned;
    }

    public virtual MTime NewDuration { set => _newDocumentDuration = value; }

    /// <summary>
    /// Check for edit arguments.
    /// </summary>
    public override bool OnIsInitialized() => _newDocumentDuration.IsAssigned;

}
