/*
 * Selects the transformer (encoder operator) and preset for the current export target, and writes
 * parameter changes into the export document through the parent export model. Initialize connects
 * it to the transformer service, the parent IExportModel, the type-selector model and the optional
 * target-drive model. SetTransformer, SetPreset and SetS3DType each raise a flag and then run a
 * command on the export model. When the export model raises ExportDocumentChanged, the handler
 * reads those flags to raise property notifications and, after a transformer change, chooses a new
 * preset. Same-as-timeline logic copies the project's codec, size, frame rate, interlacing and
 * bitrate into the transformer's Custom preset.
 */
namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
	#region Using
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Globalization;
	using System.Linq;
	using System.Threading;
	using System.Windows.Forms;
	using Braveren.AppFramework;
	using Braveren.AppFramework.WPF;
	using Braveren.LocalizationTools;
	using Braveren.TaltaNia;
	using Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector;
	using Braveren.RenroTia.EditorComponents.Export.Tools;
	using Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive;
	using Braveren.RenroTia.EditorComponents.Util;
	using Braveren.RenroTia.ElromexTools;
	using System.Windows.Threading;
	using System.Collections;

	#endregion
	/// <summary>
	/// Most members use the service and model fields, which stay null until Initialize has run.
	/// Selection state is kept in private flags that are set when a command is issued and cleared
	/// by OnExportModelExportDocumentChanged.
	/// </summary>
	public class ExportFormatModel : Model, IExportFormatModel
	{
		#region PublicConstants
		/// <summary>
		/// GetDefaultTransformer compares transformer description names against these three names;
		/// the first description in list order that matches any of them wins.
		/// DefaultFileTransformerName is also the fallback name for H.264 codecs and for the MPEG-2
		/// width-equals-twice-height case.
		/// </summary>
		public const string DefaultFileTransformerName = "H.264/AVC";
		public const string DefaultDiskTransformerName = "DVD";
		public const string DefaultDeviceTransformerName = "Nintendo WII";
		/// <summary>
		/// The mask parameter holds a bitmask of the 3D layouts the current transformer supports
		/// and is read by GetS3DTypes. StereoscopicParameterId holds the selected layout's Value
		/// and is read by GetS3DType and written by SetS3DType.
		/// </summary>
		public const int StereoscopicMaskParameterId = 13;
		public const int StereoscopicParameterId = 12;
		/// <summary>
		/// Used both as the target of the frame-rate keyframe in ApplySameAsTimeline and as the
		/// parameter parsed from each preset in UpdatePerset.
		/// </summary>
		public const int FPSParameterId = 30;
		public const int EncodingParamId = 5;
		public const int InterlacingParamId = 10;
		public const int VideoBitrateParamId = 61;
		#endregion

		#region PrivateInstanceFields
		private IExportModel _exportModel;
		private ITransformerService _transformerService;
		private IExportTypeSelectorModel _exportTypeSelectorModel;
		private IExportSettingsManager _exportSettingsManager;
		private IErrorHandler _errorHandler;
		private ITargetDriveModel _targetDriveModel;
		/// <summary>
		/// Width and height parameter ids are used for the size keyframes and for reading each
		/// preset's size in GetPresets.
		/// </summary>
		private const int WidthParameterId = 0;
		private const int HeightParameterId = 1;
		/// <summary>
		/// Captured on the thread that constructs the model; OnTransformerServiceNotification posts
		/// its work to this dispatcher.
		/// </summary>
		private Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
		/// <summary>
		/// Filled in Initialize. Each entry carries a single mask bit, tested by GetS3DTypes, and a
		/// Value, matched by GetS3DType.
		/// </summary>
		private List<S3DType> _S3DDefaultList = new List<S3DType>();
		/// <summary>
		/// Set by SetTransformer and consumed, then cleared, by OnExportModelExportDocumentChanged,
		/// which then picks a preset for the new transformer.
		/// </summary>
		private bool _transformerUpdate = false;
		/// <summary>
		/// Set by SetPreset so the next document change raises SelectedPreset and SelectedS3DType
		/// once.
		/// </summary>
		private bool _presetUpdate = false;
		private bool _isCloudExport = false;
		private bool _isSameAsTimelineChecked = false;
		private ConditionEnvironment _env = new ConditionEnvironment();
		private bool _isFromEdit = false;
		private bool _isReEncode = false;
		/// <summary>
		/// Forces the next SetTransformer call to apply even when the id equals the service's
		/// current transformer; SetTransformer clears it after use.
		/// </summary>
		private bool _bUpdateTransformer = false;
		public bool ShowPurchaseBDDialogFromMyDVD = false;
		/// <summary>
		/// Both My DVD flags are true only while InitMyDVDExport is being assigned in
		/// OnExportTypeSelectorModelPropertyChanged.
		/// </summary>
		private bool _isInitMyDVDPerset = false;
		private bool _isIninMyDVDExport = false;
		private bool _isExtensionMode = false;
		private string _extensionType = string.Empty;
		/// <summary>
		/// Set by ChangeTransformerNameByLimitingCondition when the chosen name is MPEG-2; read and
		/// always reset by ApplySameAsTimeline.
		/// </summary>
		private bool _cantTransformHighQuality = false;
		/// <summary>
		/// Upper bound on width × height × fps that ApplySameAsTimeline checks when
		/// _cantTransformHighQuality is set.
		/// </summary>
		private static readonly int _maxExportParam = 62668800;
        /// <summary>
        /// Operator ids matched against transformer descriptions when the My DVD target picks a
        /// transformer from MyDVDType.
        /// </summary>
        private Guid DVDOperatorId = new Guid("3f8e4a0e-5c4d-43cc-85b2-e2573d772744");
        private Guid BluRayOperatorId = new Guid("6f65d1b6-d9fc-4cff-a05d-e1daabc9da29");
        private Guid AVCHDOperatorId = new Guid("b23230fe-85c4-48b1-918c-5f0e8d7096c2");
        /// <summary>
        /// Snap table for CorrectFrameRate; the first entry is also its fallback.
        /// </summary>
        private static double[] Fps  = new double[] { 24, 25, 30, 50, 60 };
		/// <summary>
		/// Set when a My DVD preset change arrives during a pending transformer change. The
		/// document-change handler then applies UpdatePerset in place of its normal preset choice.
		/// </summary>
		private bool _updatePersetFromMyDVD = false;
		/// <summary>
		/// Starts true so that the first document change raises SelectedS3DType.
		/// </summary>
		private bool _s3dTypeUpdate = true;
		#endregion

		/// <summary>
		/// Only the persisted IsReEncode value is read here; the services are looked up later, in
		/// Initialize.
		/// </summary>
		public ExportFormatModel()
		{
			ISettings settings = PublicInterface.Get<ISettings>();
			_isReEncode = settings.ReadSettingBool("ExportFormat", "IsReEncode", false);
		}

		public bool IsReEncode
		{
			get { return _isReEncode; }
			// Persists the value and switches the service between ReEncode and Smart
			// transformation. This writes to _transformerService, so a changed value needs
			// Initialize to have run.
			set
			{
				if (_isReEncode != value)
				{
					_isReEncode = value;
					ISettings settings = PublicInterface.Get<ISettings>();
					settings.WriteSettingBool("ExportFormat", "IsReEncode", value);
					_transformerService.TransformationType = IsReEncode ?
						SmartTransformationType.ReEncode : SmartTransformationType.Smart;
					OnPropertyChanged("IsReEncode");
				}
			}
		}

		public IExportModel ExportModel
		{
			get { return _exportModel; }
		}

		public event EventHandler<QuerySettingsEventArgs> QuerySettings;

		public event EventHandler DeviceAccessChanged;

		public string Description
		{
			get { return "Export format model"; }
		}

		public VideoFormat ExportVideoFormat
		{
			get { return _exportModel.ExportVideoFormat; }
		}

		/// <summary>
		/// Each required service or model that cannot be found throws InvalidOperationException.
		/// The target-drive model is optional, and the handlers that use it check it for null.
		/// </summary>
		public override void Initialize(MVCInfo info)
		{
			_transformerService = PublicInterface.Get<ITransformerService>();
			if (_transformerService == null)
				throw new InvalidOperationException("Can't get TransformerService");
			// The service and document handlers are attached before the S3D list is built, so any
			// of them raised from here on runs against this instance.
			_transformerService.QuerySettings += OnTransformerServiceQuerySettings;
			_transformerService.Notification += OnTransformerServiceNotification;
			_transformerService.TransformationType = IsReEncode ?
				SmartTransformationType.ReEncode : SmartTransformationType.Smart;
			_exportModel = FindParentModel(typeof(IExportModel)) as IExportModel;
			if (_exportModel == null)
				throw new InvalidOperationException("Can't get ExportModel");
			_exportModel.ExportDocumentChanged += OnExportModelExportDocumentChanged;
			_exportTypeSelectorModel =
				((IModel)_exportModel).FindModel(typeof(ExportTypeSelectorModel), false) as IExportTypeSelectorModel;
			if (_exportTypeSelectorModel == null)
				throw new InvalidOperationException("Can't get ExportTypeSelectorModel");
			_exportTypeSelectorModel.PropertyChanged += OnExportTypeSelectorModelPropertyChanged;
			_targetDriveModel = ((IModel)_exportModel).FindModel(typeof(ITargetDriveModel), false) as ITargetDriveModel;
			if (_targetDriveModel != null)
			{
				_targetDriveModel.PropertyChanged += OnTargetDriveModelPropertyChanged;
			}
			_exportSettingsManager = PublicInterface.Get<IExportSettingsManager>();
			if (_exportSettingsManager == null)
				throw new InvalidOperationException("Can't get IExport settings manager");
			_errorHandler = PublicInterface.Get<IErrorHandler>();
			if (_errorHandler == null)
				throw new InvalidOperationException("IErrorHandler implementation is not found");
			IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();

			// The masks 1, 2, 4, 8, 16 and 32 are distinct bits, so GetS3DTypes can test each
			// entry with a bitwise AND. Values 1 to 6 are what the stereoscopic parameter stores.
			_S3DDefaultList.Add(S3DType.Default);
			_S3DDefaultList.Add(new S3DType(LocalizationHelper.GetString(
				"Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat.S3DType.Anaglyph"),
				1, 1));
			_S3DDefaultList.Add(new S3DType(LocalizationHelper.GetString(
				"Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat.S3DType.AnaglyphCrossedEyed"),
				2, 2));
			_S3DDefaultList.Add(new S3DType(LocalizationHelper.GetString(
				"Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat.S3DType.SideBySide50"),
				4, 3));
			_S3DDefaultList.Add(new S3DType(LocalizationHelper.GetString(
				"Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat.S3DType.SideBySide50CrossedEyed"),
				8, 4));
			_S3DDefaultList.Add(new S3DType(LocalizationHelper.GetString(
				"Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat.S3DType.TopAndBottom50"),
				16, 5));
			_S3DDefaultList.Add(new S3DType(LocalizationHelper.GetString(
				"Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat.S3DType.TopAndBottom50CrossedEyed"),
				32, 6));

			base.Initialize(info);
		}

		/// <summary>
		/// Detaches the handlers attached to the export model, the type selector and the
		/// transformer service, then defers to the base shutdown.
		/// </summary>
		public override bool Shutdown()
		{
			_exportModel.ExportDocumentChanged -= OnExportModelExportDocumentChanged;
			_exportTypeSelectorModel.PropertyChanged -= OnExportTypeSelectorModelPropertyChanged;
			_transformerService.QuerySettings -= OnTransformerServiceQuerySettings;
			_transformerService.Notification -= OnTransformerServiceNotification;
			return base.Shutdown();
		}

		/// <summary>
		/// Hands the export collection's current parameter set to the transformer service under the
		/// given name.
		/// </summary>
		public void SavePreset(string presetName)
		{
			IExportCollection collection = _exportModel.ExportCollection;
			IOperatorProperty parameterSet = collection.ParameterSet;
			_transformerService.SavePreset(presetName, parameterSet);
		}

		/// <summary>
		/// The reaction is posted with BeginInvoke, so it runs later on the captured dispatcher and
		/// not inside the service's raising call.
		/// </summary>
		private void OnTransformerServiceNotification(object sender, NotificationEventArgs e)
		{
			_dispatcher.BeginInvoke(new Action(() =>
			{
				// A failed feature activation moves a web target to the file target; for other
				// targets the default transformer is selected in its place.
				if (e.Param == "ActivationFeatureFailed")
				{
					if (this._exportTypeSelectorModel.TargetType ==
						ExporterDefines.WebTargetGuid)
						this._exportTypeSelectorModel.TargetType =
							ExporterDefines.FileTargetGuid;
					else
					{
						OperatorId? transformer = GetDefaultTransformer();
						if (transformer.HasValue)
							SetTransformer(transformer.Value);
					}
				}
				else if (e.Param == "SetAsActiveParameterSetFailed")
				{
					// The error is shown modally before the fallback, so the transformer switch
					// happens after the dialog is dismissed.
					_errorHandler.ReportModalError(null, "Export",
						LocalizationHelper.GetString(
							"Braveren.RenroTia.EditorComponents.Export.ExportFormat.ExportFormatModel/SetAsActiveParameterSetFailed"),
							LocalizationHelper.GetString(
							"Braveren.RenroTia.EditorComponents.Export/Warning"));
					OperatorId? transformer = GetDefaultTransformer();
					if (transformer.HasValue)
						SetTransformer(transformer.Value);
				}
				else if (e.Param == "InvalidParameterSet")
				{
					_errorHandler.ReportModalError(null, "Export",
						LocalizationHelper.GetString(
							"Braveren.RenroTia.EditorComponents.Export.ExportFormat.ExportFormatModel/InvalidParameter"),
						LocalizationHelper.GetString(
							"Braveren.RenroTia.EditorComponents.Export/Warning"));
					// SetTransformer with the collection's own transformer only takes effect if it
					// differs from the service's current one or _bUpdateTransformer is set. The
					// current preset is then applied again when there is one.
					SetTransformer(GetTransformer());
					IOperatorPreset preset = GetPreset();
					if(preset!=null)
						SetPreset(preset);
				}
			}), null);
		}

		public bool IsSameAsTimelineChecked
		{
			get { return _isSameAsTimelineChecked; }
			set
			{
				if (value != _isSameAsTimelineChecked)
				{
					_isSameAsTimelineChecked = value;
					OnPropertyChanged("IsSameAsTimelineChecked");
				}
			}
		}

		public bool IsFromEdit
		{
			get { return _isFromEdit; }
			set
			{
				if (value != _isFromEdit)
					_isFromEdit = value;
			}
		}

		/// <summary>
		/// A preset counts as Custom when its name equals the localized custom string; the id is
		/// not consulted.
		/// </summary>
		private bool IsNormalCustomID(IOperatorPreset preset)
		{
			if (preset != null)
			{
				return preset.PresetName == StringTranslator.GetString("__AUTO__Custom");
			}
			return false;
		}

		/// <summary>
		/// Adds the condition that the current transformer offers a Custom preset at all.
		/// </summary>
		private bool IsCustomID(IOperatorPreset preset)
		{
			if (preset != null && IsSameAsTimelineSupportedTransformerSelected())
			{
				return IsNormalCustomID(preset);
			}
			return false;
		}
		
		/// <summary>
		/// These helpers compare operator GUID strings case-insensitively by upper-casing both
		/// sides; CompareTo returning 0 means the two strings are equal.
		/// </summary>
		private bool IsMPEG4Transformer(OperatorId id)
		{
			return id.Operator.ToString().ToUpper().CompareTo(ExportFormatView.MPEG4GUID.ToUpper()) == 0;
		}
		private bool IsHEVCTransformer(OperatorId id)
		{
			return id.Operator.ToString().ToUpper().CompareTo(ExportFormatView.HEVCGUID.ToUpper()) == 0;
		}
		private bool IsMTSTransformer(OperatorId id)
		{
			return id.Operator.ToString().ToUpper().CompareTo(ExportFormatView.MTSGUID.ToUpper()) == 0;
		}
		
		private bool IsAVCTransformer(OperatorId id)
		{
			return id.Operator.ToString().ToUpper().CompareTo(ExportFormatView.AVCGUID.ToUpper()) == 0;
		}
		
		/// <summary>
		/// Enumerates GetPresets, so its filtering runs as a side effect. The result is true only
		/// if one of the remaining presets is a Custom preset.
		/// </summary>
		private bool IsSameAsTimelineSupportedTransformerSelected()
		{
			IEnumerable<IOperatorPreset> presets = GetPresets();
			foreach (IOperatorPreset preset in presets)
			{
				if (IsNormalCustomID(preset))
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Returns true if the current preset is already Custom or a Custom preset was found and
		/// applied. force skips only the outer support check; a true result still needs a Custom
		/// preset in the list.
		/// </summary>
		public bool SetToCustomPreset(bool force = false)
		{
			if (force || IsSameAsTimelineSupportedTransformerSelected())
			{
				if (IsCustomID(GetPreset()))
				{
					return true;
				}
				IEnumerable<IOperatorPreset> presets = GetPresets();
				foreach (IOperatorPreset preset in presets)
				{
					if (IsNormalCustomID(preset))
					{
						SetPreset(preset);
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// A nonzero bitrate is returned unchanged; otherwise a rate is chosen from the width
		/// alone, and height does not affect the result. Examples with bitrate 0: width 1280 gives
		/// 6000000, width 1920 gives 12000000, width 3840 gives 22000000.
		/// </summary>
		private int GetBitrate(int width, int height, int bitrate)
		{
		    if (bitrate != 0) return bitrate;
		    if (width < 1280)   return 3800000;
		    if (width < 1920)   return 6000000;
		    if (width >= 1920 && width < 2560)  return 12000000;
		    if (width >= 2560 && width < 3840)  return 18000000;
		    else    return 22000000;
		}

		/// <summary>
		/// Snaps to the first table entry within 0.1. For example 29.97 becomes 30 and 23.976
		/// becomes 24, while 48 matches nothing and falls back to 24.
		/// </summary>
		private void CorrectFrameRate(ref double fps)
		{
			for (int i = 0; i < Fps.Count(); i++)
			{
				if (Math.Abs(Fps[i] - fps) < 0.1)
				{
					fps = Fps[i];
					return;
				}
			}
			fps = Fps[0];
		}
		/// <summary>
		/// Maps a project codec tag to a transformer display name. An unknown tag returns an empty
		/// string, which makes SetTransformerByVideoCodec return false.
		/// </summary>
		private string GetTransformerNameByCodec(string codecName)
		{
			switch (codecName)
			{
				case "MPG1":
					return "MPEG-1";
				case "MPEG-2":
					return "MPEG-2";
				case "MPEG-4":
				case "MP4V":
					return "MPEG-4";
				case "H263":
					return "3GPP";
				case "AVC1":
				case "H264":
					return DefaultFileTransformerName;
				case "HEVC":
				case "HVC1":
					return "HEVC";
				case "DV":
					return "AVI";
				case "MJPEG":
					return "AVI";
				case "CFHD":
					return "CineForm";
				case "FLV1":
					return "FlashVideo";
				default:
					return string.Empty;
			}
		}
		/// <summary>
		/// Needs the concrete ExportModel to read the project codec. The result of the codec match
		/// is not used directly; success is judged by whether the selected transformer now offers a
		/// Custom preset, and otherwise the AVC transformer is tried.
		/// </summary>
		private bool SetToSupportedTransformer()
		{
			ExportModel exportModel = _exportModel as ExportModel;
			if (exportModel == null) return false;
			string codec = exportModel.GetVideoProjectCodec();
			SetTransformerByVideoCodec(codec);
			if (!IsSameAsTimelineSupportedTransformerSelected())
			{
				return SetAVCTransformer();
			}
			return true;
		}
		
		/// <summary>
		/// Matches the description name exactly and switches only if it differs from the
		/// collection's transformer. It returns true whenever a matching name exists, even when no
		/// switch was needed.
		/// </summary>
		private bool SetTransformerByVideoCodec(string videoCodec)
		{
			IList<IOperatorTypeDescription> transformerDescriptions = null;
			string transformerName = GetTransformerNameByCodec(videoCodec);
			if (transformerName != string.Empty)
			{
				transformerName = ChangeTransformerNameByLimitingCondition(transformerName);
				transformerDescriptions = _transformerService.Transformers;
				foreach (IOperatorTypeDescription description in transformerDescriptions)
				{
					if (description.name == transformerName)
					{
						if (GetTransformer() != description.ID)
						{
							SetTransformer(description.ID);
						}
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// An MPEG-2 request at a size whose width is exactly twice its height, such as 1920x960,
		/// is redirected to the H.264 name. Any MPEG-2 name still left raises
		/// _cantTransformHighQuality for ApplySameAsTimeline.
		/// </summary>
		private string ChangeTransformerNameByLimitingCondition(string transformerName)
		{
			if (ExportVideoFormat.PixelX.Value == ExportVideoFormat.PixelY.Value * 2 &&
				transformerName == "MPEG-2")
				transformerName = DefaultFileTransformerName;
			if(transformerName.Equals("MPEG-2"))
				_cantTransformHighQuality = true;
			return transformerName;
		}
		/// <summary>
		/// Selects the first transformer whose operator GUID matches the AVC GUID; returns false if
		/// the list is null, empty, or has no match.
		/// </summary>
		private bool SetAVCTransformer()
		{
			IList<IOperatorTypeDescription> transformerDescriptions = null;
			transformerDescriptions = _transformerService.Transformers;
			if (transformerDescriptions != null && transformerDescriptions.Count > 0)
			{
				foreach (IOperatorTypeDescription description in transformerDescriptions)
				{
					if (IsAVCTransformer(description.ID))
					{
						SetTransformer(description.ID);
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Writes only the timeline's pixel width and height into the current transformer, at time
		/// zero, without touching the transformer or preset choice.
		/// </summary>
		public void ApplySameAsTimelineForSize()
		{
			OperatorInterpolationAction[] actions = new OperatorInterpolationAction[5];
			actions[0].key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, (int)ExportVideoFormat.PixelX.Value), MTime.Zero),
				null, InterpolationTypes.Step, TimeInterpolation.linear);
			actions[0].ParameterID = WidthParameterId;
			actions[0].type = OperatorInterpolationActionType.SetValue;
			actions[1].key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, (int)ExportVideoFormat.PixelY.Value), MTime.Zero),
				null, InterpolationTypes.Step, TimeInterpolation.linear);
			actions[1].ParameterID = HeightParameterId;
			actions[1].type = OperatorInterpolationActionType.SetValue;
			bool fpsChanged = false;
			_exportModel.ExecuteInterpolationCommand(actions, false, ref fpsChanged);
		}
		/// <summary>
		/// Returns false only when the size had to be lowered or the export was refused. If no
		/// supported transformer or Custom preset can be selected, nothing is written and the
		/// result is still true.
		/// </summary>
		public bool ApplySameAsTimeline(bool isFromEdit)
		{
			bool judge = true;
			if (SetToSupportedTransformer() && SetToCustomPreset(false))
			{
				OperatorInterpolationAction[] actions = new OperatorInterpolationAction[5];
				actions[0].key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, (int)ExportVideoFormat.PixelX.Value), MTime.Zero),
					null, InterpolationTypes.Step, TimeInterpolation.linear);
				actions[0].ParameterID = WidthParameterId; 
				actions[0].type = OperatorInterpolationActionType.SetValue;
				actions[1].key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, (int)ExportVideoFormat.PixelY.Value), MTime.Zero),
					null, InterpolationTypes.Step, TimeInterpolation.linear);
				actions[1].ParameterID = HeightParameterId;
				actions[1].type = OperatorInterpolationActionType.SetValue;
				// Frame rate is derived from the frame duration. A frame length of 1/29.97 s gives
				// 29.97, which CorrectFrameRate snaps to 30.
				double fps = 1 / ExportVideoFormat.FrameLength.Seconds;
				CorrectFrameRate(ref fps);
				actions[2].key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, fps), MTime.Zero),
				   null, InterpolationTypes.Step, TimeInterpolation.linear);
				actions[2].ParameterID = FPSParameterId;
				actions[2].type = OperatorInterpolationActionType.SetValue;
				actions[3].key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, (int)ExportVideoFormat.InterlacedType.Value), MTime.Zero),
					null, InterpolationTypes.Step, TimeInterpolation.linear);
				actions[3].ParameterID = InterlacingParamId;
				actions[3].type = OperatorInterpolationActionType.SetValue;
				// The bitrate keyframe uses the timeline bitrate, or the width-based default when
				// that is 0.
				actions[4].key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT,
					GetBitrate((int)ExportVideoFormat.PixelX.Value, (int)ExportVideoFormat.PixelY.Value, ExportVideoFormat.Bitrate.Value)), MTime.Zero),
					null, InterpolationTypes.Step, TimeInterpolation.linear);
				actions[4].ParameterID = VideoBitrateParamId;
				actions[4].type = OperatorInterpolationActionType.SetValue;
				// From the edit path with MPEG-2, an over-limit format is still written, with its
				// size lowered to 1280x720 above 30 fps or 1920x1080 otherwise, and the result is
				// false. For example 3840x2160 at 30 fps gives 248832000, which is over the limit,
				// so the size becomes 1920x1080.
				if (isFromEdit && _cantTransformHighQuality)
				{
					if (actions[0].type == OperatorInterpolationActionType.SetValue && actions[0].ParameterID == WidthParameterId)
					{
						if (ExportVideoFormat.PixelX.Value * ExportVideoFormat.PixelY.Value * fps > _maxExportParam)
						{
							if (fps > 30)
							{
								actions[0].key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, 1280), MTime.Zero),
									null, InterpolationTypes.Step, TimeInterpolation.linear);
								actions[1].key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, 720), MTime.Zero),
									null, InterpolationTypes.Step, TimeInterpolation.linear);
							}
							else
							{
								actions[0].key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, 1920), MTime.Zero),
									null, InterpolationTypes.Step, TimeInterpolation.linear);
								actions[1].key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, 1080), MTime.Zero),
									null, InterpolationTypes.Step, TimeInterpolation.linear);
							}
							judge = false;  
						}
					}
				}
				else if (_cantTransformHighQuality)
				{
					// Outside the edit path an over-limit MPEG-2 format is refused: a modal error
					// is shown, the default transformer is restored, and nothing is written.
					if (actions[0].type == OperatorInterpolationActionType.SetValue && actions[0].ParameterID == WidthParameterId)
					{
						if (ExportVideoFormat.PixelX.Value * ExportVideoFormat.PixelY.Value * fps > _maxExportParam)
						{
							_errorHandler.ReportModalError(null, "Export",
							LocalizationHelper.GetString(
								"Braveren.RenroTia.EditorComponents.Export.ExportFormat.ExportFormatModel/SetAsActiveParameterSetFailed"),
								LocalizationHelper.GetString(
								"Braveren.RenroTia.EditorComponents.Export/Warning"));
							OperatorId? transformer = GetDefaultTransformer();
							if (transformer.HasValue)
								SetTransformer(transformer.Value);
							_cantTransformHighQuality = false;
							return false;                           
						}
					}
					
				}
				// All five keyframes go to the export model in a single interpolation command.
				bool fpsChanged = false;
				_exportModel.ExecuteInterpolationCommand(actions, false, ref fpsChanged);
			}
			_cantTransformHighQuality = false;
			return judge;
		}

		/// <summary>
		/// Deferred half of SetPreset, SetS3DType and SetTransformer. Each flag raises its
		/// notifications once and is then cleared, so a document change with no flag set only
		/// refreshes PresetDetailsSettings.
		/// </summary>
		void OnExportModelExportDocumentChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("PresetDetailsSettings");
			if (_presetUpdate)
			{
				OnPropertyChanged("SelectedPreset");
				OnPropertyChanged("SelectedS3DType");
				_presetUpdate = false;
			}
			if(_s3dTypeUpdate)
			{
				OnPropertyChanged("SelectedS3DType");
				_s3dTypeUpdate = false;
			}
			// After a transformer change, a preset is picked in this order. First the Custom
			// preset when same-as-timeline is checked and supported. Otherwise the preset id
			// stored by the settings manager, if its conditions return ConditionAction.None.
			// Otherwise the highest-priority preset whose conditions pass.
			if (_transformerUpdate)
			{
				if (DeviceAccessChanged != null)
					DeviceAccessChanged(this, EventArgs.Empty);
				OnPropertyChanged("SelectedTransformer");
				_transformerUpdate = false;
				ShowPurchaseBDDialogFromMyDVD = false;
				OnPropertyChanged("UpdatePresets");
				if (!_updatePersetFromMyDVD)
				{
					int? curPreset = _exportSettingsManager.GetPreset();
					IOperatorPreset defaultPreset = null;
					foreach (IOperatorPreset preset in GetPresets())
					{
						if (IsSameAsTimelineChecked && IsSameAsTimelineSupportedTransformerSelected())
						{
							if (IsCustomID(preset))
							{
								defaultPreset = preset;
								break;
							}
						}
						else if (curPreset != null && curPreset.Value != -1 && preset.PresetID == curPreset.Value &&
						preset.CheckConditions(null, MTime.Zero, _env) == ConditionAction.None)
						{
							defaultPreset = preset;
							break;
						}
					}
					if (defaultPreset == null)
					{
						foreach (IOperatorPreset preset in GetPresets())
						{
							if (preset.CheckConditions(null, MTime.Zero, _env) == ConditionAction.None)
							{
								// The comparison is strict, so among presets of equal priority the
								// earlier one in the list is kept. If no preset passes,
								// defaultPreset stays null and SetPreset does nothing.
								if (defaultPreset == null || defaultPreset.Priority < preset.Priority)
								{
									defaultPreset = preset;
								}
							}
						}
					}
					SetPreset(defaultPreset);
				}
				else
				{
					// A My DVD preset change deferred during the transformer switch is applied
					// here in place of the normal choice.
					_updatePersetFromMyDVD = false;
					UpdatePerset(_targetDriveModel.MyDVDPreset);
				}
				OnPropertyChanged("SelectedS3DType");
			}
		}

		/// <summary>
		/// Re-raises the service's query with this model as sender, passing the same argument
		/// object so handlers can fill it in.
		/// </summary>
		void OnTransformerServiceQuerySettings(object sender, QuerySettingsEventArgs e)
		{
			if (QuerySettings != null)
				QuerySettings(this, e);
		}


		/// <summary>
		/// Returns the first description whose name equals any of the three default names, or null
		/// when the list is null, empty or has no match.
		/// </summary>
		OperatorId? GetDefaultTransformer()
		{
			OperatorId? transformer;
			transformer = new OperatorId?();
			IList<IOperatorTypeDescription> transformerDescriptions = GetTransformers();

			if (transformerDescriptions != null && transformerDescriptions.Count > 0)
			{
				foreach (IOperatorTypeDescription description in transformerDescriptions)
				{
					if (description.name == DefaultDiskTransformerName ||
						description.name == DefaultFileTransformerName ||
						description.name == DefaultDeviceTransformerName)
					{
						transformer = new OperatorId?(description.ID);
						break;
					}
				}
			}
			return transformer;
		}

		/// <summary>
		/// Looks up the editor description with the same id and returns true only if its name is
		/// "Smart". The search stops at the first matching id.
		/// </summary>
		bool isSmartTransformer(OperatorId? foundTransformer)
		{
			if (!foundTransformer.HasValue) {
				return false;
			}
			IList<IOperatorEditorDescription> editorDescriptions = GetEditorDescriptions();
			IOperatorEditorDescription editorDescription = null;
			foreach (var description in editorDescriptions)
			{
				if (description != null && foundTransformer == description.ID)
				{
					editorDescription = description;
					if (editorDescription.name.Equals("Smart"))
					{
						return true;
					}
					break;
				}
			}
			return false;
		}
		/// <summary>
		/// Prefers the transformer stored by the settings manager, then the default one, then the
		/// first in the list. When smart mode is off and the pick is the smart transformer, it is
		/// replaced by the default or the first. _bUpdateTransformer makes SetTransformer apply
		/// even if the pick is already current.
		/// </summary>
		private void newSetTypeSelectorModelProperty(bool isSmartNow)
		{
			IList<IOperatorTypeDescription> transformerDescriptions = GetTransformers();
			Guid? previousTransformer = _exportSettingsManager.GetTransformer();

			OperatorId? foundTransformer;
			foundTransformer = new OperatorId?();
			if (transformerDescriptions != null && transformerDescriptions.Count > 0)
			{
				if (!foundTransformer.HasValue && previousTransformer.HasValue)
				{
					foreach (IOperatorTypeDescription description in transformerDescriptions)
					{
						if (description.ID.Operator == previousTransformer)
						{
							foundTransformer = new OperatorId?(description.ID);
							break;
						}
					}
				}
				if (!foundTransformer.HasValue)
					foundTransformer = GetDefaultTransformer();
				if (!foundTransformer.HasValue)
					foundTransformer = new OperatorId?(transformerDescriptions[0].ID);
			}

			if (foundTransformer.HasValue)
			{
				bool isSmart = isSmartTransformer(foundTransformer);
				if (!isSmartNow & isSmart)
				{
					foundTransformer = GetDefaultTransformer();
					if (!foundTransformer.HasValue)
					{
						foundTransformer = new OperatorId?(transformerDescriptions[0].ID);
					}
				}
				_bUpdateTransformer = true;
				SetTransformer(foundTransformer.Value);
				OnPropertyChanged("UpdateTransformers");
				OnPropertyChanged("UpdatePresets");
			}
		}

		/// <summary>
		/// Returns early while My DVD export is being initialised. For types other than the three
		/// handled, the target stays Guid.Empty and a transformer is selected only if one has that
		/// id. A Blu-ray type also raises ShowPurchaseBDDialogFromMyDVD.
		/// </summary>
		private void UpdateTransformer(MyDVDExportType myDVDType)
		{
			if (_isIninMyDVDExport)
			{
				_isIninMyDVDExport = false;
				return;
			}
			Guid targetGUID = new Guid();
			if (myDVDType == MyDVDExportType.DVD_Video)
			{
				targetGUID = DVDOperatorId;
			}
			else if (myDVDType == MyDVDExportType.AVCHD_Video)
			{
				targetGUID = AVCHDOperatorId;

			}
			else if (myDVDType == MyDVDExportType.BluRay_Video)
			{
				targetGUID = BluRayOperatorId;
				ShowPurchaseBDDialogFromMyDVD = true;
			}
			foreach (IOperatorTypeDescription transformertype in _transformerService.Transformers)
			{
				if (transformertype.ID.Operator.CompareTo(targetGUID) == 0)
				{
					SetTransformer(transformertype.ID);
					break;
				}
			}
		}
		/// <summary>
		/// NTSC accepts 30 or 60 fps and any other preset type accepts 25 or 50. Each preset's
		/// frame rate is parsed with the 1033 culture and only a decimal point allowed. The loop
		/// keeps the last preset in list order that is within 0.1 of either rate, so "29.97"
		/// matches 30.
		/// </summary>
		private void UpdatePerset(MyDVDExportPreset myDVDPreset)
		{
			double[] fpsNOP;
			if (myDVDPreset == MyDVDExportPreset.NTSC)
			{
				fpsNOP = new double[] { 30, 60 };
			}
			else
			{
				fpsNOP = new double[] { 25, 50 };
			}
			IOperatorPreset defaultPreset = null;
			foreach (IOperatorPreset preset in GetPresets())
			{
				double fps = 0;
				IFormatProvider format = new CultureInfo(1033);
				if (double.TryParse(preset.GetParameterValue(FPSParameterId), NumberStyles.AllowDecimalPoint, format, out fps))
				{
					if (Math.Abs(fps - fpsNOP[0]) < 0.1)
					{
						defaultPreset = preset;
					}
					if (Math.Abs(fps - fpsNOP[1]) < 0.1)
					{
						defaultPreset = preset;
					}
				}
			}
			if (defaultPreset != null)
			{
				SetPreset(defaultPreset);
			}
		}

		/// <summary>
		/// A MyDVDPreset change arriving while a transformer change is pending, or during
		/// initialisation, is deferred through _updatePersetFromMyDVD; otherwise it is applied at
		/// once.
		/// </summary>
		void OnTargetDriveModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "MyDVDType")
			{
				UpdateTransformer(_targetDriveModel.MyDVDType);
			}
			if (e.PropertyName == "MyDVDPreset")
			{
				if (_transformerUpdate || _isInitMyDVDPerset)
				{
					if(_isInitMyDVDPerset)
					{
						_isInitMyDVDPerset = false;
					}
					_updatePersetFromMyDVD = true;
				}
				else
				{
					UpdatePerset(_targetDriveModel.MyDVDPreset);
				}
			}
		}

		void OnExportTypeSelectorModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "TargetType")
			{
				Guid? targetType = _exportTypeSelectorModel.GetExportType();
				if (targetType.HasValue && targetType.Value == ExporterDefines.MyDvdTargetGuid)
				{
					// These flags are true only during the InitMyDVDExport assignment, so any
					// handler that runs inside that assignment sees them set.
					_isIninMyDVDExport = true;
					_isInitMyDVDPerset = true;
					if (_targetDriveModel != null)
						_targetDriveModel.InitMyDVDExport = true;
					_isIninMyDVDExport = false;
					_isInitMyDVDPerset = false;
				}
				else
				{
					if (_targetDriveModel != null)
						_targetDriveModel.InitMyDVDExport = false;
				}

				// Transformer choice for the new target, in order. For My DVD, the operator that
				// matches MyDVDType. For a 21:9 format, the MPEG-4 transformer, compared
				// case-sensitively here. Otherwise the stored previous transformer, except that
				// one hard-coded operator id is dropped when the smart flag is off.
				IList<IOperatorTypeDescription> transformerDescriptions = GetTransformers();
				Guid? previousTransformer = _exportSettingsManager.GetTransformer();
				OperatorId? foundTransformer;
				foundTransformer = new OperatorId?();
				if (transformerDescriptions != null && transformerDescriptions.Count > 0)
				{
					targetType = _exportTypeSelectorModel.GetExportType();
					if (targetType.HasValue && targetType.Value == ExporterDefines.MyDvdTargetGuid && _targetDriveModel != null)
					{
						Guid targetGUID = new Guid();
						if (_targetDriveModel.MyDVDType == MyDVDExportType.DVD_Video)
						{
							targetGUID = DVDOperatorId;
						}
						else if (_targetDriveModel.MyDVDType == MyDVDExportType.AVCHD_Video)
						{
							targetGUID = AVCHDOperatorId;

						}
						else if (_targetDriveModel.MyDVDType == MyDVDExportType.BluRay_Video)
						{
							targetGUID = BluRayOperatorId;
							ShowPurchaseBDDialogFromMyDVD = true;
						}
						foreach (IOperatorTypeDescription transformer in _transformerService.Transformers)
						{
							if (transformer.ID.Operator.CompareTo(targetGUID) == 0)
							{
								foundTransformer = new OperatorId?(transformer.ID);
								break;
							}
						}
					}
					else if (!foundTransformer.HasValue &&
						VideoFormatPresets.IsWideScreen21(ExportVideoFormat))
					{
						foreach (IOperatorTypeDescription description in transformerDescriptions)
						{
							if (description.ID.Operator.ToString().CompareTo(ExportFormatView.MPEG4GUID) == 0)
							{
								foundTransformer = new OperatorId?(description.ID);
								break;
							}
						}
					}
					else if (!foundTransformer.HasValue && previousTransformer.HasValue)
					{
						foreach (IOperatorTypeDescription description in transformerDescriptions)
						{
							if (description.ID.Operator == previousTransformer.Value)
							{
								foundTransformer = new OperatorId?(description.ID);
								string camtasia = "a2aec445-36c2-46d2-b1e3-d993f77bb6c3";
								if (description.ID.Operator.ToString().CompareTo(camtasia) == 0 && !ExportFormatView.isSmartFlag)
								{
									foundTransformer = default(OperatorId?);
								}
								break;
							}
						}
					}
					// With smart mode off, a smart pick is replaced by the default transformer;
					// after that the default and then the first description are the fallbacks.
					if (foundTransformer != null && isSmartTransformer(foundTransformer) && !ExportFormatView.isSmartFlag)
						foundTransformer = GetDefaultTransformer();
					if (!foundTransformer.HasValue)
						foundTransformer = GetDefaultTransformer();
					if (!foundTransformer.HasValue)
						foundTransformer = new OperatorId?(transformerDescriptions[0].ID);
				}
				if (foundTransformer.HasValue)
				{
					SetTransformer(foundTransformer.Value);
					OnPropertyChanged("UpdateTransformers");
					OnPropertyChanged("UpdatePresets");
				}
				// While loading, a new thread runs a synchronous Invoke at Send priority on the
				// export control's dispatcher. result stays false, so the smart flags are cleared,
				// the transformer is picked without smart mode, the loading overlay is hidden,
				// SetSMT(false) is called and the loading flag is reset.
				if (ExportControl.isExportLoading)
				{
					bool result=false;
					Thread thread = new Thread(new ThreadStart(() =>
					{
						var ab = showLoading.exportControl.Dispatcher.Invoke(DispatcherPriority.Send, (Action)(() =>
						{
							Braveren.RenroTia.EditorComponents.Export.ExportModel.judgeSmartFlag = ExportFormatView.isSmartFlag = result;

							newSetTypeSelectorModelProperty(result);
							showLoading.exportControl.myText.Visibility = System.Windows.Visibility.Collapsed;
							showLoading.exportControl.myGrid.Visibility = System.Windows.Visibility.Collapsed;

							if (result)
							{
								BufferQueDll.SetSMT(true);

							}
							else
							{
								BufferQueDll.SetSMT(false);
							}
							ExportControl.isExportLoading = false;
						}));
					}));
					thread.Start();
					
				}
			}
		}
		/// <summary>
		/// Sets the two static smart flags, picks the transformer again under the new mode, and
		/// passes the same flag to BufferQueDll.SetSMT.
		/// </summary>
		public void EnableSmartEncode(bool result)
		{

			Braveren.RenroTia.EditorComponents.Export.ExportModel.judgeSmartFlag = ExportFormatView.isSmartFlag = result;
			newSetTypeSelectorModelProperty(result);
			{

				BufferQueDll.SetSMT(result);
			}
		}
		// Transformer
		public OperatorId GetTransformer()
		{
			return _exportModel.ExportCollection.Transformer;
		}

		/// <summary>
		/// Default and Empty ids are ignored, as is the current transformer unless
		/// _bUpdateTransformer forces it. The service is updated and the choice persisted before
		/// _transformerUpdate is raised and the select command is run.
		/// </summary>
		public void SetTransformer(OperatorId transformer)
		{
			if ((transformer != _transformerService.CurrentTransformer || _bUpdateTransformer) && transformer != default(OperatorId) && transformer != OperatorId.Empty)
			{
				_transformerService.CurrentTransformer = transformer;
				_bUpdateTransformer = false;
				_exportSettingsManager.SelectTransformer(transformer.Operator);
				_transformerUpdate = true;
				_exportModel.ExecuteSelectTransformerCommand(transformer);
			}
		}


		public IList<IOperatorTypeDescription> GetTransformers()
		{
			return _transformerService.Transformers;
		}

		/// <summary>
		/// These checks compare the type selector's current TargetType against the target GUIDs.
		/// </summary>
		public bool IsMyDVDExport
		{
			get { return _exportTypeSelectorModel.TargetType == ExporterDefines.MyDvdTargetGuid; }
		}

		public bool IsFileExport
		{
			get { return _exportTypeSelectorModel.TargetType == ExporterDefines.FileTargetGuid; }
		}

		public bool IsDiscExport
		{
			get { return _exportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid; }
		}

		// Preset 
		public static bool chooseSmartFlag = false;   
		/// <summary>
		/// A null preset is ignored. The id is persisted, the static chooseSmartFlag is true only
		/// for ids 1000 and 1100, and _presetUpdate is raised before the apply command.
		/// </summary>
		public void SetPreset(IOperatorPreset preset)
		{
			if (preset != null)
			{
				_exportSettingsManager.SelectPreset(preset.PresetID);
				if (1000 == preset.PresetID || 1100 == preset.PresetID)
				{
					chooseSmartFlag = true;
				}
				else
				{
					chooseSmartFlag = false;
				}
				_presetUpdate = true;
				_exportModel.ExecuteApplyPresetCommand(preset);
			}
		}
		/// <summary>
		/// Applies the first preset with the given id from the filtered list; if none matches,
		/// nothing changes.
		/// </summary>
		public void SetPreset(int presetID)
		{
			foreach (IOperatorPreset preset in GetPresets())
			{
				if (preset.PresetID == presetID)
				{
					SetPreset(preset);
					break;
				}
			}
		}
		public IOperatorPreset GetPreset()
		{
			return _exportModel.ExportCollection.Preset;
		}

		/// <summary>
		/// This is an iterator, so filtering runs only when the result is enumerated. Entries are
		/// removed in place from the list returned by CurrentTransformerPresets, and the index
		/// advances only past kept entries. A width or height that cannot be parsed is logged and
		/// left as 0.
		/// </summary>
		public IEnumerable<IOperatorPreset> GetPresets()
		{
			if (_transformerService.CurrentTransformerPresets != null)
			{
				IList<IOperatorPreset> availablePresets = _transformerService.CurrentTransformerPresets;
				IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();
				for (int index = 0; index < availablePresets.Count; )
				{

					int width = 0;
					if (!int.TryParse(availablePresets[index].GetParameterValue(ExportFormatModel.WidthParameterId), out width))
						ExportDebug.Write(ExportDebugLevel.Error, "Can't get preset width.");
					int height = 0;
					if (!int.TryParse(availablePresets[index].GetParameterValue(ExportFormatModel.HeightParameterId), out height))
						ExportDebug.Write(ExportDebugLevel.Error, "Can't get preset height.");
					Size size = new Size(width, height);

					if (IsRemovedPreset(width, height))
					{
						// remove the preset
						availablePresets.RemoveAt(index);
						continue;
					}
					else
					{
						// For editable, named presets that carry this parameter, the preset is
						// kept only when a value of "1" agrees with the EXPORT_CINEFORM feature
						// state. For example, with the feature on, a value of "0" is removed.
						const int isCineFormatEnabled = 803;
						String isCineFormEnabledParam = availablePresets[index].GetParameterValue(isCineFormatEnabled);
						if ( isCineFormEnabledParam != null && availablePresets[index].PresetName != null
							&& availablePresets[index].PresetEditable == 1)
						{
							bool nativeIsCineFormEnabled = pixie.IsFeatureEnabled(PixieFeatureenum.EXPORT_CINEFORM);

							if((nativeIsCineFormEnabled && !isCineFormEnabledParam.Equals("1")) ||
								(!nativeIsCineFormEnabled && (isCineFormEnabledParam.Equals("1")))) // we don't need this preset or export format
							{
								availablePresets.RemoveAt(index);
								continue;
							}
						}
						// In extension mode a preset is removed only when both its OutType and
						// ExtensionType are non-empty and they differ.
						if (IsExtensionMode) 
						{
							if (!string.IsNullOrEmpty(availablePresets[index].OutType) && !string.IsNullOrEmpty(ExtensionType) && !availablePresets[index].OutType.Equals(ExtensionType)) {
								availablePresets.RemoveAt(index);
								continue;
							}
 						}
						++index;
                    }
				}
                foreach (IOperatorPreset preset in availablePresets)
                {
                    yield return preset;
                }
            }
        }
        /// <summary>
        /// While SDTONUMIEXPORT is disabled, presets whose width × height exceeds the limit are
        /// dropped. For example 1920x1080 gives 2073600 and is kept, while 2560x1440 gives 3686400
        /// and is dropped.
        /// </summary>
        private bool IsRemovedPreset(int width, int height)
        {
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
            if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.SDTONUMIEXPORT) && (width * height) > 2088960)
            {
                return true;
            }
            return false;
        }
		/// <summary>
		/// Reads the stereoscopic parameter at time zero and returns the list entry with the same
		/// Value. A missing parameter set, a missing parameter or an unknown value gives
		/// S3DType.Default.
		/// </summary>
		public S3DType GetS3DType()
		{
			S3DType result = S3DType.Default;
			IOperatorProperty parameterSet = _exportModel.ExportCollection.ParameterSet;
			if (parameterSet != null)
			{
				IParameter s3DParameter = parameterSet.GetParameter(StereoscopicParameterId);
				if (s3DParameter != null)
				{
					TypedParameterValue<int> option = (TypedParameterValue<int>)s3DParameter.InterpolatedValue(MTime.Zero);
					foreach (S3DType type in _S3DDefaultList)
					{
						if (type.Value == option.Value)
						{
							result = type;
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Built from the current transformer's mask. For example, mask 5 selects the entries with
		/// mask bits 1 and 4, and Default is appended after them. Without a parameter set or mask
		/// parameter the list is empty.
		/// </summary>
		public IEnumerable<S3DType> GetS3DTypes()
		{
			List<S3DType> types = new List<S3DType>();
			IOperatorProperty parameterSet = _transformerService.CurrentTransformerParameterSet;
			if (parameterSet != null)
			{
				IParameter s3DMaskparameter = parameterSet.GetParameter(StereoscopicMaskParameterId);
				if (s3DMaskparameter != null)
				{
					TypedParameterValue<int> option = (TypedParameterValue<int>)s3DMaskparameter.InterpolatedValue(MTime.Zero);
					int mask = option.Value;
					if (mask != 0)
					{
						foreach (S3DType type in _S3DDefaultList)
							if ((mask & type.Mask) != 0)
								types.Add(type);
					}
					types.Add(S3DType.Default);


				}
			}
			return types;
		}

		/// <summary>
		/// Writes the layout's Value as one interpolation action and sets _s3dTypeUpdate so the
		/// next document change raises SelectedS3DType. A null type is ignored.
		/// </summary>
		public void SetS3DType(S3DType type)
		{
			if (type != null)
			{
				OperatorInterpolationAction[] interpolation = new OperatorInterpolationAction[]
				{
				ExportUtils.GetInterpolationAction<int>(StereoscopicParameterId, type.Value)
				};
				bool fpsChanged = false;
				_exportModel.ExecuteInterpolationCommand(interpolation, false, ref fpsChanged);
				_s3dTypeUpdate = true;
			}
		}
		
		public PreProcessingType GetPreProcessingType()
		{
			return _transformerService.CurrentExportMode;
		}

		/// <summary>
		/// Sets the export mode on the service and raises SelectedPreProcessingType; the getter
		/// reads the same service property back.
		/// </summary>
		public void SetPreProcessingType(PreProcessingType type)
		{
			_transformerService.CurrentExportMode = type;
			OnPropertyChanged("SelectedPreProcessingType");
		}

		public IOperatorPropertyDescription GetParameterSetDetails()
		{
			return _transformerService.GetCurrentTransformerParameterSetDescription();
		}

		public IOperatorPropertyDescription GetParameterMediaDetails()
		{
			return _transformerService.GetCurrentTransformerParameterMediaDetails();
		}

		public IList<IOperatorEditorDescription> GetEditorDescriptions()
		{
			return _transformerService.EditorDescriptions;
		}

		public bool IsCloudExport
		{
			get
			{
				return _isCloudExport;
			}
			set
			{
				if (_isCloudExport != value)
				{
					_isCloudExport = value;
					OnPropertyChanged("IsCloudExport");
				}
			}
		}

		/// <summary>
		/// The same environment instance is passed to each preset's CheckConditions during preset
		/// selection.
		/// </summary>
		public IConditionEnvironment ConditionEnvironment
		{
			get
			{
				return _env;
			}
		}

		/// <summary>
		/// IsExtensionMode and ExtensionType are read only by the GetPresets filter. Setting them
		/// raises no notification, so presets must be enumerated again for a change to show.
		/// </summary>
		public bool IsExtensionMode 
		{
			get 
			{
				return _isExtensionMode;
			}
            set
            {
                if (_isExtensionMode != value)
                {
                    _isExtensionMode = value;
                }
            }
		}
		
		public string ExtensionType
		{
			get
			{
				return _extensionType;
			}
			set
			{
				if (_extensionType != value) {
					_extensionType = value;
				}
			}
		}
	}
}
