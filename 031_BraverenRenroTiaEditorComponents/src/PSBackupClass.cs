/*
 * Backs up and restores two things: three control panel settings sections, through the ISettings
 * service, and the media library's collection, system collection and project bin tags, as an XML
 * file. BackupLibrary writes one element per tag, followed by an element listing the paths of that
 * tag's files. RestoreLibrary reads them back in that order, recreating each tag and importing its
 * files into it. Both restore methods run only when the matching JalreVia flag is set, and take
 * their file paths from JalreVia. GetAutoBackupFileName builds a timestamped path in a backup
 * folder and prunes older backups there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.ControlPanelComponents
{
    public static class PSBackupClass
    {
		private static bool _isRestoreMessageBoxVis = true;

		public static bool IsRestoreMessageBoxVis
        {
            get { return _isRestoreMessageBoxVis; }
            set
            {
                if (_isRestoreMessageBoxVis != value)
                {
                    _isRestoreMessageBoxVis = value;
                }
            }
        }
		
		public static void RestoreCPSettings() 
		{
			if (!JalreVia.IsRestoreControlPanelSettings)
				return;
				
			var settings = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.ISettings>();
			var restoreFile = JalreVia.RestoreControlPanelFilePath;
			var restoreFileName = string.Empty;
			var restoreFilePath = string.Empty;
			// A path such as C:\b\s.xml splits into the directory C:\b\ with a trailing backslash
			// and the name s.xml; an empty path leaves both parts empty.
			if (!string.IsNullOrEmpty(restoreFile))
			{
				restoreFilePath = Path.GetDirectoryName(restoreFile);
				restoreFilePath += "\\";
				restoreFileName = Path.GetFileName(restoreFile);
			}
			
			settings.WriteSettingBool("ControlPanelRestore", "RuntimeRestore", true);
			
			settings.RestoreSetting("ControlPanel", restoreFilePath, restoreFileName);
			settings.RestoreSetting("Runtime", restoreFilePath, restoreFileName);
			settings.RestoreSetting("StartUpPage", restoreFilePath, restoreFileName);
		}
		
		public static void BackupCPSettings(string path) 
		{
			var settings = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.ISettings>();
			var backupFileName = string.Empty;
			var backupPath = string.Empty;
			if (!string.IsNullOrEmpty(path))
			{
				backupPath = Path.GetDirectoryName(path);
				backupPath += "\\";
				backupFileName = Path.GetFileName(path);
			}
			settings.BackupSetting("ControlPanel", backupPath, backupFileName);
			settings.BackupSetting("Runtime", backupPath, backupFileName);
			settings.BackupSetting("StartUpPage", backupPath, backupFileName);
		}

		/// <summary>
		/// Deletes every system tag of the three tag classes that BackupLibrary writes, so a
		/// restore replaces those tags rather than adding to them.
		/// </summary>
		private static void ClearTags() 
		{
			var tagEditor = Braveren.AppFramework.PublicInterface.Get<IAssetDb>();
			var query = Braveren.AppFramework.PublicInterface.Get<IAssetDbQuery>();
			var tagclasses = new List<string>();
			tagclasses.Add(SystemTagsClass.Collection);
			tagclasses.Add(SystemTagsClass.SysCollection);
			tagclasses.Add(SystemTagsClass.ProjectBin);
			foreach (var tagclass in tagclasses)
			{			
				var tags = query.GetSystemTags(tagclass);
				foreach (var t in tags)
				{
					tagEditor.DeleteSystemTag(tagclass, t);
				}
			}
		}
		
		private struct TagStruct 
		{
			public string SystemTagClass;
			public string TagName;
		}
		
		
		
		public static void RestoreLibrary() 
		{
			if (!JalreVia.IsRestoreLibrary)
				return;
				
			var api = Braveren.AppFramework.PublicInterface.Get<IMediaImportAccess>();
			var ts = new List<TagStruct>();
			try 
			{
				using (var filestream = new FileStream(JalreVia.RestoreLibraryFilePath, FileMode.Open, FileAccess.Read))
				{
					var xml = new XmlDocument();
					xml.Load(filestream);
					// Expects the layout BackupLibrary saves, where the first node is Root and its
					// first child is MediaLibrary; any other layout returns with the library
					// untouched.
					var element = xml.FirstChild.FirstChild as XmlElement;
					if (element == null || element.Name != "MediaLibrary")
						return;
					// Existing collection, system collection and project bin tags are deleted only
					// once the file has been read as a backup, so a missing or bad file keeps them.
					ClearTags();

					foreach (XmlElement e in element.ChildNodes) 
					{
						var n = e.Name;
						// Elements named like A_0 hold a tag name, while elements containing
						// CurTagIndex hold the semicolon-separated file paths for the tag element
						// just before them.
						if (n.IndexOf("CurTagIndex") == -1)
						{
							var t = new TagStruct();
							// The class is the text before the first underscore, so an element
							// named A_3 gives A.
							t.SystemTagClass = n.Substring(0, n.IndexOf('_'));
							t.TagName = e.InnerText;
							ts.Add(t);
							AppFramework.PublicInterface.Get<IAssetDb>().AddSystemTag(t.SystemTagClass, t.TagName);
						}
						else
						{
							// Path lists end with a semicolon, so a;b; splits into a, b and an
							// empty entry, and that empty last entry is removed.
							var list = Regex.Split(e.InnerText, ";").ToList();
							if (list.Count > 1)
							{
								list.RemoveAt(list.Count - 1);
							}
							var jobSummary = new MediaImportJobSummary();
							jobSummary.TotalFileCount = list.Count;
							jobSummary.KeepLatestImportCollection = true;
							jobSummary.AddToLatestImportCollection = true;
							api.BeginJob(jobSummary);
							var metaData = new MediaImportFilePostMetaData();
							// Files go into the most recently read tag, which is the tag this path
							// list was written after; if no tag has been read yet, the job is
							// begun and ended with nothing imported.
							if (ts.Count > 0)
							{
								metaData.Collections = new List<string>(){ ts[ts.Count - 1].TagName };
								metaData.SystemTagsClassType = ts[ts.Count - 1].SystemTagClass;
								foreach (var d in list)
								{
									// Paths whose files no longer exist are skipped, although
									// TotalFileCount still counts them.
									if (!File.Exists(d))
										continue;
									api.PrepareFileImport(d, null);
									api.ImportFile(metaData);
								}
							}							
							api.EndJob(false, null, false);
						}
					}
				}
				
			}
			catch {}
		}
		
		// Returns false when the backup file could not be written, so the caller can tell the user
		// that no backup exists.
		public static bool BackupLibrary(string path) 
		{
			var queryDb = Braveren.AppFramework.PublicInterface.Get<IAssetDbQuery>();
			var result = new XmlDocument();
			var root = result.CreateElement("Root");			
			var medialibrary = result.CreateElement("MediaLibrary");
			var tagClasses = new List<string>();
			tagClasses.Add(SystemTagsClass.Collection);
			tagClasses.Add(SystemTagsClass.SysCollection);
			tagClasses.Add(SystemTagsClass.ProjectBin);
			var xmlquery = string.Empty;
			foreach (var tagClass in tagClasses)
			{
				var tags = queryDb.GetSystemTags(tagClass);
				// The index restarts at zero for each tag class and pairs a tag element with its
				// path element, for example A_0 with A_CurTagIndex_0.
				var i = 0;
				foreach (var tag in tags)
				{
					xmlquery = "<SELECT FIELD=\"Tag\" CONDITION=\"EQU\">" + AssetDbHelper.XmlEscape("systag:" + tagClass + ":" + tag) + "</SELECT>";
					var e = queryDb.Query(xmlquery);
					var p = string.Empty;
					foreach (var r in e)
					{
						var d = queryDb.GetDbObject(r).Record as DbFileRecord;
						if (d != null) 
						{
							// Only query hits that resolve to file records add a path, and each
							// path is followed by a semicolon.
							p += d.FullPath + ";";
						}
					}
					var t = result.CreateElement(tagClass + "_" + i.ToString());
					t.SetAttribute("Type", "String");
					t.InnerText = tag;
					medialibrary.AppendChild(t);					
					// A tag with no files gets no path element, so RestoreLibrary recreates it
					// with nothing imported into it.
					if (p != string.Empty) 
					{
						t = result.CreateElement(tagClass + "_CurTagIndex_" + i.ToString());
						t.SetAttribute("Type", "String");
						t.InnerText = p;
						medialibrary.AppendChild(t);
					}
					i++;
				}
			}
			
			root.AppendChild(medialibrary);
			result.AppendChild(root);
			
			try 
			{
				var backupPath = Path.GetDirectoryName(path);
				// Directory creation and saving share one try block, so a failure in either
				// returns false.
				if (!Directory.Exists(backupPath))
				{
					Directory.CreateDirectory(backupPath);
				}
				result.Save(path);
				return true;
			}
			catch { return false; }
		}
		
		public static string GetAutoBackupFileName(string suffix)
        {
            var backupPathString = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Menu.ControlPanel.BackupBraverenPath");
            var backupPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), backupPathString);
            if (!Directory.Exists(backupPath))
            {
                Directory.CreateDirectory(backupPath);
            }
            var dirInfo = new DirectoryInfo(backupPath);
            var dirlist = new List<FileInfo>();
            dirlist = dirInfo.GetFiles(StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Menu.ControlPanel.BackupPrefix") + "*" + suffix, SearchOption.TopDirectoryOnly).ToList();
            dirlist.Sort((a, b) => a.CreationTime.CompareTo(b.CreationTime));
            var maxBackup = 3;
            var maxBackupReached = maxBackup - 1;
            var filename = string.Empty;
            // Keeps at most three backups, counting the one about to be written: with five matches
            // sorted oldest first, indices 0 to 2 are deleted and two remain. Failed deletions are
            // ignored.
            if (dirlist.Count >= maxBackup) {
            	for (var i = 0; i < dirlist.Count - maxBackupReached; i++) {
            		try {
            			if (dirlist[i].Exists)
            				File.Delete(dirlist[i].FullName);
            		} catch {}
            	}
            }
            var tempScreenName = DateTime.Now;
            tempScreenName = tempScreenName.ToLocalTime();
            // The timestamp text follows the current culture's date format; spaces, slashes and
            // colons are replaced with underscores so the text can be used in a file name.
            filename = tempScreenName.ToString();
            filename = filename.Replace(" ", "_");
            filename = filename.Replace("/", "_");
            filename = filename.Replace(":", "_");
            filename = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Menu.ControlPanel.BackupPrefix") + "_" + filename;
            // Only the path is returned; the file itself is not created here.
            return Path.Combine(backupPath, filename + suffix);
        }
    }
}
