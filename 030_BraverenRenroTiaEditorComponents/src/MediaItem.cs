/*
 * Wraps one library clip as a bindable list entry for the smart editors. On construction and on
 * every Refresh, SetProperies probes the clip for optional interfaces (soundstage variation,
 * categories, external media, metadata, image source) and derives from them the type flags, file
 * path, duration text, title, tooltip and author. Each setter raises PropertyChanged, including
 * for the computed properties that read through it, so bound views update together. The two
 * commands send preview and editor requests back to the owning SmartModel.
 * MediaItemEqualityComparer treats two items as equal when both their index and their clip id
 * match.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using System.IO;
using System.Xml;

namespace Braveren.RenroTia.EditorComponents.Smart
{
  /// <summary>
  /// This model presents movie clips and soundstage variations.
  /// Video clips and soundstage variations are playable. 
  /// Video clips and still images have an image source. So, they have a thumbnail.
  /// Video clips and still images and soundstage variations have a category. They can be filtered with it.
  /// </summary>
  public class MediaItem : Braveren.AppFramework.WPF.Model, IComparable
  {
    private const string _soundstageTitleDelimiter = " - ";

    /// <summary>
    /// The owning model: FrameRate reads its video settings and both commands act on it, so the
    /// displayed duration and every action depend on it being set.
    /// </summary>
    private SmartModel _smartModel;
    private IBaseClip _clip;
    private bool _isVideo;
    private bool _isPicture;
    private bool _isAudio;
    private uint _index;
    private string _fullFilePath;
    private string _title;
    private string _toolTip;
    private string _author;
    private double _duration;
    private string _durationStr;
    private IImageSource _imgSource;
    /// <summary>
    /// Holds the commonClip metadata XML captured on each SetProperies pass; GetMetaData parses it
    /// again on every call, and it stays empty when there is no media object or no metadata
    /// interface.
    /// </summary>
    private string _metaDataXml = string.Empty;
    /// <summary>
    /// Turns seconds into the duration text in SetDuration, with the frame rate passed as the
    /// converter parameter.
    /// </summary>
    private readonly ValueConverterSecondsToTime s_t_conv = new ValueConverterSecondsToTime();
    private readonly char[] _delimiters = { '\r', '\n' };

    public MediaItem(SmartModel model, IBaseClip clip, uint index)
    {
      // Every property first gets a neutral default, so any value SetProperies cannot derive from
      // the clip, for example when it has no categories interface, stays empty, false or null.
      FullFilePath = string.Empty;
      IsAudio = false;
      IsPicture = false;
      IsVideo = false;
      ToolTip = string.Empty;
      Title = string.Empty;
      Author = string.Empty;
      Duration = 0;
      DurationStr = string.Empty;
      ImgSource = null;
      MediaObject = null;
      SoundstageVariation = null;

      // Clip must be assigned before SetProperies runs, because every step of that method reads
      // it.
      SmartModel = model;
      Clip = clip;
      Index = index;

      SetProperies();

      ShowPreviewCommand = new ModelCommand(ExecuteShowPreviewCommand, CanShowPreviewCommand);
      OpenEditorCommand = new ModelCommand(ExecuteOpenEditorCommand, CanOpenEditorCommand);
    }

    /// <summary>
    /// It has the same clip as SmartModel's Video model and Audio model. 
    /// It was made to be able to match it in the SmartModel.SelectAndPlayClip() method.
    /// </summary>
    public SmartModel SmartModel
    {
      get
      {
        return _smartModel;
      }
      private set
      {
        _smartModel = value;
        OnPropertyChanged("SmartModel");
      }
    }

    public IBaseClip Clip
    {
      get
      {
        return _clip;
      }
      private set
      {
        // Besides Clip itself, this notifies the values that are read through it (ClipId,
        // Position, MarkIn, MarkOut), since those have no setters of their own.
        _clip = value;
        OnPropertyChanged("Clip");
        OnPropertyChanged("ClipId");
        OnPropertyChanged("Position");
        OnPropertyChanged("MarkIn");
        OnPropertyChanged("MarkOut");
      }
    }

    public ID ClipId
    {
      get
      {
        return Clip.ObjectId;
      }
    }

    public bool IsVideo
    {
      get
      {
        return _isVideo;
      }
      private set
      {
        if (_isVideo != value)
        {
          _isVideo = value;
          OnPropertyChanged("IsVideo");
        }
      }
    }

    public bool IsPicture
    {
      get
      {
        return _isPicture;
      }
      private set
      {
        if (_isPicture != value)
        {
          _isPicture = value;
          OnPropertyChanged("IsPicture");
        }
      }
    }

    public bool IsAudio
    {
      get
      {
        return _isAudio;
      }
      private set
      {
        if (_isAudio != value)
        {
          _isAudio = value;
          OnPropertyChanged("IsAudio");
        }
      }
    }

    public uint Index
    {
      get
      {
        return _index;
      }
      private set
      {
        if (_index != value)
        {
          _index = value;
          OnPropertyChanged("Index");
          // Number is the one-based form of Index, so it is notified here as well; index 0 is
          // shown as 1.
          OnPropertyChanged("Number");
        }
      }
    }

    public uint Number
    {
      get
      {
        return Index + 1;
      }
    }

    public string FullFilePath
    {
      get
      {
        return _fullFilePath;
      }
      private set
      {
        _fullFilePath = value;
        OnPropertyChanged("FullFilePath");
        // FilePath and FileNameExtension are computed from this path, so they are re-notified with
        // it.
        OnPropertyChanged("FilePath");
        OnPropertyChanged("FileNameExtension");
      }
    }

    public string FilePath
    {
      get
      {
        // Yields only the file-name part, e.g. "C:\media\clip.mov" gives "clip.mov"; SetTitle
        // falls back to this value.
        return Path.GetFileName(FullFilePath);
      }
    }

    public string FileNameExtension
    {
      get
      {
        // Takes the text after the last dot and upper-cases it: "holiday.final.mov" gives "MOV",
        // and a path with no dot gives an empty string.
        var idx = FullFilePath.LastIndexOf('.');
        var ext = idx >= 0 ? FullFilePath.Substring(idx + 1).ToUpper() : "";
        return ext;
      }
    }

    public string Title
    {
      get
      {
        return _title;
      }
      private set
      {
        _title = value;
        OnPropertyChanged("Title");
      }
    }

    public string ToolTip
    {
      get
      {
        return _toolTip;
      }
      private set
      {
        _toolTip = value;
        OnPropertyChanged("ToolTip");
      }
    }

    public string Author
    {
      get
      {
        return _author;
      }
      private set
      {
        _author = value;
        OnPropertyChanged("Author");
      }
    }

    public double Duration
    {
      get
      {
        return _duration;
      }
      private set
      {
        _duration = value;
        OnPropertyChanged("Duration");
      }
    }

    public string DurationStr
    {
      get
      {
        return _durationStr;
      }
      private set
      {
        _durationStr = value;
        OnPropertyChanged("DurationStr");
      }
    }

    public IImageSource ImgSource
    {
      get
      {
        return _imgSource;
      }
      private set
      {
        _imgSource = value;
        OnPropertyChanged("ImgSource");
        OnPropertyChanged("Position");
        OnPropertyChanged("MarkIn");
        OnPropertyChanged("MarkOut");
      }
    }

    public MTime Position
    {
      get
      {
        return MarkIn;
      }
    }

    public MTime MarkIn
    {
      get
      {
        // Pictures have no timeline range, so both marks are zero for them; every other clip
        // reports its own in and out points.
        return !IsPicture ? Clip.ClipIn : MTime.Zero;
      }
    }

    public MTime MarkOut
    {
      get
      {
        return !IsPicture ? Clip.ClipOut : MTime.Zero;
      }
    }

    private ISoundstageVariation SoundstageVariation
    {
      get;
      set;
    }

    private IMediaObject MediaObject
    {
      get;
      set;
    }

    public void Refresh(IEnumerable<ObjectChangedInfo> changedInfos, ViewChangeStates changeState)
    {
      SetProperies();
    }

    private void SetProperies()
    {
      // The order matters: SetMediaObject needs IsAudio from SetCategories, SetFullFilePath needs
      // the media object, SetTitle needs the file path, SetToolTip needs the title, duration text
      // and IsPicture, and the metadata read needs the media object.
      SetSoundstageVariation();
      SetCategories();
      SetMediaObject();
      SetFullFilePath();
      SetDuration();
      SetTitle();
      SetToolTip();

      _metaDataXml = GetMetaDataXml();
      Author = GetMetaData("Author");

      if (Clip != null)
      {
        ImgSource = Clip.As<IImageSource>();
      }
    }

    /// <summary>
    /// This method tries to cast Clip to ISoundstageVariation interface in order to work with soundstage.
    /// </summary>
    private void SetSoundstageVariation()
    {
      if (Clip != null)
      {
        SoundstageVariation = Clip.As<ISoundstageVariation>();
      }
    }

    private void SetCategories()
    {
      if (Clip == null)
      {
        return;
      }

      ICategories categories = Clip.As<ICategories>();
      if (categories == null)
        return;

      // This is an exact comparison, so categories that combine audio with another flag do not
      // count as audio. IsAudio is reassigned on every pass.
      IsAudio = categories.Categories == SourceCategories.Audio;

      // Without the video flag, neither IsPicture nor IsVideo is set.
      if ((categories.Categories & SourceCategories.Video) == 0)
        return;

      // An infinite clip duration marks a still image, and a finite one marks a video.
      if (Clip.ClipDuration.IsInfinity)
      {
        IsPicture = true;
      }
      else
      {
        IsVideo = true;
      }
    }

    private void SetMediaObject()
    {
      if (Clip == null)
      {
        return;
      }

      IMediaExtern externalMedia = Clip.As<IMediaExtern>();
      if (externalMedia == null)
        return;

      // IsAudio decides whether the audio or the video media object is requested.
      MediaObject = externalMedia.GetMediaObject(IsAudio ? SourceCategories.Audio : SourceCategories.Video);
      if (MediaObject != null)
      {
        MediaObject.IsLocked(true);
      }
    }

    private void SetFullFilePath()
    {
      if (MediaObject == null)
      {
        return;
      }

      FullFilePath = MediaObject.TargetPath;
    }

    private void SetDuration()
    {
      MTime duration = (MTime)0;

      // A soundstage variation uses its own default duration. Otherwise a finite clip duration is
      // used as it is, and an infinite one takes the project's default stills duration, but only
      // for pictures. Any other case stays at zero.
      if (SoundstageVariation == null)
      {
        if (!Clip.ClipDuration.IsInfinity)
        {
          duration = Clip.ClipDuration;
        }
        else
        {
          if (IsPicture)
          {
            var projectSettingsModel = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            if (projectSettingsModel != null)
            {
              duration = new MTime(projectSettingsModel.DefaultStillsDuration);
            }
          }
        }
      }
      else
      {
        duration = SoundstageVariation.DefaultDuration;
      }

      // Duration keeps the unaligned value; only the display string below uses the frame-adjusted
      // one.
      Duration = duration;

      if (!Double.IsNaN(FrameRate) && FrameRate > 0)
      {
        // If the aligned value falls below the raw one, one frame is added, so the text never
        // shows less than the raw duration. For example, at 25 fps a frame lasts 0.04 s; if 1.01 s
        // aligns to 1.00 s, then 1.04 s is shown.
        MTime calcDuration = new MTime(duration).Align(1/FrameRate);
        duration = calcDuration < duration ? calcDuration + (MTime)(1 / FrameRate) : calcDuration;
      }          

      DurationStr = s_t_conv.Convert(duration.Seconds, typeof(string), FrameRate, null) as string;
    }

    private void SetTitle()
    {
      Title = (SoundstageVariation != null) ? SoundstageVariation.Name : FilePath;
    }

    private void SetToolTip()
    {
      if (Clip == null)
      {
        return;
      }

      // Pictures and infinite durations show only the title; anything else gets the title, two
      // spaces and the duration text.
      if (IsPicture || Double.IsInfinity(Duration))
      {
        ToolTip = Title;
      }
      else
      {
        ToolTip = Title + "  " + DurationStr;
      }
    }

    private string GetMetaDataXml()
    {
      if (MediaObject != null)
      {
        IMediaMetaData metaData = MediaObject.As<IMediaMetaData>();
        if (metaData != null)
        {
          return metaData.GetInfo(MediaMetaDataCategory.commonClip);
        }
      }

      return string.Empty;
    }

    private string GetMetaData(string attributeName)
    {
      if (!string.IsNullOrEmpty(_metaDataXml))
      {
        XmlDocument metaDataDocument = new XmlDocument();
        // With no resolver, external entities or DTDs referenced by the metadata are not fetched
        // while loading.
        metaDataDocument.XmlResolver = null;
        XmlNode metaDataNode;

        // A parse error is only traced and not rethrown, so malformed metadata does not abort
        // SetProperies.
        try
        {
          metaDataDocument.LoadXml(_metaDataXml);
        }
        catch (XmlException e)
        {
          DebugLog.Trace(DebugUser.Af.Default.Error, string.Format("Exception occurred while parsing MediaItem metadata:\n{0}", e.Message));
        }

        // Looks for a Meta element directly under the root, whatever the root is called. For
        // example, <Info><Meta Author="X"/></Info> yields "X" for "Author"; if the element or
        // attribute is missing, an empty string is returned.
        metaDataNode = metaDataDocument.SelectSingleNode("/*/Meta");
        if (metaDataNode != null && metaDataNode.Attributes != null && metaDataNode.Attributes[attributeName] != null)
        {
          return metaDataNode.Attributes[attributeName].Value;
        }
      }

      return string.Empty;
    }

    private double FrameRate
    {
        get
      {
        if (SmartModel == null)
        {
          return 0;
        }

        MTime frameLength = SmartModel.VideoSettings.FrameLength;
        // An unassigned, infinite or zero frame length in the model's video settings falls back to
        // the project's default video format. If no project settings are available, 0 is returned.
        if (!frameLength.IsAssigned || frameLength.IsInfinity || frameLength.Seconds == 0)
        {
          var projectSettingsModel = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
          if (projectSettingsModel == null)
          {
            return 0;
          }

          frameLength = projectSettingsModel.DefaultVideoFormat.FrameLength;
        }

        if (frameLength.Seconds > 0)
        {
          // Frame rate is the reciprocal of the frame length: 0.04 s gives 25 frames per second.
          return 1 / frameLength.Seconds; 
        }
        else
        {
          return 0;
        }
      }
    }

    public int CompareTo(object obj)
    {
      // Ordering is by Index alone; a null or non-MediaItem argument throws ArgumentException.
      MediaItem compareObj = obj as MediaItem;
      if (compareObj == null)
        throw new ArgumentException();

      if (Index < compareObj.Index)
      {
        return -1;
      }

      if (Index > compareObj.Index)
      {
        return 1;
      }

      return 0;
    }

    public ModelCommand ShowPreviewCommand
    {
      get; private set;
    }

    public ModelCommand OpenEditorCommand
    {
      get; private set;
    }

    protected virtual void ExecuteShowPreviewCommand(object parameter)
    {
      // Both selections are cleared first, so that afterwards only this item is selected, in the
      // audio or the video list according to IsAudio.
      SmartModel.SelectedAudioItems.Clear();
      SmartModel.SelectedVideoItems.Clear();

      if (IsAudio)
      {
        SmartModel.SelectionAudioModel.AddItem(Index);
      }
      else
      {
        SmartModel.SelectionVideoModel.AddItem(Index);
      }

      // The preview action is issued only after the selection has been updated.
      SmartModel.ExecBarToolAction(OutAction.PreviewClip, Clip);
    }

    protected virtual bool CanShowPreviewCommand(object parameter)
    {
      return true;
    }

    protected virtual void ExecuteOpenEditorCommand(object parameter)
    {
      // Only the audio/video flag is passed; the model decides which source to edit.
      SmartModel.TryToEditMediaSource(IsAudio);
    }

    protected virtual bool CanOpenEditorCommand(object parameter)
    {
      return true;
    }
  }

  /// <summary>
  /// Two items are equal when their Index and their ClipId both match. The hash XORs the same two
  /// values, so equal items hash alike. Equals goes through CompareTo, so y must be a MediaItem.
  /// </summary>
  public class MediaItemEqualityComparer : IEqualityComparer<MediaItem>
  {
    public bool Equals(MediaItem x, MediaItem y)
    {
      return x.CompareTo(y) == 0 && x.ClipId == y.ClipId;
    }

    public int GetHashCode(MediaItem obj)
    {
      return obj.Index.GetHashCode() ^ obj.ClipId.GetHashCode();
    }
  }
}
