// Stands in for the Windows API Code Pack's ShellProperties: the System.Size property, read from the file.
namespace Microsoft.WindowsAPICodePack.Shell
{
	public class ShellProperties
	{
		internal ShellProperties(string path)
		{
			System = new ShellSystemProperties(path);
		}

		public ShellSystemProperties System { get; private set; }
	}
}
