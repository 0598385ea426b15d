/*
 * Supplies the WPF view for the attributes panel. The factory claims only AttributesPanelModel,
 * and the view hosts an AttributesPanelViewControl whose DataContext is the model. Initialize
 * fills the control's expanders with the views of children that exist at that point.
 * OnModelNestedModelAdded and OnModelNestedModelRemoved keep the look, menu button and
 * stereoscopic expanders in step with children added or removed later, such as the menu button
 * model in menu mode. An AutoScrollsDown notification from the model makes the view scroll its
 * parent title editor.
 */
using System.ComponentModel;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Util;
using System.Windows;
namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class AttributesPanelViewFactory : IViewFactory
    {
        #region IViewFactory Members

        /// <summary>
        /// Builds a fresh view whatever model or hint is given; matching to a model is handled by
        /// GetRanking.
        /// </summary>
        public IView Create(IModel model, MvViewHint hint)
        {
            return new AttributesPanelView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Fine ranking for AttributesPanelModel and its subclasses; any other model is
            // declined.
            return model is AttributesPanelModel ? MvRanking.MV_RANKING_FINE : MvRanking.MV_RANKING_DONT_WANT;
        }

        #endregion
    }

    public class AttributesPanelView : View, IAttributesPanelView
    {
        #region IView Members

        public string Description
        {
            get { return "Attributes Panel View"; }
        }

        public override string ViewName
        {
            get { return "AttributesPanel"; }
        }

        private AttributesPanelViewControl _UserControl;
        public override System.Windows.FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                // Setting DataContext lets the control's bindings read the model's expand and
                // visibility properties.
                _UserControl.DataContext = Model;
            }
        }

        /// <summary>
        /// Reports the view and the control to MemDebug, then clears the bindings and DataContext
        /// and drops the control, so UIElement returns null afterwards. The base shutdown runs
        /// last.
        /// </summary>
        public override void Shutdown()
        {
            MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(AttributesPanelView).Name + " View");
            MemDebug.ShouldCollect(_UserControl, "TitleEditorModel", typeof(AttributesPanelView).Name + " Control");
            if (_UserControl != null)
            {
                // Clear the bindings
                System.Windows.Data.BindingOperations.ClearAllBindings(_UserControl);

                // Set data context to null.
                _UserControl.DataContext = null;

                _UserControl = null;
            }

            base.Shutdown();
        }

        #endregion

        public AttributesPanelView()
        {
            _UserControl = new AttributesPanelViewControl();
        }

        /// <summary>
        /// Only the look, menu button and stereoscopic children are handled here. Their views come
        /// from ModelViewManager using the same names that Initialize uses. This is how the menu
        /// button model that appears when menu mode starts gets its view.
        /// </summary>
        public override void OnModelNestedModelAdded(IModel model)
        {
            base.OnModelNestedModelAdded(model);
            if (model is ILookAttributesModel)
            {
                IView lookView = ModelViewManager.GetView(model, new MvViewHint(MvExpertLevel.BASIC, "LookAttributes"));
                _UserControl.LookExpander.Content = lookView.UIElement;
            }
            if(model is IMenuButtonAttributesModel)
            {
                IView menuButtonView = ModelViewManager.GetView(model, new MvViewHint(MvExpertLevel.BASIC, "MenuButtonAttributes"));
                _UserControl.MenuButtonExpander.Content = menuButtonView.UIElement;
            }
            if (model is IStereoscopicAttributesModel)
            {
                IView stereoscopicView = ModelViewManager.GetView(model, new MvViewHint(MvExpertLevel.BASIC, "StereoscopicAttributes"));
                _UserControl.StereoscopicExpander.Content = stereoscopicView.UIElement;
            }
        }

        /// <summary>
        /// Empties the expander that matches the removed child's type.
        /// </summary>
        public override void OnModelNestedModelRemoved(IModel model)
        {
            base.OnModelNestedModelRemoved(model);
            if (model is ILookAttributesModel)
            {
                _UserControl.LookExpander.Content = null;
            }
            if (model is IMenuButtonAttributesModel)
            {
                _UserControl.MenuButtonExpander.Content = null;
            }
            if (model is IStereoscopicAttributesModel)
            {
                _UserControl.StereoscopicExpander.Content = null;
            }

        }

        /// <summary>
        /// Does nothing unless the model is an AttributesPanelModel. For each child that is
        /// present, its view is looked up by name and placed into its expander. For motion, 3D
        /// motion and legacy presets a missing view is skipped, and legacy presets go into a
        /// content host rather than an expander.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            AttributesPanelModel model = Model as AttributesPanelModel;
            if (model == null)
            {
                return;
            }

            if (model.FontModel != null)
            {
                IView fontView = FindView("FontAttributes", true);
                _UserControl.FontExpander.Content = fontView.UIElement;
            }
            if (model.MenuButtonModel != null)
            {
                IView menuButtonView = FindView("MenuButtonAttributes", true);
                _UserControl.MenuButtonExpander.Content = menuButtonView.UIElement;
            }
            if (model.LookAttributesModel != null)
            {
                IView lookView = FindView("LookAttributes", true);
                _UserControl.LookExpander.Content = lookView.UIElement;
            }
            if (model.BackgroundAttributesModel != null)
            {
                IView backgroundView = FindView("BackgroundAttributes", true);
                _UserControl.BackgroundExpander.Content = backgroundView.UIElement;
            }
            if (model.StereoscopicAttributesModel != null)
            {
                IView stereoscopicView = FindView("StereoscopicAttributes", true);
                _UserControl.StereoscopicExpander.Content = stereoscopicView.UIElement;
            }
            if(model.MotionModel != null)
            {
                IView motionView = FindView("MotionAttributes", true); 
                if(motionView != null)
                {
                    _UserControl.MotionExpander.Content = motionView.UIElement;
                }
            }

            if(model.Motion3DModel != null)
            {
                IView motion3DView = FindView("Motion3DAttributes", true);
                if (motion3DView != null)
                {
                    _UserControl.Motion3DExpander.Content = motion3DView.UIElement;
                }
            }

            if (model.LegacyPresetsModel != null)
            {
                IView legacyPresetView = FindView("LegacyPresets", true);
                if (legacyPresetView != null)
                {
                    _UserControl.LegacyPresetsContent.Content = legacyPresetView.UIElement;
                }
            }
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the AutoScrollsDown signal from ExecuteAutoScrollsDownCommand is handled; other
            // property changes are ignored here.
            if (e.PropertyName == "AutoScrollsDown" && _UserControl != null)
            {
                //scrolling down, to let look detail panel to be fully displayed
                TitleEditorView view = FindParentView(typeof(TitleEditorView)) as TitleEditorView;
                if (view != null && _UserControl != null)
                {
                    // The offset equals the font expander's current rendered height. For example,
                    // a font section 240 pixels high scrolls the editor to offset 240.
                    view.ScrollToVerticalOffset(_UserControl.FontExpander.ActualHeight);
                }
            }
        }

        /// <summary>
        /// Passes through to the model. It reads TITLE when no AttributesPanelModel is set, and
        /// writes are dropped in that case.
        /// </summary>
        public AttributeEditType CurrentType
        {
            get
            {
                AttributesPanelModel model = Model as AttributesPanelModel;
                if (model != null)
                {
                    return model.CurrentType;
                }

                return AttributeEditType.TITLE;
            }
            set
            {
                AttributesPanelModel model = Model as AttributesPanelModel;
                if (model != null)
                {
                    model.CurrentType = value;
                }
            }
        }
    }   
}
