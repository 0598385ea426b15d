using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Shows only the transport's scrub slider.
    /// </summary>
    public class TransportViewSlider : View, IPublicInterface
    {
        private TransportControlPreview _UserControl;

        public TransportViewSlider()
        {
            _UserControl = new TransportControlPreview();
        }

        public string Description
        {
            get { return "Transport Slider only"; }
        }

        public override string ViewName
        {
            get { return "Transport Slider"; }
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
    }
}
