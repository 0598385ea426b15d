/*
 * Wraps the stereoscopic attributes control as a named view. The control receives the model as its
 * DataContext at construction and again whenever Model is set. Shutdown detaches the control and
 * then hands off to the base view.
 */
#region Using Directives

using System.Diagnostics.CodeAnalysis;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.TitleEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;

#endregion

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Suppresses the code-analysis warning about owning disposable fields without implementing
    /// IDisposable; release of the control happens in Shutdown instead.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    internal class StereoscopicAttributesView : View, IStereoscopicAttributesView
    {
        #region Members

        private StereoscopicAttributesViewControl _UserControl;

        #endregion

        #region Constructors

        public StereoscopicAttributesView(IModel model)
        {
            _UserControl = new StereoscopicAttributesViewControl(model);
        }

        #endregion

        #region IView Overrides

        public string Description
        {
            get { return "Stereoscopic Attributes View"; }
        }

        public override string ViewName
        {
            get { return "StereoscopicAttributes"; }
        }

        public override System.Windows.FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                // The DataContext is read back through this.Model after the base assignment, so
                // the control gets whatever the base class stores.
                _UserControl.DataContext = this.Model;
            }
        }
        #endregion

        #region IPublicInterface Member

        public override void Shutdown()
        {
            // Both the view and its control are passed to MemDebug.ShouldCollect before the
            // control reference is released.
            MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(StereoscopicAttributesView).Name + " View");
            MemDebug.ShouldCollect(_UserControl, "TitleEditorModel", typeof(StereoscopicAttributesView).Name + " Control");

            // Bindings and the DataContext are cleared before the reference is dropped; after
            // this, UIElement returns null.
            System.Windows.Data.BindingOperations.ClearAllBindings(_UserControl);
            _UserControl.DataContext = null;
            _UserControl = null;

            base.Shutdown();
        }
        #endregion
    }
}
