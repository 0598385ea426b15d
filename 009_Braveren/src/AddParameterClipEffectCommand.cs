using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.ElrenoServices.Commands.Sequence;

/// <summary>
/// Adds an effect, protocol or override with the given properties, inputs and init data to the
/// chosen list of a source, at Position.
/// </summary>
[Serializable]
internal class AddParameterClipEffectCommand : BaseClipEffectCommand, IAddParameterClipEffectCommand
{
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
        return typeof(IAddParameterClipEffectCommand);
    }

    protected int? _position;
    protected IOperatorProperty _properties;
    protected IOperatorInputs _inputs;
    protected IOperatorInitializationData _initData;

    public virtual int Position
    {
        set { _position = value; }
    }

    public virtual IOperatorProperty Properties
    {
        set { _properties = value; }
    }

    /// <summary>
    /// Inputs and InitData are optional and play no part in OnIsInitialized.
    /// </summary>
    public virtual IOperatorInputs Inputs
    {
        set { _inputs = value; }
    }

    public virtual IOperatorInitializationData InitData
    {
        set { _initData = value; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return _properties != null;
    }
}
