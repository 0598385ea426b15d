/*
 * Composes the TFP editor screen from a TFPEditorControl bound to this view. The control hosts two
 * advanced-level "TimelinePreview" views, left for the model's LeftPreviewModel and right for
 * RightPreviewModel, plus one "TFPEditorTransport" view built from the TFPEditorModel itself.
 * CreateChildViews fetches and nests the three views in that order. InitializeViews then hides the
 * previews' own transport parts and player bars, leaving the shared transport view as the playback
 * control; only the right preview shows its dual-mode button. Assigning Model also hands the
 * control's Dispatcher to a TFPEditorModel.
 */
using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents {
    internal class TFPEditorView : View {
        private readonly FrameworkElement _userControl;
        private TimelinePreviewView _leftPreviewView;
        private TimelinePreviewView _rightPreviewView;
        private TFPEditorTransportView _uniTransportView;

        public TFPEditorView() {
            _userControl = new TFPEditorControl() { DataContext = this };
        }

        public override string ViewName {
            get {
                return nameof(TFPEditorView);
            }
        }

        public override IModel Model {
            // The base assignment comes first so the TFPEditorModel accessor below sees the new
            // model; any other model type is stored without a dispatcher being handed over.
            get => base.Model; set {
                base.Model = value;
                if(TFPEditorModel != null) {
                    TFPEditorModel.UIDispatcher = _userControl.Dispatcher;
                }
            }
        }

        protected TFPEditorModel TFPEditorModel {
            get {
                return this.Model as TFPEditorModel;
            }
        }

        public override FrameworkElement UIElement {
            get { return _userControl; }
        }

        public override void CreateChildViews() {
            #region Left preview (control)
            LeftPreviewView = ModelViewManager.GetView(TFPEditorModel.LeftPreviewModel, new MvViewHint(
                MvExpertLevel.Advanced,
                "TimelinePreview"));
            if(LeftPreviewView is TimelinePreviewView timelinePreviewView) {
                timelinePreviewView.DetectInlayView();
            }
            AddNestedView(LeftPreviewView);
            #endregion

            #region Right preview (movie/program)
            RightPreviewView = ModelViewManager.GetView(TFPEditorModel.RightPreviewModel, new MvViewHint(
                MvExpertLevel.Advanced,
                "TimelinePreview"));
            if(RightPreviewView is TimelinePreviewView timelinePreviewView2) {
                timelinePreviewView2.DetectInlayView();
            }
            AddNestedView(RightPreviewView);
            #endregion

            #region Uni transport
            UniTransportView = ModelViewManager.GetView(TFPEditorModel, new MvViewHint(
                MvExpertLevel.Advanced,
                "TFPEditorTransport"));
            AddNestedView(UniTransportView);
            #endregion

            InitializeViews();
        }

        public IView LeftPreviewView {
            // The as-cast stores null for any view that is not a TimelinePreviewView, and the
            // notification fires on every assignment, even an unchanged one.
            get => _leftPreviewView; private set {
                _leftPreviewView = value as TimelinePreviewView;
                OnPropertyChanged(nameof(LeftPreviewView));
            }
        }

        public IView RightPreviewView {
            get => _rightPreviewView; private set {
                _rightPreviewView = value as TimelinePreviewView;
                OnPropertyChanged(nameof(RightPreviewView));
            }
        }

        public IView UniTransportView {
            get => _uniTransportView; private set {
                _uniTransportView = value as TFPEditorTransportView;
                OnPropertyChanged(nameof(UniTransportView));
            }
        }

        /// <summary>
        /// Must run only after CreateChildViews has filled both preview fields, since it
        /// dereferences them directly.
        /// </summary>
        private void InitializeViews() {
            // hide other transport UI that is not needed in this context:
            _leftPreviewView.IsTransportPartsVisible = false;
            _leftPreviewView.IsPlayerBarVisible = false;
            _rightPreviewView.IsTransportPartsVisible = false;
            _rightPreviewView.IsDualModeButtonVisible = true;
            _rightPreviewView.IsPlayerBarVisible = false;
        }
    }
}
