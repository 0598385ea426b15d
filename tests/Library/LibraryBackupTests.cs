/*
 * Runs against the shared asset database fixture. One test adds a file record tagged into a
 * project bin plus a collection tag with no files, backs the library up to XML, and checks how
 * tags and their file lists are laid out. Another points the backup at a path under a plain file
 * and expects failure. The last points a restore at a file that was never written and expects the
 * existing tags to stay. The restore takes its switch and path from static JalreVia fields, which
 * are reset afterwards.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.ControlPanelComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using Tests.AssetDb;
using Xunit;

namespace Tests.Library
{
	/// <summary>
	/// The control panel's library backup writes every collection and project bin with the files
	/// it holds; its restore replaces them only from a backup it can read.
	/// </summary>
	[Collection("AssetDb")]
	public class LibraryBackupTests
	{
		/// <summary>
		/// Tests in the "AssetDb" collection share this database, so lookups pick out the names
		/// added here with Single or Contains instead of expecting an empty library.
		/// </summary>
		private readonly AssetDbFixture _fixture;

		public LibraryBackupTests(AssetDbFixture fixture)
		{
			_fixture = fixture;
		}

		[Fact]
		public void LibraryBackupListsTagsWithTheirFiles()
		{
			string folder = Path.Combine(_fixture.DataFolder, "Backup");
			DbFileRecord record = AssetDbFixture.NewFileRecord("Video", folder, "clip.mp4");
			record.GetSystemTagList(SystemTagsClass.ProjectBin).Add("Wedding");
			Assert.True(_fixture.Db.AddRecord(record));
			_fixture.Db.AddSystemTag(SystemTagsClass.ProjectBin, "Wedding");
			_fixture.Db.AddSystemTag(SystemTagsClass.Collection, "Unused");

			string backup = Path.Combine(folder, "saved", "library.xml");
			Assert.True(PSBackupClass.BackupLibrary(backup));

			XmlDocument xml = new XmlDocument();
			xml.Load(backup);
			// Each tag is an element named by its tag class, an underscore and an index, with the
			// tag name as text. A tag holding files is followed by a sibling named with the class,
			// "_CurTagIndex_" and the same index, for example a class's entry _5 followed by its
			// _CurTagIndex_5, whose text lists full paths, each ending in ";".
			XmlElement[] entries = xml.SelectSingleNode("/Root/MediaLibrary").ChildNodes.Cast<XmlElement>().ToArray();
			XmlElement bin = entries.Single(e => e.InnerText == "Wedding");
			Assert.StartsWith(SystemTagsClass.ProjectBin + "_", bin.Name);
			XmlElement files = (XmlElement)bin.NextSibling;
			Assert.Equal(SystemTagsClass.ProjectBin + "_CurTagIndex_" + bin.Name.Split('_')[1], files.Name);
			Assert.Equal(record.FullPath + ";", files.InnerText);

			XmlElement unused = entries.Single(e => e.InnerText == "Unused");
			Assert.StartsWith(SystemTagsClass.Collection + "_", unused.Name);
			// A tag with no files gets no file-list sibling, so whatever follows is another tag or
			// nothing.
			Assert.True(unused.NextSibling == null || !((XmlElement)unused.NextSibling).Name.Contains("CurTagIndex"));
		}

		[Fact]
		public void LibraryBackupThatCannotBeWrittenReportsFailure()
		{
			string notAFolder = Path.Combine(_fixture.DataFolder, "NotAFolder");
			File.WriteAllText(notAFolder, string.Empty);

			// A file stands where the folder should be, so the write cannot succeed and
			// BackupLibrary must report false instead of throwing.
			Assert.False(PSBackupClass.BackupLibrary(Path.Combine(notAFolder, "library.pslibrary")));
		}

		[Fact]
		public void LibraryRestoreWithoutItsFileKeepsTheLibrarysTags()
		{
			_fixture.Db.AddSystemTag(SystemTagsClass.Collection, "Holidays");
			_fixture.Db.AddSystemTag(SystemTagsClass.ProjectBin, "Birthday");
			JalreVia.IsRestoreLibrary = true;
			JalreVia.RestoreLibraryFilePath = Path.Combine(_fixture.DataFolder, "Restore", "library.xml");
			try
			{
				// No file exists at the restore path, so the restore has nothing to read.
				PSBackupClass.RestoreLibrary();
			}
			finally
			{
				// The static restore switch and path are cleared in finally so that later tests in
				// the collection do not restore by accident.
				JalreVia.IsRestoreLibrary = false;
				JalreVia.RestoreLibraryFilePath = string.Empty;
			}

			Assert.Contains("Holidays", _fixture.Query.GetSystemTags(SystemTagsClass.Collection));
			Assert.Contains("Birthday", _fixture.Query.GetSystemTags(SystemTagsClass.ProjectBin));
		}
	}
}
