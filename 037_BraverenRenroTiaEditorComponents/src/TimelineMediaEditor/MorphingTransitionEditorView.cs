/*
 * Builds the morphing transition editor from a MorphingTransitionEditorControl and nested views
 * created through ModelViewManager. Setting Model keeps the control's property-changed handler
 * attached to the current model and makes the model the control's DataContext. Initialize then
 * places transport controls for the preview model into ButtonsHolder, sets the pan-zoom margin and
 * hands this view to the control. CreateChildViews puts the bottom bar and the inlay preview for
 * nested models into the control, and Shutdown clears these links. Model must be set before
 * Initialize, since Initialize reads both Model and the cached _model.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineMediaEditor
{
    using System.ComponentModel;
    using System.Windows;

    using Braveren.TaltaNia;
    using Braveren.TaltaNia.Commands.Sequence;
    using Braveren.RenroTia.ElromexTools;
    using Braveren.RenroTia.EditorComponents.Util;

	/// <summary>
	/// One MorphingTransitionEditorControl is created per view in the constructor and returned by
	/// UIElement for the view's whole life.
	/// </summary>
	class MorphingTransitionEditorView : EditorView
    {
        #region Data
        /// <summary>
        /// Filled in Initialize from PublicInterface and set back to null in Shutdown.
        /// </summary>
        private IProjectSettingsInspectorControlPanelModel _projectsettings;

        private MorphingTransitionEditorControl _uiElement;
        /// <summary>
        /// Typed copy of Model, kept so the handler can be removed from the same instance when
        /// Model is replaced.
        /// </summary>
        private MorphingTransitionEditorModel _model;
        #endregion //Data

        #region Properties
        public IProjectSettingsInspectorControlPanelModel ProjectSettings
        {
            get { return _projectsettings; }
        }
        #endregion Properties

        #region Construction
        public MorphingTransitionEditorView()
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MorphingTransitionEditorView::MorphingTransitionEditorView ()"))
            {
                _uiElement = new MorphingTransitionEditorControl();
            }
        }
        #endregion //Construction

        #region IView Members

        public override IModel Model
        {
            set
            {
                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MorphingTransitionEditorView::Model::set ()"))
                {
                    base.Model = value;


                    // The handler is detached from the previous model first, so a replaced model
                    // no longer raises OnModelPropertyChanged on this control.
                    if (_model != null)
                    {
                        _model.PropertyChanged -= _uiElement.OnModelPropertyChanged;
                    }

                    // Becomes null when the new model is not a MorphingTransitionEditorModel; the
                    // handler is then attached to nothing, but DataContext still receives the
                    // value.
                    _model = this.Model as MorphingTransitionEditorModel;

                    if (_model != null)
                    {
                        _model.PropertyChanged += _uiElement.OnModelPropertyChanged;
                    }

                    _uiElement.DataContext = this.Model;
                }
            }
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _uiElement;
            }
        }

        public override void Initialize(MVCInfo info)
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MorphingTransitionEditorView::Initialize"))
            {
                base.Initialize(info);

                // The cast expects Model to be a MorphingTransitionEditorModel; without a preview
                // model, no transport controls are added.
                if (((this.Model as MorphingTransitionEditorModel).PreviewModel) != null)
                {
                    IModel transportModel = ((this.Model as MorphingTransitionEditorModel).PreviewModel).M_Transport;

                    // The transport view is created with the "TransportControls" hint and
                    // initialized with this view's MVCInfo before it becomes a nested view.
                    IView tv = ModelViewManager.GetView(transportModel, new MvViewHint(MvExpertLevel.eMediumlyExpert, "TransportControls"));
                    if (tv != null)
                    {
                        tv.Initialize(this.MVCInfo);
                        this.AddNestedView(tv);

                        if (tv is ITransportView)
                        {
                            ITransportView trv = tv as ITransportView;
                            // Clearing the Home, End and Step bits from eTransportAll leaves every
                            // other transport element visible.
                            trv.Elements = TransportElements.eTransportAll & ~(TransportElements.eTransportHome | TransportElements.eTransportEnd | TransportElements.eTransportStep);
                        }
                        FrameworkElement fe = tv.UIElement;

                        if (fe != null)
                        {
                            // The transport view's UI goes into ButtonsHolder only when the view
                            // returns an element.
                            _uiElement.ButtonsHolder.Child = fe;
                        }
                    }
                }
                // Reads _model, which only the Model setter fills, so Model must be assigned
                // before this runs.
                if (_model.PanZoomModel != null)
                {
                    // Fit margins are left, top, right, bottom, so 20 units stay free at the
                    // bottom against 10 on the other sides.
                    _model.PanZoomModel.PnZCal.FitMargin = new Thickness(10, 10, 10, 20);
                }
                _projectsettings = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();

                _uiElement.View = this;
            }
        }

        /// <summary>
        /// Breaks the links to the settings model and the control, and detaches the bottom bar
        /// element, before the base shutdown runs.
        /// </summary>
        public override void Shutdown()
        {
            _projectsettings = null;
            _uiElement.View = null;
            _uiElement.EditorBottomBar.Child = null;
            base.Shutdown();
        }

        public override void CreateChildViews()
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MorphingTransitionEditorView::CreateChildViews"))
            {
                MorphingTransitionEditorModel model = this.Model as MorphingTransitionEditorModel;

                // Nothing is built unless the model is a MorphingTransitionEditorModel.
                if (model == null)
                {
                    return;
                }

                // Only bottom-bar and preview-player models get views; other nested models and
                // null entries are skipped.
                foreach (Model nestedModel in this.Model.NestedModels)
                {
                    if (nestedModel != null)
                    {
                        if (nestedModel is IEditorBottomBarModel)
                        {
                            // The bottom bar view gets a default hint and, unlike the preview
                            // view, is not initialized here before its element replaces
                            // EditorBottomBar's child.
                            IView bottombarView = ModelViewManager.GetView(nestedModel, new MvViewHint());

                            this.AddNestedView(bottombarView);

                            _uiElement.EditorBottomBar.Child = (FrameworkElement)bottombarView.UIElement;
                        }
                        else if (nestedModel is PreviewMediaPlayerModel)
                        {
                            IView previewView = ModelViewManager.GetView(nestedModel, new MvViewHint(MvExpertLevel.eNoviceUser, "Inlay"));
                            // The preview view is initialized with this view's info.
                            previewView.Initialize(this.MVCInfo);

                            this.AddNestedView(previewView);
                            // The preview is added to InlayGrid's children, so each preview model
                            // found adds one more element to the grid.
                            _uiElement.InlayGrid.Children.Add((UIElement)previewView.UIElement);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Fixed display name returned for every instance.
        /// </summary>
        public override string ViewName
        {
            get
            {
                return "Morphing Transition Editor";
            }
        }
    }
}
