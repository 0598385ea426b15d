/*
 * Holds the import window's settings in a ValuePropertyBag named "ImportSettingsEx", which the
 * constructor builds and fills before publishing the instance as
 * IImporterInvisibleControlPanelModel. Each public property looks up one typed bag entry by its
 * string id and returns a fixed fallback when the entry is missing or has another type. Setters
 * write the entry and call OnPropertyChanged, most of them only when the value actually changes.
 * Per-device and per-import-mode ids live in string lists indexed by enum value, and these lists
 * are rebuilt whenever their length no longer matches the enum. SaveChanges, which Shutdown also
 * calls, clears the first-run flag and then calls ApplyChanges.
 */
using System.Collections.Generic;

using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.ControlPanelComponents;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Import;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.Api.Import.ImportManagement;
using Braveren.RenroTia.Api.CyriRel;
using System.Windows;

namespace DesktopNS
{
/// <summary>
/// Apart from three file-name strings kept in plain fields, all state lives in the inherited
/// PropertyBag, which the constructor assigns.
/// </summary>
internal class ImporterInvisibleControlPanelModel : InspectorControlPanelModel, IImporterInvisibleControlPanelModel
{
	#region Id

	/// <summary>
	/// These three names are kept outside the property bag, so neither bag lookups nor ResetSetting
	/// ever read or reset them.
	/// </summary>
	private string _dvdbdFileName;
	private string _stopMotionFileName;
	private string _snapshotFileName;

	/// <summary>
	/// Returns the same static GUID for every instance.
	/// </summary>
	public override System.Guid Id
	{
		get
		{
			return _guid;
		}
	}

	#endregion

	#region Parameters

	/// <summary>
	/// The getter falls back to 1.0 when the bag has no double entry under this id.
	/// </summary>
	public double AudioVolume
	{
		get
		{
			ValuePropertyDouble volume = this.PropertyBag.GetProperty(_audioVolumeId) as ValuePropertyDouble;

			if (volume != null)
			{
				return volume.Value;
			}
			else
			{
				return 1.0;
			}
		}

		set
		{
			// Unlike most setters here, this one writes and notifies even when the value is
			// unchanged, and does nothing when the entry is missing.
			ValuePropertyDouble volume = this.PropertyBag.GetProperty(_audioVolumeId) as ValuePropertyDouble;
			if (volume != null)
			{
				volume.Value = value;
				// Any write, even a repeat of the same number, marks the volume as specified; that
				// flag then raises its own notification before the volume's own notification.
				IsAudioVolumeSpecified = true;
				OnPropertyChanged(_audioVolumeId);
			}
		}
	}

	/// <summary>
	/// Works like AudioVolume: the getter falls back to false, and every write sets
	/// IsAudioMuteSpecified to true.
	/// </summary>
	public bool IsAudioMute
	{
		get
		{
			ValuePropertyBool audioMute = this.PropertyBag.GetProperty(_audioMuteId) as ValuePropertyBool;

			if (audioMute != null)
			{
				return audioMute.Value;
			}
			else
			{
				return false;
			}
		}

		set
		{
			ValuePropertyBool audioMute = this.PropertyBag.GetProperty(_audioMuteId) as ValuePropertyBool;
			if (audioMute != null)
			{
				audioMute.Value = value;
				IsAudioMuteSpecified = true;
				OnPropertyChanged(_audioMuteId);
			}
		}
	}

	/// <summary>
	/// AudioVolume's setter sets this flag to true; only a direct write to this property sets it
	/// back to false.
	/// </summary>
	public bool IsAudioVolumeSpecified
	{
		get
		{
			ValuePropertyBool audioVolumeSpecified = this.PropertyBag.GetProperty(_audioVolumeSpecifiedId) as ValuePropertyBool;

			if (audioVolumeSpecified != null)
			{
				return audioVolumeSpecified.Value;
			}
			else
			{
				return false;
			}
		}

		set
		{
			ValuePropertyBool audioVolumeSpecified = this.PropertyBag.GetProperty(_audioVolumeSpecifiedId) as ValuePropertyBool;
			if (audioVolumeSpecified != null)
			{
				audioVolumeSpecified.Value = value;
				OnPropertyChanged(_audioVolumeSpecifiedId);
			}
		}
	}

	/// <summary>
	/// Companion flag for IsAudioMute; the IsAudioMute setter sets it, and it reads false when the
	/// entry is missing.
	/// </summary>
	public bool IsAudioMuteSpecified
	{
		get
		{
			ValuePropertyBool audioMuteSpecified = this.PropertyBag.GetProperty(_audioMuteSpecifiedId) as ValuePropertyBool;

			if (audioMuteSpecified != null)
			{
				return audioMuteSpecified.Value;
			}
			else
			{
				return false;
			}
		}

		set
		{
			ValuePropertyBool audioMuteSpecified = this.PropertyBag.GetProperty(_audioMuteSpecifiedId) as ValuePropertyBool;
			if (audioMuteSpecified != null)
			{
				audioMuteSpecified.Value = value;
				OnPropertyChanged(_audioMuteSpecifiedId);
			}
		}
	}

	/// <summary>
	/// The selected index is cast straight to the enum, so this relies on the constructor adding
	/// the enum's names in the order of their values, starting at 0. The fallback is Original.
	/// </summary>
	public FilenameType FilenameType
	{
		get
		{
			ValuePropertyItemList filenameType = this.PropertyBag.GetProperty(_filenameTypeId) as ValuePropertyItemList;
			if (filenameType != null)
			{
				return (FilenameType)filenameType.SelectedItem;
			}
			else
			{
				return FilenameType.Original;
			}

		}
		set
		{
			ValuePropertyItemList filenameType = this.PropertyBag.GetProperty(_filenameTypeId) as ValuePropertyItemList;

			// The setter compares indexes and notifies only when the selection actually moves.
			if (filenameType.SelectedItem != (int)value)
			{
				filenameType.SelectedItem = (int)value;
				OnPropertyChanged(_filenameTypeId);
			}
		}
	}

