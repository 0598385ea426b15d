using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Export;
using Braveren.RenroTia.EditorComponents.Export.ExportControlPanel;
using Braveren.RenroTia.EditorComponents.Export.Tools;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Export
{
	public partial class ExportEditorTests
	{
		/// <summary>
		/// With 069's control panel, as 069's registration publishes it, on the shfolder.dll stand-in: the file exports go
		/// to the user's videos folder. The file is answered as the target drive model answers it with autonaming (its
		/// answer cannot be compiled under Mono: it calls Dispatcher.Invoke(Action), which Mono's WindowsBase lacks).
		/// </summary>
		[Fact]
		public void AfterAnExportBesideAKeptFileThePlayerOpensTheFileWritten()
		{
			// The user's videos folder in the test's folder: Mono and the stand-in read it from the settings folder.
			string videos = Path.Combine(_folder, "Videos");
			File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(_folder, "config")).FullName, "user-dirs.dirs"), "XDG_VIDEOS_DIR=\"" + videos + "\"\n");
			// The finish dialog's media player: a program on the PATH that notes the file it is handed.
			string opened = Path.Combine(_folder, "opened");
			File.WriteAllText(Path.Combine(_folder, "wmplayer.exe"), "#!/bin/sh\nprintf '%s' \"$1\" > '" + opened + ".part' && mv '" + opened + ".part' '" + opened + "'\n");
			Process.Start("chmod", "+x '" + Path.Combine(_folder, "wmplayer.exe") + "'").WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", _folder + ":" + path);
			ClassTypeImplementingInterface.Publish<IExportControlPanelModel>(typeof(ExportControlPanelModel));
			try
			{
				StartEditor();
				NameExportsAfterTheProject();
				// The export's name in the target folder of its streams; when the file is there and the user keeps it, the
				// name is numbered. The control panel notes the file.
				IExportControlPanelModel panel = _model.ControlPanelModel;
				Service.QueryPathname += (sender, e) =>
				{
					string file = Path.Combine(ExportUtils.GetTargetDirectory(_model.ExportFileStream, panel), _exportName + e.DefaultExtension);
					e.PathName = panel.TargetFilePath = File.Exists(file) ? FileUtil.AutonameFile(file, "({0})") : file;
				};
				Export("Forest", ExporterDefines.FileTargetGuid, Mpeg4, "1280x720 25p");
				Export("Forest", ExporterDefines.FileTargetGuid, Mpeg4, "1280x720 25p");
				Assert.Equal(new[] { "Forest(1).mp4", "Forest.mp4" }, Directory.GetFiles(videos).Select(Path.GetFileName).OrderBy(n => n));

				// The finish dialog's "open in the media player".
				_model.OpenMediaPlayer();
				Assert.True(SpinWait.SpinUntil(() => File.Exists(opened), 20000), "The player was not started.");
				Assert.Equal(Path.Combine(videos, "Forest(1).mp4"), File.ReadAllText(opened));
			}
			finally
			{
				// The other tests' export models stay without the control panel.
				ClassTypeImplementingInterface.Publish<IExportControlPanelModel>(null);
				Environment.SetEnvironmentVariable("PATH", path);
			}
		}
	}
}
