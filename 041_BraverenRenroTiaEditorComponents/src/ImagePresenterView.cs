/*
 * Wraps an ImagePresenter control as a framework view. The control is created once in the
 * constructor and returned as the view's UI element. A new model is passed on to the control only
 * when it is an ImagePresenterModel. Requests to turn overlays on or off are forwarded to the
 * control.
 */
using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class ImagePresenterView : View
    {
        // WPF user control which represents the view.
        private ImagePresenter _myControl;

        public ImagePresenterView()
        {
            _myControl = new ImagePresenter();
        }

        public override string ViewName
        {
            get { return "ImagePresenterView"; }
        }

        public override FrameworkElement UIElement
        {
            get { return _myControl; }
        }

        public override IModel Model
        {
            get { return base.Model; }
            set
            {
                base.Model = value;
                // The base model is always stored, but a model of any other type leaves the
                // control's previous MyModel in place.
                if (_myControl != null && value is ImagePresenterModel)
                {
                    _myControl.MyModel = value as ImagePresenterModel;
                }
            }
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        public void EnableOverlays(bool bEnable)
        {
            if (_myControl != null)
            {
                _myControl.EnableOverlays(bEnable);
            }
        }
    }
}
