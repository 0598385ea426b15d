/*
 * Transport panel for the source preview. It builds a nested transport-controls view for the
 * preview model's transport part and picks that view's buttons from feature flags queried through
 * PublicInterface. CreateChildViews reads M_Transport from the model with no null check, so a
 * model implementing IGenericPreviewModel must be set before it runs. For bindings, the view also
 * carries an insert-to-timeline command and a timeline-enabled flag, and Shutdown clears the
 * command.
 */
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Transport Control View for Editor/Preview and it is always used together with genericPreviewView
    /// </summary>
    public class SourceTransportView : CommonTransportView, ISourceTransportView
    {
        #region Constructors

        /// <summary>
        /// The control is bound at once so bindings resolve before any model arrives; the base
        /// Model setter rebinds it later.
        /// </summary>
        public SourceTransportView()
        {
            _userControl = new SourceTLTransportControl
            {
                DataContext = this
            };
        }

        public override void Shutdown()
        {
            base.Shutdown();
            // The setter raises a change notification, so bindings see the command removed.
            InsertToTimelineCommand = null;
        }
        #endregion

        public override string ViewName
        {
            get
            {
                return "Source Transport View";
            }
        }

        public override bool IsAVSwitchAllowed
        {
            get
            {
                return true;
            }
        }
        #region  Swish Preview Editor
        public override string TransportType
        {
            get { return "Source"; }
        }
        /// <summary>
        /// This is re-read on every get and never announced by a change notification. Without a
        /// pixie handler it yields false.
        /// </summary>
        public bool IsPreviewButtonsVisible 
        {
            get
            {
                bool isPreviewButtonsVisible = false;
                var _pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (_pixieHandler != null)
                {
                    isPreviewButtonsVisible = _pixieHandler.IsFeatureEnabled(PixieFeatureenum.PxPreviewbuttons);
                }
                return isPreviewButtonsVisible;
            }
        }
        public override void CreateChildViews()
        {
            var transportModel = GenericPreviewModel.M_Transport;
            var _pixieHandler = PublicInterface.Get<IPixieHandler>();

            if (transportModel != null)
            {
                // mark duration
                transportModel.IsNeedMarkDuration = true;
                // The hint asks for the transport-controls view of the transport model. A result
                // that is not an ITransportView is dropped, and then no child view is added.
                var tmpView = ModelViewManager.GetView(transportModel, new MvViewHint(MvExpertLevel.ui, "TransportControls")) as ITransportView;
                if (tmpView != null)
                {
                    // The two button sets differ only in Loop, which is added when the
                    // PxAppendtlsample_cpwzkk feature is on.
                    if (_pixieHandler != null && _pixieHandler.IsFeatureEnabled(PixieFeatureenum.PxAppendtlsample_cpwzkk))
                    {
                        tmpView.Elements = TransportElements.Ffwd |
                                       TransportElements.Rew |
                                       TransportElements.CueToIn |
                                       TransportElements.CueToOut |
                                       TransportElements.MarkIn |
                                       TransportElements.MarkOut |
                                       TransportElements.Play |
                                       TransportElements.PlayReverse |
                                       TransportElements.Stop |
                                       TransportElements.Shuttle |
                                       TransportElements.StepFwd |
                                       TransportElements.StepRev |
                                       TransportElements.Mark |
                                       TransportElements.Loop;
                    }
                    else
                    {
                        tmpView.Elements = TransportElements.Ffwd |
                                       TransportElements.Rew |
                                       TransportElements.CueToIn |
                                       TransportElements.CueToOut |
                                       TransportElements.MarkIn |
                                       TransportElements.MarkOut |
                                       TransportElements.Play |
                                       TransportElements.PlayReverse |
                                       TransportElements.Stop |
                                       TransportElements.Shuttle |
                                       TransportElements.StepFwd |
                                       TransportElements.StepRev |
                                       TransportElements.Mark;
                    }
                    // Mark is then stripped unless the timecode-operations feature is enabled.
                    // Example: with no pixie handler, the 13-button set without Loop loses Mark,
                    // leaving 12 buttons.
                    if (_pixieHandler == null || !_pixieHandler.IsFeatureEnabled(PixieFeatureenum.PxTimecodeoperationsadd_fbjbxf))
                    {
                        tmpView.Elements = tmpView.Elements & ~TransportElements.Mark;
                    }

                    // The child is registered as nested before being published through
                    // TransportView, whose setter notifies the panel binding.
                    AddNestedView(tmpView);
                    TransportView = tmpView;
                }
            }
        }


        public ICommand InsertToTimelineCommand
        {
            get
            {
                return _insertToTimelineCommand;
            }
            set
            {
                _insertToTimelineCommand = value;
                OnPropertyChanged("InsertToTimelineCommand");
            }
        }
        private ICommand _insertToTimelineCommand;

        public bool IsTimelineEnabled
        {
            get
            {
                return _isTimelineEnabled;
            }
            set
            {
                // Notifies only on a real change; the backing field starts true, so the timeline
                // is enabled by default.
                if (_isTimelineEnabled != value)
                {
                    _isTimelineEnabled = value;
                    OnPropertyChanged("IsTimelineEnabled");
                }
            }
        }
        
        private bool _isTimelineEnabled = true;
        #endregion
    }
}
