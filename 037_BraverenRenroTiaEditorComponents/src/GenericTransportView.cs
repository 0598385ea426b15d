/*
 * A transport view of type "Generic" that makes a SourceTLTransportControl its UI, with this view
 * as data context. When its child views are built, it fetches a normal-level "TransportControls"
 * view for the preview model's transport and nests it. That nested view gets a fixed set of
 * elements: sub-clip, frame stepping, in/out timecode, play, playback display mode, timecode mode
 * and preview mode change.
 */
using System.Windows;
using System.Windows.Automation;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class GenericTransportView : CommonTransportView
    {
        #region Constructor & Destructor
        public GenericTransportView()
        {
            _userControl = new SourceTLTransportControl() { DataContext = this };
        }

        #region Shutdown
        public override void Shutdown()
        {
            base.Shutdown();
        }
        #endregion
        #endregion

        #region Public Props
        public override string ViewName
        {
            get {
                return "Generic Transport View";
            }
        }
        public override bool IsAVSwitchAllowed
        {
            get
            {
                // IsAVSwitchAllowed is fixed to false for this view.
                return false;
            }
        }

        public override string TransportType
        {
            get { return "Generic"; }
        }


        public bool IsPreviewButtonsVisible
        {
            get
            {
                // Recomputed on every read with no change notification. It is false when no
                // IPixieHandler service is registered.
                bool isIconsVisible = false;
                var pixieService = PublicInterface.Get<IPixieHandler>();
                if (pixieService != null)
                {
                    isIconsVisible = pixieService.IsFeatureEnabled(PixieFeatureenum.PFF_PreviewButtons);
                }
                return isIconsVisible;
            }
        }
        #endregion

        #region CreateChildViews
        public override void CreateChildViews()
        {
            ITransportModel transportModel = (this.GenericPreviewModel as IPreviewMediaPlayerModel).M_Transport;

            IPixieHandler pixieService = Braveren.AppFramework.PublicInterface.Get<IPixieHandler>();
            if (transportModel != null)
            {
                // The flag is set on the transport model before the view is requested, so it stays
                // set even when no matching view is returned below.
                transportModel.IsNeedMarkDuration = true;
                ITransportView view = ModelViewManager.GetView(transportModel, 
                    new MvViewHint( 
                        MvExpertLevel.Normal, 
                        "TransportControls")) as ITransportView;

                // GetView's result is cast with as, so a view that is not an ITransportView is
                // treated like no view and nothing is nested.
                if (view != null)
                {
                    view.Elements = TransportElements.SubClip | TransportElements.FrameFwd | TransportElements.FrameBkwd | TransportElements.SetInTC | TransportElements.SetOutTC | TransportElements.TransportPlay | TransportElements.PlaybackDisplayMode | TransportElements.TimecodeMode | TransportElements.PreviewModeChange;
                    AddNestedView(view);
                    TransportView = view;
                }
            }
        }	
        #endregion
    }
}
