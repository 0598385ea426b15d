/*
 * Code-behind for the control holding the webBrowser element that FileUploadWebUIView navigates to
 * the provider page and shows in its export window.
 */
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;

using Braveren.ULServices;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Export.FileUpload
{
    /// <summary>
    /// Interaction logic for FileUploadWebUIControl.xaml
    /// </summary>
    public partial class FileUploadWebUIControl : UserControl
    {
        public FileUploadWebUIControl()
        {
            InitializeComponent();
        }
    }
}
