/*
 * Transport view for mask editing. It shows a SourceTLTransportControl bound to itself and offers
 * a fixed list of fit/zoom choices. The constructor builds that control and the eight zoom items,
 * whose order sets the meaning of FitZoomSelectedIndex. CreateChildViews takes the transport model
 * from GenericPreviewModel, turns off mark duration, and nests an advanced transport view limited
 * to play controls, frame number, progress bar and timecode.
 */
#region Using directives
using System.Collections.ObjectModel;
using System.Windows.Controls;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using NGS = Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;
using System.Windows;
#endregion

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class MaskTransportView : CommonTransportView
    {
        /// <summary>
        /// Index into _fitZoomComboList, starting at 0 (the Fit item).
        /// </summary>
        private int _fitZoomSelectedIndex = 0;
        private ObservableCollection<ComboBoxItem> _fitZoomComboList = new ObservableCollection<ComboBoxItem>();

        public MaskTransportView()
        {
            // The control's DataContext is this view, so its bindings read FitZoomComboList and
            // FitZoomSelectedIndex from here.
            _userControl = new SourceTLTransportControl
            {
                DataContext = this
            };
            _userControl.Loaded += OnUserControlLoaded;

            // The call order sets the indexes: Fit is 0, 10% is 1, 25% is 2, and so on up to 400%
            // at 7.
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
            // Raising the change once the control has loaded makes its bindings pick up the
            // current index, which may have been set before the control was loaded.
            OnPropertyChanged("FitZoomSelectedIndex");
        }
        public override string ViewName
        {
            get { return "MaskTransportView"; }
        }

        public override string TransportType
        {
            get { return "Mask"; }
        }

        public override bool IsPipSwitchAllowed
        {
            get { return false; }
        }

        public override void CreateChildViews()
        {
            ITransportModel model = ((IPreviewMediaPlayerModel)GenericPreviewModel).M_Transport;
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();

            // The null check only guards this flag. The model is still passed to GetView below
            // even when it is null.
            if (model != null)
                model.IsNeedMarkDuration = false;

            // When the manager returns nothing that implements ITransportView, no child is nested
            // and TransportView keeps its previous value.
            if (ModelViewManager.GetView(model,
                new MvViewHint(MvExpertLevel.Advanced, "TransportControls")) is ITransportView transportView)
            {
                transportView.Elements =
                    TransportElements.PlayControls |
                    TransportElements.FrameNumber |
                    TransportElements.ProgressBar |
                    TransportElements.TimecodeView;
                AddNestedView(transportView);
                TransportView = transportView;
            }
        }

        public override bool IsFitZoomAllowed => true;
        public override ObservableCollection<ComboBoxItem> FitZoomComboList
        {
            get { return _fitZoomComboList; }
        }
        private void AddFitZoomComboItem(string content, FitZoomEnum tag)
        {
            // Tag holds the FitZoomEnum value, so a selected item can be mapped back to a zoom
            // level.
            _fitZoomComboList.Add(new ComboBoxItem()
            {
                Content = content,
                Tag = tag
            });
        }
        public override int FitZoomSelectedIndex
        {
            get { return _fitZoomSelectedIndex; }
            set
            {
                // Change notification is raised only when the index really changes.
                if (_fitZoomSelectedIndex != value)
                {
                    _fitZoomSelectedIndex = value;
                    OnPropertyChanged("FitZoomSelectedIndex");
                }
            }
        }
    }
}
