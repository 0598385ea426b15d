/*
 * Wraps SceneSelCreateMenuViewControl as a framework view bound to a create-menu model. Assigning
 * Model sets the control's DataContext, which builds the control on first use.
 */
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    internal class SceneSelCreateMenuView : View
    {
        // Model
        private SceneSelCreateMenuViewControl _viewControl;
        private SceneSelCreateMenuModel       _sceneModel;


        public override string ViewName
        {
            get { return "SceneSelCreateMenuView"; }
        }


        public override FrameworkElement UIElement
        {
            get
            {
                if(_viewControl == null)
                    _viewControl = new SceneSelCreateMenuViewControl();
                return _viewControl;
            }
        }

        public override IModel Model
        {
            get { return _sceneModel; }
            set
            {
                _sceneModel = value as SceneSelCreateMenuModel;
                // The raw value is bound, so a model of another type still reaches the control
                // while the Model getter returns null.
                UIElement.DataContext = value;
            }
        }


        public SceneSelCreateMenuView(IModel model)
        {
            Model = model;
        }
    }
}
