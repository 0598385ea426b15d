/*
 * Toolbar view for the DVD editor that wraps a DVDToolbarViewControl. The control is built from
 * the model passed to the constructor. Setting Model later makes the model the control's data
 * context, and Shutdown unbinds and releases the control before the base class shuts down.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDToolbarView : View, IDVDToolbarView
    {
        #region Fields

        /// <summary>
        /// Created in the constructor and set to null by Shutdown, so UIElement returns null after
        /// shutdown.
        /// </summary>
        private DVDToolbarViewControl _UserControl;

        #endregion Fields

        #region Properties

        public string Description
        {
            get
            {
                return "DVD Toolbar View";
            }
        }

        public override string ViewName
        {
            get
            {
                return "DVDToolbar";
            }
        }

        public override IModel Model
        {
            // Only the setter is overridden, so reads go to the base getter. After Shutdown this
            // setter throws, because the control is gone.
            set
            {
                base.Model = value;
                // Unlike DVDInlayView, the model itself is the data context here.
                _UserControl.DataContext = Model;
            }
        }

        #endregion Properties

        #region Operations

        public override void Shutdown()
        {
            // Bindings are cleared and the data context is removed before the reference is
            // dropped, so the control no longer reads from the model.
            System.Windows.Data.BindingOperations.ClearAllBindings(_UserControl);
            _UserControl.DataContext = null;
            _UserControl = null;

            base.Shutdown();
        }

        #endregion Operations

        #region Methods

        public override FrameworkElement UIElement
        {
            get
            {
                return _UserControl;
            }
        }

        public override FrameworkElement GetElementByName(string name)
        {
            // No named elements are exposed; every lookup returns null.
            return null;
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        public DVDToolbarView(IModel model)
        {
            _UserControl = new DVDToolbarViewControl(model);
        }

        #endregion Methods
    }
}
