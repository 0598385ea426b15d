/*
 * Editor view that shows a PlaceHolderSelectControl whose DataContext is the view itself; the
 * Model override only passes the model to and from the base class.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using System.Windows;
using System.Windows.Controls;

namespace TemplateEditor
{
    public class PlaceHolderSelectView : EditorView
    {
        private PlaceHolderSelectControl _control;

        public PlaceHolderSelectView()
        {
            _control = new PlaceHolderSelectControl();
            // Bindings in the control that have no source of their own resolve against this view
            // object.
            _control.DataContext = this;
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _control;
            }
        }

        public override IModel Model
        {
            get
            {
                return base.Model;
            }

            set
            {
                base.Model = value;
            }
        }

        public override string ViewName => "PlaceHolderSelectView";

    }
}
