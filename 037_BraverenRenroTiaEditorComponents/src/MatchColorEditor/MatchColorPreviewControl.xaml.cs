/*
 * Hosts the Match Color preview by putting views that the preview model built into fixed slots of
 * this control. On load, the model's inlay view goes into InlayGrid and its transport view into
 * ButtonsHolder. Canvas size changes are passed to the pan-and-zoom calculator.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.MatchColorEditor
{
    /// <summary>
    /// Interaction logic for MatchColorPreviewControl.xaml
    /// </summary>
    public partial class MatchColorPreviewControl : UserControl
    {
        public MatchColorPreviewControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// The views are read only once, at load. They must already have been created on the model
        /// by then, or their slots stay empty.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is MatchColorPreviewModel)
            {
                MatchColorPreviewModel mdl = DataContext as MatchColorPreviewModel;
                if (mdl.Inlay != null)
                {
                    InlayGrid.Children.Add(mdl.Inlay.UIElement);
                }
                if (mdl.TransportButtonsView != null
                    && mdl.TransportButtonsView is ITransportView)
                {
                    ITransportView transportView = mdl.TransportButtonsView as ITransportView;
                    // Switches the transport view to its full element set before it is shown.
                    transportView.Elements = TransportElements.Full;
                    ButtonsHolder.Child = transportView.UIElement;
                }
            }
        }

        private void MediaCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext is MatchColorPreviewModel
                && (DataContext as MatchColorPreviewModel).PanZoomModel != null
                && (DataContext as MatchColorPreviewModel).PanZoomModel.PnZCal is Util.PanAndZoomCalculator)
            {
                ((DataContext as MatchColorPreviewModel).PanZoomModel.PnZCal as Util.PanAndZoomCalculator).CanvasSize = e.NewSize;
                // Forces a layout pass so the inlay follows the new canvas size at once.
                InlayGrid.UpdateLayout();
            }
        }
    }
}
