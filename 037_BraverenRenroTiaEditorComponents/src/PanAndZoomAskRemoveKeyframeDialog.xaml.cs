/*
 * Asks how to proceed when keyframes are involved, with three answers: proceed, remove or cancel.
 * Each button stores its answer in PanAndZoomAskRemoveKeyframeMode and closes the window without
 * setting DialogResult. The caller reads that property after the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for PanAndZoomAskRemoveKeyframeDialog.xaml
    /// </summary>
    public partial class PanAndZoomAskRemoveKeyframeDialog : Braveren.AppFramework.WPF.BraverenWindow
    {

        private PanAndZoomAskRemoveKeyframeEnum _panAndZoomAskRemoveKeyframeMode;
        public PanAndZoomAskRemoveKeyframeDialog()
        {
            InitializeComponent();
            // Cancel is preset, so closing the window by any means other than the three buttons
            // reports Cancel.
            PanAndZoomAskRemoveKeyframeMode = PanAndZoomAskRemoveKeyframeEnum.Cancel;
        }

        private void Proceed_Click(object sender, RoutedEventArgs e)
        {
            PanAndZoomAskRemoveKeyframeMode = PanAndZoomAskRemoveKeyframeEnum.Proceed;
            this.Close();
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            PanAndZoomAskRemoveKeyframeMode = PanAndZoomAskRemoveKeyframeEnum.Remove;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            PanAndZoomAskRemoveKeyframeMode = PanAndZoomAskRemoveKeyframeEnum.Cancel;
            this.Close();
        }

        private void BraverenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        /// <summary>
        /// Plain stored value with no change notification. It is read after closing, not bound
        /// live.
        /// </summary>
        public PanAndZoomAskRemoveKeyframeEnum PanAndZoomAskRemoveKeyframeMode
        {
            get
            {
                return _panAndZoomAskRemoveKeyframeMode;
            }
            set
            {
                _panAndZoomAskRemoveKeyframeMode = value;
            }
        }
    }
}
