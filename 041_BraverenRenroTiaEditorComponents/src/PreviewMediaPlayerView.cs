/*
 * Hosts the base player inside the preview player control and keeps a transport overlay in step
 * with the player's full-screen state. Initialize finds the BasePlayer view, puts its UI element
 * into PlayerHolder, subscribes to its model's PropertyChanged, and sets the overlay once. Each
 * IsFullScreen change sets the overlay again. Shutdown reverses this by emptying PlayerHolder and
 * unsubscribing. Nested models other than the transport model become child views.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class PreviewMediaPlayerView : View, IPreviewMediaPlayerInlayView, IPublicInterface
    {
        private PreviewMediaPlayerControl _UserControl;
        private bool _isFullScreen;

        public string Description
        {
            get { return "Preview Media Player Inlay View"; }
        }

        public override string ViewName
        {
            get { return "PreviewMediaPlayerInlay"; }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                _UserControl.ViewModelContext.DataContext = Model;
            }
        }

        protected IPreviewMediaPlayerModel PreviewMediaPlayerModel
        {
            get { return Model as IPreviewMediaPlayerModel; }
        }

        public override void Shutdown()
        {
            // Cleared first so the player element can be given another parent, since a WPF element
            // can have only one logical parent.
            _UserControl.PlayerHolder.Child = null;

            IView view = FindView("BasePlayer", true);
            if (view != null)
            {
                ((INotifyPropertyChanged)view.Model).PropertyChanged -= OnBasePlayerPropertyChanged;
            }

            base.Shutdown();
        }

        public override FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        /// <param name="name"></param>
        /// <returns></returns>
        public override FrameworkElement GetElementByName(string name)
        {
            return null;
        }

        /// <param name="info"></param>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            // A BasePlayer view must exist here; a null result would throw at the subscription
            // below.
            IView basePlayerView = FindView("BasePlayer", true);

            ((INotifyPropertyChanged)basePlayerView.Model).PropertyChanged += OnBasePlayerPropertyChanged;

            FrameworkElement element = basePlayerView.UIElement;
            if (element != null)
            {
                _UserControl.PlayerHolder.Child = element;
            }

            InitFullScreenMode(basePlayerView.Model as IBasePlayerModel);
        }
        
        private void OnBasePlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IBasePlayerModel player = sender as IBasePlayerModel;
            // sender is the base player model, so the handler reads the new full-screen state from
            // it.
            if (e.PropertyName == "IsFullScreen")
            {
                InitFullScreenMode(player);
            }
        }

        private void InitFullScreenMode( IBasePlayerModel basePlayerModel )
        {
            // The overlay is built only when the model reports full screen and this view has not
            // already built one. Every other combination removes the overlay and clears the flag.
            bool isFs = basePlayerModel.IsFullScreen;
            IBasePlayerView player =
                FindView("BasePlayer", true, PreviewMediaPlayerModel.M_Player, 0) as IBasePlayerView;

            if (isFs && !_isFullScreen)
            {
                IModel model = PreviewMediaPlayerModel.M_Transport;
                // The transport model's DVDMode picks the DVD inlay or the plain inlay, both at
                // expert level. The chosen view is initialized before it is handed to the player.
                IView view = ((ITransportModel)model).DVDMode
                    ? ModelViewManager.GetView(model, new MvViewHint(MvExpertLevel.Expert, "DVDInlay"))
                    : ModelViewManager.GetView(model, new MvViewHint(MvExpertLevel.Expert, "Inlay"));
                view.Initialize(new MVCInfo());
                player.OverlayControlView = view;
                _isFullScreen = true;
            }
            else
            {
                player.OverlayControlView = null;
                _isFullScreen = false;
            }
        }

        public override void CreateChildViews()
        {
            // Transport models are skipped, so the transport view appears only as the full-screen
            // overlay. Models with no matching view are left out.
            foreach (IModel nestModel in Model.NestedModels)
            {
                if (!(nestModel is ITransportModel))
                {
                    IView view = ModelViewManager.GetView(nestModel, MvViewHint);
                    if (view != null)
                    {
                        AddNestedView(view);
                    }
                }
            }
        }

        public PreviewMediaPlayerView()
        {
            _UserControl = new PreviewMediaPlayerControl();
        }
    }
}
