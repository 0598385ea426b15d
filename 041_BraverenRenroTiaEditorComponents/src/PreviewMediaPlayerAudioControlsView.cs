/*
 * Presents PreviewMediaPlayerAudioControls as a framework view. The constructor creates the
 * control, UIElement returns it, and the Model setter makes the model the control's DataContext.
 * Unlike the slider view, the model is set on the control itself rather than on a ViewModelContext
 * element.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class PreviewMediaPlayerAudioControlsView : View, IPublicInterface
    {
        private PreviewMediaPlayerAudioControls _UserControl;

        public string Description
        {
            get { return "Preview Media Player AudioControls View"; }
        }

        public override string ViewName
        {
            get { return "PreviewMediaPlayerAudioControls"; }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                // DataContext is inherited in WPF, so bindings anywhere inside the control resolve
                // against the model.
                _UserControl.DataContext = Model;
            }
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        public override FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        /// <param name="name"></param>
        /// <returns></returns>
        public override FrameworkElement GetElementByName(string name)
        {
            return null;
        }

        /// <param name="info"></param>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        public override void CreateChildViews()
        {
        }

        public PreviewMediaPlayerAudioControlsView()
        {
            _UserControl = new PreviewMediaPlayerAudioControls();
        }
    }
}
