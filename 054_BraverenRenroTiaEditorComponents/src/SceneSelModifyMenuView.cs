/*
 * Wraps SceneSelModifyMenuViewControl as a framework view for a modify-menu model. The constructor
 * assigns Model, which creates the control on demand and makes the given model its DataContext.
 */
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    internal class SceneSelModifyMenuView : View
    {
        // Model
        private SceneSelModifyMenuViewControl _viewControl;
        private SceneSelModifyMenuModel _sceneModel;


        public override string ViewName
        {
            get { return "SceneSelModifyMenuView"; }
        }


        public override FrameworkElement UIElement
        {
            get
            {
                // Created once and reused; later Model writes rebind the same control.
                if(_viewControl == null)
                    _viewControl = new SceneSelModifyMenuViewControl();
                return _viewControl;
            }
        }

        public override IModel Model
        {
            get { return _sceneModel; }
            set
            {
                // A model of another type is still bound, but _sceneModel becomes null.
                _sceneModel = value as SceneSelModifyMenuModel;
                UIElement.DataContext = value;
            }
        }


        public SceneSelModifyMenuView(IModel model)
        {
            Model = model;
        }
    }
}
