/*
 * Wraps a SurroundCustomPanel so the application framework can host it as a view. The constructor
 * links the panel back to this view. Assigning a model also makes it the panel's DataContext.
 * Shutdown removes the panel's back-reference before the base shutdown runs.
 */
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class SurroundPanelView : View, IPublicInterface
    {
        private readonly SurroundCustomPanel _userControl;

        public SurroundPanelView()
        {
            _userControl = new SurroundCustomPanel();
            _userControl.View = this;
        }

        public string Description => "Surround panel description";

        public override string ViewName => "Surround panel view";

        public override IModel Model
        {
            // The base setter runs first, so the DataContext is read back through the Model getter
            // after the base class has stored the value.
            set
            {
                base.Model = value;
                _userControl.DataContext = Model;
            }
        }

        public override FrameworkElement UIElement => _userControl;

        public override void Shutdown()
        {
            _userControl.View = null;
            base.Shutdown();
        }
    }
}
