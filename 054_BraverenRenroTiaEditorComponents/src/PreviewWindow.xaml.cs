/*
 * Previews a DVD document in its own window. The static ShowPreview keeps at most one instance,
 * owned by and centered on the main window. InitSource creates a preview media player model, gives
 * it the document with a DVD player type, and fills three borders with views from the model-view
 * manager for inlay, transport scrubber and DVD preview controls. Closing stops any playback,
 * shuts down the views and then the model, and clears the static instance so the next ShowPreview
 * builds a new window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    /// <summary>
    /// Interaction logic for PreviewWindow.xaml
    /// </summary>
    public partial class PreviewWindow : BraverenWindow
    {
        IPreviewMediaPlayerModel _previewModel;
        IView _previewView;
        IView _scrubberView;
        IView _transportView;
        /// <summary>
        /// The single open preview; it is set by ShowPreview and cleared in OnClosed.
        /// </summary>
        private static PreviewWindow _previewWindow;
        private ModelCommand _fullScreenCommand;

        public PreviewWindow()
        {
            InitializeComponent();
            this.DataContext = this;
            _fullScreenCommand = new ModelCommand(ExecuteFullScreen, null);
        }

        /// <summary>
        /// When a window is already open, the call does nothing, even for a different source, so
        /// the open window keeps its document.
        /// </summary>
        public static void ShowPreview(IDocument source)
        {
            if (_previewWindow == null)
            {
                _previewWindow = new PreviewWindow();                
                _previewWindow.Owner = Application.Current.MainWindow;
                _previewWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _previewWindow.InitSource(source);
                _previewWindow.Show();
            }
        }
        
        /// <summary>
        /// The views are created and attached before the transport check. Returning false leaves
        /// them in place but skips setting the marks and the start position; ShowPreview ignores
        /// the result.
        /// </summary>
        public bool InitSource(IDocument source)
        {
            _previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
            _previewModel.Initialize(new MVCInfo());
            _previewModel.M_Player.EnableDoubleClick = true;
            _previewModel.SetDocument(source, new CustomPlayerInfo(PlayerType.DVD));

            _previewView = ModelViewManager.GetView(_previewModel, new MvViewHint(MvExpertLevel.Expert, "Inlay"));
            _previewView.Initialize(new MVCInfo());
            playerBorder.Child = _previewView.UIElement;

            _scrubberView = ModelViewManager.GetView(_previewModel, new MvViewHint(MvExpertLevel.Expert, "Transport"));
            _scrubberView.Initialize(new MVCInfo());
            scrubberBorder.Child = _scrubberView.UIElement;

            _transportView = ModelViewManager.GetView(_previewModel.M_Transport, new MvViewHint(MvExpertLevel.Expert, "DVDPreviewControls"));
            _transportView.Initialize(new MVCInfo());
            transportBorder.Child = _transportView.UIElement;

            if (_previewModel.M_Transport == null || _previewModel.M_Transport.Player == null)
                return false;
            
            // Copies the model's mark in and mark out into the transport and moves the position to
            // the player's start.
            _previewModel.M_Transport.MarkIn = _previewModel.MarkIn;
            _previewModel.M_Transport.MarkOut = _previewModel.MarkOut;
            _previewModel.M_Transport.Position = _previewModel.M_Transport.Player.Start;

            return true;
        }

        /// <summary>
        /// Stops only when a transport and player exist and playback is running. Then it shuts down
        /// the transport, scrubber and preview views before the model.
        /// </summary>
        void OnClosed(object sender, System.EventArgs e)
        {
            if (_previewModel.M_Transport != null && _previewModel.M_Transport.Player != null && _previewModel.IsPlaying)
                _previewModel.Stop();                        
            _transportView.Shutdown();
            _scrubberView.Shutdown();
            _previewView.Shutdown();
            _previewModel.Shutdown();
            _previewWindow = null;
        }

        public ICommand FullScreenCommand
        {
            get { return _fullScreenCommand; }
        }

        /// <summary>
        /// Does nothing until InitSource has created the model.
        /// </summary>
        void ExecuteFullScreen(object parameter)
        {
            if (_previewModel != null)
                _previewModel.M_Player.IsFullScreen = true;
        }
    }
}
