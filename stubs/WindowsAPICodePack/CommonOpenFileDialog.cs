// Stands in for the Windows API Code Pack's CommonOpenFileDialog (the Vista file dialog): the Windows Forms folder and file dialogs do the choosing.
using System.Windows;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
	public class CommonOpenFileDialog
	{
		public bool IsFolderPicker { get; set; }

		public bool Multiselect { get; set; }

		public string InitialDirectory { get; set; }

		public string Title { get; set; }

		public string FileName { get; private set; }

		/// <summary>
		/// This stub ignores ownerWindow, so the dialog has no owner; the Code Pack shows it owned
		/// by that window.
		/// </summary>
		public CommonFileDialogResult ShowDialog(Window ownerWindow)
		{
			if (IsFolderPicker)
			{
				using (FolderBrowserDialog dialog = new FolderBrowserDialog())
				{
					dialog.Description = Title;
					dialog.SelectedPath = InitialDirectory;
					if (dialog.ShowDialog() != DialogResult.OK)
						return CommonFileDialogResult.Cancel;
					FileName = dialog.SelectedPath;
					return CommonFileDialogResult.Ok;
				}
			}
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Title = Title;
				dialog.InitialDirectory = InitialDirectory;
				dialog.Multiselect = Multiselect;
				if (dialog.ShowDialog() != DialogResult.OK)
					return CommonFileDialogResult.Cancel;
				FileName = dialog.FileName;
				return CommonFileDialogResult.Ok;
			}
		}
	}
}
