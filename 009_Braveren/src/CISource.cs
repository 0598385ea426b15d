/*
 * Wraps a media source object and answers ISource calls. Effects, volume and the effects clipboard
 * go through its rtiNGSource view. Categories, routing, resolution and media range go through
 * optional interfaces of the master object, asked for with As<T>(true), and fall back to None,
 * Unassigned or false when the object lacks one. GetWavInfo builds a Wavform description from the
 * first duration it can find. GetWav and GetAudioDuckingSamples ask the waveform cache with a
 * WaveFormInfo_ICompile built from GetCompile. GetAudioDuckingSamples uses the private WavTarget
 * to catch the synchronous result.
 */
using System;

using Braveren.TaltaNia;
using Braveren.AppFramework;
using vfcore;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

/// <summary>
/// Source proxy
/// </summary>
internal partial class CISource : CProxyObjectSnapshot, Braveren.TaltaNia.ISource
{
    /// <summary>
    /// Constructor that takes the master object
    /// </summary>
    /// <param name="master">The master NG object that this proxy encapsulates</param>
    public CISource(CObjectSnapshot master) : base(master)
    {
        // failed stays true only if the lookup throws; in that case the finally block disposes the
        // proxy before the exception leaves the constructor.
        bool failed = true;
        try
        {
            _rtiNGSource = MasterObject().As<rtiNGSource>();
            failed = false;
        }
        finally
        {
            if(failed)
            {
                Dispose(true);
            }
        }
    }

    #region CProxyObject Overrides

