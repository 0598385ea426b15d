/*
 * Wraps a TrimEditorTransportControl whose DataContext is this view, and nests a
 * transport-controls view for the trim editor's transport model. CreateChildViews asks
 * ModelViewManager for an advanced "TransportControls" view and limits its visible elements. It
 * then adds the result as a nested view and exposes it through TrimTransportView, which raises
 * change notification only when the reference actually changes.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class TrimEditorTransportView : View
    {
        private TrimEditorTransportControl _userControl;

        public TrimEditorTransportView()
        {
            _userControl = new TrimEditorTransportControl { DataContext = this };
        }

        public override string ViewName => "TrimEditorTransportView";

        /// <summary>
        /// This is null when Model is not an ITrimEditorModel. CreateChildViews reads M_Transport
        /// from it, so the model must be an ITrimEditorModel before that call.
        /// </summary>
        protected ITrimEditorModel TrimEditorModel => Model as ITrimEditorModel;

        public override FrameworkElement UIElement => _userControl;

        private IView _trimTransportView;
        public IView TrimTransportView
        {
            get { return _trimTransportView; }
            private set
            {
                if (_trimTransportView != value)
                {
                    _trimTransportView = value;
                    OnPropertyChanged(nameof(TrimTransportView));
                }
            }
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();

            // Create a child view for the transport controls
            ITransportModel childModel = TrimEditorModel.M_Transport;
            // If the returned view is not an ITransportView, the cast gives null. In that case
            // nothing is nested and TrimTransportView keeps its previous value.
            ITransportView transportView = ModelViewManager.GetView(childModel, new MvViewHint(MvExpertLevel.Advanced, "TransportControls")) as ITransportView;
            if (transportView != null)
            {
                // Customize which UI parts are shown
                transportView.Elements = TransportElements.CenterCluster
                    | TransportElements.SyncCluster
                    | TransportElements.PlaybackDisplayToggleButton;
                // After the assignment above, GoFreeze can be set only if one of the three
                // combined flags includes it; this step clears it in that case.
                if ((transportView.Elements & TransportElements.GoFreeze) != 0)
                {
                    transportView.Elements &= ~TransportElements.GoFreeze;
                }
                AddNestedView(transportView);

                TrimTransportView = transportView;
            }
        }
    }
}
