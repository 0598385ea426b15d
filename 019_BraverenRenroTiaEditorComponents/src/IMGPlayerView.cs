/*
 * Abstract view for the title/DVD player that connects its model to an embedded base player view.
 * Setting Model subscribes to the IMGPlayerModel's changes, so a ResolutionEditMode notification
 * opens the resolution dialog and passes the returned format back to the model. Initialize must
 * run before full-screen handling works. It finds the child view named BasePlayer and listens for
 * IsFullScreen on that view's model. That notification installs or removes an inlay transport view
 * as the overlay and forwards mouse enter and leave on it to the model.
 */
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;


namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public abstract class IMGPlayerView : View, IIMGPlayerView
    {
        protected IBasePlayerView _inlayView;
        protected IModel _inlayModel;
        
        /// <summary>
        /// Only an IMGPlayerModel is kept in _model; any other value leaves _model null so the
        /// handlers here do nothing. The old model's handler is removed first, so a replaced model
        /// stops calling this view.
        /// </summary>
        public override IModel Model
        {
            set
            {
                base.Model = value;

                if (_model != null)
                {
                    _model.PropertyChanged -= OnIMGPlayerModel_PropertyChanged;
                }
                _model = value as IMGPlayerModel;
                if (_model != null)
                {
                    _model.PropertyChanged += OnIMGPlayerModel_PropertyChanged;
                }
            }
        }

        private IMGPlayerModel _model;

        private void OnIMGPlayerModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ResolutionEditMode" && _model != null)
            {
                bool isApply = false;
                var newFormat = ResolutionControlDialog
                    .RunDialog(_model.VideoFormat, Model, ref isApply);

                // The format is passed on even when the dialog is cancelled (it then gives back the
                // input format), because isApply is not checked here.
                _model.UpdateVideoFormatCommand(newFormat);
            }
        }

        #region IView Members

        public override System.Windows.FrameworkElement GetElementByName(string name)
        {
            return null;
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            // Initialize relies on a child view named BasePlayer that implements IBasePlayerView
            // being found here.
            _inlayView = FindView("BasePlayer", true) as IBasePlayerView;
            _inlayModel = _inlayView.Model;
            _inlayModel.PropertyChanged += OnBasePlayerPropertyChanged;
        }

        public override void Shutdown()
        {
            MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(IMGPlayerView).Name + " View");

            base.Shutdown();

            if (_inlayModel != null)
            {
                _inlayModel.PropertyChanged -= OnBasePlayerPropertyChanged;
                _inlayModel = null;
            }

            // Going through the Model setter with null also unsubscribes from the IMGPlayerModel.
            Model = null;
        }

        private void OnBasePlayerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var model = sender as IBasePlayerModel;
            if (e.PropertyName == "IsFullScreen")
            {
                bool isFullScreen = model.IsFullScreen;

                IView inplayView = ModelViewManager.GetView((Model as IMGPlayerModel).TransportModel,
                                                              new MvViewHint(MvExpertLevel.Normal, "Inlay"));
                inplayView.Initialize(new MVCInfo());

                // Entering full screen puts the transport view over the player; leaving full
                // screen unhooks its mouse handlers and removes the overlay.
                if (isFullScreen)
                {
                    _inlayView.OverlayControlView = inplayView;
                    inplayView.UIElement.MouseEnter += OnMouseEnterTransportView;
                    inplayView.UIElement.MouseLeave += OnMouseLeaveTransportView;
                }
                else
                {
                    inplayView.UIElement.MouseEnter -= OnMouseEnterTransportView;
                    inplayView.UIElement.MouseLeave -= OnMouseLeaveTransportView;
                    _inlayView.OverlayControlView = null;
                }

            }
        }

        /// <summary>
        /// While the pointer is over the transport overlay the model is told to leave its natural
        /// position; leaving the overlay restores it.
        /// </summary>
        private void OnMouseEnterTransportView(object sender, MouseEventArgs e)
        {
            if (_model != null)
            {
                _model.LeaveNaturalPositionCommand();
            }
        }
        private void OnMouseLeaveTransportView(object sender, MouseEventArgs e)
        {
            if (_model != null)
            {
                _model.SetNaturalPositionCommand();
            }
        }
#endregion
    }
}