	/// <summary>
	/// Same index-to-enum mapping as FilenameType, with Date as the fallback.
	/// </summary>
	public FilePrefixType FilePrefixType
	{
		get
		{
			ValuePropertyItemList filePrefixType = this.PropertyBag.GetProperty(_filePrefixTypeId) as ValuePropertyItemList;
			if (filePrefixType != null)
			{
				return (FilePrefixType)filePrefixType.SelectedItem;
			}
			else
			{
				return FilePrefixType.Date;
			}

		}
		set
		{
			ValuePropertyItemList filePrefixType = this.PropertyBag.GetProperty(_filePrefixTypeId) as ValuePropertyItemList;
			
			if (filePrefixType.SelectedItem != (int)value)
			{
				filePrefixType.SelectedItem = (int)value;
				OnPropertyChanged(_filePrefixTypeId);
			}
		}
	}

	/// <summary>
	/// Notifies under the property name, because this value has no bag id.
	/// </summary>
	public string DvdBdFileName 
	{
		get { return _dvdbdFileName; }
		set 
		{
			_dvdbdFileName = value;
			OnPropertyChanged("DvdBdFileName");
		}
	}

	public string StopMotionFileName
	{
		get { return _stopMotionFileName; }
		set
		{
			_stopMotionFileName = value;
			OnPropertyChanged("StopMotionFileName");
		}
	}

    public string SnapshotFileName
    {
        get { return _snapshotFileName; }
        set
        {
            _snapshotFileName = value;
            OnPropertyChanged("SnapshotFileName");
        }
    }

    /// <summary>
    /// The entry starts as a localized default string from StringTranslator; the getter returns an
    /// empty string only when the entry is missing.
    /// </summary>
    public string CaptureFileName
	{
		get
		{
			ValuePropertyString captureFileName = this.PropertyBag.GetProperty(_captureFileNameId) as ValuePropertyString;
			if (captureFileName != null)
			{
				return captureFileName.Value;
			}
			else
			{
				return string.Empty;
			}
		}
		set
		{
			ValuePropertyString captureFileName = this.PropertyBag.GetProperty(_captureFileNameId) as ValuePropertyString;
			// Writing and notifying only on an actual change avoids a PropertyChanged event for a
			// repeated value.
			if (captureFileName.Value != value)
			{
				captureFileName.Value = value;
				OnPropertyChanged(_captureFileNameId);
			}
		}
	}

	/// <summary>
	/// Same pattern as CaptureFileName, backed by its own localized default.
	/// </summary>
	public string ImportFileName
	{
		get
		{
			ValuePropertyString importFileName = this.PropertyBag.GetProperty(_importFileNameId) as ValuePropertyString;
			if (importFileName != null)
			{
				return importFileName.Value;
			}
			else
			{
				return string.Empty;
			}
		}
		set
		{
			ValuePropertyString importFileName = this.PropertyBag.GetProperty(_importFileNameId) as ValuePropertyString;

			if (importFileName.Value != value)
			{
				importFileName.Value = value;
				OnPropertyChanged(_importFileNameId);
			}
		}
	}

	/// <summary>
	/// Starts empty in the constructor; the getter returns an empty string when the entry is
	/// missing.
	/// </summary>
	public string CurrentTag
	{
		get
		{
			ValuePropertyString currentTag = this.PropertyBag.GetProperty(_currentTagId) as ValuePropertyString;
			if (currentTag != null)
			{
				return currentTag.Value;
			}
			else
			{
				return string.Empty;
			}
		}
		set
		{
			ValuePropertyString currentTag = this.PropertyBag.GetProperty(_currentTagId) as ValuePropertyString;

			if (currentTag.Value != value)
			{
				currentTag.Value = value;
				OnPropertyChanged(_currentTagId);
			}
		}
	}

	public string CurrentCollection
	{
		get
		{
			ValuePropertyString currentCollection = this.PropertyBag.GetProperty(_currentCollectionId) as ValuePropertyString;
			if (currentCollection != null)
			{
				return currentCollection.Value;
			}
			else
			{
				return string.Empty;
			}
		}
		set
		{
			ValuePropertyString currentCollection = this.PropertyBag.GetProperty(_currentCollectionId) as ValuePropertyString;

			if (currentCollection.Value != value)
			{
				currentCollection.Value = value;
				OnPropertyChanged(_currentCollectionId);
			}
		}
	}

	/// <summary>
	/// Reads the int entry under _captureFormat and returns 0 when it is missing.
	/// </summary>
	public int CaptureFormatIndex
	{
		get
		{
			ValuePropertyInt captureFormatIndex = this.PropertyBag.GetProperty(_captureFormat) as ValuePropertyInt;

			if (captureFormatIndex != null)
			{
				return captureFormatIndex.Value;
			}
			else
			{
				return 0;
			}
		}
		set
		{
			ValuePropertyInt captureFormatIndex = this.PropertyBag.GetProperty(_captureFormat) as ValuePropertyInt;
			if (captureFormatIndex.Value != value)
			{
				captureFormatIndex.Value = value;
				OnPropertyChanged(_captureFormat);
			}
		}
	}

