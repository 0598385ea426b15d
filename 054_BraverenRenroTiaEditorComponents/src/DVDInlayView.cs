/*
 * Shows a DVD menu preview as two stacked layers, a player layer and a menu overlay layer, inside
 * a DVDMenuInlay control. After a model is set, CreateChildViews asks the view manager for a view
 * of each of the preview model's two sub-models. It adds each view found as a nested view and
 * stores it in a property that raises a change notification, so the control can bind to both
 * layers.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.DVDEditorComponents;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDInlayView : View
    {
        /// <summary>
        /// Created in the constructor and returned as UIElement.
        /// </summary>
        protected FrameworkElement _userControl;
        private IView _inlayViewPlayerLayer;
        private IView _inlayViewOverlayLayer;

        public DVDInlayView()
        {
            _userControl = new DVDMenuInlay();
        }

        #region Properties

        public override string ViewName => this.GetType().ToString();

        public override FrameworkElement UIElement => _userControl;

        public override IModel Model
        {
            get
            {
                return base.Model;
            }

            set
            {
                base.Model = value;
                // The view itself becomes the data context, not the model, so the control's
                // bindings resolve against InlayViewPlayerLayer and InlayViewOverlayLayer.
                _userControl.DataContext = this;
            }
        }

        /// <summary>
        /// Yields null when the model is another type; CreateChildViews then throws on the first
        /// lookup, so a DVDMenuPreviewModel must be set first.
        /// </summary>
        protected DVDMenuPreviewModel DVDMenuPreviewModel => Model as DVDMenuPreviewModel;

        #endregion Properties

        #region Operations

        public override void CreateChildViews()
        {
            base.CreateChildViews();

            // The player layer reuses this view's own hint, while the overlay below asks for a
            // basic-user view.
            IView viewPlayerLayer = ModelViewManager.GetView(DVDMenuPreviewModel.M_Player, MvViewHint);
            // A layer with no matching view is left unset instead of failing.
            if (viewPlayerLayer != null)
            {
                AddNestedView(viewPlayerLayer);
                InlayViewPlayerLayer = viewPlayerLayer;
            }

            IView viewOverlayLayer = ModelViewManager.GetView(DVDMenuPreviewModel.MenuOverlayModel, new MvViewHint(MvExpertLevel.BasicUser));
            if (viewOverlayLayer != null)
            {
                AddNestedView(viewOverlayLayer);
                InlayViewOverlayLayer = viewOverlayLayer;
            }
        }

        /// <summary>
        /// The setter raises a change notification so a bound control shows the new layer.
        /// </summary>
        public virtual IView InlayViewPlayerLayer
        {
            get
            {
                return _inlayViewPlayerLayer;
            }
            set
            {
                _inlayViewPlayerLayer = value;
                OnPropertyChanged("InlayViewPlayerLayer");
            }
        }

        public virtual IView InlayViewOverlayLayer
        {
            get
            {
                return _inlayViewOverlayLayer;
            }
            set
            {
                _inlayViewOverlayLayer = value;
                OnPropertyChanged("InlayViewOverlayLayer");
            }
        }

        #endregion Operations
    }
}
