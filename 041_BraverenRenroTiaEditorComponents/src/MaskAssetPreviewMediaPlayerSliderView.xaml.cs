/*
 * Code-behind for the mask asset slider control.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Interaction logic for MaskAssetPreviewMediaPlayerSliderView.xaml
    /// </summary>
    public partial class MaskAssetPreviewMediaPlayerSliderControl : UserControl
    {
        public MaskAssetPreviewMediaPlayerSliderControl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Forwards mark-in and mark-out values to the model only when ViewModelContext's data
        /// context is a PreviewMediaPlayerModel. With any other context, or none, the call is
        /// ignored.
        /// </summary>
        private void MarkInOut_SetMarkInOut(double arg1, 
                                     double arg2, bool arg3)
        {
            if (ViewModelContext.DataContext != null
                && ViewModelContext.DataContext is PreviewMediaPlayerModel)
            {
                (ViewModelContext.DataContext as PreviewMediaPlayerModel)
                   .SetMarkInOut(arg1, arg2, arg3);
            }
        }
    }
}