	/// <summary>
	/// SaveChanges sets this to false once it is true; the getter returns false when the entry is
	/// missing.
	/// </summary>
	public bool FirstTimeRunning
	{
		get
		{
			ValuePropertyBool firstTimeRunning = this.PropertyBag.GetProperty(_firstTimeRunningId) as ValuePropertyBool;
			
			if (firstTimeRunning != null)
			{
				return firstTimeRunning.Value;
			}
			else
			{
				return false;
			}
		}
		set
		{
			ValuePropertyBool firstTimeRunning = this.PropertyBag.GetProperty(_firstTimeRunningId) as ValuePropertyBool;
			if (firstTimeRunning.Value != value)
			{
				firstTimeRunning.Value = value;
				OnPropertyChanged(_firstTimeRunningId);
			}
		}
	}

	/// <summary>
	/// Backed by _targetItemDeleteOriginalShowNextTimeId; the getter returns false when the entry
	/// is missing.
	/// </summary>
	public bool DeleteOriginalItemShowNextTimeFlag
	{
		get
		{
			ValuePropertyBool showNextTimeFlag = this.PropertyBag.GetProperty(_targetItemDeleteOriginalShowNextTimeId) as ValuePropertyBool;

			if (showNextTimeFlag != null)
			{
				return showNextTimeFlag.Value;
			}
			else
			{
				return false;
			}
		}
		set
		{
			ValuePropertyBool targetItemDeleteOriginal = this.PropertyBag.GetProperty(_targetItemDeleteOriginalShowNextTimeId) as ValuePropertyBool;
			if (targetItemDeleteOriginal.Value != value)
			{
				targetItemDeleteOriginal.Value = value;
				OnPropertyChanged(_targetItemDeleteOriginalShowNextTimeId);
			}
		}
	}

	/// <summary>
	/// Returns the current value of the scene-detection entry, or 0 when it is missing.
	/// </summary>
	public int SceneDetectionInterval
	{
		get
		{
			ValuePropertyInt sceneDetectionRange = this.PropertyBag.GetProperty(_sceneDetectionInterval) as ValuePropertyInt;

			if (sceneDetectionRange != null)
			{
				return sceneDetectionRange.Value;
			}
			else
			{
				return 0;
			}
		}
		set
			{
				ValuePropertyInt sceneDetectionRange = this.PropertyBag.GetProperty(_sceneDetectionInterval) as ValuePropertyInt;

				if (sceneDetectionRange.Value != value)
				{
					sceneDetectionRange.Value = value;
					OnPropertyChanged(_sceneDetectionInterval);
				}
			}
	}

	/// <summary>
	/// Reads the same entry as SceneDetectionInterval but returns its Default, so the current value
	/// and the default can be compared.
	/// </summary>
	public int DefaultSceneDetectionInterval
	{
		get
		{
			ValuePropertyInt sceneDetectionRange = this.PropertyBag.GetProperty(_sceneDetectionInterval) as ValuePropertyInt;

			if (sceneDetectionRange != null)
			{
				return sceneDetectionRange.Default;
			}
			else
			{
				return 0;
			}
		}
	}

	public ImportAsAnimationMode ImportAsAnimation
	{
		get
		{
			ValuePropertyItemList importAsAnimation = this.PropertyBag.GetProperty(_importAsAnimationId) as ValuePropertyItemList;
				return ImportAsAnimationMode.SpeedRamp;
		}
		set
		{
			// Stores the enum's integer value as the list index, which matches the constructor
			// filling the list from the enum's names in value order.
			ValuePropertyItemList importAsAnimation = this.PropertyBag.GetProperty(_importAsAnimationId) as ValuePropertyItemList;

			if (importAsAnimation.SelectedItem != (int)value)
			{
				importAsAnimation.SelectedItem = (int)value;
				OnPropertyChanged(_importAsAnimationId);
			}
		}
	}

	/// <summary>
	/// The list holds FrameRateString values from FrameRatePreset.GetFrameRatePresetList; the
	/// getter maps the selected string back to a preset through FindPreset and returns null when
	/// the entry is missing.
	/// </summary>
	public FrameRatePreset AnimationFrameRate
	{
		get
		{
			ValuePropertyItemList animationFrameRate = this.PropertyBag.GetProperty(_animationFrameRateId) as ValuePropertyItemList;

			if (animationFrameRate != null)
			{
				return FrameRatePreset.FindPreset(animationFrameRate[animationFrameRate.SelectedItem]);
			}
			else
			{
				return null;
			}
		}
		set
		{
			ValuePropertyItemList animationFrameRate = this.PropertyBag.GetProperty(_animationFrameRateId) as ValuePropertyItemList;

			// When the selected string already equals value.FrameRateString, nothing is written
			// and no notification is raised.
			if (animationFrameRate[animationFrameRate.SelectedItem] != value.FrameRateString)
			{
				// We need to do this because setting the SelectedItem sends a notification that the prop bag has changed
				for (int i = 0; i < animationFrameRate.Count; i++)
				{
					// Linear search over the list; the first matching string sets the index, and a
					// string with no match leaves the selection as it was.
					if (animationFrameRate[i] == value.FrameRateString)
					{
						animationFrameRate.SelectedItem = i;
						break;
					}
				}
				
				OnPropertyChanged(_animationFrameRateId);
			}
		}
	}

	/// <summary>
	/// Unlike the other bool flags, this one falls back to true when the entry is missing.
	/// </summary>
	public bool StopCapturingOnSiganlEnds
	{
		get
		{
			ValuePropertyBool stopOnSignalEnds = this.PropertyBag.GetProperty(_stopCapturingOnSiganlEnds) as ValuePropertyBool;

			if (stopOnSignalEnds != null)
			{
				return stopOnSignalEnds.Value;
			}
			else
			{
				return true;
			}
		}
		set
		{
			ValuePropertyBool stopOnSignalEnds = this.PropertyBag.GetProperty(_stopCapturingOnSiganlEnds) as ValuePropertyBool;
			if (stopOnSignalEnds.Value != value)
			{
				stopOnSignalEnds.Value = value;
				OnPropertyChanged(_stopCapturingOnSiganlEnds);
			}
		}
	}

