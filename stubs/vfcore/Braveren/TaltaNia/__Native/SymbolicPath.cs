// Stand-in for the native settings library's symbolic folders ("?{Name}" at the start of a path).
using System;
using System.IO;

namespace Braveren.TaltaNia.__Native
{
	public static class SymbolicPath
	{
		private const string Company = "Braveren";
		private const string Product = "RenroTia";

		/// <summary>
		/// Replaces a leading "?{Name}" by its folder, ending in a separator, and gives the path this
		/// system's separators; an unknown name is left as it is.
		/// </summary>
		public static string Expand(string path)
		{
			if (path == null)
				return null;
			path = path.Replace('\\', Path.DirectorySeparatorChar);
			if (!path.StartsWith("?{"))
				return path;
			int end = path.IndexOf('}');
			if (end < 0)
				return path;
			string folder = Folder(path.Substring(2, end - 2));
			if (folder == null)
				return path;
			return folder.TrimEnd(Path.DirectorySeparatorChar, '/', '\\') + Path.DirectorySeparatorChar + path.Substring(end + 1).TrimStart(Path.DirectorySeparatorChar, '/');
		}

		private static string Folder(string name)
		{
			string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			string localData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			switch (name)
			{
				case "UserCompanyAppData": return Path.Combine(appData, Company);
				case "UserCompanyVersData": return Path.Combine(Path.Combine(appData, Company), Product);
				case "UserCompanyScratch": return Path.Combine(Path.Combine(localData, Company), "Scratch");
				case "UserCompanyDoc": return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Company);
				case "UserTemp": return Path.GetTempPath();
				case "UserMusic": return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
				case "UserPictures": return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
				case "UserVideo": return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
				case "AllDocuments": return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
				case "AllMusic": return Environment.GetFolderPath(Environment.SpecialFolder.CommonMusic);
				case "AllPictures": return Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);
				case "AllVideo": return Environment.GetFolderPath(Environment.SpecialFolder.CommonVideos);
				case "AllCompanyVersData": return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Company), Product);
				case "AppDir": return AppDomain.CurrentDomain.BaseDirectory;
				case "PinnacleContent": return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Company), "Content");
			}
			return null;
		}
	}
}
