/*
 * Drives the inline media preview of one browser item: a lazily created preview player model, plus
 * preview and scrubber views that it places into caller-supplied Decorator containers, and a play
 * button it shows or hides. Init stores the item and containers, and SetState then decides what is
 * shown and whether playback runs. The previewed object is handed to the model only when it is
 * first needed, tracked by _needSetClip. Model events are forwarded as IsPlaying and IsFullScreen
 * notifications, and a clip that finishes on its own is rewound to its start.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Media.Animation;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.Util
{
  /// <summary>
  /// Raises PropertyChanged only for IsPlaying and IsFullScreen, both forwarded from the preview
  /// model.
  /// </summary>
  public class DbObjectPreview : INotifyPropertyChanged
  {

    #region Properties

    public bool IsPlaying
    {
      get { return _previewModel != null && _previewModel.IsPlaying; }
    }

    public bool IsClipLoaded
    {
      get { return _previewModel != null && _previewModel.M_Player.IsAssetLoaded; }
    }

    public bool IsShowingAudioPreview { get; set; }

    /// <summary>
    /// Returns 0×0 for no item or a non-visual asset, and 200×200 when the player reports 0×0; a
    /// size with only one side at 0 is passed through unchanged.
    /// </summary>
    public Size OriginalSize
    {
      get
      {
        EnsurePreviewModelClip();

        if (_previewModel == null || PreviewedItem == null ||
            (PreviewedDbItem != null && !IsVisualAsset(PreviewedDbItem.Record)))
        {
          return new Size(0, 0);
        }
        else
        {
          Size originalSize = _previewModel.M_Player.OriginalSize;
          if (originalSize.Width == 0 && originalSize.Height == 0)
          {
            return new Size(200, 200);
          }
          return originalSize;
        }
      }
    }

    public double AspectRatio
    {
      get
      {
        EnsurePreviewModelClip();
        // Non-visual items report a neutral ratio of 1 instead of asking the player.
        if (PreviewedItem == null || (PreviewedDbItem != null && !IsVisualAsset(PreviewedDbItem.Record)))
        {
          return 1;
        }
        else
        {
          return _previewModel.M_Player.AspectRatio;
        }
      }
    }

    public IBasePlayerModel PlayerModel
    {
      // Accessing either model property creates the preview model if it does not exist yet.
      get { InitPreviewModel(); return _previewModel.M_Player; }
    }

    public ITransportModel TransportModel
    {
      get { InitPreviewModel(); return _previewModel.M_Transport; }
    }

    /// <summary>
    /// Only read when the model is created, so it has to be set before the first access that builds
    /// the model.
    /// </summary>
    bool _Force2D;
    public bool Force2D
    {
      get { return _Force2D; }
      set { _Force2D = value; }
    }


    #endregion Properties
    /// <summary>
    /// The IsShowingAudioPreview flag makes every record count as visual. Otherwise audio assets,
    /// and effect records without the Video flag, are not visual, and anything else is visual.
    /// </summary>
    bool IsVisualAsset(DbRecord record)
    {
      if (IsShowingAudioPreview)
      {
        return true;
      }

      if (record.AssetType == _audioAssetType)
      {
        return false;
      }

      // A sub-record is judged by its parent record's effect flags, not by its own.
      DbSubRecord subRecord = record as DbSubRecord;
      if (subRecord != null)
      {
        record = subRecord.SuperRecord;
      }

      DbFxRecord fxRecord = record as DbFxRecord;
      if (fxRecord != null && (fxRecord.TypeFlags & DbEffectTypeFlags.Video) == 0)
      {
        return false;
      }

      return true;
    }

    #region Construction

    public DbObjectPreview()
    {
      _audioAssetType = AssetDbHelper.GetTypeId("Audio");
    }

    /// <summary>
    /// Setting Inactive first hides and shuts down on the previously stored containers; only after
    /// that are the new item and containers stored.
    /// </summary>
    public void Init(object previewedItem, Decorator previewContainer, Decorator scrubberContainer, UIElement playButton)
    {
      SetState(State.Inactive);
      PreviewedItem = previewedItem;
      _previewContainer = previewContainer;
      _scrubberContainer = scrubberContainer;
      _playButton = playButton;
    }

    /// <summary>
    /// Unhooking the handler keeps a discarded model from raising events back into this object.
    /// </summary>
    void Shutdown()
    {
      if (_previewModel != null)
      {
        _previewModel.Stop();
        _previewModel.Shutdown();
        _previewModel.PropertyChanged -= OnPreviewModelPropertyChanged;
        _previewModel = null;
      }

      if (_previewView != null)
      {
        _previewView.Shutdown();
      }
      if (_scrubberView != null)
      {
        _scrubberView.Shutdown();
      }
      _previewView = null;
      _previewElement = null;
      _scrubberView = null;
      // Any model created later must receive the previewed item again.
      _needSetClip = true;
    }

    /// <summary>
    /// Each state sets visibility for the scrubber, play button and preview, and stops, rewinds or
    /// plays as needed.
    /// </summary>
    public void SetState(State state)
    {
      switch (state)
      {
      case State.Inactive:
        HideScrubber();
        HidePlayButton();
        HidePreview();
        Shutdown();
        break;

      case State.Hidden:
        HideScrubber();
        HidePlayButton();
        HidePreview();
        break;

      case State.ReadyReset:
        ResetToStart();
        ShowScrubber();
        ShowPlayButton();
        HidePreview();
        break;

      case State.ReadyShowPreview:
        Stop();
        ShowScrubber();
        ShowPlayButton();
        ShowPreview();
        break;

      case State.ShowPreviewOnly:
        Stop();
        HideScrubber();
        HidePlayButton();
        ShowPreview();
        break;

      case State.Playing:
        // Showing the scrubber and the preview creates the model if needed before Play runs; Play
        // does nothing while no model exists.
        ShowScrubber();
        HidePlayButton();
        ShowPreview();
        Play();
        break;

      case State.Scrubbing:
        Stop();
        ShowScrubber();
        HidePlayButton();
        ShowPreview();
        break;
      }

      _state = state;
    }

    #endregion Construction

    #region Internal Properties

    public object PreviewedItem
    {
      get { return _viewedObject; }
      // Changing the item clears the cached element and marks the clip for reloading; the view
      // itself is reused.
      set
      {
        _viewedObject = value;
        _needSetClip = true;
        _previewElement = null;
      }
    }

    IDbObject PreviewedDbItem
    {
      get { return (_viewedObject as IDbObject); }
    }

    IBaseClip PreviewedClipItem
    {
      get { return (_viewedObject as IBaseClip); }
    }

    IDocument PreviewedDocumentItem
    {
      get { return (_viewedObject as IDocument); }
    }

    #endregion Internal Properties

    #region Preview Display

    UIElement PreviewElement
    {
      get
      {
        EnsurePreviewModelClip();
        if (_previewElement == null)
        {
          // Non-visual items get a placeholder element, and any existing player view is shut down
          // instead of being kept.
          if (PreviewedItem == null || (PreviewedDbItem != null && !IsVisualAsset(PreviewedDbItem.Record)))
          {
            _previewElement = new StretchElement();
            if (_previewView != null)
            {
              _previewView.Shutdown();
              _previewView = null;
            }
          }
          else
          {
            if (_previewView == null)
            {
              _previewView = ModelViewManager.GetView(_previewModel, new MvViewHint(MvExpertLevel.Advanced, "Inlay"));
              _previewView.Initialize(default(MVCInfo));
            }
            _previewElement = _previewView.UIElement;
          }
        }
        return _previewElement;
      }
    }

    void EnsurePreviewModelClip()
    {
      if (!_needSetClip)
      {
        return;
      }

      InitPreviewModel();

      // Checks in order: a non-proxy database object, then a clip, then a document. A proxy
      // database record falls through to the clip check.
      if (PreviewedDbItem != null && ((PreviewedDbItem.Record.StatusFlags & DbRecordStatusFlags.eIsProxyRecord) == 0))
      {
        _previewModel.SetClip(PreviewedDbItem);
      }
      else if (PreviewedClipItem != null)
      {
        _previewModel.SetClip(PreviewedClipItem);
      }
      else if (PreviewedDocumentItem != null)
      {
        _previewModel.SetDocument(PreviewedDocumentItem);
      }

      _needSetClip = false;
    }

    public IPreviewMediaPlayerModel PreviewModel
    {
      get { InitPreviewModel(); return _previewModel; }
    }

    // ShowRuler: Show the ruler instead of the slider
    bool _ShowRuler;
    public bool ShowRuler
    {
      get { return _ShowRuler; }
      set { _ShowRuler = value; }
    }

    #endregion Preview Display

    #region Scrubber Display

    UIElement ScrubberElement
    {
      get
      {
        // The ruler-or-slider choice is made once, when the view is created; changing ShowRuler
        // afterwards has no effect until Shutdown clears the view.
        if (_scrubberView == null)
        {
          InitPreviewModel();
          if (ShowRuler)
          {
            _scrubberView = ModelViewManager.GetView(_previewModel.M_Transport, new MvViewHint(MvExpertLevel.Advanced, "TransportRuler"));
          }
          else
          {
            _scrubberView = ModelViewManager.GetView(_previewModel, new MvViewHint(MvExpertLevel.Advanced, "Slider"));
          }
          _scrubberView.Initialize(default(MVCInfo));
        }
        // Runs on every access, so the scrubber never takes keyboard focus.
        _scrubberView.UIElement.Focusable = false;
        return _scrubberView.UIElement;
      }
    }

    void InitPreviewModel()
    {
      if (_previewModel != null)
      {
        return;
      }

      _previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
      _previewModel.Initialize(default(MVCInfo));
      _previewModel.M_Player.EnableDoubleClick = true;
      _previewModel.M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Preview;
      if (_Force2D)
      {
        _previewModel.M_Player.PlaybackDisplayMode = PlaybackDisplayMode.PS_Stereo_Force2D;
      }
      _previewModel.PropertyChanged += OnPreviewModelPropertyChanged;
      // A newly created model holds no clip yet, so the item has to be pushed into it again.
      _needSetClip = true;
    }

    bool _IsSeek = false;
    void OnPreviewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "IsPlaying")
      {
        // If clip finished playing, back up to start position.
        if (!IsPlaying && _previewModel.IsPlayerAtEndPos && !_IsSeek)
        {
          _previewModel.Position = _previewModel.StartPos;
        }
        // If we are scrubbing while resetting the position to start clip is already playing and the player will not reset the position.
        // Then we should not turn dff the scrubbring state. Otherwise the clip posistion will stay at start clip.
        _IsSeek = false;
        OnPropertyChanged("IsPlaying");
      }
      else if (e.PropertyName == "OnSeek")
      {
        // Marks that a seek happened, which suppresses the next end-of-clip rewind.
        _IsSeek = true;
      }

      if (e.PropertyName == "IsFullScreen")
      {
        OnPropertyChanged("IsFullScreen");
      }
    }

    #endregion Scrubber Display

    #region Preview Controls

    void ShowScrubber()
    {
      if (_scrubberContainer != null)
      {
        _scrubberContainer.Child = ScrubberElement;
        _scrubberContainer.Visibility = Visibility.Visible;
      }
    }

    void HideScrubber()
    {
      if (_scrubberContainer != null)
      {
        _scrubberContainer.Child = null;
        _scrubberContainer.Visibility = Visibility.Collapsed;
      }
    }

    void ShowPlayButton()
    {
      if (_playButton != null)
      {
        _playButton.Visibility = Visibility.Visible;
        _playButton.Opacity = 1;
      }
    }

    void HidePlayButton()
    {
      if (_playButton != null)
      {
        // Hidden keeps the button's layout space, while the containers below use Collapsed and
        // give theirs up.
        _playButton.Visibility = Visibility.Hidden;
        _playButton.Opacity = 0;
      }
    }

    void ShowPreview()
    {
      if (_previewContainer != null)
      {
        _previewContainer.Child = PreviewElement;
        _previewContainer.Visibility = Visibility.Visible;
      }
    }

    void HidePreview()
    {
      if (_previewContainer != null)
      {
        _previewContainer.Child = null;
        _previewContainer.Visibility = Visibility.Collapsed;
      }
    }

    #endregion Preview Controls

    public bool IsFullScreen
    {
      get { InitPreviewModel(); return _previewModel.M_Player.IsFullScreen; }
      set
      {
        InitPreviewModel();
        _previewModel.M_Player.IsFullScreen = value;
      }
    }

    void Stop()
    {
      if (_previewModel == null)
      {
        return;
      }

      // Only a playing model is stopped.
      if (!_previewModel.IsPlaying)
      {
        return;
      }

      _previewModel.Stop();
    }

    void ResetToStart()
    {
      if (_previewModel == null)
      {
        return;
      }

      // Stops unconditionally, then moves the position back to StartPos.
      _previewModel.Stop();
      _previewModel.Position = _previewModel.StartPos;
    }

    void Play()
    {
      if (_previewModel == null)
      {
        return;
      }

      _previewModel.Play();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #region Member Variables

    public enum State
    {
      /// <summary>
      /// Default value of _state before the first SetState call.
      /// </summary>
      Uninitialized = 0,
      Inactive,
      Hidden,
      ReadyReset,
      ReadyShowPreview,
      ShowPreviewOnly,
      Playing,
      Scrubbing
    }

    IPreviewMediaPlayerModel _previewModel;
    IView _previewView;
    IView _scrubberView;
    object _viewedObject;

    State _state;
    Decorator _previewContainer;
    Decorator _scrubberContainer;
    UIElement _playButton;
    UIElement _previewElement;

    /// <summary>
    /// True whenever the model still has to receive the current item; cleared once
    /// EnsurePreviewModelClip has run.
    /// </summary>
    bool _needSetClip;
    uint _audioAssetType;

    #endregion Member Variables

  }
}