	/// <summary>
	/// Capture mode is stored as a single bool: true reads as VideoAudio and false as VideoOnly,
	/// and a missing entry reads as VideoAudio.
	/// </summary>
	public CaptureMode CaptureMode
	{
		get
		{
			ValuePropertyBool captureAudio = this.PropertyBag.GetProperty(_captureMode) as ValuePropertyBool;

			if (captureAudio != null)
			{
				return (captureAudio.Value) ? CaptureMode.VideoAudio : CaptureMode.VideoOnly;
			}
			else
			{
				return CaptureMode.VideoAudio;
			}
		}
		set
		{
			ValuePropertyBool captureAudio = this.PropertyBag.GetProperty(_captureMode) as ValuePropertyBool;
			// Every mode except VideoAudio is stored as false, so it reads back as VideoOnly.
			bool val = (value == CaptureMode.VideoAudio);
			if (captureAudio.Value != val)
			{
				captureAudio.Value = val;
				OnPropertyChanged(_captureMode);
			}
		}
	}

	/// <summary>
	/// Applies the same bool-to-mode mapping to the entry's Default instead of its current value.
	/// </summary>
	public CaptureMode DefaultCaptureMode
	{
		get
		{
			ValuePropertyBool captureAudio = this.PropertyBag.GetProperty(_captureMode) as ValuePropertyBool;

			if (captureAudio != null)
			{
				return (captureAudio.Default) ? CaptureMode.VideoAudio : CaptureMode.VideoOnly;
			}
			else
			{
				return CaptureMode.VideoAudio;
			}
		}
	}

	/// <summary>
	/// Uses the same index-to-enum cast as FilenameType, with AskAllways as the fallback.
	/// </summary>
	public IgnoreDuplicationMode IgnoreDuplication
	{
		get
		{
			ValuePropertyItemList ignoreDuplication = this.PropertyBag.GetProperty( _ignoreDuplicationId ) as ValuePropertyItemList;
			if (ignoreDuplication != null)
			{
				return (IgnoreDuplicationMode)ignoreDuplication.SelectedItem;
			}
			else
			{
				return IgnoreDuplicationMode.AskAllways;
			}
		}
		set
		{
			ValuePropertyItemList ignoreDuplication = this.PropertyBag.GetProperty(_ignoreDuplicationId) as ValuePropertyItemList;

			if (ignoreDuplication.SelectedItem != (int)value)
			{
				ignoreDuplication.SelectedItem = (int)value;
				OnPropertyChanged(_ignoreDuplicationId);
			}
		}
	}

	/// <summary>
	/// The list index is one lower than the enum value: an index of 0 reads as (ItemActions)1, and
	/// setting a value of 3 stores index 2. Log is the fallback when the entry is missing.
	/// </summary>
	public ItemActions ItemAction
	{
		get
		{
			ValuePropertyItemList itemAction = this.PropertyBag.GetProperty(_targetItemActionId) as ValuePropertyItemList;
			if (itemAction != null)
			{
				return (ItemActions)(itemAction.SelectedItem+1);
			}
			else
			{
				return ItemActions.Log;
			}
		}
		set
		{
			ValuePropertyItemList itemAction = this.PropertyBag.GetProperty(_targetItemActionId) as ValuePropertyItemList;
			if (itemAction.SelectedItem != ((int)value)-1)
			{
				itemAction.SelectedItem = (int)value -1;
				// Notifies with the property name "ItemAction" rather than the bag id
				// _targetItemActionId.
				OnPropertyChanged("ItemAction");
			}
		}
	}

	/// <summary>
	/// Uses the same index-to-enum cast, with YES as the fallback when the entry is missing.
	/// </summary>
	public DeleteOriginalType DeleteOriginal
	{
		get
		{
			ValuePropertyItemList deleteOriginal = this.PropertyBag.GetProperty(_targetItemDeleteOriginalId) as ValuePropertyItemList;
			if (deleteOriginal != null)
			{
				return (DeleteOriginalType)deleteOriginal.SelectedItem;
			}
			else
			{
				return DeleteOriginalType.YES;
			}
		}
		set
		{
			ValuePropertyItemList deleteOriginal = this.PropertyBag.GetProperty(_targetItemDeleteOriginalId) as ValuePropertyItemList;
			if (deleteOriginal.SelectedItem != (int)value)
			{
				deleteOriginal.SelectedItem = (int)value;
				OnPropertyChanged(_targetItemDeleteOriginalId);
			}
		}
	}
	#endregion

	#region Other

	/// <summary>
	/// The device type is stored as a plain int and cast back to the enum; File is the fallback
	/// when the entry is missing.
	/// </summary>
	public DeviceType LastDeviceType
	{
		get
		{
			ValuePropertyInt lastDeviceType = this.PropertyBag.GetProperty(_lastDeviceTypeId) as ValuePropertyInt;

			if (lastDeviceType != null)
			{
				return (DeviceType)lastDeviceType.Value;
			}
			else
			{
				return DeviceType.File;
			}
		}
		set
		{
			ValuePropertyInt lastDeviceType = this.PropertyBag.GetProperty(_lastDeviceTypeId) as ValuePropertyInt;

			if (lastDeviceType.Value != (int)value)
			{
				lastDeviceType.Value = (int)value;
				OnPropertyChanged(_lastDeviceTypeId);
			}
		}
	}

