/*
 * Plays the current theme's demo file in an embedded player and shows a still image from that file
 * while it isn't playing. SetState drives three transitions: Inactive hides the player and
 * releases it, ReadyReset stops and rewinds it, and Playing shows it and starts playback. The
 * player model and its view are created lazily by PreviewElement from SmartModel.DemoPath. Opening
 * loads the still image and subscribes to the model. A later ThemeCurrentIndex change reloads the
 * image and resets playback.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Smart;
using Braveren.RenroTia.EditorComponents.Smart.Controls;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
  /// <summary>
  /// The control, which allow demo playing.
  /// </summary>
  public partial class DemoPreviewControl : UserControl, IToolObserver
  {
    /// <summary>
    /// Intermediate state of the control.
    /// </summary>
    public enum State
    {
	/// <summary>
      /// Undefined.
      /// </summary>
      Uninitialized,

      /// <summary>
      /// No demo playing is in progress.
      /// </summary>
      Inactive,

      /// <summary>
      /// Ready to play from start.
      /// </summary>
      ReadyReset,

      /// <summary>
      /// Playing is in progress.
      /// </summary>
      Playing};

    private IPreviewMediaPlayerModel _previewModel;
    private IView _previewView;
    /// <summary>
    /// Starts as Uninitialized, the enum's default value.
    /// </summary>
    private State _state;

    private IMediaImportAccess _mediaImportAccess;

    public DemoPreviewControl()
    {
      InitializeComponent();

      _mediaImportAccess = Braveren.AppFramework.PublicInterface.Get<IMediaImportAccess>();
    }
    
    private SmartModel SmartModel
    {
      get
      {
        if (DataContext != null)
        {
          return DataContext as SmartModel;
        }
        return null;
      }
    }

    /// <summary>
    /// A request for the current state does nothing. Playing nests a call to Inactive through
    /// ShowPreview. Going from ReadyReset to Playing first hides and shuts down the old player and
    /// sets Inactive. It then builds a new player for the current DemoPath, plays it, and finally
    /// records Playing.
    /// </summary>
    private void SetState(State state)
    {
	if (_state == state)
        {
          // same state, no change
          return;
        }
        switch (state)
        {
          case State.Inactive:
            HidePreview();
            Shutdown();
            break;
          case State.ReadyReset:
            ResetToStart();
            HidePreview();
            break;
          case State.Playing:
            ShowPreview();
            Play();
            break;
        }
        _state = state;
    }

    private void Play()
    {
    	if (_previewModel == null )
        {
          return;
        }
        _previewModel.Play();
        demoImage.Visibility = Visibility.Collapsed;
        playButton.Visibility = Visibility.Collapsed;
        stopButton.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Stops playback, moves the transport back to MTime.Zero and shows the still image and the
    /// play button again. It does nothing when there is no player.
    /// </summary>
    private void ResetToStart()
    {
    	if (_previewModel == null)
    	{
    	  return;
    	}
        _previewModel.Stop();
        _previewModel.M_Transport.Position = MTime.Zero;
        demoImage.Visibility = Visibility.Visible;
        playButton.Visibility = Visibility.Visible;
        stopButton.Visibility = Visibility.Collapsed;
    }

    private void Stop()
    {
    	if (_previewModel == null)
        {
          return;
        }	
        _previewModel.Stop();
    }

    /// <summary>
    /// Delete player, released itselft from the native resource.
    /// </summary>
    private void Shutdown()
    {
      // Exceptions from the player's shutdown are swallowed, and the model and view references are
      // dropped in every case, so the next PreviewElement access builds a new player.
      if (_previewModel != null)
      {
        try
        {
          _previewModel.Shutdown();
        }
        catch (System.Exception)
        {
          // dispose at the current stage is ok to work
        }

        _previewModel = null;
      }
      _previewView = null;
    }

    /// <summary>
    /// Preview UIElement is created on demand, it would be better to create 
    /// it at the first needing.
    /// </summary>
    private UIElement PreviewElement
    {
      // Any failure while building the player returns null, so previewHolder gets no child. A
      // model created before the failure stays in _previewModel and is reused by InitPreviewModel.
      get
      {
          if (_previewView == null)
          {
              try
              {
                  InitPreviewModel();
                  _previewModel.SetFile(SmartModel.DemoPath);
                  _previewView = ModelViewManager.GetView(_previewModel,
      new MvViewHint(MvExpertLevel.Advanced, "Inlay"));
                  _previewView.Initialize(new MVCInfo());
              }
              catch
              {
                  return null;
              }
          }

          return _previewView.UIElement;
      }
    }

    /// <summary>
    /// An existing model is kept, so repeated calls create at most one player until Shutdown clears
    /// it.
    /// </summary>
    private void InitPreviewModel()
    {
        if (_previewModel != null)
        {
            return;
        }
        _previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();

        _previewModel.M_Player.EnableDoubleClick = true;
        _previewModel.Initialize(new MVCInfo());

    }

    private void ShowPreview()
    {
      // Releases any earlier player before a new one is requested below.
      SetState(State.Inactive);

      this.previewHolder.Child = PreviewElement;
      this.previewHolder.Visibility = Visibility.Visible;
    }

    private void HidePreview()
    {
      this.previewHolder.Child = null;
      this.previewHolder.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// The buttons are switched here as well as in Play, so they change even when no player could
    /// be created.
    /// </summary>
    private void PlayButton_Click(object sender, RoutedEventArgs e)
    {
      playButton.Visibility = Visibility.Collapsed;
      stopButton.Visibility = Visibility.Visible;

      SetState(State.Playing);
    }

    private void StopButton_Click(object sender, RoutedEventArgs e)
    {
      playButton.Visibility = Visibility.Visible;
      stopButton.Visibility = Visibility.Collapsed;

      SetState(State.ReadyReset);
    }

    private void OnUserControl_Unloaded(object sender, RoutedEventArgs e)
    {
      // Unloading the control releases the player.
      SetState(State.Inactive);
    }

    private void ReloadDemoImage()
    {
    	// Without a demo path, the current state and image are left as they are.
    	if (SmartModel.DemoPath == null )
        {
          return;
        }

        // Stops any playback and hides the player before the new image is shown.
        SetState(State.ReadyReset);

        IMediaObject mediaObject = _mediaImportAccess.GetMediaObjectForFile( SmartModel.DemoPath );

        if ( mediaObject != null )
        {
          IImageSource imageSource =  mediaObject.As<IImageSource>();
          demoImage.SourceObject = imageSource;
        }
        else
        {
          // When no media object is found for the path, the still image is cleared and an error is
          // logged.
          Dbg.Write(DbgLevel.Error, "DemoPreviewControl.ReloadDemoImage", "Thubnails generation error for " + SmartModel.DemoPath);
          demoImage.SourceObject = null;
        }
    }

    private void SmartModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "ThemeCurrentIndex")
      {
        ReloadDemoImage();
      }
    }
    #region IToolObserver Members

    public void Opening()
    {
      ReloadDemoImage();
      SmartModel.PropertyChanged += new PropertyChangedEventHandler(SmartModel_PropertyChanged);
    }

    /// <summary>
    /// Removes the handler added in Opening. The two delegates compare equal, so the removal works.
    /// </summary>
    public void Closing()
    {
      SmartModel.PropertyChanged -= new PropertyChangedEventHandler(SmartModel_PropertyChanged);
    }

    #endregion
  }
}
