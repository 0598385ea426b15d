/*
 * Wraps InlayEditorControl as the framework's view. It creates the control once, hands it the
 * model as its DataContext, and forwards overlay injection to it.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using IVideoEngine;
using System.Windows;

namespace Braveren.RenroTia.Editors.InlayEditor {
    /// <summary>
    /// Interface of Editor View
    /// </summary>
    public class InlayEditorView : View, IInlayEditorView, Braveren.AppFramework.IPublicInterface {

        public InlayEditorView() {
            _inlayEditorControl = new InlayEditorControl();
        }

        public override void Shutdown() {
            base.Shutdown();
        }

        #region visual information

        public string Description {
            get { return "Inlay Editor View"; }
        }

        public override string ViewName {
            get { return "Inlay"; }
        }


        /// <summary>
        /// Setting the DataContext activates all of the control's bindings. IsFullScreen, selection
        /// visibility and the cursor start following this model from that point.
        /// </summary>
        public override IModel Model {
            set {
                base.Model = value;
                if(_inlayEditorControl != null)
                    _inlayEditorControl.DataContext = Model;
            }
        }

        InlayEditorControl _inlayEditorControl;

        public override FrameworkElement UIElement {
            get { return _inlayEditorControl; }
        }

        /// <summary>
        /// Forwards the call unchanged. Unknown targets return false from the control.
        /// </summary>
        public override bool Inject(FrameworkElement element, string target) {
            return _inlayEditorControl.Inject(element, target);
        }

        #endregion visual information
    }
}
