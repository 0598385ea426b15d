using System.IO;
using Braveren.RenroTia.EditorComponents.Export;
using Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat;
using Braveren.RenroTia.EditorComponents.Export.Tools;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Export
{
	public partial class ExportEditorTests
	{
		[Fact]
		public void TheSizeAndFrameRateEditedAfterThePresetReachTheNextExportedFile()
		{
			StartEditor();
			NameExportsAfterTheProject();
			Export("Holiday", ExporterDefines.FileTargetGuid, Mpeg4, "1280x720 25p");
			// The width and height as the format model sends them, uncommitted and committed.
			bool modifiedByValidation = false;
			_model.ExecuteInterpolationCommand(new[] { SetValue(0, 800) }, false, ref modifiedByValidation);
			_model.ExecuteInterpolationCommand(new[] { SetValue(1, 600) }, true, ref modifiedByValidation);
			// The frame rate through the preset panel's model, as a key at the start (the SetKey action that the export
			// view builds). Under Mono the preset format model's start, and its answer to each change of the document
			// once it has joined the export model, stop where it lays the parameters out in WPF's controls (the
			// property bag): the edit has been made by then.
			Assert.Throws<FileNotFoundException>(() => PresetFormat.Initialize(null));
			Assert.Throws<FileNotFoundException>(() => PresetFormat.Interpolation(new[] { ExportUtils.GetInterpolationAction<double>(ExportFormatModel.FPSParameterId, 50.0) }, true));
			Assert.Equal(800, ((TypedParameterValue<int>)_model.ExportCollection.ParameterSet.GetParameter(0).InterpolatedValue(MTime.Zero)).Value);
			Assert.Equal(50.0, ((TypedParameterValue<double>)_model.ExportCollection.ParameterSet.GetParameter(ExportFormatModel.FPSParameterId).InterpolatedValue(MTime.Zero)).Value);

			StartExport();
			Assert.Equal(new[] { "800", "600", "50" }, Picture(Path.Combine(_folder, "Holiday.mp4")));
		}

		[Fact]
		public void APresetChosenUnderATypeWithoutAStoredTransformerLeavesThePreviousTypesPresetAlone()
		{
			_settings.SelectExportType(ExporterDefines.FileTargetGuid);
			_settings.SelectTransformer(Mpeg4.Operator);
			_settings.SelectPreset(1);
			_settings.SelectExportType(ExporterDefines.DvdTargetGuid);
			Assert.False(_settings.SelectPreset(2));

			_settings.SelectExportType(ExporterDefines.FileTargetGuid);
			Assert.Equal(1, _settings.GetPreset());
		}

		private static OperatorInterpolationAction SetValue(int parameterId, int value)
		{
			OperatorInterpolationAction action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.SetValue;
			action.ParameterID = parameterId;
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, value), MTime.Zero), null, InterpolationTypes.Step, TimeInterpolation.linear);
			return action;
		}
	}
}
