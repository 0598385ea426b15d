/*
 * Timeline preview panel built on the generic preview view. After the base children are created,
 * it adds the media player as the inlay view, then the transport ruler and a timeline transport
 * view, each fetched from ModelViewManager. It listens to the player model: full-screen changes
 * put an overlay transport view onto the player, and asset loading re-announces IsSourceSelected.
 * Model reassignments after initialization redo both updates, and Shutdown detaches the player
 * listener.
 */
using System.ComponentModel;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TimelinePreviewView : GenericPreviewView
    {
        private bool _isInitialized;

        #region Constructor
        public TimelinePreviewView()
        {
            _userControl = new GenericPreviewControl();
        }
        #endregion Constructor

        public override string ViewName
        {
            get { return "TimelinePreviewView"; }
        }

        public override bool IsTimelinePartsVisible
        {
            get
            {
                return true;
            }
        }

        public override bool IsDualModeButtonVisible
        {
            get
            {
                // The dual-mode button stays hidden unless the model is also an IFeatureService
                // with the dual-window feature on; only then does the base value apply. The setter
                // always passes straight to the base.
                var featureService = GenericPreviewModel as IFeatureService;
                if (featureService == null || !featureService.IsFeatureEnabled[PixieFeatureenum.PxDualwindow_dkdpxs.ToString()])
                {
                    return false;
                }
                return base.IsDualModeButtonVisible;
            }

            set
            {
                base.IsDualModeButtonVisible = value;
            }
        }

        public void DetectInlayView()
        {
            _userControl.InlayViewElement.Content = null;
        }

        public override bool IsSourceSelected
        {
            get
            {
                // Returns false for a null model. Otherwise the model must also implement
                // IPreviewMediaPlayerModel, because the cast throws if it does not.
                return GenericPreviewModel != null && ((IPreviewMediaPlayerModel)GenericPreviewModel).IsAssetLoaded;
            }
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();

            var transportModel = GenericPreviewModel.M_Transport;

            var playerModel = GenericPreviewModel.M_Player;

            IView playerView = ModelViewManager.GetView(playerModel, MvViewHint);
            if (playerView != null)
            {
                // The subscription is on the player model captured here, and Shutdown unsubscribes
                // that same instance via InlayView.Model.
                playerView.Model.PropertyChanged += OnBasePlayerModelPropertyChanged;
                AddNestedView(playerView);
                InlayView = playerView;
            }

            // trancport ruler
            IView rulerView = ModelViewManager.GetView(transportModel, new MvViewHint(MvExpertLevel.ui, "TransportRuler"));
            if (rulerView != null)
            {
                AddNestedView(rulerView);
                TransportRulerView = rulerView;
            }

            // transport view
            IView tmpView = ModelViewManager.GetView(GenericPreviewModel, new MvViewHint(MvExpertLevel.ui, "TimelineTransport"));
            // Unlike the ruler, this view is requested for the whole preview model, not its
            // transport part.
            if (tmpView != null)
            {
                AddNestedView(tmpView);
                TransportView = tmpView;
            }

            // Until this flag is set, Model assignments skip the full-screen and IsSourceSelected
            // updates, which need the nested views.
            _isInitialized = true;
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
                if (_isInitialized && value != null)
                {
                    UpdateOnFullScreenChanged();
                    OnPropertyChanged("IsSourceSelected");
                }
            }
        }

        public override void Shutdown()
        {
            // The player model is taken first: base shutdown shuts the player view down, which
            // drops its model.
            var inlayModel = InlayView != null ? InlayView.Model : null;
            base.Shutdown();
            if (inlayModel != null)
            {
                inlayModel.PropertyChanged -= OnBasePlayerModelPropertyChanged;
            }
        }

        /// <summary>
        /// Does nothing unless both the transport and player models exist and the inlay view is an
        /// IBasePlayerView. In full screen, a new "Inlay" view of the transport model is fetched,
        /// initialized with a default MVCInfo and laid over the player. Leaving full screen clears
        /// the overlay.
        /// </summary>
        private void UpdateOnFullScreenChanged()
        {
            var basePlayerModel = GenericPreviewModel.M_Player;
            var transportModel = GenericPreviewModel.M_Transport;

            if (transportModel == null || basePlayerModel == null)
            {
                return;
            }

            bool isPlayerFullscreen = basePlayerModel.IsFullScreen;

            var basePlayerView = InlayView as IBasePlayerView;
            if (basePlayerView == null)
            {
                return;
            }

            if (isPlayerFullscreen)
            {
                IView view = ModelViewManager.GetView(transportModel, new MvViewHint(MvExpertLevel.ui, "Inlay"));
                view.Initialize(default(MVCInfo));
                basePlayerView.OverlayControlView = view;
            }
            else
            {
                basePlayerView.OverlayControlView = null;
            }
        }

        private void OnBasePlayerModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsSourceSelected is re-announced on IsAssetLoaded because its getter reads that
            // property. All other property names are ignored.
            switch (e.PropertyName)
            {
                case "IsFullScreen":
                    UpdateOnFullScreenChanged();
                    break;
                case "IsAssetLoaded":
                    OnPropertyChanged("IsSourceSelected");
                    break;
            }
        }
    }
}
