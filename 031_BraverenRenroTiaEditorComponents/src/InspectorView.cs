/*
 * Hosts an InspectorViewControl as the view's UI element; assigning a model gives the control that
 * model's property bag and then activates the model.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents;

namespace Braveren.RenroTia.EditorComponents.ControlPanelComponents
{
    public class InspectorView : View
    {
        private InspectorViewControl _userControl;
        private InspectorControlPanelModel _model;
        public InspectorView()
        {
            // The control is created once here and UIElement always returns this same instance, so
            // assigning a new model reuses it.
            _userControl = new InspectorViewControl();
        }
        public override System.Windows.FrameworkElement UIElement { get { return _userControl; }}
        public override string ViewName { get {return "Inspector View";} }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                _model = value as InspectorControlPanelModel;
                _userControl.PropertyBag = _model.PropertyBag;
                _model.OnActivate();
            }
        }
    }
}
