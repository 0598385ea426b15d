/*
 * Transport panel for the timeline preview. The constructor binds the shared transport control and
 * fills a fit-zoom combo list. CreateChildViews builds a nested transport-controls view, picks its
 * buttons from a feature flag and remembers that set. When the model enters trim mode, the buttons
 * shrink to a trim set; leaving trim mode restores the remembered set and resets the loop state. A
 * model swap after initialization repoints the nested view at the new transport part and applies
 * the same rule.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TimelineTransportView : CommonTransportView
    {
        /// <summary>
        /// The button set chosen in CreateChildViews, put back whenever trim mode ends.
        /// </summary>
        private TransportElements _initialTimelineTransportButtons;
        private bool _initialized;

        public TimelineTransportView()
        {
            _userControl = new SourceTLTransportControl
            {
                DataContext = this
            };
            _userControl.Loaded += OnUserControlLoaded;
            // The field initializer has already created the list before this runs. Items go in
            // this order, so index 0 is Fit and index 5 is 100%, and the default selected index 0
            // shows Fit.
            AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Fit"), FitZoomEnum.fit);
            AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_10"), FitZoomEnum.persent_10);
            AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_25"), FitZoomEnum.persent_25);
            AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_50"), FitZoomEnum.persent_50);
            AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_75"), FitZoomEnum.persent_75);
            AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_100"), FitZoomEnum.persent_100);
            AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_200"), FitZoomEnum.persent_200);
            AddFitZoomComboItem(StringTranslator.GetString("TimelineTransportView.FitZoom.Persent_400"), FitZoomEnum.persent_400);
        }

        public void OnUserControlLoaded(object sender, RoutedEventArgs e)
        {
            // Re-announces the index once the control has loaded, so the bound combo picks up the
            // current selection.
            OnPropertyChanged("FitZoomSelectedIndex");
        }

        public override string ViewName
        {
            get { return "TimelineTransportView"; }
        }

        #region Swish Preview Editor
        public override string TransportType
        {
            get { return "Timeline"; }
        }

        public override bool IsPipSwitchAllowed
        {
            get { return _isPipSwitchAllowed; }
        }
        #endregion

        public override void CreateChildViews()
        {
            var transportModel = GenericPreviewModel.M_Transport;
            var _pixieHandler = PublicInterface.Get<IPixieHandler>();

            if (transportModel != null)
            {
                // The timeline panel turns mark durations off, while the source panel turns them
                // on.
                transportModel.IsNeedMarkDuration = false;
            }
            // The view is requested even when transportModel is null. A result that is not an
            // ITransportView leaves TransportView unset.
            var tmpView = ModelViewManager.GetView(transportModel, new MvViewHint(MvExpertLevel.ui, "TransportControls")) as ITransportView;
            if (tmpView != null)
            {
                // Loop is included only with the PxAppendtlsample_cpwzkk feature. Unlike the
                // source panel, MarkClip takes the place of Mark and no second flag removes
                // buttons.
                if (_pixieHandler.IsFeatureEnabled(PixieFeatureenum.PxAppendtlsample_cpwzkk))
                {
                    tmpView.Elements = TransportElements.Ffwd |
                        TransportElements.Rew |
                        TransportElements.CueToIn |
                        TransportElements.CueToOut |
                        TransportElements.MarkIn |
                        TransportElements.MarkOut |
                        TransportElements.MarkClip |
                        TransportElements.PlayReverse |
                        TransportElements.Play |
                        TransportElements.Stop |
                        TransportElements.Shuttle |
                        TransportElements.StepFwd |
                        TransportElements.StepRev |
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
                        TransportElements.MarkClip |
                        TransportElements.PlayReverse |
                        TransportElements.Play |
                        TransportElements.Stop |
                        TransportElements.Shuttle |
                        TransportElements.StepFwd |
                        TransportElements.StepRev;
                }
                AddNestedView(tmpView);
                TransportView = tmpView;
                // Saved so ReinitTransportButtons can restore it after trim mode.
                _initialTimelineTransportButtons = tmpView.Elements;

            }
            // This is set even when no transport view was created, which is why the Model setter
            // also checks TransportView for null.
            _initialized = true;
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
                if (_initialized && value != null && TransportView != null)
                {
                    // The nested view must follow the new model's transport part. The buttons are
                    // recomputed because that part's trim state may differ.
                    TransportView.Model = GenericPreviewModel.M_Transport;
                    ReinitTransportButtons();
                }
            }
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "IsTrimMode":
                    // Both entering and leaving trim mode arrive here, and ReinitTransportButtons
                    // reads the current state to decide which set to show.
                    ReinitTransportButtons();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Example: with the loop feature on, entering trim mode leaves Ffwd, Rew, CueToIn,
        /// CueToOut and Ruler. Leaving it restores the saved fourteen buttons, including Loop, and
        /// sets LoopState to 0.
        /// </summary>
        private void ReinitTransportButtons()
        {
            var tmpView = TransportView as ITransportView;
            if (tmpView == null)
            {
                return;
            }

            // The preview model must implement IPreviewMediaPlayerModel; the cast throws
            // otherwise.
            var genericPM = ((IPreviewMediaPlayerModel)GenericPreviewModel);
            var tmpModel = genericPM.M_Transport;
            if (tmpModel == null)
            {
                return;
            }
            if (tmpModel.IsTrimMode)
            {
                tmpView.Elements = TransportElements.Ffwd |
                    TransportElements.Rew |
                    TransportElements.CueToIn |
                    TransportElements.CueToOut |
                    TransportElements.Ruler;

                if ((tmpView.Elements & TransportElements.Loop) == TransportElements.Loop)
                {
                    tmpView.Elements &= ~TransportElements.Loop;
                }
            }
            else
            {
                // If trim mode ends before CreateChildViews has run, this writes the field's
                // default value.
                tmpView.Elements = _initialTimelineTransportButtons;
                tmpModel.LoopState = 0;
            }
        }

        public override bool IsFitZoomAllowed
        {
            get { return true; }
        }

        public override ObservableCollection<ComboBoxItem> FitZoomComboList
        {
            get { return _fitZoomComboList; }
        }

        private void AddFitZoomComboItem(string content, FitZoomEnum tag)
        {
            _fitZoomComboList.Add(new ComboBoxItem
            {
                Content = content,
                Tag = tag,
            });
        }

        public override int FitZoomSelectedIndex
        {
            get { return _fitZoomSelectedIndex; }
            set
            {
                // Notifies only on a change, whereas OnUserControlLoaded raises the same
                // notification unconditionally.
                if (_fitZoomSelectedIndex != value)
                {
                    _fitZoomSelectedIndex = value;

                    OnPropertyChanged("FitZoomSelectedIndex");
                }
            }
        }
        /// <summary>
        /// Backs IsPipSwitchAllowed and starts true.
        /// </summary>
        public bool _isPipSwitchAllowed=true;
        #region private member
        private int _fitZoomSelectedIndex;
        private ObservableCollection<ComboBoxItem> _fitZoomComboList = new ObservableCollection<ComboBoxItem>();
        #endregion
    }
}