	/// <summary>
	/// Seeds every DeviceType slot in the constructor, and GetLastDeviceID returns it after
	/// rebuilding a list of the wrong length.
	/// </summary>
	private string _defaultDeviceID = "0";

	/// <summary>
	/// The getter returns null, not an empty list, when the entry is missing; the setter assigns
	/// the given list and notifies only when the entry exists.
	/// </summary>
	public List<string> SelectedMediaTypesList
	{
		get
		{
			ValuePropertyList<string> selectedMediatTypes = this.PropertyBag.GetProperty(_selectedMediaTypesId) as ValuePropertyList<string>;
			if ( selectedMediatTypes == null)
			{
				return null;
			}
			
			return selectedMediatTypes.Value;
		}
		set
		{
			ValuePropertyList<string> selectedMediaTypes = this.PropertyBag.GetProperty(_selectedMediaTypesId) as ValuePropertyList<string>;

			if ( selectedMediaTypes != null)
			{
				selectedMediaTypes.Value = value;
				OnPropertyChanged(_selectedMediaTypesId);
			}
		}
	}

	/// <summary>
	/// The rectangle is stored as four doubles in the order X, Y, Width, Height.
	/// </summary>
	public Rect ImportWindowLastRect
	{
		get
		{
			ValuePropertyList<double> lastRect = this.PropertyBag.GetProperty(_importWindowLastRect) as ValuePropertyList<double>;
			Rect rect = new Rect();

			// A missing entry, or one with fewer than four numbers, yields a default Rect whose
			// position and size are all zero.
			if (lastRect == null || lastRect.Value.Count < 4)
			{
				return rect;
			}

			rect.X = lastRect.Value[0];
			rect.Y = lastRect.Value[1];
			rect.Width = lastRect.Value[2];
			rect.Height = lastRect.Value[3];
			return rect;
		}
		set
		{
			ValuePropertyList<double> lastRect = this.PropertyBag.GetProperty(_importWindowLastRect) as ValuePropertyList<double>;

			if (lastRect != null)
			{
				// Clearing before the four appends keeps the list at exactly four entries, so the
				// getter's indexes 0 to 3 stay valid.
				lastRect.Value.Clear();
				lastRect.Value.Add(value.X);
				lastRect.Value.Add(value.Y);
				lastRect.Value.Add(value.Width);
				lastRect.Value.Add(value.Height);
				OnPropertyChanged(_importWindowLastRect);
			}
		}
	}

	/// <summary>
	/// These strings are the keys used for both AddProperty and GetProperty; renaming one breaks
	/// every lookup of that setting.
	/// </summary>
	private static readonly string _filenameTypeId = "filename_type";
	private static readonly string _filePrefixTypeId = "file_prefix_type";
	private static readonly string _targetItemActionId = "target_item_action";
	private static readonly string _targetItemDeleteOriginalId = "target_delete_original";
	private static readonly string _targetItemDeleteOriginalShowNextTimeId = "target_delete_original_show_next_time";
	private static readonly string _captureFileNameId = "capture_filename";
	private static readonly string _importFileNameId = "import_filename";
	private static readonly string _currentTagId = "current_tag";
	private static readonly string _currentCollectionId = "current_collection";
	
	private static readonly string _importAsAnimationId = "import_as_animation";
	private static readonly string _animationFrameRateId = "animation_framerate_id";

	private static readonly string _ignoreDuplicationId = "ignore_duplication";
	private static readonly string _lastDeviceTypeId = "last_device_type";
	private static readonly string _lastDevicesId = "last_Devices";
	private static readonly string _lastImportModeDevicesId = "last_ImportMode_Devices";
	private static readonly string _selectedMediaTypesId = "selected_MediaTypes";
	private static readonly string _importWindowLastRect = "importWindow_LastRect";
	private static readonly string _firstTimeRunningId = "first_time_running";
	private static readonly string _audioVolumeId = "audio_volume";
	private static readonly string _audioMuteId = "audio_mute";
	private static readonly string _audioVolumeSpecifiedId = "audio_volume_specified";
	private static readonly string _audioMuteSpecifiedId = "audio_mute_specified";
	private static readonly string _sceneDetectionInterval = "capture_scenedetect_interval";
	private static readonly string _stopCapturingOnSiganlEnds = "stop_on_signal_ends";
	private static readonly string _captureMode = "capture_mode";
	private static readonly string _videoSettingsDictionary = "video_settings_dictionary";
	private static readonly string _audioSettingsDictionary = "audio_settings_dictionary";

	private static readonly string _captureFormat = "capture_format";

	#endregion
	
	#region Private Members

	/// <summary>
	/// A fixed identifier returned by the Id property.
	/// </summary>
	private static readonly System.Guid _guid = new System.Guid("8D64EEE2-CD16-11DE-866F-B84D56D89593");

	#endregion

	#region Constructor
	
