using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.ExportProgress
{
    /// <summary>
    /// This class implements the export progress preview user control
    /// </summary>
    public partial class ExportProgressPreviewControl : UserControl
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the ExportProgressPreviewControl class.
        /// </summary>
        public ExportProgressPreviewControl()
        {
            // Load control xaml content
            this.InitializeComponent();
        }
        #endregion
    }
}
