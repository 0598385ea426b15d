// Stands in for the Windows API Code Pack's dialog controls namespace; the program names it and adds no controls.
namespace Microsoft.WindowsAPICodePack.Dialogs.Controls
{
	public abstract class CommonFileDialogControl
	{
	}
}