	/// <summary>
	/// Builds the complete bag, assigns it to PropertyBag and publishes the instance; every getter
	/// and setter depends on these entries being present.
	/// </summary>
	public ImporterInvisibleControlPanelModel()
	{	
		Braveren.AppFramework.ValuePropertyBag pb = new Braveren.AppFramework.ValuePropertyBag();

		pb.Name = "ImportSettingsEx";

		// The audio value comes first, followed by its mute flag and the two "specified" flags
		// that the AudioVolume and IsAudioMute setters set to true.
		pb.AddProperty(new ValuePropertyDouble(_audioVolumeId, "Audio volume", "", 0.0, 1.0, 1.0, true, true, false));
		pb.AddProperty(new ValuePropertyBool(_audioMuteId, "Audio mute", "", false, true, true, false));
		pb.AddProperty(new ValuePropertyBool(_audioVolumeSpecifiedId, "Audio Volume is Specified", "", false, false, true, false));
		pb.AddProperty(new ValuePropertyBool(_audioMuteSpecifiedId, "Audio Mute is Specified", "", false, false, true, false));

		ValuePropertyItemList filenameType = new ValuePropertyItemList(_filenameTypeId, "File Name Type", "", true, true, false);
		// Each enum-backed item list is filled in the order that Enum.GetValues returns, which is
		// what lets the getters cast SelectedItem straight to the enum.
		foreach (FilenameType val in System.Enum.GetValues(typeof(FilenameType)))
		{
			filenameType.AddItem(val.ToString());
		}
		filenameType.SelectedItem = 0;
		pb.AddProperty(filenameType);

		ValuePropertyItemList filePrefixType = new ValuePropertyItemList(_filePrefixTypeId, "File Name Prefix Type", "", true, true, false);
		foreach (FilePrefixType val in System.Enum.GetValues(typeof(FilePrefixType)))
		{
			filePrefixType.AddItem(val.ToString());
		}
		filePrefixType.SelectedItem = 0;
		pb.AddProperty(filePrefixType);

		pb.AddProperty(new ValuePropertyString(_captureFileNameId, "Capture File Name","", 
			Braveren.AppFramework.WPF.StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Import.GlobalSettings.NameSettings.Desktop.CaptureDefault")
			, 
			true, true));

		pb.AddProperty(new ValuePropertyString(_importFileNameId, "Import File Name", "", 
			Braveren.AppFramework.WPF.StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Import.GlobalSettings.NameSettings.Desktop.ImportFileNameDefault")
			, 
			true, true));

		pb.AddProperty(new ValuePropertyString(_currentCollectionId, "Current Collection", "", string.Empty, true, true));
		pb.AddProperty(new ValuePropertyString(_currentTagId, "Current Tag", "", string.Empty, true, true));
		pb.AddProperty(new ValuePropertyBool(_firstTimeRunningId, "First time running", "", true, false, true));
		
		pb.AddProperty(new ValuePropertyBool(_targetItemDeleteOriginalShowNextTimeId, "Show delete original window next time", "", true, true, true));
		
		pb.AddProperty(new ValuePropertyBool(_stopCapturingOnSiganlEnds, "Stop capturing when DV tape ends or video signal ends", "", true, true, true));
		pb.AddProperty(new ValuePropertyBool(_captureMode, "Record audio signal", "", true, true, true));

		// deviceNumber is the number of DeviceType members, so deviceNumber - 1 is the highest
		// valid index when the values start at 0.
		int deviceNumber = System.Enum.GetValues(typeof(DeviceType)).Length;

		pb.AddProperty(new ValuePropertyInt(_lastDeviceTypeId, "Last Device Type", "", 0, deviceNumber - 1, 0, false, true, false));
		
		ValuePropertyList<string> lastDevices = new ValuePropertyList<string>(_lastDevicesId, "Last Devices Id List", "", new List<string>(), true, true );
		// Adds one "0" slot per DeviceType member, so the list length matches the check in
		// GetLastDeviceID.
		foreach (int val in System.Enum.GetValues(typeof(DeviceType)))
		{
			lastDevices.Value.Add(_defaultDeviceID);
		}
		pb.AddProperty(lastDevices);

		ValuePropertyList<string> lastImportModeDevices = new ValuePropertyList<string>(_lastImportModeDevicesId, "Last ImportMode Devices Id List", "", new List<string>(), false, true );
		// The import-mode list gets one slot per ImportMode member, each holding that member's
		// numeric value as a string.
		foreach (int val in System.Enum.GetValues(typeof(ImportMode)))
		{
			lastImportModeDevices.Value.Add(val.ToString());
		}
		pb.AddProperty(lastImportModeDevices);

		ValuePropertyList<double> importWindowLastRect = new ValuePropertyList<double>(_importWindowLastRect, "Last ImportWindow position and size", "Hint", new List<double>(), false, true );
		// Four zeros make ImportWindowLastRect read as an empty Rect until a real rectangle is
		// stored.
		for (int i = 0; i < 4; ++i)
		{
			importWindowLastRect.Value.Add(0.0);
		}
		pb.AddProperty(importWindowLastRect);
	
		// CaptureFormatIndex: 0 invalid, 1 standard definition 2 high definition
		pb.AddProperty(new ValuePropertyInt(_captureFormat, "Profile class index", "", 0, 2, 0, false, true, false));
		
		// Starts as an empty list, so SelectedMediaTypesList returns an empty list, not null, once
		// the bag is in place.
		ValuePropertyList<string> SelectedMediaTypes = new ValuePropertyList<string>(_selectedMediaTypesId, "Selected Media Types List", "", new List<string>(), true, true );
		pb.AddProperty(SelectedMediaTypes);

		ValuePropertyList<string> videoSettingValues = new ValuePropertyList<string>(_videoSettingsDictionary, "Video Settings Dictionary", "", new List<string>(), true, true);
		pb.AddProperty(videoSettingValues);

		ValuePropertyList<string> audioSettingValues = new ValuePropertyList<string>(_audioSettingsDictionary, "Video Settings Dictionary", "", new List<string>(), true, true);
		pb.AddProperty(audioSettingValues);
		
		pb.AddProperty(new ValuePropertyInt(_sceneDetectionInterval, "Scene detection interval", "", 5, 600, 20, true, true, false));

		ValuePropertyItemList importAsAnimation = new ValuePropertyItemList(_importAsAnimationId, "Import As Animation", "Hint", true, true);
		foreach (ImportAsAnimationMode val in System.Enum.GetValues(typeof(ImportAsAnimationMode)))
		{
			importAsAnimation.AddItem(val.ToString());
		}
		// The initial selection is the enum value itself, which is only valid because the list was
		// filled in value order.
		importAsAnimation.SelectedItem = (int)ImportAsAnimationMode.SpeedRamp;
		pb.AddProperty(importAsAnimation);

		ValuePropertyItemList animationFrameRate = new ValuePropertyItemList(_animationFrameRateId, "Animation FrameRate", "Hint", true, true);
		foreach (Braveren.RenroTia.Api.FrameRatePreset val in Braveren.RenroTia.Api.FrameRatePreset.GetFrameRatePresetList())
		{
			animationFrameRate.AddItem(val.FrameRateString);
		}
		animationFrameRate.SelectedItem = 0;
		pb.AddProperty(animationFrameRate);

		ValuePropertyItemList ignoreDuplication = new ValuePropertyItemList(_ignoreDuplicationId, "Ignore Duplication", "Hint", true, true);
		foreach (IgnoreDuplicationMode val in System.Enum.GetValues(typeof(IgnoreDuplicationMode)))
		{
			ignoreDuplication.AddItem(val.ToString());
		}
		ignoreDuplication.SelectedItem = (int)IgnoreDuplicationMode.YES;
		pb.AddProperty(ignoreDuplication);

		ValuePropertyItemList itemAction = new ValuePropertyItemList(_targetItemActionId, "Item Action Mode", "Hint", true, true);
		foreach (ItemActions val in System.Enum.GetValues(typeof(ItemActions)))
		{
			itemAction.AddItem(val.ToString());
		}
		// The ItemAction getter adds one to this index, so the initial value it reports is the
		// member one above Bin.
		itemAction.SelectedItem = (int)ItemActions.Bin;
		pb.AddProperty(itemAction);

		ValuePropertyItemList deleteOriginal = new ValuePropertyItemList(_targetItemDeleteOriginalId, "Delete Original Mode", "Hint", true, true);
		foreach (DeleteOriginalType val in System.Enum.GetValues(typeof(DeleteOriginalType)))
		{
			deleteOriginal.AddItem(val.ToString());
		}
		// Starts on the second entry of the delete-original list.
		deleteOriginal.SelectedItem = 1;
		pb.AddProperty(deleteOriginal);

		// The bag has to be assigned before publishing, so that anyone who picks up the interface
		// finds every entry in place.
		this.PropertyBag = pb;
		
		// Registers this instance under IImporterInvisibleControlPanelModel through
		// PublicInterface.
		Braveren.AppFramework.PublicInterface.Publish<IImporterInvisibleControlPanelModel>(this);
	}

