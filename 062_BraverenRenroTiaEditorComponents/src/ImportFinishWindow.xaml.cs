/*
 * Modal dialog shown after an import with a completed or not-completed message; when the import
 * did not complete, the import button and the open-file link are hidden. Its browse button opens
 * Explorer at the static BrowsePath before closing.
 */
using System;
using System.Windows;
using Braveren.AppFramework.WPF;


using Braveren.LocalizationTools;
namespace Braveren.RenroTia.EditorComponents.Import
{
	public partial class ImportFinishWindow : Braveren.AppFramework.WPF.BraverenWindow
	{
        public ImportFinishWindow(bool IsImportCompleted)
				{
            InitializeComponent();

            if (IsImportCompleted)
					{
               ImportCompleted.Text = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.ImportFinishWindow.ImportCompleted");
			}
			else
			{
               ImportBtn.Visibility = Visibility.Hidden;
                tbOpenFile.Visibility = Visibility.Hidden;
               ImportCompleted.Text = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.ImportFinishWindow.ImportnotCompleted");
						}

            // Owned by the application's main window so it stays in front of it.
            Owner = Application.Current.MainWindow;
						}

        private void OkButton_Close(object sender, RoutedEventArgs e)
				{
				DialogResult = true;
				}

        private void OkButton_Browse(object sender, RoutedEventArgs e)
                    {
            // An empty path skips Explorer and only closes the dialog.
            if(BrowsePath!=String.Empty)
            {
                System.Diagnostics.Process.Start("explorer.exe", BrowsePath);

            }
            DialogResult = true;
		  }

        /// <summary>
        /// Static, so one path is shared by every instance of the window.
        /// </summary>
        public static string BrowsePath = String.Empty;

        /// <summary>
        /// Blocks until the dialog is closed.
        /// </summary>
        public static void Run(bool IsImportCompleted)
            {
            ImportFinishWindow wnd = new ImportFinishWindow(IsImportCompleted);
            wnd.ShowDialog();
			}
		}
	}
