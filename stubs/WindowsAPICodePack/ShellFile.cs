// Stands in for the Windows API Code Pack's ShellFile (the Windows shell's view of a file): its size and a thumbnail decoded from an image file.
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
	public class ShellFile
	{
		private ShellFile(string path)
		{
			Path = path;
			Thumbnail = new ShellThumbnail(path);
			Properties = new ShellProperties(path);
		}

		public string Path { get; private set; }

		public ShellThumbnail Thumbnail { get; private set; }

		public ShellProperties Properties { get; private set; }

		public static ShellFile FromFilePath(string path)
		{
			if (!File.Exists(path))
				throw new FileNotFoundException(path);
			return new ShellFile(path);
		}
	}
}
