using System.IO;
using System.Linq;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Export;
using Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat;
using Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Export
{
	public partial class ExportEditorTests
	{
		private static readonly OperatorId MyDvdDvd = Module("3F8E4A0E-5C4D-43CC-85B2-E2573D772744");

		/// <summary>
		/// The MyDVD export with 069's target drive model, as 069's registration publishes it. The file is answered here as
		/// it answers it for the MyDVD target with autonaming: the export's name (its FileName) in the MyDVD folder (its
		/// CurrentDirectory, the control panel's MyDVD folder).
		/// </summary>
		[Fact]
		public void AMyDvdExportWritesTheDiscProgramsProjectFileInTheMyDvdFolder()
		{
			string myDvdFolder = Directory.CreateDirectory(Path.Combine(_folder, "MyDVD")).FullName;
			ClassTypeImplementingInterface.Publish<ITargetDriveModel>(typeof(TargetDriveModel));
			StartEditor();
			ITargetDriveModel target = _model.TargetDriveModel;
			Service.QueryPathname += (sender, e) => e.PathName = Path.Combine(myDvdFolder, target.FileName + e.DefaultExtension);
			_model.InitializeDocument(NewMovie(), true, true, "Holiday");
			// As the destination view names the export after the project.
			target.FileName = _model.ProjectName;
			ChooseType(ExporterDefines.MyDvdTargetGuid);
			IExportFormatModel format = _model.ExportFormatModel;
			Assert.Equal(new[] { "AVCHD", "Blu-ray", "DVD" }, format.GetTransformers().Select(d => d.name).OrderBy(n => n));

			// The destination view's disc type button, then the TV standard, as the target drive model sets it for a new
			// project of a 25p movie (the engine's stand-in gives a movie no frame rate).
			target.MyDVDType = MyDVDExportType.DVD_Video;
			Assert.Equal(MyDvdDvd, format.GetTransformer());
			Assert.Equal("720x480 30p", format.GetPreset().PresetName);
			target.MyDVDPreset = MyDVDExportPreset.PAL;
			Assert.Equal("720x576 25p", format.GetPreset().PresetName);
			StartExport();

			// The disc program's project: the target drive's folder, the export's name and the preset's type.
			string exported = Path.Combine(myDvdFolder, target.FileName + "." + format.GetPreset().OutType);
			Assert.Equal(new[] { exported }, Directory.GetFiles(myDvdFolder));
			Assert.Equal(".MyDVD", Path.GetExtension(exported));
			Assert.Equal("DVD", Record(exported).GetAttribute("Module"));
			Assert.Equal(new[] { "720", "576", "25" }, Picture(exported));
		}
	}
}
