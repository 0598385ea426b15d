using System;
using System.IO;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Export;
using Braveren.RenroTia.EditorComponents.Export.ExportDVD;
using Braveren.RenroTia.EditorComponents.Export.Tools;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Export
{
	public partial class ExportEditorTests
	{
		private static readonly OperatorId Disc = Module("F9881BFF-8A54-4081-BAAB-B16C03F376F9");

		[Fact]
		public void ADiscBurnPutsTheNamedDiscOnTheDeviceAndAnImageExportWritesTheImageFile()
		{
			string disc = Path.Combine(_folder, "disc");
			Environment.SetEnvironmentVariable("DEVICEWRITER_DISC", disc);
			// What 069's registration publishes for the disc export's settings.
			ClassTypeImplementingInterface.Publish<IExportDVDModel>(typeof(ExportDVDModel));
			StartEditor();
			NameExportsAfterTheProject();
			ChooseFormat("Holiday", ExporterDefines.DvdTargetGuid, Disc, "DVD 720x576 25p");
			// ExportModel.Initialize goes on with the disc model and the preset format model (under Mono started only
			// here); the latter stops where it lays the parameters out in WPF's controls, once it has joined the export
			// model, and so does its answer to each change of the export document: the edit has been made by then.
			IExportDVDModel dvd = _model.ExportDVDModel;
			((IModel)dvd).Initialize(null);
			Assert.Throws<FileNotFoundException>(() => PresetFormat.Initialize(null));
			dvd.SelectDiscname("Summer 2015");

			// As the export view burns a disc: with a writer there, 303 set to 1, then the export with the disc name.
			Assert.NotEmpty(dvd.ExportDeviceWriters);
			StartDiscExport(dvd, 1);

			Assert.Equal(new[] { "Summer 2015.iso" }, Directory.GetFiles(disc).Select(Path.GetFileName));
			Assert.Equal("Disc", Record(Path.Combine(disc, "Summer 2015.iso")).GetAttribute("Module"));
			Assert.Equal(new[] { "720", "576", "25" }, Picture(Path.Combine(disc, "Summer 2015.iso")));
			Assert.Empty(Directory.GetFiles(_folder));

			// As the export view creates an image: 303 set to 0; the image is the file the export asks for.
			StartDiscExport(dvd, 0);

			Assert.Equal(new[] { "Holiday.iso" }, Directory.GetFiles(_folder).Select(Path.GetFileName));
			Assert.Equal("Disc", Record(Path.Combine(_folder, "Holiday.iso")).GetAttribute("Module"));
			Assert.Equal(new[] { "Summer 2015.iso" }, Directory.GetFiles(disc).Select(Path.GetFileName));
		}

		/// <summary>
		/// As the export view's burn (1) or image (0) command sets 303 and starts the export, setting the disc name
		/// (301) through the disc model's preset format model on the way.
		/// </summary>
		private void StartDiscExport(IExportDVDModel dvd, int burn)
		{
			bool handled = false;
			Assert.Throws<FileNotFoundException>(() => _model.ExecuteInterpolationCommand(new[] { ExportUtils.GetInterpolationAction<int>(303, burn) }, false, ref handled));
			Assert.Throws<FileNotFoundException>(() => dvd.PresetFormatModel.Interpolation(new[] { ExportUtils.GetInterpolationAction<string>(301, dvd.DiscName) }, false));
			StartExport();
		}
	}
}
