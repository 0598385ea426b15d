using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// The transport buttons on a TransportView_Controls_CustomPanel; its data context is the
    /// TransportModel, whose commands the buttons run.
    /// </summary>
    public partial class TransportControl_Controls : UserControl
    {
        public TransportControl_Controls()
        {
            InitializeComponent();
        }
    }
}
