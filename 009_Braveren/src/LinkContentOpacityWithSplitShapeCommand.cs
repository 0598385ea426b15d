using Braveren;
using Braveren.TaltaNia;
using System;
using vfcore;
using System.Windows;

/// <summary>
/// Command that links clip opacity to a split shape on one track; it is not runnable until
/// TrackIndex has been set.
/// </summary>
[Serializable]
internal class LinkContentOpacityWithSplitShapeCommand : BaseSplitGraphCommand, ILinkContentOpacityWithSplitShapeCommand
{
    private SplitGraphKeyFrameOperator _keyFrameOperator;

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

    public override Type GetPublicType() => typeof(ILinkContentOpacityWithSplitShapeCommand);

    /// <summary>
    /// -1 marks the track as unset; OnIsInitialized reports false until the setter replaces it.
    /// </summary>
    private int _trackIndex = -1;

    /// <summary>
    /// Constructor for this compound edit sequence command type
    /// </summary>
    /// <remarks>Must be public</remarks>
    public LinkContentOpacityWithSplitShapeCommand()
    {
    }

    /// <summary>
    /// Check for edit arguments.
    /// </summary>
    public override bool OnIsInitialized() => _trackIndex != -1;

    public virtual int TrackIndex { set => _trackIndex = value; }
}

/// <summary>
/// Applies one border color, width and opacity to every split graph shape; all three values must be
/// supplied.
/// </summary>
[Serializable]
internal class ModifyAllSplitGraphBorderProperty : BaseSplitGraphCommand, IModifyAllSplitGraphBorderProperty
{
    public virtual uint BorderColor { set => _borderColor = value; }

    public virtual int BorderWidth { set => _borderWidth = value; }

    public virtual double BorderOpacity { set => _borderOpacity = value; }

    /// <summary>
    /// Nullable so that a value never set can be told apart from a real zero width or zero opacity.
    /// </summary>
    private uint? _borderColor;
    private int? _borderWidth;
    private double? _borderOpacity;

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

    public override Type GetPublicType() => typeof(IModifyAllSplitGraphBorderProperty);

    /// <summary>
    /// Constructor for this compound edit sequence command type
    /// </summary>
    /// <remarks>Must be public</remarks>
    public ModifyAllSplitGraphBorderProperty()
    {
    }

    /// <summary>
    /// Check for edit arguments.
    /// </summary>
    public override bool OnIsInitialized() => _borderColor != null && _borderWidth != null && _borderOpacity != null;
}
