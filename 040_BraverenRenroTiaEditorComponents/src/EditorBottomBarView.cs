/*
 * Builds the WPF side of the editor bottom bar for an EditorBottomBarModel; the factory creates it
 * when the view manager asks for that model type. The view hosts the bar control with itself as
 * the control's data context. It embeds a pan-zoom view and a navigator view built from the model,
 * and child views for the other nested models. It swaps the pan-zoom view whenever the model
 * reports a new PanZoomModel. Shutdown detaches what the view placed into the control before
 * running the base shutdown.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Util
{
    internal class EditorBottomBarView : EditorView, IEditorBottomBarView
    {
        private EditorBottomBarControl _userControl;
        private IEditorBottomBarModel _model;
        private IView _contextNavigationView;

        public EditorBottomBarView()
        {
            _userControl = new EditorBottomBarControl();
            _userControl.DataContext = this; // for bindings in the user control
        }

        public override IModel Model
        {
            get { return base.Model; }
            // Members below dereference _model, so the assigned model has to implement
            // IEditorBottomBarModel; any other type leaves _model null.
            set
            {
                base.Model = value;
                _model = Model as IEditorBottomBarModel; // shortcut
            }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override string ViewName
        {
            get { return "EditorBottomBarView"; }
        }

        public string Description
        {
            get { return "EditorBottomBarView"; }
        }

        /// <summary>
        /// Exposes the control's two plugin panels by name; any other name falls back to the base
        /// lookup.
        /// </summary>
        public override FrameworkElement GetElementByName(string name)
        {
            if (name == "PluginPanel")
            {
                return _userControl.PluginPanel;
            }
            if (name == "PluginPanelBeforeNavigator")
            {
                return _userControl.PluginPanelBeforeNavigator;
            }
            return base.GetElementByName(name);
        }

        public override void CreateChildViews()
        {
            // The context navigation model is skipped here because Initialize builds its view with
            // the navigator hint. Nested models for which no view is found are ignored.
            foreach (Model childmodel in Model.NestedModels)
            {
                if (childmodel != _model.ContextNavigationModel)
                {
                    IView childview;
                    childview = ModelViewManager.GetView(childmodel, MvViewHint);
                    if (childview != null)
                        AddNestedView(childview);
                }
            }
        }

        public IView ContextNavigationView
        {
            get { return _contextNavigationView; }
            set
            {
                _contextNavigationView = value;
                OnPropertyChanged("ContextNavigationView");
            }
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            if (e.PropertyName == "PanZoomModel")
            {
                // The old pan-zoom element is detached first, so a null PanZoomModel leaves the
                // host empty.
                _userControl.PanZoomViewControl.Child = null;
                if (_model.PanZoomModel != null)
                {
                    IView view = ModelViewManager.GetView(_model.PanZoomModel, default(MvViewHint));
                    view.Initialize(default(MVCInfo));
                    AddNestedView(view);
                    _userControl.PanZoomViewControl.Child = view.UIElement;
                }
            }
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            if (_model.PanZoomModel != null)
            {
                IView view = ModelViewManager.GetView(_model.PanZoomModel, default(MvViewHint));
                AddNestedView(view);
                _userControl.PanZoomViewControl.Child = view.UIElement;
            }

            IModel contextNavigationModel = _model.ContextNavigationModel;
            // The navigator is built only when the model has a context navigation model and
            // NavigationDisplayEnable is true. Otherwise the button is disabled and the navigator
            // area gets zero height. If the view manager returns no view, the button is left
            // unchanged.
            if (contextNavigationModel != null && _model.NavigationDisplayEnable)
            {
                IView viewContextNavigation = ModelViewManager.GetView(contextNavigationModel, new MvViewHint(MvViewHint.level, "NavigatorView NoMoveView"));
                if (viewContextNavigation != null)
                {
                    AddNestedView(viewContextNavigation);
                    viewContextNavigation.Initialize(MVCInfo);
                    // Raising the change lets bindings in the control, whose data context is this
                    // view, pick up the new navigator view.
                    ContextNavigationView = viewContextNavigation;
                    _userControl.NavigatorButton.State = 1;
                    ((UIElement) _userControl.NavigatorButton).IsEnabled = true;
                }
            }
            else
            {
                _userControl.NavigatorButton.State = 0;
                ((UIElement) _userControl.NavigatorButton).IsEnabled = false;
                _userControl.Navigator.Height = 0;
            }
        }

        public override void Shutdown()
        {
            // null the stuff we put into the UI tree
            if (_userControl != null)
            {
                System.Windows.Data.BindingOperations.ClearAllBindings(_userControl);
                _userControl.PanZoomViewControl.Child = null;
                _userControl.PluginPanel.Children.Clear();
                _userControl.DataContext = null;
            }

            base.Shutdown();
        }
    }

    public class EditorBottomBarViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // Ignores both arguments; every call returns a new view.
            return new EditorBottomBarView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Accepts only EditorBottomBarModel. Because that class is sealed, the test matches
            // that exact type. A null model throws at GetType.
            if (!typeof (EditorBottomBarModel).IsAssignableFrom(model.GetType()))
                return MvRanking.can_not_do;
            return MvRanking.only_one_can_do;
        }
    }

    /// <summary>
    /// A plain holder of linked tooltip texts and links, with no behaviour of its own.
    /// </summary>
    internal class LinkedToolTipHolder : ILinkedToolTip
    {
        public string LinkedTooltipCaption { get; set; }
        public string LinkedTooltipContent { get; set; }
        public string LinkedTooltipMediaCaption { get; set; }
        public string LinkedTooltipMediaLink { get; set; }
        public string LinkedTooltipMoreInfoCaption { get; set; }
        public string LinkedTooltipMoreInfoLink { get; set; }

        public string Description
        {
            get { return "LinkedToolTipHolder";}
        }
    }
}
