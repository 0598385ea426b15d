// Stands in for the Windows API Code Pack's CommonFileDialogResult.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
	public enum CommonFileDialogResult
	{
		None = 0,
		Ok = 1,
		Cancel = 2,
	}
}
