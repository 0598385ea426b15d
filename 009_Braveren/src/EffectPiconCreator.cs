using System;
using Braveren.TaltaNia;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

/// <summary>
/// Creates effect picons.
/// </summary>
class EffectPiconCreator : IEffectPiconCreator
{
    public virtual string Description
    {
        get 
        { 
            return "Creator of effect picons"; 
        }
    }

    public EffectPiconCreator()
    {
        // Starts out uninitialized; the GUIDs and resource base have their default values until
        // set elsewhere.
        _dbInitialized = false;
    }

    /// <summary>
    /// The picon file that the operator's description names for the preset (else its own picon),
    /// beside the description's XML when the name is relative; null when it names none.
    /// </summary>
    public virtual IImageSource CreatePicon(OperatorId id, int PresetID)
    {
        IEffectManager effMan = Braveren.AppFramework.PublicInterface.Get<IEffectManager>();
        if (effMan == null)
        {
            return null;
        }
        IOperatorTypeDescription description = effMan.GetOperatorTypeDescription(id);
        string picon = description.GetPresetPiconFilename(PresetID);
        if (string.IsNullOrEmpty(picon))
        {
            picon = description.piconname;
        }
        if (string.IsNullOrEmpty(picon))
        {
            return null;
        }
        if (!System.IO.Path.IsPathRooted(picon) && !string.IsNullOrEmpty(description.XMLPath))
        {
            picon = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(description.XMLPath), picon);
        }
        return FromImage(picon);
    }

    /// <summary>
    /// An effect collection's picon is the image of its asset database record.
    /// </summary>
    public virtual IImageSource CreateEffectCollectionPicon(Guid dbGuid)
    {
        IMediaManager MM = CMediaManager.Instance(false);
        return MM == null ? null : MM.GetImageSource(dbGuid);
    }

    private IImageSource FromImage(string FileName)
    {
        // Returns null if there is no media manager or the file has no image media object.
        IMediaManager MM = CMediaManager.Instance(false);
        if (MM != null)
        {
            IMediaObject MO = MM.GetMediaObject(FileName, SourceCategories.Image);
            if (MO!= null)
            {
                return MO.As<IImageSource>();
            }
        }
        return null;
    }


    bool _dbInitialized;
    Guid _imgAGuid;
    Guid _imgBGuid;
    Guid _audioGuid;
    string _resourceBase;
}
