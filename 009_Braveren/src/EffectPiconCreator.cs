using System;
using Braveren.TaltaNia;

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

    private IImageSource FromImage(string FileName)
    {
        // Returns null if there is no media manager or the file has no image media object.
        IMediaManager MM = CMediaManager.Instance(false);
        if (MM != null)
        {
            IMediaObject MO = MM.GetMediaObject(FileName, SourceCategories.scImage);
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
