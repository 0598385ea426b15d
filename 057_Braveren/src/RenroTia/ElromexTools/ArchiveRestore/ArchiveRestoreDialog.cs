using Braveren.AppFramework.WPF;
using System.Windows;
using System.Windows.Data;


namespace Braveren.RenroTia.ElromexTools.ArchiveRestore
{
    /// <summary>
    /// Interaction logic for ArchiveRestoreDialog.xaml
    /// </summary>
    public partial class ArchiveRestoreDialog
    {
        /// <summary>
        /// Create ArchiveRestoreDialog instance
        /// </summary>
        public ArchiveRestoreDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Dialog box close button
            if (this.Template.FindName("PART_ButtonCancel", this) is System.Windows.Controls.Button buttonClose)       
            {
                // The binding resolves CloseCommand against the DataContext; without one the
                // button does nothing.
                buttonClose.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, new Binding("CloseCommand"));
            }

        }
    }
}
