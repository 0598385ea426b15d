/*
 * Drives the published settings store. Typed values are written and read back, falling back to the
 * given defaults for absent keys, and the settings file must lie under the fixture root. A tag is
 * backed up to a file and restored from it. The runtime stores its values on Exit and loads them
 * again on Init. All EngineNative tests share this store, so each test writes the values it later
 * reads.
 */
using System.IO;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.EngineNative
{
	[Collection("EngineNative")]
	public class SettingsTests
	{
		private readonly EngineNativeFixture _fixture;

		public SettingsTests(EngineNativeFixture fixture)
		{
			_fixture = fixture;
		}

		[Fact]
		public void WrittenSettingsAreReadBackFromTheSettingsFile()
		{
			ISettings settings = PublicInterface.Get<ISettings>();
			Assert.True(settings.WriteSettingInt("Runtime", "RenderYellow", 42));
			Assert.True(settings.WriteSettingString("StartUpPage", "Page", "Library"));
			// Arrays go through WriteObjectBin and come back from ReadObjectBin as the requested
			// type.
			Assert.True(settings.WriteObjectBin("StartUpPage", "Recent", new[] { "a.mp4", "b.mp4" }));

			string file = settings.ExpandSymbolicPath("?{UserCompanyVersData}Settings/") + "Settings.xml";
			// The expanded settings folder must lie inside the fixture's root.
			Assert.StartsWith(_fixture.Root, file);
			Assert.Contains("RenderYellow", File.ReadAllText(file));

			Assert.Equal(42, settings.ReadSettingInt("Runtime", "RenderYellow", 0));
			Assert.Equal("Library", settings.ReadSettingString("StartUpPage", "Page", "Home"));
			Assert.Equal(new[] { "a.mp4", "b.mp4" }, settings.ReadObjectBin<string[]>("StartUpPage", "Recent", null));
			// Keys that were never written return the default the caller supplies, for strings and
			// unsigned ints alike.
			Assert.Equal("Home", settings.ReadSettingString("StartUpPage", "Missing", "Home"));
			Assert.Equal(7u, settings.ReadSettingUInt("Runtime", "Missing", 7u));
		}

		[Fact]
		public void BackupAndRestoreCarryATagThroughAFile()
		{
			ISettings settings = PublicInterface.Get<ISettings>();
			settings.WriteSettingBool("ControlPanel", "Snap", true);
			string folder = _fixture.Root + "\\backup\\";
			Assert.True(settings.BackupSetting("ControlPanel", folder, "cp.xml"));

			settings.WriteSettingBool("ControlPanel", "Snap", false);
			// Snap was changed to false after the backup; restoring brings back the backed-up
			// true.
			Assert.True(settings.RestoreSetting("ControlPanel", folder, "cp.xml"));
			Assert.True(settings.ReadSettingBool("ControlPanel", "Snap", false));
			// A tag that the backup file does not hold cannot be restored.
			Assert.False(settings.RestoreSetting("NoSuchTag", folder, "cp.xml"));
		}

		[Fact]
		public void RuntimeExitStoresValuesThatInitHandsBack()
		{
			IRuntime runtime = PublicInterface.Get<IRuntime>();
			ISettings settings = PublicInterface.Get<ISettings>();
			// The test clears this flag before Exit; with it false, Exit is still expected to
			// store RenderYellow under Runtime.
			settings.WriteSettingBool("ControlPanelRestore", "RuntimeRestore", false);
			runtime.RenderYellow = 30;
			Assert.True(runtime.Exit());
			Assert.Equal(30, settings.ReadSettingInt("Runtime", "RenderYellow", 0));

			settings.WriteSettingInt("Runtime", "RenderYellow", 55);
			Assert.True(runtime.Init());
			// Init loads the 55 written after Exit, not the 30 the runtime last held.
			Assert.Equal(55, runtime.RenderYellow);
		}
	}
}
