/*
 * Supplies the standard background attributes view, a thin wrapper around
 * BackgroundAttributesViewControl that exposes the control as its UI element. Assigning Model
 * forwards the model into the control's DataContext, and Shutdown tears the control down before
 * calling the base shutdown.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;


namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class BackgroundAttributesView : View, IBackgroundAttributesView
    {
        /// <summary>
        /// Created in the constructor and set to null in Shutdown, so UIElement returns null once
        /// the view has shut down.
        /// </summary>
        private BackgroundAttributesViewControl _UserControl;

        #region IView Members

        public string Description { get { return "Background Attributes View"; } }

        public override string ViewName { get { return "BackgroundAttributes"; } }

        public override FrameworkElement UIElement
        {
            get
            {
                return _UserControl;
            }
        }

        #endregion

        #region IModel Members



        public override IModel Model
        {
            set
            {
                base.Model = value;

                // Setting the DataContext raises the control's DataContextChanged, which rebinds
                // the control to the new model through its InitUI.
                _UserControl.DataContext = Model;
            }
        }
        #endregion

       
        public override void Shutdown()
        {
            // Both the view and its control are registered with MemDebug.ShouldCollect under the
            // same label; this happens before the field is nulled, while the control reference
            // still exists.
            MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(BackgroundAttributesView).Name + " View");
            MemDebug.ShouldCollect(_UserControl, "TitleEditorModel", typeof(BackgroundAttributesView).Name + " Control");
            // Bindings are cleared and the DataContext is dropped before the reference is
            // released.
            BindingOperations.ClearAllBindings(_UserControl);
            _UserControl.DataContext = null;
            _UserControl = null;

            base.Shutdown();
        }


        /// <summary>
        /// The model reaches the control only as its DataContext; the view's own Model is set only
        /// through the Model setter.
        /// </summary>
        public BackgroundAttributesView(IModel model)
        {
            _UserControl = new BackgroundAttributesViewControl(model);            
        }
    }
}
