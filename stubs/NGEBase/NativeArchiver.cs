// Stand-in for the native engine's project archiver of S_iaf_NGEBase: packs a project file into a zip archive and unpacks it.
using System;
using System.IO;
using System.IO.Compression;

namespace Braveren.TaltaNia
{
	// Each call answers with an error description, empty on success. Overwrite questions and progress
	// go to the archiver service, as the native archiver's callbacks do.
	internal static class NativeArchiver
	{
		// The engine's open documents and their media lists are not in this stand-in.
		private const string NoDocument = "_NoDocument";

		internal static string HasMissingMedia(uint docId)
		{
			return NoDocument;
		}

		internal static string ArchiveDocument(uint docId, string archivePath)
		{
			return NoDocument;
		}

		internal static string ArchiveProject(string projectPath, string archivePath)
		{
			if (!File.Exists(projectPath))
			{
				return "FileNotFound";
			}
			ArchiverService service = ArchiverService.Instance();
			if (File.Exists(archivePath) && !service.OnOverwrite(archivePath))
			{
				return "FileExists";
			}
			service.OnProgressStart();
			try
			{
				if (!service.OnProgressInfo(projectPath, 0))
				{
					return "Cancelled";
				}
				using (ZipArchive zip = new ZipArchive(new FileStream(archivePath, FileMode.Create), ZipArchiveMode.Create))
				using (Stream entry = zip.CreateEntry(Path.GetFileName(projectPath)).Open())
				using (FileStream project = File.OpenRead(projectPath))
				{
					project.CopyTo(entry);
				}
				service.OnProgressInfo(projectPath, 100);
				return string.Empty;
			}
			catch (IOException e)
			{
				return "_" + e.GetType().Name;
			}
			finally
			{
				service.OnProgressEnd();
			}
		}

		// mediaPath is unused: the archive holds the project file only. projectFile gets the restored project.
		internal static string RestoreProject(string archivePath, string projectPath, string mediaPath, ref string projectFile)
		{
			if (!File.Exists(archivePath))
			{
				return "FileNotFound";
			}
			ArchiverService service = ArchiverService.Instance();
			service.OnProgressStart();
			try
			{
				Directory.CreateDirectory(projectPath);
				using (ZipArchive zip = new ZipArchive(File.OpenRead(archivePath), ZipArchiveMode.Read))
				{
					for (int i = 0; i < zip.Entries.Count; i++)
					{
						ZipArchiveEntry entry = zip.Entries[i];
						string target = Path.Combine(projectPath, entry.Name);
						if (!service.OnProgressInfo(target, 100.0 * i / zip.Entries.Count))
						{
							return "Cancelled";
						}
						if (i == 0)
						{
							projectFile = target;
						}
						if (File.Exists(target) && !service.OnOverwrite(target))
						{
							continue;
						}
						using (Stream source = entry.Open())
						using (FileStream file = new FileStream(target, FileMode.Create))
						{
							source.CopyTo(file);
						}
					}
				}
				service.OnProgressInfo(projectFile, 100);
				return string.Empty;
			}
			catch (InvalidDataException)
			{
				return "_InvalidArchive";
			}
			catch (IOException e)
			{
				return "_" + e.GetType().Name;
			}
			finally
			{
				service.OnProgressEnd();
			}
		}
	}
}
