namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using System.Windows;
    using System.Windows.Controls;
    using Braveren.AppFramework.WPF;

    /// <summary>
    /// Base view for a context menu.
    /// </summary>
    public abstract class BaseContextMenuView : View
    {
        /// <summary>
        /// Gets the UIElement for the view.
        /// </summary>
        public override FrameworkElement UIElement
        {
            get
            {
                // A context menu view presents its menu directly as its UI element.
                return this.MenuElement;
            }
        }

        /// <summary>
        /// Gets an instance of context menu for the view.
        /// </summary>
        public abstract ContextMenu MenuElement { get; }

        /// <summary>
        /// Gets or sets the actual model stored in this view.
        /// </summary>
        public override global::Braveren.AppFramework.WPF.IModel Model
        {
            get
            {
                return base.Model;
            }

            // OnModelChanged runs only when the reference actually changes, so setting the same
            // model again triggers nothing. The old value is kept before assignment so handlers
            // receive both values.
            set
            {
                if (base.Model != value)
                {
                    IModel old = base.Model;
                    base.Model = value;
                    this.OnModelChanged(old, value);
                }
            }
        }

        /// <summary>
        /// Gets the name of the view.
        /// </summary>
        public override string ViewName
        {
            get
            {
                return "BaseContextMenuView";
            }
        }

        /// <summary>
        /// Called when model is changed. Provides an old and new value.
        /// </summary>
        protected virtual void OnModelChanged(global::Braveren.AppFramework.WPF.IModel oldValue, global::Braveren.AppFramework.WPF.IModel newValue)
        {
        }

        /// <summary>
        /// Subclasses refresh the menu contents here before it is shown.
        /// </summary>
        public abstract void PrepareOpen();
    }
}
