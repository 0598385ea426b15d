/*
 * Wraps TransportControlPreview as a framework view with a fixed name and description. The user
 * control is created in the constructor, so UIElement returns it from the start. Each Model
 * assignment is passed on as the control's data context.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public partial class TransportViewPreview : View, IPublicInterface
    {
        private TransportControlPreview _UserControl;

        public string Description
        {
            get { return "Transport Preview only"; }
        }
        public override string ViewName
        {
            get { return "Transport Preview"; }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                // Reads back base.Model, so the control receives whatever the base class stored.
                _UserControl.DataContext = Model;
            }
        }

        public override FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        public TransportViewPreview()
        {
            _UserControl = new TransportControlPreview();
        }
    }
}
