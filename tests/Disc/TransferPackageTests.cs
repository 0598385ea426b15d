using System.Collections.Generic;
using System.IO;
using Cyrofen.MyDVDApp.Utility.General.TransferPackage;
using Xunit;

namespace Tests.Disc
{
	/// <summary>
	/// The transfer package the editor hands to the disc program: the file read back, and the
	/// chapter marks checked against the title's length.
	/// </summary>
	public class TransferPackageTests
	{
		[Fact]
		public void PackageIsReadBackWithItsTitlesAndChapters()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path,
				"<MyDVD><Project name=\"Trip.dmsd\" discFormat=\"DVD\" path=\"/discs\" isNew=\"false\">" +
				"<Titles><Title name=\"a\" videoPath=\"/v/a.mpg\"><Chapters><Chapter name=\"c1\" time=\"00:00:00\" /><Chapter name=\"c2\" time=\"00:01:30.5\" /></Chapters></Title></Titles>" +
				"</Project></MyDVD>");
			TitleTransfer transfer = TransferPackageHelper.Deserialization<TitleTransfer>(path);
			File.Delete(path);
			Assert.False(transfer.TransferToNewProject());
			Assert.Equal(Path.Combine("/discs", "Trip.dmsd"), transfer.ComposeFullProjectFileName());
			TitleNode title = Assert.Single(transfer.Project.Titles);
			Assert.True(title.HasChapter00());
			Assert.Equal(90.5f, title.Chapters[1].ToSeconds());
			Assert.Throws<FileNotFoundException>(() => TransferPackageHelper.Deserialization<TitleTransfer>(path));
		}

		[Fact]
		public void ATransferForANewProjectNamesNoProjectFileAndListsEachTitleUnderItsVideoFolder()
		{
			// What the disc program keeps of a transfer (AppWindowViewModel.ParseTransferNode) before
			// it makes the project: the rest of the way runs on WPF. A new project's transfer is not
			// marked as waiting for the tree, so its titles are added once the project is made.
			string path = Path.GetTempFileName();
			File.WriteAllText(path,
				"<MyDVD><Project name=\"Trip\" discFormat=\"BluRay_BDMV\" path=\"/discs\" isNew=\"true\">" +
				"<Titles><Title name=\"a.mpg\" videoPath=\"/v\" /><Title name=\"b.mpg\" videoPath=\"/w\" /></Titles>" +
				"</Project></MyDVD>");
			TitleTransfer transfer = TransferPackageHelper.Deserialization<TitleTransfer>(path);
			File.Delete(path);
			Assert.True(transfer.TransferToNewProject());
			Assert.Equal(string.Empty, transfer.ComposeFullProjectFileName());
			Assert.False(transfer.WaitForSelectNode);
			Assert.Equal(2, transfer.Project.Titles.Count);
			Assert.Equal("a.mpg", transfer.Project.Titles[0].titleFileName);
			Assert.Equal("/w", transfer.Project.Titles[1].titleFilePath);
		}

		private static ChapterItem Mark(string time)
		{
			return new ChapterItem { timeMark = time };
		}

		[Fact]
		public void MarksNearTheEndOrTooCloseToAKeptMarkAreDropped()
		{
			List<ChapterItem> marks = new List<ChapterItem> { Mark("00:00:20"), Mark("00:00:10"), Mark("00:00:14"), Mark("00:01:30") };
			IDictionary<string, object> result = ChapterMarkHelper.CheckMarkers(marks, 100);
			Assert.False((bool)result["CloseToStart"]);
			Assert.True((bool)result["CloseToEnd"]);
			Assert.True((bool)result["CloseToPoint"]);
			IList<ChapterItem> kept = (IList<ChapterItem>)result["OKPoints"];
			Assert.Equal(new[] { 10f, 20f }, new[] { kept[0].ToSeconds(), kept[1].ToSeconds() });
			Assert.Equal(4, marks.Count);
		}
	}
}
