using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework;

/// <summary>
/// This class is based on the singleton pattern. One and only one global instance of this class can be accessed with the <see cref="Instance()"/> method.
/// </summary>
public partial class CDbGuidToImageSource : IDbGuidToImageSource
{
    private IMediaManager _mediaManager;
    private IAssetTypeRegistry _typeReg;
    private IAssetDbQuery _DBQuery;
    private IEffectPiconCreator _effectPiconCreator;
    /// <summary>
    /// Lazily created singleton; see Instance().
    /// </summary>
    private static CDbGuidToImageSource _instance = null;
    private uint _EffCompID;

    /// <summary>
    /// Gets an image source to the image of a db record.
    /// </summary>
    /// <param name="dbGuid">guid of record</param>
    /// <returns>The image source. Null if the record has no image.</returns>
    public virtual IImageSource GetImageSource(Guid dbGuid)
    {
        return GetImageSource(dbGuid, (int[])null);
    }

    /// <summary>
    /// Gets an image source to the image of a clip inside a db record.
    /// </summary>
    /// <param name="superDbGuid">guid of the record that holds the clip</param>
    /// <param name="subIdPath">sub id path of the clip; null for the record itself</param>
    /// <returns>The image source. Null if there is no such clip or it has no image.</returns>
    public virtual IImageSource GetImageSource(Guid superDbGuid, int[] subIdPath)
    {
        if (_mediaManager == null)
            return null;
        if (subIdPath == null || subIdPath.Length == 0)
            return _mediaManager.GetImageSource(superDbGuid);
        if (_DBQuery == null)
            return null;

        IDbObject superObject = _DBQuery.GetDbObject(superDbGuid);
        if (superObject == null)
            return null;
        foreach (uint subId in _DBQuery.FindSubRecords(superObject.Record.Id))
        {
            IDbObject subObject = _DBQuery.GetDbObject(subId);
            DbSubRecord subRecord = subObject == null ? null : subObject.Record as DbSubRecord;
            if (subRecord != null && System.Linq.Enumerable.SequenceEqual(subRecord.SubIdPath, subIdPath))
                return _mediaManager.GetImageSource(subRecord.Guid);
        }
        return null;
    }
    public virtual string Description => "IDbRecordToImageSource";

    /// <summary>
    /// Gets the only one global instance of this class.
    /// </summary>
    /// <returns></returns>
    public static CDbGuidToImageSource Instance()
    {
        // Double-checked lock: the outer check skips locking once the instance exists, and the
        // inner check stops two threads from both creating it.
        if (_instance == null)
        {
            lock (typeof(CDbGuidToImageSource))
            {
                if (_instance == null)
                {
                    _instance = new CDbGuidToImageSource();
                }
            }
        }
        return _instance;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    internal CDbGuidToImageSource()
    {
        // Services are looked up once when the singleton is built, so later registrations are not
        // seen.
        _mediaManager = PublicInterface.Get<IMediaManager>();
        _effectPiconCreator = PublicInterface.Get<IEffectPiconCreator>();
        _typeReg = PublicInterface.Get<IAssetTypeRegistry>();

        _DBQuery = PublicInterface.Get<IAssetDbQuery>();

        _EffCompID = 0;
    }
}
