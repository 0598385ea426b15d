/*
 * Declares the preview transport user control, whose content comes from its XAML markup.
 */
namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public partial class TransportControlPreview : System.Windows.Controls.UserControl
    {
        public TransportControlPreview() 
        {
            InitializeComponent();
        }
    }
}