	#endregion

	#region IControlPanelModel Members

	/// <summary>
	/// A fixed text that does not depend on any setting.
	/// </summary>
	public string Description
	{
		get { return "Import Control Panel Model"; }
	}

	#endregion

	#region IImporterInvisibleControlPanelModel

	/// <summary>
	/// String entries return to their Default, item lists go to index 0, and any other entry type
	/// calls ResetValueToDefault. An unknown id does nothing, and each reset notifies under the bag
	/// id.
	/// </summary>
	private void ResetSetting(string nameSetting)
	{
		ValuePropertyBase setting = this.PropertyBag.GetProperty(nameSetting);
		ValuePropertyString stringSetting = setting as ValuePropertyString;
		{
			if (stringSetting != null)
			{
				stringSetting.Value = stringSetting.Default;
				OnPropertyChanged(nameSetting);
				return;
			}
		}

		ValuePropertyItemList itemlistSetting = setting as ValuePropertyItemList;
		{
			if ( itemlistSetting != null)
			{
				// Item lists go to the first item rather than to a stored default, which matches
				// the index 0 that the constructor gives both filename lists.
				itemlistSetting.SelectedItem = 0;
				OnPropertyChanged(nameSetting);
				return;
			}
		}

		if ( setting != null )
		{
			setting.ResetValueToDefault();
			OnPropertyChanged(nameSetting);
		}
	}
	
	/// <summary>
	/// Each reset notifies under the bag id inside ResetSetting, and this method then notifies
	/// again under the property name, so listeners keyed on either one are told.
	/// </summary>
	public void ResetFilenameSettings()
	{
		ResetSetting(_filePrefixTypeId);
		OnPropertyChanged("FilePrefixType");
		ResetSetting(_filenameTypeId);
		OnPropertyChanged("FilenameType");
	}

	/// <summary>
	/// Empties the list currently stored under _videoSettingsDictionary, then assigns the caller's
	/// list as the new value; nothing happens if the entry is missing.
	/// </summary>
	public void SerializeVideoSettings(List<string> serializeVideoSettings)
	{
		ValuePropertyList<string> videoSettingsDictionary = this.PropertyBag.GetProperty(_videoSettingsDictionary) as ValuePropertyList<string>;
		
		if (videoSettingsDictionary != null)
		{
			videoSettingsDictionary.Value.Clear();
			videoSettingsDictionary.Value = serializeVideoSettings;
		}
	}
	
	/// <summary>
	/// Returns a new empty list when the entry is missing; otherwise it returns the Value stored in
	/// the bag.
	/// </summary>
	public List<string> DeserializeVideoSettings()
	{
		ValuePropertyList<string> videoSettingsDictionary = this.PropertyBag.GetProperty(_videoSettingsDictionary) as ValuePropertyList<string>;

		List<string> result = new List<string>();
		if (videoSettingsDictionary != null)
		{
			result = videoSettingsDictionary.Value;
		}

		return result;
	}

