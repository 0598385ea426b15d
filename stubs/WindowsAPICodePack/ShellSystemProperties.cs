// Stands in for the Windows API Code Pack's PropertySystem group: the file size as the shell gives it.
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
	public class ShellSystemProperties
	{
		internal ShellSystemProperties(string path)
		{
			Size = new ShellProperty<ulong?>((ulong)new FileInfo(path).Length);
		}

		public ShellProperty<ulong?> Size { get; private set; }
	}
}
