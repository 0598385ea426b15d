/*
 * Builds the export preview from two views of the same preview media player model, obtained from
 * the model-view manager: the picture ("Inlay") and its controls ("Transport"). Both are stacked
 * in a dock panel with the transport along the bottom.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.VideoPreview
{
    /// <summary>
    /// The export's preview: the player's picture above its transport.
    /// </summary>
    public class VideoPreviewView : View
    {
        public const string ViewId = "VideoPreviewView";

        private readonly DockPanel _panel = new DockPanel();
        private IView _playerView;
        private IView _transportView;

        public override string ViewName
        {
            get { return ViewId; }
        }

        public override FrameworkElement UIElement
        {
            get { return _panel; }
        }

        private IVideoPreviewModel VideoPreviewModel
        {
            get { return Model as IVideoPreviewModel; }
        }

        public override void Initialize(MVCInfo info)
        {
            IVideoPreviewModel model = VideoPreviewModel;
            // Without a model, or without a player model, the panel stays empty.
            if (model != null && model.PreviewMediaPlayerModel != null)
            {
                _transportView = ModelViewManager.GetView(model.PreviewMediaPlayerModel, new MvViewHint(MvExpertLevel.Expert, "Transport"));
                _playerView = ModelViewManager.GetView(model.PreviewMediaPlayerModel, new MvViewHint(MvExpertLevel.Expert, "Inlay"));
                if (_transportView != null)
                {
                    AddNestedView(_transportView);
                    // The transport is added first and docked to the bottom. The player, added
                    // last, fills the remaining space, because a DockPanel's last child fills by
                    // default.
                    DockPanel.SetDock(_transportView.UIElement, Dock.Bottom);
                    _panel.Children.Add(_transportView.UIElement);
                }
                if (_playerView != null)
                {
                    AddNestedView(_playerView);
                    _panel.Children.Add(_playerView.UIElement);
                }
            }
            base.Initialize(info);
        }
    }
}