    /// <summary>
    /// Called after the underlying NG object has been changed
    /// </summary>
    protected override void OnNGObjectChanged()
    {
        // An invalid object clears the view and invalidates the proxy before the base handler
        // runs; a valid one is only traced.
        if(!_rtiNGSource.IsValid())
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341, 13))
            {
                DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!",
                                GetType().FullName);
            }
            _rtiNGSource = null;
            Invalidate();
        }
        else
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341, 13))
            {
                DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.",
                                GetType().FullName);
            }
        }
        base.OnNGObjectChanged();
    }

    /// <summary>
    /// Called after the underlying NG object has been deleted
    /// </summary>
    protected override void OnNGObjectDeleted()
    {
        // Set our native pointer to null and we'll fail gracefully after this.
        _rtiNGSource = null;
    }

    #endregion

    #region PinnacleServices ISource Interface Implemenation

    public virtual Braveren.TaltaNia.IEffectCollection SourceEffects
    {
        get
        {
            if(ResDebug.Is_wPrintf_User_Level_Active(341, 4))
            {
              DebugLog.LogFunc(341, 4, "CISource::SourceEffects::get", new object[0]);
            }
            else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
            {
              DebugLog.LogFunc(341, 3, "CISource::SourceEffects::get", new object[0]);
            }
            CheckState();
            // The filter list is looked up by this proxy's ObjectId; an invalid id means the
            // source has no effect list, and the getter returns null rather than a collection.
            NGID filterListId = _rtiNGSource.GetFilterListId(ObjectId);
            if(filterListId.IsInvalid())
            {
                return null;
            }

            // A valid id is resolved through the document and returned as its effect collection
            // interface.
            return GetDocument().GetObject(filterListId).As<Braveren.TaltaNia.IEffectCollection>();
        }
    }// end SourceEffects

    public virtual double Volume
    {
        get
        {
            if(ResDebug.Is_wPrintf_User_Level_Active(341, 4))
            {
              DebugLog.LogFunc(341, 4, "CISource::Volume::get", new object[0]);
            }
            else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
            {
              DebugLog.LogFunc(341, 3, "CISource::Volume::get", new object[0]);
            }
            CheckState();
            // The native volume is converted to the wrapper's scale, and GC.KeepAlive keeps the
            // proxy reachable until the native read has finished.
            double v = ConvertTypes.ConvertVolumeToWrapper(_rtiNGSource.GetVolume());
            GC.KeepAlive(this);
            return v;
        }
    }// end Volume

    #endregion

    #region ISource2 Interface Implementation

    public virtual Braveren.TaltaNia.IClipboardObject EffectsClipboard
    {
        get
        {
            return _rtiNGSource.EffectsClipboard();
        }
    }

    #endregion

    #region IAssetOperations Interface Implementation (Part of ISource2)

    /// <summary>
    /// Fills WavInfo for a waveform at the given sample rate. The duration comes from the media
    /// range, else the raw clip's duration, else the suggested duration. The method returns true
    /// only when it found a finite duration.
    /// </summary>
    public virtual bool GetWavInfo(double SamplesPerSec, out Braveren.TaltaNia.Wavform WavInfo)
    {

        MTime sourceDuration = new MTime();

        bool hasAudio = false;
        // Reading Categories can throw InvalidOperationException; the exception is only traced,
        // and hasAudio stays false here.
        try
        {
            hasAudio = (Categories & SourceCategories.Audio) != 0;
        }
        catch (System.InvalidOperationException e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341, 6))
            {
                DebugLog.Traceln(341, 6, "CISource::GetWavInfo" + " " + "GetWavInfo() exception while gettnig Categories: {0}", new object[1] { e.Message });
            }
        }

        ngObject obj = MasterObject();
        rtiRawClip rawClip = obj.As<rtiRawClip>();
        rtiGetResolution resolution = obj.As<rtiGetResolution>();

        // Starts as stereo and changes only when the audio info reports exactly one channel. For
        // example, 1 channel gives 1, while 2 or 6 channels both give 2.
        int channels  = 2;
        sourceDuration = MTime.Zero;
        Braveren.TaltaNia.AudioSourceInfo info = new Braveren.TaltaNia.AudioSourceInfo();
        if (resolution != null)
        {
            // The audio info is asked for at time zero only.
            MTime t = new MTime( 0.0 );
            if (resolution.GetAudioSourceInfo(t, out info))
            {
                channels = (info.Channels == 1 ? 1 : channels);
            }
        }
        WavInfo = new Braveren.TaltaNia.Wavform();

        // Every duration lookup needs the raw clip view; without it, sourceDuration stays Zero,
        // which is assigned and finite, so the description below is built with a sample count of
        // 0.
        if (rawClip != null)
        {
            MTime start = GetMediaStart();
            sourceDuration = GetMediaEnd() - start;
            // Each fallback is tried only when the value before it is unassigned or infinite.
            if (!sourceDuration.IsAssigned || sourceDuration.IsInfinity)
            {
                sourceDuration = rawClip.GetClipDuration();
                if (!sourceDuration.IsAssigned || sourceDuration.IsInfinity)
                {
                    // rtiSuggestDuration is the last resort; if the object lacks it, the unusable
                    // clip duration is kept and the else branch below runs.
                    rtiSuggestDuration sd = obj.As<rtiSuggestDuration>();
                    if (sd != null)
                    {
                        sourceDuration = sd.GetSuggestedDuration();
                    }
                }
            }
        }

        if (sourceDuration.IsAssigned && !sourceDuration.IsInfinity)
        {
            WavInfo.FirstSample = 0;
            // The product is truncated toward zero. For example, 2.5 s at 44100 gives 110250
            // samples, and 1.00001 s at 48000 gives 48000.48, which becomes 48000.
            int durationInSamples = (int)((double)sourceDuration * SamplesPerSec);
            WavInfo.SampleCount = durationInSamples;
            WavInfo.SamplesPerSec = (int)SamplesPerSec;
            // The description always uses 8 bits per sample, whatever the source's own format.
            WavInfo.BitsPerSample = 8;
            WavInfo.Channels = (byte)channels;
            hasAudio = true;
        }
        else
        {
            // Without a usable duration every field is zeroed and the method returns false.
            WavInfo.FirstSample = 0;
            WavInfo.SampleCount = 0;
            WavInfo.SamplesPerSec = 0;
            WavInfo.BitsPerSample = 0;
            WavInfo.Channels = 0;
            hasAudio = false;
        }

        return hasAudio;
    }

    #endregion IAssetOperations Interface Implemenation

    /// <summary>
    /// The source's waveform samples from the waveform cache, asked for at once; false when the
    /// cache gives none.
    /// </summary>
    public virtual bool GetAudioDuckingSamples(Braveren.TaltaNia.Wavform WavProp, out Braveren.TaltaNia.AudioDuckingWavSample pSamples)
    {
        // pSamples is set to null first, so it is null on every path that returns false.
        pSamples = null;
        ICache cache = Caches.WaveformCache;
        if (cache == null)
        {
            return false;
        }
        WavTarget target = new WavTarget();
        ICacheRequest request;
        // The compile wrapper is disposed as soon as the synchronous request returns.
        using (WaveFormInfo_ICompile info = new WaveFormInfo_ICompile(GetCompile()))
        {
            // RequestData delivers the data through target.Create during the call, which is why
            // target.Result can be read right after it.
            request = cache.RequestData(info, target, WavProp, CacheOptions.None);
        }
        // A missing request, a missing result or a result without samples all count as no data.
        if (request == null || target.Result == null || target.Result._ws == null)
        {
            return false;
        }
        IWavSamples samples = target.Result._ws;
        pSamples = new Braveren.TaltaNia.AudioDuckingWavSample();
        // The jagged array holds one byte array per channel, indexed by channel number.
        pSamples.m_pSamples = new byte[samples.Channels][];
        for (byte channel = 0; channel < samples.Channels; channel++)
        {
            pSamples.m_pSamples[channel] = samples.GetSamples(channel);
        }
        return true;
    }

    /// <summary>
    /// Asks the waveform cache for the samples that WavInfo describes, made from the source's
    /// compile interface; null when there is no waveform cache.
    /// </summary>
    public virtual ICacheRequest GetWav(ICacheDataTarget target, Braveren.TaltaNia.Wavform WavInfo, ThumbnailRequestOptions options, object state)
    {
        CheckState();
        ICache cache = Caches.WaveformCache;
        if (cache == null)
        {
            return null;
        }
        WaveFormInfo_ICompile info = new WaveFormInfo_ICompile(GetCompile());
        // The Asynchronous flag chooses RequestDataAsync, and HighPriority then raises the
        // priority from Normal to High. Without the Asynchronous flag the request is synchronous,
        // and HighPriority and state are not used.
        if ((options & ThumbnailRequestOptions.Asynchronous) == ThumbnailRequestOptions.Asynchronous)
        {
            CacheRequestPriority prio = (options & ThumbnailRequestOptions.HighPriority) == ThumbnailRequestOptions.HighPriority ? CacheRequestPriority.High : CacheRequestPriority.Normal;
            return cache.RequestDataAsync(info, target, WavInfo, prio, CacheOptions.None, state);
        }
        return cache.RequestData(info, target, WavInfo, CacheOptions.None);
    }

    /// <summary>
    /// Asks the thumbnail cache for the source's picture at the parameters' position and marks,
    /// made from its compile interface.
    /// </summary>
    public virtual ICacheRequest GetImage(ICacheDataTarget target, ImageParameters parameters, ThumbnailRequestOptions options, object state)
    {
        // The request, with its position and marks, is handed unchanged to RequestThumbnail.
        return RequestThumbnail(target, parameters, options, state);
    }

    // Takes the waveform that the cache delivers at once.
    private class WavTarget : ICacheDataTarget
    {
        /// <summary>
        /// Set by either Create overload; it stays null when the cache passed a descriptor of
        /// another type.
        /// </summary>
        public WavCacheResult Result;

        public CacheItemCreationHints CreationHints
        {
            get { return default(CacheItemCreationHints); }
        }

        /// <summary>
        /// Every request is accepted.
        /// </summary>
        public bool NotifyNewRequest(ICacheRequest request)
        {
            return true;
        }

        /// <summary>
        /// Both overloads ignore the buffer itself and keep only a bufferDesc that is a
        /// WavCacheResult; for any other type they return false.
        /// </summary>
        public bool Create(ICacheRequest request, byte[] buffer, object bufferDesc)
        {
            Result = bufferDesc as WavCacheResult;
            return Result != null;
        }

        public bool Create(ICacheRequest request, IntPtr buffer, object bufferDesc)
        {
            Result = bufferDesc as WavCacheResult;
            return Result != null;
        }
    }

    #region ICategories, IRouting and IResolution (through the source object)

    /// <summary>
    /// The source's categories, from its object's IGetCategories; none when it offers that not.
    /// </summary>
    public virtual SourceCategories Categories
    {
        get
        {
            // The null check covers objects that do not offer the categories interface.
            rtiGetCategories categories = MasterObject().As<rtiGetCategories>(true);
            return categories == null ? SourceCategories.None : categories.GetCategories();
        }
    }

    public virtual Routings GetAllowedRoutings(SourceCategories categories)
    {
        rtiGetRouting routing = MasterObject().As<rtiGetRouting>(true);
        // The category flags are cast to the native enumeration; GetRoutings below does the same.
        return routing == null ? Routings.None : routing.GetAllowedRouting((eSourceCategory)categories);
    }

    public virtual Routings GetRoutings(SourceCategories categories)
    {
        rtiGetRouting routing = MasterObject().As<rtiGetRouting>(true);
        return routing == null ? Routings.None : routing.GetRouting((eSourceCategory)categories);
    }

    public virtual bool GetVideoSourceInfo(MTime position, out VideoSourceInfo info)
    {
        rtiGetResolution resolution = MasterObject().As<rtiGetResolution>(true);
        info = new VideoSourceInfo();
        // When the object has no resolution interface, info keeps its default value and the method
        // returns false.
        return resolution != null && resolution.GetVideoSourceInfo(position, out info);
    }

    public virtual bool GetAudioSourceInfo(MTime position, out Braveren.TaltaNia.AudioSourceInfo info)
    {
        rtiGetResolution resolution = MasterObject().As<rtiGetResolution>(true);
        info = new Braveren.TaltaNia.AudioSourceInfo();
        return resolution != null && resolution.GetAudioSourceInfo(position, out info);
    }

    /// <summary>
    /// The start of the media's range; Unassigned when the source reports none.
    /// </summary>
    public virtual MTime GetMediaStart()
    {
        rtiGetResolution resolution = MasterObject().As<rtiGetResolution>(true);
        MTime start = new MTime();
        MTime end = new MTime();
        // GetNonDefaultRange fills both ends, but only start is returned. GetMediaEnd repeats the
        // query, so GetWavInfo queries the range twice.
        return resolution != null && resolution.GetNonDefaultRange(ref start, ref end) ? start : MTime.Unassigned;
    }

    public virtual MTime GetMediaEnd()
    {
        rtiGetResolution resolution = MasterObject().As<rtiGetResolution>(true);
        MTime start = new MTime();
        MTime end = new MTime();
        return resolution != null && resolution.GetNonDefaultRange(ref start, ref end) ? end : MTime.Unassigned;
    }

    #endregion

    /// <summary>
    /// Return ImageParameterUsageFlags that should be exposed through the IImageSource.SupportedParameterUsages property.
    /// </summary>
    private static ImageParameterUsageFlags[] _parameterUsages = new ImageParameterUsageFlags[0];

    #region ISource members

    #region IImageSource members

    /// <summary>
    /// Always returns the same shared static array, which is empty.
    /// </summary>
    public virtual ImageParameterUsageFlags[] SupportedParameterUsages
    {
        get
        {
            return _parameterUsages;
        }
    }

    #endregion

    #endregion

    #region Data For PreRead Cache Item

    /// <summary>
    /// Set in the constructor and cleared when a change finds the object invalid or when the object
    /// is deleted.
    /// </summary>
    private rtiNGSource _rtiNGSource;
    private ICache _thumbnailCache;
  #endregion

    /// <summary>
    /// The factory registered for this proxy's interface: built when the object offers rtiNGSource.
    /// </summary>
    internal static void FactoryMethod(CFactoryArgs args)
    {
      // CreateProxy receives the lambda that builds the proxy from the master snapshot.
      CreateProxy<rtiNGSource>(args, master => new CISource(master));
    }
}
