using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Export;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Export
{
	public partial class ExportEditorTests
	{
		/// <summary>
		/// A second export of a movie beside the file of the first, which the user keeps, then the finish dialog's "open in
		/// the media player": the player is handed the file that was written.
		/// </summary>
		[Fact]
		public void AfterAnExportBesideAKeptFileThePlayerOpensTheFileWritten()
		{
			// The media player: a program on the PATH that notes the file it is handed.
			string opened = Path.Combine(_folder, "opened");
			File.WriteAllText(Path.Combine(_folder, "wmplayer.exe"), "#!/bin/sh\nprintf '%s' \"$1\" > '" + opened + ".part' && mv '" + opened + ".part' '" + opened + "'\n");
			Process.Start("chmod", "+x '" + Path.Combine(_folder, "wmplayer.exe") + "'").WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", _folder + ":" + path);
			try
			{
				StartEditor();
				NameExportsAfterTheProject();
				// As the target drive model goes on when the file is there and the user keeps it: the name is numbered, and
				// the control panel notes the file.
				Service.QueryPathname += (sender, e) => e.PathName = _model.ControlPanelModel.TargetFilePath = File.Exists(e.PathName) ? FileUtil.AutonameFile(e.PathName, "({0})") : e.PathName;
				Export("Forest", ExporterDefines.FileTargetGuid, Mpeg4, "1280x720 25p");
				Export("Forest", ExporterDefines.FileTargetGuid, Mpeg4, "1280x720 25p");
				Assert.Equal(new[] { "Forest(1).mp4", "Forest.mp4" }, Directory.GetFiles(_folder, "*.mp4").Select(Path.GetFileName).OrderBy(n => n));

				_model.OpenMediaPlayer();
				Assert.True(SpinWait.SpinUntil(() => File.Exists(opened), 20000), "The player was not started.");
				Assert.Equal(Path.Combine(_folder, "Forest(1).mp4"), File.ReadAllText(opened));
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
			}
		}
	}
}
