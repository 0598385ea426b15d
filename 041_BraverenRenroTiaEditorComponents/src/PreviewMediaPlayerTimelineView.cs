using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Timeline of a preview media player: a scrub slider over the player's position and, below it,
    /// the view of the player's transport that the transport hint names.
    /// </summary>
    public class PreviewMediaPlayerTimelineView : View, IPublicInterface
    {
        private DockPanel _UserControl;
        private Border _transportHolder;
        private string _transportviewHint;

        public PreviewMediaPlayerTimelineView()
            : this("TransportControls", true)
        {
        }

        /// <param name="transportviewHint">Hint of the transport view shown below the slider; null for none.</param>
        /// <param name="showSlider">Whether the scrub slider is shown.</param>
        public PreviewMediaPlayerTimelineView(string transportviewHint, bool showSlider)
        {
            _transportviewHint = transportviewHint;
            _UserControl = new DockPanel();
            _transportHolder = new Border();
            DockPanel.SetDock(_transportHolder, Dock.Bottom);
            _UserControl.Children.Add(_transportHolder);
            if (showSlider)
            {
                _UserControl.Children.Add(new ScrubSlider());
            }
        }

        public string Description
        {
            get { return "Preview Media Player Timeline View"; }
        }

        public override string ViewName
        {
            get { return "PreviewMediaPlayerTimeline"; }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                _UserControl.DataContext = Model;
            }
        }

        public override FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        /// <summary>
        /// Only the transport gets a view here; the player's inlay is the Inlay view's.
        /// </summary>
        public override void CreateChildViews()
        {
            IPreviewMediaPlayerModel model = Model as IPreviewMediaPlayerModel;
            if (_transportviewHint == null || model == null)
            {
                return;
            }
            IView view = ModelViewManager.GetView(model.M_Transport, new MvViewHint(MvViewHint.level, _transportviewHint));
            if (view != null)
            {
                AddNestedView(view);
                _transportHolder.Child = view.UIElement;
            }
        }

        public override void Shutdown()
        {
            _transportHolder.Child = null;
            base.Shutdown();
        }
    }
}
