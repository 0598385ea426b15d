/*
 * Hosts the DVD player control and places the inlay view's UI element inside it. The constructor
 * creates the control with the model as DataContext, and the Model setter keeps that DataContext
 * in step. Initialize puts the inlay element in the control's InlayFrame grid, finds the inlay's
 * "Preview" element, binds its Cursor to the model's Cursor property and turns on CanInput for a
 * DVDPlayerModel. Shutdown clears bindings and references before the base shutdown runs.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Implements IDVDPlayerView interface.
    /// </summary>
    public class DVDPlayerView : IMGPlayerView, RenroTia.Api.IDVDPlayerView
    {
        private DVDPlayerViewControl _UserControl;

        #region IPublicInterface Members

        public string Description
        {
            get { return "DVD Player Editor View"; }
        }

        #endregion

        #region View Members

        public override string ViewName
        {
            get { return "DVDPlayer"; }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                // The control may already be gone after Shutdown, so the DataContext is set only
                // while it exists.
                if (_UserControl != null)
                    _UserControl.DataContext = Model;
            }
        }

        public override void Initialize (MVCInfo info)
        {
            base.Initialize (info);

            // When the inlay view has no UI element, nothing is attached and CanInput is left
            // unchanged.
            FrameworkElement el = _inlayView.UIElement;
            if (el != null)
            {
                Grid.SetRow (el,0);
                Grid.SetColumn (el,0);
                _UserControl.InlayFrame.Children.Add (el);

                // InlayPreview holds the inlay's "Preview" element so the Cursor binding can be
                // set here and cleared in Shutdown.
                _UserControl.InlayPreview = _inlayView.GetElementByName ("Preview");

                Binding binding = new Binding ();
                // The binding source is the Model present when Initialize runs.
                binding.Source = Model;
                binding.Path = new PropertyPath ("Cursor");
                _UserControl.InlayPreview.SetBinding (FrameworkElement.CursorProperty,binding);

                if (Model != null)
                {
                    var dvdPlayerModel = Model as DVDPlayerModel;
                    if (dvdPlayerModel != null)
                        dvdPlayerModel.CanInput = true;
                }
            }
        }

        public override void Shutdown ()
        {
            if (_UserControl != null)
            {
                System.Windows.Data.BindingOperations.ClearAllBindings (_UserControl);
                // ClearAllBindings acts only on the control itself, so the Cursor binding on the
                // preview child is cleared on its own.
                System.Windows.Data.BindingOperations.ClearBinding (_UserControl.InlayPreview,FrameworkElement.CursorProperty);

                _UserControl.InlayPreview = null;
                _UserControl.DataContext = null;
                // After this UIElement returns null, and setting Model no longer touches a
                // control.
                _UserControl = null;
            }

            base.Shutdown ();         
        }

        public override FrameworkElement UIElement
        {
            get { return _UserControl; }
        }
        #endregion
        
        #region Ctor

        public DVDPlayerView (Braveren.AppFramework.WPF.IModel model)
        {
            _UserControl = new DVDPlayerViewControl (model);
        }

        #endregion
    }
}
