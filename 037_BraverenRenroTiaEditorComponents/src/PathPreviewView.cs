/*
 * Drives a preview panel that draws the paths of the effect being edited, alongside a player view
 * set as the inlay view. CreateChildViews builds nested views from the model, then dedicated
 * player, transport ruler and transport views. The view follows the model's document in two steps.
 * It subscribes to Document.Changed when "PathDocumentAndID" changes, and it unsubscribes just
 * before "Document" changes. Each document change is queued on the control's dispatcher, where
 * RefreshPath rebuilds the path bags given to the canvas. GetFitPreviewSize gives the control the
 * player's size scaled to fit the preview area.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class PathPreviewView : GenericPreviewView
	{
		private IBasePlayerModel _playerModel;
        PathPreviewControl _control;

        public PathPreviewView() : base()
        {
            // The control is bound to this view, so its handlers can cast DataContext back to
            // PathPreviewView.
            _control = new PathPreviewControl();
            _control.DataContext = this;
        }

        public override void CreateChildViews()
        {
            foreach (Model nestedModel in Model.NestedModels)
            {
                // Player and transport models get their own views below with specific hints, so
                // they are skipped here to avoid adding them twice.
                if (nestedModel is IBasePlayerModel || nestedModel is ITransportModel)
                    continue;

                IView view = ModelViewManager.GetView(nestedModel, this.MvViewHint);
                if (view != null)
                    AddNestedView(view);
            }

            // Create transport view
            ITransportModel transport = GenericPreviewModel.M_Transport;
            IBasePlayerModel player = GenericPreviewModel.M_Player;
            // Kept for GetFitPreviewSize, which needs the player's original size and pixel aspect.
            _playerModel = player;
            IView playerView = ModelViewManager.GetView(player, this.MvViewHint);
            if (playerView != null)
            {
                AddNestedView(playerView);
                InlayView = playerView;
            }
            IView ttv = ModelViewManager.GetView(transport, new MvViewHint(MvExpertLevel.Advanced, "TransportRuler"));
            if (ttv != null)
            {
                AddNestedView(ttv);
                TransportRulerView = ttv;
            }
            IView tv = ModelViewManager.GetView(this.GenericPreviewModel, new MvViewHint(MvExpertLevel.Advanced, "GenericTransportView"));
            if (tv != null)
            {
                AddNestedView(tv);
                TransportView = tv;
            }

        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "PathDocumentAndID":
                    {
                        if (Model is GenericPreviewModel model)
                        {
                            if (model.Document != null)
                            {
                                // Removing the handler before adding it keeps a single
                                // subscription when the same document is reported again. Removing
                                // a handler that was never added does nothing.
                                model.Document.Changed -= Document_Changed;
                                model.Document.Changed += Document_Changed;
                            }
                        }

                        RefreshPath();
                    }
                    break;
                default:
                    break;
            }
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

                if (Model is GenericPreviewModel model)
                {
                    // PropertyChanging lets the view detach from the old document while
                    // model.Document still refers to it.
                    model.PropertyChanging += Model_PropertyChanging;
                }
            }
        }

        private void Model_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            switch (e.PropertyName)
            {
                // This is raised before the value changes, so model.Document here is still the
                // outgoing document.
                case "Document":
                    {
                        if (Model is GenericPreviewModel model)
                        {
                            if (model.Document != null)
                            {
                                model.Document.Changed -= Document_Changed;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private void Document_Changed(object sender, DocumentChangedEventArgs e)
        {
            // RefreshPath updates the canvas, which belongs to the control's dispatcher.
            // BeginInvoke queues the refresh there and does not block whoever raised the event.
            _control.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                RefreshPath();
            }));
        }

        /// <summary>
        /// Returns without touching the canvas when there is no preview model, no document, an
        /// invalid path ID or no effect. In those cases the previous drawing stays.
        /// </summary>
        private void RefreshPath()
        {
            if (!(Model is GenericPreviewModel model)) return;

            if (model.Document == null) return;

            if (model.EditPathID == ID.InvalidId) return;

            var obj = model.Document.GetObject(model.EditPathID);
            var path = obj?.As<IEffect>();
            if (path == null)
                return;

            var prop = path.GetProperty(path.Categories);

            var effectManager = PublicInterface.Get<IEffectManager>();
            IOperatorEditorDescription ed = effectManager.GetEditorDescription(prop.ID);
            if (ed == null || ed.PathGroups == null)
                return;

            var pathBags = new List<PathBag>();
            foreach (IOperatorEditorPathGroupDescription group in ed.PathGroups)
            {
                // Reads the group's parameter as an int at time 0. Only groups where it equals 1
                // are drawn; for example, a value of 0 skips the group.
                var count = prop.InterpolatePositions<int>(group.ParameterID, (MTime)0.0, 0);
                if (count != 1)
                    continue;

                var pathBag = new PathBag(group, prop);
                pathBags.Add(pathBag);
            }
            // Replaces the canvas contents. If no group qualifies, the canvas gets an empty list.
            _control.drawCanvas.SetBag(pathBags);
        }

        /// <summary>
        /// Starts from the preview area size and returns it unchanged when there is no player, or
        /// when the original width, height or pixel aspect is zero; this also avoids dividing by
        /// zero. Otherwise the original size is scaled by the smaller ratio. Example: an area of
        /// 800x600 and an original of 1920x1080 give ratios 0.4167 and 0.5556, so the result is
        /// 800x450.
        /// </summary>
        public void GetFitPreviewSize(out double width, out double height)
        {
            width = _control.previewContent.ActualWidth;
            height = _control.previewContent.ActualHeight;
            if (_playerModel == null) return;
            if (_playerModel.OriginalSize.Width == 0) return;
            if (_playerModel.OriginalSize.Height == 0) return;
            if (_playerModel.PixelAspect == 0) return;
            var widthRatio = _control.previewContent.ActualWidth / _playerModel.OriginalSize.Width;
            var heightRatio = _control.previewContent.ActualHeight / _playerModel.OriginalSize.Height;
            var ratio = Math.Min(widthRatio, heightRatio);
            width = _playerModel.OriginalSize.Width * ratio;
            height = _playerModel.OriginalSize.Height * ratio;
        }

		/// <summary>
		/// Always reports true, and the setter ignores the assigned value.
		/// </summary>
		public override Boolean IsSourceSelected
		{
			get
			{
				return true;
			}
			set
			{ }
		}

		public override String ViewName
		{
			get
			{
				return "PathPreviewView";
			}
		}

		public override System.Windows.FrameworkElement UIElement
		{
			get
			{
                return this._control;
			}
		}
	}
}
