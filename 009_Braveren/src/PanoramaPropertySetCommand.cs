using System;
using Braveren.TaltaNia;

/// <summary>
/// Panorama command carrying an effect id, a duration and a replacement property.
/// </summary>
[Serializable]
internal class PanoramaPropertySetCommand : PanoramaBaseEffect, IPanoramaPropertySetCommand
{

    public override string Name { get { return "\"\""; } }

    public override string Description { get { return "\"\""; } }

    public override bool ProvidesProgress { get { return false; } }

    public override bool SubCommand { get { return false; } }

    public override bool ProtectDocumentVesion { get { return false; } }

    public override Type GetPublicType() { return typeof(IPanoramaPropertySetCommand); }


    #region IPanoramaPropertySetCommand members


    //
    // Summary:
    //     Sets the Effect id of the effect operator.
    public virtual ID EffectId
    {
        set
        {
            _effectID = value;
        }
    }
    //
    // Summary:
    //     Sets the duration of the effect operator.
    public virtual MTime EffectDuration
    {
        set
        {
            _duration = value;
        }
    }
    //
    // Summary:
    //     Set the parameter when your command is a sub command
    //
    // Parameters:
    //   NewProp:
    //     new prop.
    public virtual bool SetNewProp(IOperatorProperty NewProp)
    {
        _NewProp = NewProp;
        return NewProp != null;
    }

    /// <summary>
    /// Only setters exist, so these values can be read only from inside the class.
    /// </summary>
    private ID _effectID;
    private MTime _duration;
    private IOperatorProperty _NewProp;



    #endregion
}
