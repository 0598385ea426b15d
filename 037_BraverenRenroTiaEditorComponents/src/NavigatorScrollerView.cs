using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// This factory instantiates instances of NavigatorScrollerView.
    /// </summary>
    public class NavigatorScrollerViewFactory : IViewFactory
    {
        /// <summary>
        /// The hint is ignored here. Deciding whether to use this factory is left to GetRanking.
        /// </summary>
        public IView Create(IModel model, MvViewHint hint)
        {
            return new NavigatorScrollerView(model);
        }

        /// <summary>
        /// This method determines if the model is a TimelineModel and if the hint given indicates the user would like a NavigatorScrollerView
        /// </summary>
        /// <param name="model">The model to check for compatibility.</param>
        /// <param name="hint">The view hint.</param>
        /// <returns>The ranking.</returns>
        /// <see cref="IViewFactory"/>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // We know only how to create NavigatorScrollerViews when there is a TimelineModel
            if (!typeof(TimelineModel).IsAssignableFrom(model.GetType()))
                return MvRanking.Incompatible;

            // We know how to display these NavigatorScrollerViews, so create an instance of it the view.
            var viewConfiguration = (string)hint.config;
            // Only this exact configuration string is matched. Any other hint is incompatible,
            // even when the model is a TimelineModel.
            if (viewConfiguration == "NavigatorScrollerView")
            {
                return MvRanking.Good;
            }

            return MvRanking.Incompatible;
        }
    }

    public class NavigatorScrollerView : View
    {
        private NavigatorScrollerViewControl _UserControl;

        public string Description
        {
            get { return "Navigator Scroller View"; }
        }

        public override string ViewName
        {
            get { return "Navigator Scroller"; }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                // The new model is also pushed to the control, so its bindings follow a model that
                // is swapped later.
                _UserControl.DataContext = Model;
            }
        }

        public override FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        public override void CreateChildViews()
        {
        }

        public NavigatorScrollerView(IModel model)
        {
            _UserControl = new NavigatorScrollerViewControl(model);
        }

        public override void Shutdown()
        {
            // Bindings are detached and the control is dropped before the base shutdown. After
            // this, UIElement returns null.
            if (_UserControl != null)
            {
                _UserControl.DataContext = null;
                BindingOperations.ClearAllBindings(_UserControl);
                _UserControl = null;
            }

            base.Shutdown();
        }
    }
}
