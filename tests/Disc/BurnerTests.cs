/*
 * Each test builds a project of two small title files in the temporary folder and starts the
 * burner on it. The burner writes the disc into the folder named by DSBURNER_DISC, which the
 * constructor sets and Dispose clears. The handlers record progress, errors and states in a list,
 * and a wait handle is set when the DONE state arrives. The tests check the order of those events,
 * the files written to the disc, the failure when a title is missing, and which graph events
 * switch smart encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Cyrofen.MyDVDApp.Models.Burn;
using DSBurner;
using DSProjectData;
using DSProjectUtilitiesCOMLib;
using Xunit;

namespace Tests.Disc
{
	/// <summary>
	/// Burning as the disc program starts it: the burner set up on the project with the view's
	/// handlers, the disc written through the drive after the start has returned, its progress and
	/// end reported in the order the view waits for.
	/// </summary>
	public class BurnerTests : IDisposable
	{
		/// <summary>
		/// This folder is not created by the test; the burner writes it, and Dispose removes it
		/// only if it is still there.
		/// </summary>
		readonly string _disc = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		readonly string _first = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mpg");
		readonly string _second = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mpg");

		public BurnerTests()
		{
			File.WriteAllText(_first, "one");
			File.WriteAllText(_second, "two");
			// The environment variable is set per test instance, so every test reads its own disc
			// folder, and Dispose resets it to null.
			Environment.SetEnvironmentVariable("DSBURNER_DISC", _disc);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("DSBURNER_DISC", null);
			File.Delete(_first);
			File.Delete(_second);
			if (Directory.Exists(_disc))
				Directory.Delete(_disc, true);
		}

		/// <summary>A new DVD project of the two titles, to be burned on drive E.</summary>
		CDSProjectDataClass TwoTitleProject()
		{
			CDSProjectUtilitiesProxyClass proxy = new CDSProjectUtilitiesProxyClass();
			// The result is cast to the concrete class because TargetType and TargetDrive are set
			// on that class.
			CDSProjectDataClass project = (CDSProjectDataClass)proxy.NewProject((int)DiscFormat.eDVD, 1, 0, 1);
			proxy.AddTitle(project, _first, 0);
			proxy.AddTitle(project, _second, 0);
			project.TargetType = (uint)DVDProjectTargetType.TargetDevice;
			project.TargetDrive = "E://";
			return project;
		}

		[Fact]
		public void BurnOfTwoTitlesRunsAfterStartBurnReturnsAndEndsDoneAfterItsProgress()
		{
			CDSProjectDataClass project = TwoTitleProject();

			// The events are told under the lock that the caller holds while it starts the burn
			// and then notes its task, as the program's window thread does.
			List<string> events = new List<string>();
			// Only the state handler sets this, on DSBST_MyDVD_DONE, and the test waits on it for
			// at most ten seconds.
			ManualResetEvent done = new ManualResetEvent(false);
			_IDSBurnerEvents_ProgressEventHandler onProgress = (state, percent, total) => { lock (events) events.Add(total.ToString()); };
			_IDSBurnerEvents_ErrorEventHandler onError = (state, code) => { lock (events) events.Add("error"); };
			_IDSBurnerEvents_StateChangedEventHandler onState = (state, count, total) =>
			{
				lock (events) events.Add(state.ToString());
				if (state == DSBurnerStates.DSBST_MyDVD_DONE)
					done.Set();
			};
			// InitBurner returns the same instance that GetInstance gives back afterwards.
			Burner burner = Burner.InitBurner(project, onProgress, onError, onState, (stage, p1, p2) => { });
			Assert.Same(burner, Burner.GetInstance());

			DSDriveInfo drive;
			Assert.True(burner.GetFirstDriveInfo(out drive));
			// The drive reads as empty (1) before the burn and as filled (0) once the disc folder
			// has been written.
			Assert.Equal(1, drive.bIsEmpty);
			// Locks are reentrant on one thread. If StartBurn reported events on this thread, they
			// would land before "task set"; because "task set" comes first, the burn runs after
			// StartBurn returns and its handlers wait for this lock.
			lock (events)
			{
				burner.StartBurn(0);
				events.Add("task set");
			}
			Assert.True(done.WaitOne(10000));

			// Each progress event records only its total argument, so 33, 66 and 100 are the
			// totals in arrival order, and DONE comes last.
			Assert.Equal(new[] { "task set", "33", "66", "100", "DSBST_MyDVD_DONE" }, events.ToArray());
			Assert.Equal("one", File.ReadAllText(Path.Combine(_disc, "TITLE01.mpg")));
			Assert.Equal("two", File.ReadAllText(Path.Combine(_disc, "TITLE02.mpg")));
			burner.GetDriveInfo((byte)'E', out drive);
			Assert.Equal(0, drive.bIsEmpty);

			// After the handlers are detached, Erase adds no events, so the count stays at 5, and
			// the disc folder is removed.
			burner.DetachBurnEventHandler(onProgress, onError, onState, (stage, p1, p2) => { });
			burner.Erase((byte)'E', 0);
			Assert.Equal(5, events.Count);
			Assert.False(Directory.Exists(_disc));
		}

		[Fact]
		public void BurnWhoseTitleVideoIsMissingFailsWithFileNotFoundBeforeWritingAndEndsDone()
		{
			CDSProjectDataClass project = TwoTitleProject();
			// The second title's video is gone before the burn starts.
			File.Delete(_second);

			List<string> events = new List<string>();
			ManualResetEvent done = new ManualResetEvent(false);
			Burner burner = Burner.InitBurner(project,
				(state, percent, total) => { lock (events) events.Add(total.ToString()); },
				(state, code) => { lock (events) events.Add(state + " " + code.ToString("X8")); },
				(state, count, total) =>
				{
					lock (events) events.Add(state.ToString());
					if (state == DSBurnerStates.DSBST_MyDVD_DONE)
						done.Set();
				},
				(stage, p1, p2) => { });
			burner.StartBurn(0);
			Assert.True(done.WaitOne(10000));

			lock (events)
				Assert.Equal(new[] { "DSBST_WRITING 80070002", "DSBST_MyDVD_DONE" }, events.ToArray());
			Assert.False(Directory.Exists(_disc));
		}

		[Fact]
		public void OnlyUserGraphEventsSwitchSmartEncoding()
		{
			// InitBurner accepts null for every handler when only IsSmartEncoding is checked.
			Burner burner = Burner.InitBurner(new CDSProjectDataClass(), null, null, null, null);
			burner.OnGraphManagerEvent(0, 0x8000, 0x08000001, 0);
			Assert.True(burner.IsSmartEncoding);
			// An event with another code leaves the flag as it was, even with the parameter that
			// turns it off under code 0x8000.
			burner.OnGraphManagerEvent(0, 0x1000 + 20, 0x08000002, 0);
			Assert.True(burner.IsSmartEncoding);
			burner.OnGraphManagerEvent(0, 0x8000, 0x08000002, 0);
			Assert.False(burner.IsSmartEncoding);
		}
	}
}
