using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Data;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    /// <summary>
    /// DVDMenuListViewControl viewer that shows the menu list
    /// </summary>
    public class DVDMenuListView : View, IDVDMenuListView
    {
        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return "DVD Menu List View"; }
        }
        /// <summary>
        /// View Name
        /// </summary>
        /// <remarks>
        /// As appears in the UI in the Skin.xml file
        /// </remarks>
        public override string ViewName
        {
            // This name must match the view name used in Skin.xml, or the skin cannot place this
            // view.
            get { return "DVDMenuList"; }
        }

        /// <summary>
        /// Model for the view
        /// </summary>
        public override IModel Model
        {
            set
            {
                base.Model = value;
                // The control is given the model as its data context before the typed field is
                // set, so bindings see it even when the model is not a DVDMenuListModel.
                _UserControl.DataContext = Model;
                if ( Model is DVDMenuListModel )
                {
                    // _model stays at its previous value when the new model is of another type.
                    _model = Model as DVDMenuListModel;
                }
            }
        }



        public override void Shutdown()
        {
            // Bindings are cleared before the data context is dropped, and the control is released
            // last. After Shutdown, UIElement returns null.
            BindingOperations.ClearAllBindings(_UserControl);
            _UserControl.DataContext = null;
            _UserControl = null;
            base.Shutdown();
        }

        #region Private data ==================
        private DVDMenuListModel _model;
        private DVDMenuListViewControl _UserControl;

        #endregion
 
        public override FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        public override FrameworkElement GetElementByName(string name)
        {
            
            return null;
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        /// <summary>
        /// DVD Menu List Constructor
        /// </summary>
        /// <param name="model"></param>
        public DVDMenuListView(IModel model)
        {
            _UserControl = new DVDMenuListViewControl( model );
        }
    }
}
