/*
 * Holds the parameters for adding an effect together with its operator properties, inputs and
 * initialization data, all supplied through write-only setters. Readiness accepts either of two
 * combinations. Position, Inputs and InitData are carried without being checked.
 */
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using vfcore;

/// <summary>
/// command to create a Add Parameter Effect.
/// </summary>
[Serializable]
internal partial class AddParameterTrackEffectCommand :
    BaseTrackEffectCommand, 
    Braveren.TaltaNia.IAddParameterTrackEffectCommand
{
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }
    
    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isSub; }
    }
    
    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }
    
    public override string Name
    {
        get { return ("\"Add Effect with parameters\""); }
    }

    public override string Description
    {
        get { return ("\"Add Effect with parameters\""); }
    }
    
    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.IAddParameterTrackEffectCommand);
    }

    protected int? _position;

    protected Braveren.TaltaNia.IOperatorProperty _Properties;

    protected Braveren.TaltaNia.IOperatorInputs _Inputs;

    protected Braveren.TaltaNia.IOperatorInitializationData _InitData;

    /// <summary>
    /// This field is separate from the inherited TrackIndex that ITrackEffectBaseCommand.TrackIndex
    /// sets, and OnIsInitialized tests this field rather than that one.
    /// </summary>
    protected uint? _trackIndex;
    
    public virtual Braveren.TaltaNia.IOperatorInputs Inputs { set { _Inputs = value; } }
    
    public virtual Braveren.TaltaNia.IOperatorInitializationData InitData { set { _InitData = value; } }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Ready when _trackIndex is set together with either Properties or the inherited clip
        // index. For example, _trackIndex 2 and clip index 0 with no Properties passes, while
        // Properties without _trackIndex fails.
        return (_Properties != null && _trackIndex != null) || (_trackIndex != null && _clipIndex != null);
    }

    public virtual int Position
    {
        set { _position = value; }
    }

    public virtual IOperatorProperty Properties
    {
        set { _Properties = value; }
    }
}
