/*
 * Connects a ClipEditorAVModel to the view framework. The view owns a ClipEditorTimelineControl,
 * hands the control a reference to itself and the model as its DataContext, and places a
 * transport-controls view from ModelViewManager into the control's TransportButtons slot. The
 * constructor creates the control and subscribes to timeline panel events before any model exists.
 * For that reason those handlers look up the model on every call and ignore events while it is not
 * a ClipEditorAVModel. Initialize must run after Model is set, because it reads the transport and
 * base models from it; Shutdown undoes the wiring.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System.Windows;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.AppFramework;

namespace MediaEditor
{
    public class ClipEditorTimelineView : MediaEditorSubEditorView
    {
        private IProjectSettingsInspectorControlPanelModel _projectsettings;
        private ClipEditorTimelineControl _UserControl;
        /// <summary>
        /// Typed copy of Model, kept in step by the Model setter. The control's handlers use it
        /// directly.
        /// </summary>
        public ClipEditorAVModel _FCModel;
        private IModel _M_Transport = null;
        private IModel _M_BaseCE = null;

        public override void Shutdown()
        {
            _projectsettings = null;
            if (_UserControl != null)
            {
                // Removes the control's links back to this view, the model and the nested
                // transport UI before the control itself is dropped.
                _UserControl.View = null;
                _UserControl.DataContext = null;
                _UserControl.TransportButtons.Content = null;
                System.Windows.Data.BindingOperations.ClearAllBindings(_UserControl);
                _UserControl = null;
            }
            base.Shutdown();
        }

        public override string ViewName { get { return "ClipEditor timeline"; } }

        public override IModel Model
        {
            set
            {
                // The base setter runs first so that the Model getter below returns the new value.
                // A model of any other type leaves _FCModel null through the as cast.
                base.Model = value;
                if (Model != null)
                    _FCModel = Model as ClipEditorAVModel;
                else
                    _FCModel = null;
            }
        }

        public override FrameworkElement UIElement { get { return _UserControl; } }

        public override void CreateChildViews()
        {
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            _projectsettings = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            _UserControl.View = this;

            _UserControl.DataContext = Model;
            // For models that are not ClipEditorAVModel, the control keeps its DataContext but
            // gets no transport controls.
            if (!(Model is ClipEditorAVModel avModel))
                return;
            _M_BaseCE = avModel.M_BaseCE;
            _M_Transport = avModel.M_Transport;
            var hint = new MvViewHint(MvExpertLevel.Intermediate, "TransportControls");
            var viewTmp = Braveren.AppFramework.WPF.ModelViewManager.GetView(_M_Transport, hint);
            if (viewTmp is ITransportView)
            {
                var v = viewTmp as ITransportView;
                // Base set of transport buttons. Audio-only clips, meaning HasAudio is true and
                // IsVideo is false, also get MarkWhilePlaying.
                TransportElements element =
                    TransportElements.PlayStop |
                    TransportElements.Mark |
                    TransportElements.Stop |
                    TransportElements.PlayMix |
                    TransportElements.Clock |
                    TransportElements.Alt;
                if (Model is ClipEditorAVModel m)
                    if (m.HasAudio && !m.IsVideo)
                        element |= TransportElements.MarkWhilePlaying;
                v.Elements = element;
            }
            
            // Runs whether or not the view is an ITransportView. Only the Elements setup above
            // depends on that check.
            AddNestedView(viewTmp);
            var transportControl = viewTmp.UIElement;
            _UserControl.TransportButtons.Content = transportControl;
        }
       
        public ClipEditorTimelineView()
        {
            _UserControl = new ClipEditorTimelineControl();
            _UserControl.TimelinePanel.DurationChangedEvent += TimelinePanelDurationChanged;
            _UserControl.TimelinePanel.StartAndDurationChangedEvent += TimelinePanelOnStartAndDurationChanged;
        }

        void TimelinePanelDurationChanged(TimelineItem Element, double TimeChange, double NewDuration, bool SimulateOn)
        {
            ClipEditorAVModel VM = Model as ClipEditorAVModel;
            if (VM == null)
                return;
            // The panel's new duration sets the fade-out, and SimulateOn is forwarded unchanged.
            VM.UpdateFadeOut((MTime)NewDuration, SimulateOn);
        }

        void TimelinePanelOnStartAndDurationChanged(TimelineItem Element, double TimeChange, double NewStart, double NewDuration, bool SimulateOn)
        {
            ClipEditorAVModel VM = Model as ClipEditorAVModel;
            if (VM == null)
                return;
            // Only the new start is passed to UpdateFadeIn; TimeChange and NewDuration are not
            // used here.
            VM.UpdateFadeIn((MTime)NewStart, SimulateOn);
        }

        public ClipEditorAVModel TAU_Model
        {
            get
            {
                return _FCModel;
            }
        }

        public IProjectSettingsInspectorControlPanelModel ProjectSettings => _projectsettings;
    }
}