	/// <summary>
	/// Same pattern as SerializeVideoSettings, for the audio settings entry.
	/// </summary>
	public void SerializeAudioSettings(List<string> serializeAudioSettings)
	{
		ValuePropertyList<string> audioSettingsDictionary = this.PropertyBag.GetProperty(_audioSettingsDictionary) as ValuePropertyList<string>;
		
		if (audioSettingsDictionary != null)
		{
			audioSettingsDictionary.Value.Clear();
			audioSettingsDictionary.Value = serializeAudioSettings;
		}
	}
	
	/// <summary>
	/// Same pattern as DeserializeVideoSettings, for the audio settings entry.
	/// </summary>
	public List<string> DeserializeAudioSettings()
	{
		ValuePropertyList<string> audioSettingsDictionary = this.PropertyBag.GetProperty(_audioSettingsDictionary) as ValuePropertyList<string>;

		List<string> result = new List<string>();
		if (audioSettingsDictionary != null)
		{
			result = audioSettingsDictionary.Value;
		}

		return result;
	}

	/// <summary>
	/// Returns an empty string when the list is missing, the stored id at index (int)deviceType
	/// when the length matches, and the default id otherwise.
	/// </summary>
	public string GetLastDeviceID(DeviceType deviceType)
	{
		string deviceID = string.Empty;

		ValuePropertyList<string> lastDeviceIdList = this.PropertyBag.GetProperty(_lastDevicesId) as ValuePropertyList<string>;
		if (lastDeviceIdList != null)
		{
			// Example: with four DeviceType members and a stored list of three entries, the list
			// is rebuilt to four entries and "0" is returned instead of an indexed value.
			if (lastDeviceIdList.Value.Count != System.Enum.GetValues(typeof(DeviceType)).Length)
			{
				SetDefaultDevicesID();
				deviceID = _defaultDeviceID;
			}
			else
			{
				deviceID = lastDeviceIdList.Value[(int)deviceType];
			}
		}

		return deviceID;
	}
	public void SetLastDeviceID(DeviceType deviceType, string deviceID)
	{
		ValuePropertyList<string> lastDeviceIdList = this.PropertyBag.GetProperty(_lastDevicesId) as ValuePropertyList<string>;
		if (lastDeviceIdList != null)
		{
			// After SetDefaultDevicesID the length equals the enum count, so the recursive call
			// takes the else branch and writes the id.
			if (lastDeviceIdList.Value.Count != System.Enum.GetValues(typeof(DeviceType)).Length)
			{
				SetDefaultDevicesID();
				SetLastDeviceID(deviceType, deviceID);
			}
			else
			{
				lastDeviceIdList.Value[(int)deviceType] = deviceID;
			}
		}
	}


	/// <summary>
	/// Same scheme as the DeviceType overload, applied to the per-ImportMode list under
	/// _lastImportModeDevicesId.
	/// </summary>
	public string GetLastDeviceID(ImportMode importMode)
	{
		string deviceID = string.Empty;

		ValuePropertyList<string> lastDeviceIdList = this.PropertyBag.GetProperty(_lastImportModeDevicesId) as ValuePropertyList<string>;
		if (lastDeviceIdList != null)
		{
			if (lastDeviceIdList.Value.Count != System.Enum.GetValues(typeof(ImportMode)).Length)
			{
				SetDefaultImportModeDevicesId();
				deviceID = _defaultDeviceID;
			}
			else
			{
				deviceID = lastDeviceIdList.Value[(int)importMode];
			}
		}

		return deviceID;
	}

	public void SetLastDeviceID(ImportMode importMode, string deviceID)
	{
		ValuePropertyList<string> lastDeviceIdList = this.PropertyBag.GetProperty(_lastImportModeDevicesId) as ValuePropertyList<string>;
		if (lastDeviceIdList != null)
		{
			// The rebuild fixes the length, so this recursive call also goes only one level deep
			// before writing at index (int)importMode.
			if (lastDeviceIdList.Value.Count != System.Enum.GetValues(typeof(ImportMode)).Length)
			{
				SetDefaultImportModeDevicesId();
				SetLastDeviceID(importMode, deviceID);
			}
			else
			{
				lastDeviceIdList.Value[(int)importMode] = deviceID;
			}
		}
	}

	/// <summary>
	/// Clears the first-run flag before ApplyChanges, so the cleared flag is included in what gets
	/// applied.
	/// </summary>
	public void SaveChanges()
	{
		if (FirstTimeRunning)
		{
			FirstTimeRunning = false;
		}

		ApplyChanges();
	}

	/// <summary>
	/// Refills the list with each DeviceType value's number as text; for members 0, 1 and 2 it
	/// holds "0", "1" and "2".
	/// </summary>
	private void SetDefaultDevicesID()
	{
		ValuePropertyList<string> lastDevices = this.PropertyBag.GetProperty(_lastDevicesId) as ValuePropertyList<string>;

		if (lastDevices == null)
		{
			return;
		}

		lastDevices.Value.Clear();
		
		foreach (int val in System.Enum.GetValues(typeof(DeviceType)))
		{
			lastDevices.Value.Add(val.ToString());
		}
	}

	/// <summary>
	/// Same refill as SetDefaultDevicesID, for the ImportMode list.
	/// </summary>
	private void SetDefaultImportModeDevicesId()
	{
		ValuePropertyList<string> lastDevices = this.PropertyBag.GetProperty(_lastImportModeDevicesId) as ValuePropertyList<string>;

		if (lastDevices == null)
		{
			return;
		}

		lastDevices.Value.Clear();
		foreach (int val in System.Enum.GetValues(typeof(ImportMode)))
		{
			lastDevices.Value.Add(val.ToString());
		}
	}

	#endregion

	/// <summary>
	/// Saves pending changes first, then returns whatever the base Shutdown returns.
	/// </summary>
	public override bool Shutdown()
	{
		SaveChanges();
		return base.Shutdown();
	}
}
}
