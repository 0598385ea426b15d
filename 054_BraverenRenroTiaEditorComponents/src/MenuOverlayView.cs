#region Using directives

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows;

#endregion

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class MenuOverlayView : View, IMenuOverlayView
    {
        private MenuOverlayViewControl _UserControl;

        #region IMenuOverlayView

        public string Description
        {
            get { return "Menu Overlay View"; }
        }

        #endregion

        #region IView Members

        public override string ViewName
        {
            get { return "MenuOverlay"; }
        }

        /// <summary>
        /// Sets the models to be used by the view.
        /// </summary>
        public override IModel Model
        {
            // The control's DataContext follows the model, so the bindings use the new model right
            // away.
            set
            {
                base.Model = value;
                _UserControl.DataContext = Model;
            }
        }

        /// <summary>
        /// Perform shutdown operations on the view.
        /// </summary>
        public override void Shutdown()
        {
            // The bindings are cleared and the DataContext dropped before the control is released,
            // so the control holds no references to the model.
            System.Windows.Data.BindingOperations.ClearAllBindings(_UserControl);

            _UserControl.DataContext = null;
            _UserControl = null;

            base.Shutdown();
        }

        /// <summary>
        /// Displayable element created by the view.
        /// </summary>
        public override FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        /// <summary>
        /// Returns a sub-element of the view by name.
        /// </summary>
        /// <param name="name">the name of the sub-element</param>
        /// <returns>the sub-element</returns>
        public override FrameworkElement GetElementByName(string name)
        {
            return null;
        }

        /// <summary>
        /// Initializes the view.
        /// </summary>
        /// <param name="info">the properties to use when initializing the view</param>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        #endregion

        /// <summary>
        /// The control is created here, before Model is set. The Model setter and Shutdown depend
        /// on it being present.
        /// </summary>
        public MenuOverlayView(IModel model)
        {
            _UserControl = new MenuOverlayViewControl(model);
        }
    }
}
