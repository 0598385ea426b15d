using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    /// <summary>
    /// Interaction logic for PreviewWindow.xaml
    /// </summary>
    public partial class PreviewWindow : Braveren.RenroTia.EditorComponents.Util.CustomWindowBase
    {
        /// <summary>
        /// Raised from play validation when playback is refused because parameters changed or a
        /// transformation is running; it is raised with null event arguments.
        /// </summary>
        public event EventHandler           InputReloadNeed;

        #region Members

        public static readonly DependencyProperty   PreviewModelProperty = DependencyProperty.Register("PreviewModel", 
                                                                                                        typeof(Braveren.RenroTia.Api.IPreviewMediaPlayerModel), 
                                                                                                        typeof(Braveren.RenroTia.EditorComponents.Smart.Controls.PreviewWindow), 
                                                                                                        new UIPropertyMetadata(null));
        /// <summary>
        /// A field holding the singleton command.
        /// </summary>
        public static RoutedCommand FullScreenCmd = new RoutedCommand();

        private SmartDocumetState                   _smartDocumetState;
        private IView                               _previewView;
        private IView                               _scrubberView;
        private IView                               _transportView;

        /// <summary>
        /// Gets or sets the IPreviewModel.
        /// </summary>
        /// <value>The IViewModel.</value>
        public IPreviewMediaPlayerModel PreviewModel
        {
            get { return (IPreviewMediaPlayerModel) GetValue(PreviewModelProperty); }
            set { SetValue(PreviewModelProperty, value); }
        }

        /// <summary>
        /// Gets the open state of a preview document.
        /// </summary>
        private bool IsDocumentLoaded => 
            PreviewModel.M_Player.CurrentClip != null;        

        /// <summary>
        /// Gets the currently loaded IPlayer.
        /// </summary>
        /// <value>The player.</value>
        private Braveren.TaltaNia.IPlayer Player => 
            PreviewModel == null || PreviewModel.M_Player == null ? null : PreviewModel.M_Player.Player;

        #endregion

        #region Public Functions

        /// <summary>
        /// Loads a playable data object, a timeline or an external file.
        /// </summary>
        /// <param name="data">A playable data object.</param>
        /// <param name="isNotifyBackgroundRendering">Enable/disable message from player that there is background render.</param>
        public bool LoadPlayableData(object data, bool isNotifyBackgroundRendering)
        {
            // Load runs InitializeComponent and builds the views, so it must succeed before the
            // window can be shown.
            if (!Load(data, isNotifyBackgroundRendering))
            {
                return false;
            }
            return ShowPlayer();
        }

        /// <summary>
        /// Page is loaded and ready to go.
        /// Inform the player to play the current audio.
        /// </summary>
        public bool ShowAndPlay()
        {
            if (!ShowPlayer())
            {
                return false;
            }

            return StartPlayer();
        }

        /// <summary>
        /// Inform the player about background rendering interruption.
        /// </summary>
        public void CancelBackgroundRendering()
        {
            // Cancel always leaves the state NotReady, so later play attempts are refused by
            // OnPlayValidation until a new state is set.
            UpdatePreview(TransformationResult.Cancel, SmartDocumetState.NotReady);
        }

        /// <summary>
        /// Starts the player.
        /// </summary>
        public bool StartPlayer()
        {
            // Throws if PreviewModel is null; call only after a successful load.
            if (!PreviewModel.IsAssetLoaded)
            {
                return false;
            }
            PreviewModel.Play();
            return true;
        }

        /// <summary>
        /// Stops the player.
        /// </summary>
        public void StopPlayer()
        {
            // Each reference is checked because this also runs from the Dispatcher callback and
            // from UpdatePreview, where the model may be only partly set up.
            if (PreviewModel != null && PreviewModel.M_Transport != null && PreviewModel.M_Transport.Player != null && PreviewModel.IsAssetLoaded)
            {
                PreviewModel.Stop();
            }
        }

        /// <summary>
        /// Set smart documet state.
        /// </summary>
        public void SeSmartDocumetState(SmartDocumetState smartDocumetState)
        {
            _smartDocumetState = smartDocumetState;

            // Before initialization the named elements do not exist yet, so only the state is
            // stored; it is applied on the next UpdatePreview.
            if (!IsInitialized)
            {
                return;
            }
            UpdatePreview();
        }

        /// <summary>
        /// Update preview.
        /// </summary>
        /// <param name="transformationResult">The result of the transformation.</param>
        /// <param name="smartDocumetState">The State of the document.</param>
        public void UpdatePreview(TransformationResult transformationResult, SmartDocumetState smartDocumetState)
        {
            _smartDocumetState = smartDocumetState;

            // Only Success takes the stored state as given; any other result overrides it with NotReady
            // just below.
            if (transformationResult == TransformationResult.Success)
            {
                UpdatePreview();
                return;
            }

            _smartDocumetState = SmartDocumetState.NotReady;

            // Invoke is synchronous at Render priority, so the text and controls are updated
            // before this method returns, even when called from another thread.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new ThreadStart(() =>
            {
                StopPlayer();
                if (transformationResult == TransformationResult.Cancel)
                {
                    SetSimplePreviewText(LocalizationTools.LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Controls.PreviewWindow.PreviewGrid.Text03"));
                }
                else if (transformationResult == TransformationResult.Error)
                {
                    SetSimplePreviewText(LocalizationTools.LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Controls.PreviewWindow.PreviewGrid.Text04"));
                }
                // Controls are re-enabled after a failure so the user can scrub or start a new
                // attempt.
                EnablePlayerControls(true);
            }));
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Loads a playable data object, a timeline or an external file.
        /// </summary>
        /// <param name="obj">The object to be played back, either a IDocument or a string with a file path</param>
        /// <param name="isNotifyBackgroundRendering">Enable/disable message from player that there is background render.</param>
        private bool Load(object obj, bool isNotifyBackgroundRendering)
        {
            // InitializeComponent is called on every load, so the named elements are recreated
            // each time Load runs.
            InitializeComponent();
            
            // If there is no model assigned to this instance, view only the button
            bool isModelControlsCreated = true;

            // The model and its views are created only on the first load; later loads reuse them
            // and only swap the content.
            if (PreviewModel == null)
            {
                PreviewModel = AppFramework.ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
                PreviewModel.Initialize(new MVCInfo());

                // If we have no model, we will soon to assign one which should be displayed...
                isModelControlsCreated = false;

                if (isNotifyBackgroundRendering)
                {
                    // Requested before any content is set so the player reports background
                    // rendering from the start.
                    PreviewModel.M_Player.PlaybackQualityMode = Braveren.TaltaNia.PlaybackQuality.PQ_EditRender;
                }
            }

            // A uint is treated as a document id; the id is resolved through the document manager.
            if (obj is uint)
            {
                var document = GetTimelineDocument((uint) obj);
                if (document == null)
                {
                    return false;
                }
                PreviewModel.SetDocument(document);
            }
            else if (obj is string)
            {
                var file = obj as string;
                // Only the empty string is rejected; a path that does not exist is passed on to
                // the model.
                if (file.Equals(string.Empty))
                {
                    return false;
                }
                PreviewModel.SetFile(file);
            }
            else if (obj is Braveren.TaltaNia.IBaseClip)
            {
                var clip = obj as Braveren.TaltaNia.IBaseClip;
                // Unreachable after the type test, since an as cast on an object that passed is
                // never null.
                if (clip == null)
                {
                    return false;
                }
                PreviewModel.SetClip(clip);
            }

            // Runs only when the model was just created, so event handlers and views are attached
            // once and not duplicated on reload.
            if (!isModelControlsCreated)
            {
                PreviewModel.M_Player.EnableDoubleClick = true;

                PreviewModel.M_Transport.PlayValidation += OnPlayValidation;
                _previewView = ModelViewManager.GetView(PreviewModel, new MvViewHint(MvExpertLevel.Professional, "Inlay"));
                _previewView.Initialize(new MVCInfo());
                
                if (PreviewModel.M_Player != null)
                {
                    // Unregister before register so a name left from an earlier window does not
                    // block the new registration.
                    TAUManager.UnregisterObject("SmartPreviewPlayer");
                    TAUManager.RegisterObject("SmartPreviewPlayer", PreviewModel.M_Player);
                }
                playerBorder.Child = _previewView.UIElement;

                _scrubberView = new SmartTransportRulerView();
                _scrubberView.Model = PreviewModel.M_Transport;
                _scrubberView.Initialize(new MVCInfo());

                scrubberBorder.Child = _scrubberView.UIElement;

                _transportView = ModelViewManager.GetView(PreviewModel.M_Transport, new MvViewHint(MvExpertLevel.Professional, "TransportControls"));
                // Transcode is added to the element set only when the NLETiming feature is
                // enabled; without the pixie handler the default elements stay.
                if(_transportView is ITransportView)
                {
                    var pixieHandler = AppFramework.PublicInterface.Get<ElromexTools.IPixieHandler>();
                    var transportView= _transportView as ITransportView;
                    if(pixieHandler != null && transportView != null)
                    {
                        if (pixieHandler.IsFeatureEnabled(ElromexTools.PixieFeatureenum.PXF_NLETiming))
                        {
                            transportView.Elements = TransportElements.ShowTimeDisplay | TransportElements.TimecodeMode | TransportElements.JogShuttle | TransportElements.Range;
                        }
                        else
                        {
                            transportView.Elements = TransportElements.ShowTimeDisplay | TransportElements.JogShuttle | TransportElements.Range;                            
                        }
                    }
                }
                _transportView.Initialize(new MVCInfo());

                transportGrid.Children.Add(_transportView.UIElement);
            }

            // A load is reported as failed when the transport has no player, even though the
            // content was already set.
            if (PreviewModel.M_Transport == null || PreviewModel.M_Transport.Player == null)
            {
                return false;
            }
            // Stop and rewind to the player start so each load begins at the start and shows the
            // model's mark range.
            PreviewModel.Stop();
            PreviewModel.M_Transport.MarkIn = PreviewModel.MarkIn;
            PreviewModel.M_Transport.MarkOut = PreviewModel.MarkOut;
            PreviewModel.M_Transport.Position = PreviewModel.M_Transport.Player.Start;

            return true;
        }

        /// <summary>
        /// Get a timeline document.
        /// </summary>
        /// <param name="docId">The document id.</param>
        /// <returns></returns>
        private Braveren.TaltaNia.IDocument GetTimelineDocument(uint docId)
        {
            var documentManager = AppFramework.PublicInterface.Get<Braveren.TaltaNia.IDocumentManager>();
            var document = documentManager.GetDocument(docId);
            if (document == null)
            {
                return null;
            }
            // The document is accepted only when its root object is a sequence; other documents
            // yield null.
            Braveren.TaltaNia.ISequence sequence = document.GetObject(document.RootObjectId).As<Braveren.TaltaNia.ISequence>();
            if (sequence == null)
            {
                return null;
            }
            return document;
        }

        /// <summary>
        /// Show the player.
        /// </summary>
        /// <returns></returns>
        private bool ShowPlayer()
        {
            if (!PreviewModel.IsAssetLoaded)
            {
                return false;
            }

            // Owning the main window keeps the preview above it and closes it along with the main
            // window.
            Owner = Application.Current.MainWindow;
            SetWindowPosition(this);

            if (!IsDocumentLoaded)
            {
                // When a file is played rather than a clip, no status overlay applies, so it is
                // hidden.
                PreviewTextBorder.Visibility = Visibility.Hidden;
            }

            Show();
            return true;
        }

        /// <summary>
        /// Raised before playing. Used to cancel backgound rendering.
        /// </summary>
        /// <param name="isPlayingValid"><b>true</b> to indicate that the player should play.</param>
        private void OnPlayValidation(ref bool isPlayingValid)
        {
            // File and timeline previews skip validation; only loaded clips are held back by the
            // document state.
            if (!IsDocumentLoaded)
            {
                return;
            }

            switch (_smartDocumetState)
            {
                case SmartDocumetState.NotReady:
                    {
                        // Playback is refused while NotReady without reloading, since there is
                        // nothing new to produce.
                        isPlayingValid = false;
                    }
                    break;
                case SmartDocumetState.ParametersChanged:
                case SmartDocumetState.Transforming:
                    {
                        // Shows the pending status and asks listeners to rebuild the input before
                        // playback can start.
                        UpdatePreview();
                        if(InputReloadNeed != null)
                        {
                            InputReloadNeed(this, null);
                        }
                        isPlayingValid = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Handled the closing message.
        /// </summary>
        /// <param name="sender">The object calling the event.</param>
        /// <param name="e">The even arguments.</param>
        private void OnClosing(object sender, EventArgs e)
        {
            if (PreviewModel.M_Transport != null)
            {
                // Detach first so a late validation callback does not run against a model that is
                // being shut down.
                PreviewModel.M_Transport.PlayValidation -= new PlayValidationCallback(OnPlayValidation);
            }

            if (PreviewModel.M_Transport != null && PreviewModel.M_Transport.Player != null && PreviewModel.IsPlaying)
            {
                PreviewModel.Stop();
            }
            // Throws if PreviewModel is null, which happens when the window closes before any
            // Load.
            PreviewModel.Shutdown();
        }

        /// <summary>
        /// Handler for keydown.
        /// </summary>
        /// <param name="sender">The object calling the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Updates the preview.
        /// </summary>
        private void UpdatePreview()
        {
            // Playback is always stopped before the overlay changes, so stale frames never play
            // under the status text.
            StopPlayer();
            switch (_smartDocumetState)
            {
                case SmartDocumetState.ParametersChanged:
                case SmartDocumetState.NotReady:
                    {
                        // The change notice is shown only for clips, which matches the check in
                        // OnPlayValidation.
                        if (IsDocumentLoaded)
                        {
                            SetExtendedPreviewText(LocalizationTools.LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Controls.PreviewWindow.PreviewGrid.Text01_0"), LocalizationTools.LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Controls.PreviewWindow.PreviewGrid.Text01_1"));
                            EnablePlayerControls(true);
                        }
                    }
                    break;
                case SmartDocumetState.Transforming:
                    {
                        SetSimplePreviewText(LocalizationTools.LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Controls.PreviewWindow.PreviewGrid.Text02"));
                        // Controls are disabled only while transforming; every other state enables
                        // them.
                        EnablePlayerControls(false);
                    }
                    break;
                case SmartDocumetState.Ready:
                    {
                        PreviewTextBorder.Visibility = Visibility.Hidden;
                        EnablePlayerControls(true);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the extended preview text.
        /// </summary>
        /// <param name="text0">Text to show.</param>
        /// <param name="text1">Text to show.</param>
        private void SetExtendedPreviewText(string text0, string text1)
        {
            PreviewTextBlock_text0.Text = text0;
            PreviewTextBlock_text1.Text = text1;
            // Only one of the two text blocks is visible at a time; each setter hides the other
            // one.
            PreviewTextBlock.Visibility = Visibility.Hidden;
            PreviewExtendedTextBlock.Visibility = Visibility.Visible;
            PreviewTextBorder.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Sets the simple preview text.
        /// </summary>
        /// <param name="text">Text to show.</param>
        private void SetSimplePreviewText(string text)
        {
            PreviewTextBlock.Text = text;
            PreviewTextBlock.Visibility = Visibility.Visible;
            PreviewExtendedTextBlock.Visibility = Visibility.Hidden;
            PreviewTextBorder.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Enables the player controls.
        /// </summary>
        /// <param name="isEnabled"><b>true</b> to enable the player controls.</param>
        private void EnablePlayerControls(bool isEnabled)
        {
            if (scrubberBorder.Child != null)
            {
                // The scrubber is null until the first Load creates it.
                scrubberBorder.Child.IsEnabled = isEnabled;
            }
            transportGrid.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Raised when the window is unloaded. Will close the window.
        /// </summary>
        /// <param name="sender">The object calling the event.</param>
        /// <param name="e">The even arguments.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unloading, for example when the owner goes away, also closes the window, so shutdown
            // in OnClosing still runs.
            Close();
        }

        /// <summary>
        /// Sets the window position.
        /// </summary>
        private static void SetWindowPosition(Window previewWindow) 
        {
             // The window is sized 4:3 and fitted inside the main window less a 50 margin on each
             // side and a 250 strip at the bottom.
             double mainWindowLeft   = Application.Current.MainWindow.Left;
             double mainWindowTop    = Application.Current.MainWindow.Top;
             double mainWindowHeight = Application.Current.MainWindow.ActualHeight;
             double mainWindowWidth  = Application.Current.MainWindow.ActualWidth;
             double margin = 50.0;
             double buttonAreaHeight = 250.0;

             double previewHeight = mainWindowHeight - 2 * margin - buttonAreaHeight;
             double previewWidth  = mainWindowWidth - 2 * margin;

             // The smaller side limits the size. Example: a 1300x900 main window leaves 1200x550;
             // 550/3 is less than 1200/4, so the width becomes 733.3 and the height stays 550.
             if (previewHeight / 3 > previewWidth / 4)
             {
                 // A main window smaller than the margins gives negative sizes, which a WPF Window
                 // rejects.
                 previewHeight = previewWidth * 3 / 4;
             }
             else
             {                 
                 previewWidth = previewHeight * 4 / 3;
             }

             // Centered horizontally, and vertically inside the area above the bottom strip.
             double previewWindowsXPos = mainWindowLeft + (mainWindowWidth - previewWidth) / 2;
             double previewWindowsYPos = mainWindowTop + (mainWindowHeight - buttonAreaHeight - previewHeight) / 2;

             previewWindow.Left = previewWindowsXPos;
             previewWindow.Top = previewWindowsYPos;
             previewWindow.Height = previewHeight;
             previewWindow.Width = previewWidth;
        }

        /// <summary>
        /// Called when the full-screen command is executed.
        /// </summary>
        /// <param name="sender">The object calling the event.</param>
        /// <param name="e">The event arguments.</param>
        private void FullScreenCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            EnableFullScreen();
        }

        /// <summary>
        /// Called when the full-screen command can execute.
        /// </summary>
        /// <param name="sender">The object calling the event.</param>
        /// <param name="e">The event arguments.</param>
        private void FullScreenCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The button is enabled only while a model exists, which happens after the first Load.
            e.CanExecute = (PreviewModel != null);
        }

        /// <summary>
        /// Switches to full-screen.
        /// </summary>
        private void EnableFullScreen()
        {
            if (PreviewModel != null)
            {
                // Full screen is handled by the player model; this window is not resized.
                PreviewModel.M_Player.IsFullScreen = true;
            }
        }

        /// <summary>
        /// Raised when the user presses the left mouse button over the caption.
        /// </summary>
        private void captionBorder_LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Forwards to the base caption drag handling, so a drag from this border moves the
            // window.
            Header_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// Raised when the close button is clicked.
        /// Close the window when this is the case.
        /// </summary>
        /// <param name="sender">The object calling the event.</param>
        /// <param name="e">The even arguments.</param>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
