/*
 * Code-behind for the progress control that FileUploadWebUIView shows once uploading starts, with
 * the upload model set as its DataContext for binding.
 */
using System.Windows;
using System.Windows.Controls;

using Braveren.AppFramework;
using Braveren.ULServices;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Export.FileUpload
{
    /// <summary>
    /// Interaction logic for FileUploadProgressControl.xaml
    /// </summary>
    public partial class FileUploadProgressControl : UserControl
    {
        public FileUploadProgressControl()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
