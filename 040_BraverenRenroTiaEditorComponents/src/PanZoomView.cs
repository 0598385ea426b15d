/*
 * Hosts a PanZoomViewControl and binds it to the model it is given. The Model setter stores the
 * model in the base view, makes it the control's DataContext and keeps a typed IPanZoomModel
 * reference, which is null for other models. Shutdown clears the DataContext before dropping the
 * control, so UIElement returns null afterwards.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using System.Windows.Controls;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class PanZoomView : View, IPanZoomView
    {
        //----------------------------------------------------------------------------
        // public properties
        //----------------------------------------------------------------------------
        public string Description { get { return "Pan and Zoom View"; } }
        
        //----------------------------------------------------------------------------
        // private properties
        //----------------------------------------------------------------------------
        private PanZoomViewControl _UserControl;
        private IPanZoomModel _model;
        
        //----------------------------------------------------------------------------
        // construction
        //----------------------------------------------------------------------------
        
        public PanZoomView()
        {
            _UserControl = new PanZoomViewControl();
        }

        #region View Overrids

        public override string ViewName { get { return "PanZoom"; } }
        
        //Set the data context
        public override IModel Model
        {
            set
            {
                base.Model = value;
                // Reads back through the base getter, so the DataContext is whatever the base view
                // stored.
                _UserControl.DataContext = Model;
                _model = Model as IPanZoomModel;
            }
        }

        //Shutdown
        public override void Shutdown()
        {
            // Clearing the DataContext first detaches the control's bindings from the model before
            // the control is released.
            _UserControl.DataContext = null;
            _UserControl = null;
            base.Shutdown();
        }
        
        //UI element
        public override FrameworkElement UIElement { get { return _UserControl; } }

        /// <summary>
        /// No named elements are exposed, so lookups by name always return null.
        /// </summary>
        public override FrameworkElement GetElementByName(string name)
        {
            return null;
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }
        #endregion
    }
}
