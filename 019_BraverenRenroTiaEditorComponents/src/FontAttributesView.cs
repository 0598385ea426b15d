/*
 * Shows the font attributes panel by wrapping a FontAttributesControl built from the model given
 * to the constructor. Every later Model assignment is also set as the control's DataContext.
 */
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows.Data;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents {
    public class FontAttributesView : View, IFontAttributesView {
        private FontAttributesControl _UserControl;

        public string Description {
            get { return "Font Attributes View"; }
        }

        public override string ViewName {
            get { return "FontAttributes"; }
        }

        public override FrameworkElement UIElement {
            get { return _UserControl; }
        }

        /// <summary>
        /// Only the setter is overridden; reads go to the base getter.
        /// </summary>
        public override IModel Model {
            set {
                base.Model = value;
                _UserControl.DataContext = Model;
            }
        }

        /// <summary>
        /// The view and its control are registered with MemDebug as expected to be collected.
        /// Bindings and DataContext are then cleared and the control is released, so UIElement
        /// returns null after shutdown.
        /// </summary>
        public override void Shutdown() {
            MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(FontAttributesView).Name + " View");
            MemDebug.ShouldCollect(_UserControl, "TitleEditorModel", typeof(FontAttributesView).Name + " Control");
            BindingOperations.ClearAllBindings(_UserControl);
            _UserControl.DataContext = null;
            _UserControl = null;
            base.Shutdown();
        }

        public FontAttributesView(IModel model) {
            _UserControl = new FontAttributesControl(model);
        }
    }
}
