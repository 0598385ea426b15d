/*
 * A view whose UI is a TFPEditorTransportControl bound to itself. When its child views are built,
 * it asks ModelViewManager for a normal-level "TransportControls" view of the TFPEditorModel's
 * transport and limits it to rewind, forward, stop, cycle, playback display mode and timecode
 * mode. It then nests that view and exposes it through TFPTransportView with a change
 * notification.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class TFPEditorTransportView : View
    {
        #region Public Methods

        public TFPEditorTransportView()
        {
            _userControl = new TFPEditorTransportControl() { DataContext = this };
        }
        #endregion


        #region Public props
        public override string ViewName
        {
            get
            {
                return "TFPEditorTransportView";
            }
        }

        /// <summary>
        /// Null when Model is not a TFPEditorModel; CreateChildViews dereferences it, so the model
        /// must be set before child views are created.
        /// </summary>
        protected TFPEditorModel TrimEditorModel { get { return this.Model as TFPEditorModel; } }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public IView TFPTransportView {
            get => _tfpTransportView;
            private set {
                // Notifies only on an actual change, so assigning the same view again raises
                // nothing.
                if(_tfpTransportView != value) {
                    _tfpTransportView = value;
                    this.OnPropertyChanged(nameof(TFPTransportView));
                }
            }
        }

        #endregion

        #region CreateChildViews

        public override void CreateChildViews()
        {
            base.CreateChildViews();

            ITransportModel transportModel = TrimEditorModel.M_Transport ;

            ITransportView view = ModelViewManager.GetView(transportModel,
                new MvViewHint(
                    MvExpertLevel.Normal,
                    "TransportControls")) as ITransportView;
            if (view != null)
            {
                view.Elements = TransportElements.Rewind | TransportElements.Forward | TransportElements.TransportStop | TransportElements.Cycle | TransportElements.PlaybackDisplayMode | TransportElements.TimecodeMode;
                if ((TransportElements.TransportPlay & view.Elements) != TransportElements.None)
                {
                    view.Elements &= (~TransportElements.TransportPlay);
                }
                AddNestedView(view);
                TFPTransportView = view;
            }
        }
        #endregion

        #region Private vars

        private TFPEditorTransportControl _userControl;
        private IView _tfpTransportView;
        #endregion
    }
}
