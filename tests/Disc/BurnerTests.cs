using System;
using System.Collections.Generic;
using System.IO;
using Cyrofen.MyDVDApp.Models.Burn;
using DSBurner;
using DSProjectData;
using DSProjectUtilitiesCOMLib;
using Xunit;

namespace Tests.Disc
{
	/// <summary>
	/// Burning as the disc program starts it: the burner set up on the project with the view's
	/// handlers, the disc written through the drive, its progress and end reported.
	/// </summary>
	public class BurnerTests
	{
		[Fact]
		public void BurnWritesTheProjectToTheDiscAndReportsProgressToTheAttachedHandlers()
		{
			string disc = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			string video = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mpg");
			File.WriteAllText(video, "video");
			Environment.SetEnvironmentVariable("DSBURNER_DISC", disc);
			try
			{
				CDSProjectUtilitiesProxyClass proxy = new CDSProjectUtilitiesProxyClass();
				CDSProjectDataClass project = (CDSProjectDataClass)proxy.NewProject((int)DiscFormat.eDVD, 1, 0, 1);
				proxy.AddTitle(project, video, 0);
				project.TargetDrive = "E://";

				List<int> progress = new List<int>();
				List<DSBurnerStates> states = new List<DSBurnerStates>();
				_IDSBurnerEvents_ProgressEventHandler onProgress = (state, percent, total) => progress.Add(total);
				_IDSBurnerEvents_StateChangedEventHandler onState = (state, count, total) => states.Add(state);
				Burner burner = Burner.InitBurner(project, onProgress, (state, code) => { }, onState, (stage, p1, p2) => { });
				Assert.Same(burner, Burner.GetInstance());

				DSDriveInfo drive;
				Assert.True(burner.GetFirstDriveInfo(out drive));
				Assert.Equal(1, drive.bIsEmpty);
				burner.StartBurn(0);

				Assert.Equal(new[] { 50, 100 }, progress.ToArray());
				Assert.Equal(DSBurnerStates.DSBST_MyDVD_DONE, Assert.Single(states));
				Assert.Equal("video", File.ReadAllText(Path.Combine(disc, "TITLE01.mpg")));
				burner.GetDriveInfo((byte)'E', out drive);
				Assert.Equal(0, drive.bIsEmpty);

				burner.DetachBurnEventHandler(onProgress, (state, code) => { }, onState, (stage, p1, p2) => { });
				burner.Erase((byte)'E', 0);
				Assert.Single(states);
				Assert.False(Directory.Exists(disc));
			}
			finally
			{
				Environment.SetEnvironmentVariable("DSBURNER_DISC", null);
				File.Delete(video);
				if (Directory.Exists(disc))
					Directory.Delete(disc, true);
			}
		}

		[Fact]
		public void OnlyUserGraphEventsSwitchSmartEncoding()
		{
			Burner burner = Burner.InitBurner(new CDSProjectDataClass(), null, null, null, null);
			burner.OnGraphManagerEvent(0, 0x8000, 0x08000001, 0);
			Assert.True(burner.IsSmartEncoding);
			burner.OnGraphManagerEvent(0, 0x1000 + 20, 0x08000002, 0);
			Assert.True(burner.IsSmartEncoding);
			burner.OnGraphManagerEvent(0, 0x8000, 0x08000002, 0);
			Assert.False(burner.IsSmartEncoding);
		}
	}
}
