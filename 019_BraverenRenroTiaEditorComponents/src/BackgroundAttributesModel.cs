/*
 * Keeps the title editor's background panel in step with the titler. It reads the background fill
 * (none, solid color, linear gradient, image or video), opacity, fit mode, luma keyer and
 * background audio from Adapter.Titler, shows them as bindable properties, and turns user edits
 * into title commands run through CommandSequence. Titler notifications arrive in
 * OnTitleChangedUIThread and document changes in OnDocumentChangedUIThread, and both lead into the
 * Update* methods that refresh fields and raise PropertyChanged. Two keyframe editor models, one
 * for opacity and one for color, are cross-wired so each can query the other, and they share
 * Position, Duration, FrameLength and the visible range. Media and audio clips are found by
 * matching the titler's source ref ID against the operator inputs of the titler object in the
 * document.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.Api;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// View model behind the background attributes view. Most state is read from Adapter.Titler and
    /// the Document that the base model supplies. Changes are sent back only as title commands and
    /// are never written to fields directly.
    /// </summary>
    public class BackgroundAttributesModel : BaseTitleEditorModel, IBackgroundAttributesModel   
    {
        /// <summary>
        /// Mark-in of the background video input. CheckInputs fills it in, and it starts at time
        /// zero until a video clip is found.
        /// </summary>
        private MTime _markIn = new MTime(0);
        /// <summary>
        /// Scene width divided by scene height. It stays 1 until InitializeModel reads the real
        /// scene size.
        /// </summary>
        private double _sceneAspectRatio = 1;

        /// <summary>
        /// Titler ID of the current background, or -1 when there is none. While it is -1, opacity
        /// edits are dropped, and UpdateDocument skips its work if the audio ID is also -1.
        /// </summary>
        int _backgroundId = -1;
        /// <summary>
        /// Titler ID of the background audio, or -1 when there is none. While it is -1, fade
        /// updates and fade commands are skipped.
        /// </summary>
        int _backgroundAudioId = -1;
        /// <summary>
        /// Cleared while values are pushed from the titler into OpacityProperty or
        /// AudioFadeProperty. The property change callbacks check it, so a refresh does not send
        /// the same value back as a new command.
        /// </summary>
        bool _updateCmd = true;

        private bool _isViewEnabled;
        private bool _hasBackgroundAudio;
        private bool _isAudioFade;
        private string _audioDisplayName;
        private double _maxAudioFadeDuration;
        private BackgroundType _backgroundFill;
        private ISolidColorBrushParameterValue _color;
        private ILinearGradientBrushParameterValue _gradient;
        /// <summary>
        /// Document ID of the clip on the background media input. The setter raises a notification
        /// only when the value really changes.
        /// </summary>
        private ID _clipID;
        /// <summary>
        /// Index into the operator inputs for the background media. SetBackgroundVideoMarkInCommand
        /// uses it to tell the montage shift command which input to move.
        /// </summary>
        private uint _inputId;
        private uint _audioInputId;
        private ID _audioClipID;
        private double _audioDuration;
        /// <summary>
        /// Slider for the audio fade. Its value is in seconds and its range is 0 to
        /// MaxAudioFadeDuration.
        /// </summary>
        private ValuePropertyDouble _audioFadeProperty;
        private ValuePropertyDouble _opacityProperty;
        private double _sceneDuration;
        private BackgroundFitModeTypes _backgroundFitMode;
        private bool _hasBackgroundLumaKeyer;
        private uint _pictureAssetType;
        private uint _videoAssetType;
        private uint _audioAssetType;
        private uint _soundStageAssetType;
        /// <summary>
        /// Clip in-point and duration recorded when the nested audio editor opens. They are
        /// compared again when the editor closes, to decide whether the background audio must be
        /// set again.
        /// </summary>
        private MTime _beforeEditClipIn;
        private MTime _beforeEditClipDur;

        /// <summary>
        /// Names of the properties the background view reacts to.
        /// </summary>
        public const string BackgroundFillProperty = "BackgroundFill";
        public const string HasBackgroundAudioProperty = "HasBackgroundAudio";

        /// <summary>
        /// The commands are built first because UpdateBackgroundFill calls OnCanExecuteChanged on
        /// _DeleteBackgroundCommand. The two value properties are built next because
        /// ResetBackground and ResetBackgroundAudio reset them. MaxAudioFadeDuration is still 0 at
        /// this point, so the fade slider starts with a zero range until UpdateBackgroundAudioFade
        /// widens it.
        /// </summary>
        public BackgroundAttributesModel()
        {
            _DeleteBackgroundCommand = new ModelCommand(DeleteBackgroundCommandExec, DeleteBackgroundCommandCanExec);
            _DeleteBackgroundAudioCommand = new ModelCommand(DeleteBackgroundAudioCommandExec, null);
            _SetBackgroundMediaCommand = new ModelCommand(SetBackgroundMediaCommandExec, SetBackgroundMediaCommandCanExec);
            _SetBackgroundAudioCommand = new ModelCommand(SetBackgroundAudioCommandExec, SetBackgroundAudioCommandCanExec);
            _EnableBackgroundAudioFadeCommand = new ModelCommand(EnableBackgroundAudioFadeCommandExec, null);
            _SetBackgroundFitModeCommand = new ModelCommand(SetBackgroundFitModeCommandExec, null);
            _BackgroundLumaKeyerCommand = new ModelCommand(BackgroundLumaKeyerCommandExec, null);

            string opacityName = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.Opacity");
            OpacityProperty = new ValuePropertyDouble("Opacity", opacityName, opacityName, 0.0, 1.0, 1.0, 0.01, true, true, false, "", OnOpacityPropertyChangeEvent);
            string audioFadeName = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.AudioFade");
            AudioFadeProperty = new ValuePropertyDouble("AudioFade", audioFadeName, audioFadeName, 0.0, MaxAudioFadeDuration, 0.0, 0.01, true, true, false, "", OnAudioFadePropertyChangeEvent);

            // Asset type IDs are looked up once by name and kept for the life of the model.
            _pictureAssetType = AssetDbHelper.GetTypeId("Picture");
            _videoAssetType = AssetDbHelper.GetTypeId("Video");
            _audioAssetType = AssetDbHelper.GetTypeId("Audio");
            _soundStageAssetType = AssetDbHelper.GetTypeId("SoundStage");

            // The color picker model is created through the interface registry, and its view is
            // fetched and initialized straight away so that ColorPickerView can be bound at once.
            ColorPickerModel = ClassTypeImplementingInterface.CreateInstance<IColorPickerModel>();
            _colorPickerView = ModelViewManager.GetView(ColorPickerModel, new MvViewHint(default(MvExpertLevel)));
            _colorPickerView.Initialize(default(MVCInfo));

            // Each "GetAnother…" event on the opacity editor is answered with data from the color
            // editor. The opacity editor can then take the color keyframes into account when
            // selecting, dragging, copying, pasting, deleting or grouping, and the color editor is
            // wired the same way in reverse.
            _opacityEditor.GetParamNameFromID += GetParamNameFromID;
            _opacityEditor.ParametersChanged += OnParametersChanged;
            _opacityEditor.PropertyChanged += OnOpacityEditorPropertyChanged;
            _opacityEditor.SyncAnotherDisplayKeyframe += OnOpacitySyncAnotherDisplayKeyframe;
            _opacityEditor.GetAnotherSelectPropertyDragRange += OnGetColorSelectPropertyDragRange;
            _opacityEditor.GetAnotherSelectProperties += OnGetColorSelectProperties;
            _opacityEditor.GetAnotherDealDragKeyframeActions += OnGetColorDealDragKeyframeActions;
            _opacityEditor.GetAnotherCopyKeyframePropertyString += OnGetColorCopyKeyframePropertyString;
            _opacityEditor.CanGetAnotherPropFromXmlElement += OnCanGetColorPropFromXmlElement;
            _opacityEditor.GetAnotherPasteActions += OnGetColorPasteActions;
            _opacityEditor.GetAnotherDeleteKeyframeActions += OnGetColorDeleteKeyframeActions;
            _opacityEditor.GetAnotherMaxGroupIDFromBag += OnGetColorMaxGroupIDFromBag;
            _opacityEditor.GetAnotherGroupOrUngroupActions += OnGetColorGroupOrUngroupActions;
            _opacityEditor.GetAnotherPropertyBag += OnGetColorPropertyBag;

            // The color editor gets its own parameter-name lookup for red, green and blue. Both
            // editors report parameter edits through the same OnParametersChanged handler.
            _colorEditor.GetParamNameFromID += GetParamNameFromIDColor;
            _colorEditor.ParametersChanged += OnParametersChanged;
            _colorEditor.PropertyChanged += OnColorEditorPropertyChanged;
            _colorEditor.SyncAnotherDisplayKeyframe += OnColorSyncAnotherDisplayKeyframe;
            _colorEditor.GetAnotherSelectPropertyDragRange += OnGetOpacitySelectPropertyDragRange;
            _colorEditor.GetAnotherSelectProperties += OnGetOpacitySelectProperties;
            _colorEditor.GetAnotherDealDragKeyframeActions += OnGetOpacityDealDragKeyframeActions;
            _colorEditor.GetAnotherCopyKeyframePropertyString += OnGetOpacityCopyKeyframePropertyString;
            _colorEditor.CanGetAnotherPropFromXmlElement += OnCanGetOpacityPropFromXmlElement;
            _colorEditor.GetAnotherPasteActions += OnGetOpacityPasteActions;
            _colorEditor.GetAnotherDeleteKeyframeActions += OnGetOpacityDeleteKeyframeActions;
            _colorEditor.GetAnotherMaxGroupIDFromBag += OnGetOpacityMaxGroupIDFromBag;
            _colorEditor.GetAnotherGroupOrUngroupActions += OnGetOpacityGroupOrUngroupActions;
            _colorEditor.GetAnotherPropertyBag += OnGetOpacityPropertyBag;
        }
		
		private ModelCommand _DeleteBackgroundCommand;
        public System.Windows.Input.ICommand DeleteBackgroundCommand { get { return _DeleteBackgroundCommand; } }
        /// <summary>
        /// Removes the background through a title command. Nothing happens if the base model cannot
        /// create the command.
        /// </summary>
        void DeleteBackgroundCommandExec(object Parameter)
        {
            IDeleteBackgroundTitleCommand cmd = CreateTitleCommand<IDeleteBackgroundTitleCommand>();
            if (cmd == null)
                return;

            CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// The delete button is enabled only while some fill is set. UpdateBackgroundFill and
        /// ResetBackground call OnCanExecuteChanged so the button state follows BackgroundFill.
        /// </summary>
        private bool DeleteBackgroundCommandCanExec(object Parameter)
        {
            return HasBackground;
        }

		private ModelCommand _DeleteBackgroundAudioCommand;
        public System.Windows.Input.ICommand DeleteBackgroundAudioCommand { get { return _DeleteBackgroundAudioCommand; } }
        void DeleteBackgroundAudioCommandExec(object Parameter)
        {
            // No can-execute test is given for this command, so it stays enabled even when there
            // is no background audio.
            IRemoveBackgroundAudioTitleCommand cmd = CreateTitleCommand<IRemoveBackgroundAudioTitleCommand>();
            if (cmd == null)
                return;

            CommandSequence.Execute(cmd);
        }


		private ModelCommand _SetBackgroundAudioCommand;
        public System.Windows.Input.ICommand SetBackgroundAudioCommand { get { return _SetBackgroundAudioCommand; } }
        void SetBackgroundAudioCommandExec(object Parameter)
        {
            SetBackgroundAudioCommandDoOrCanDo(Parameter, false);
        }
		
		
		private bool SetBackgroundAudioCommandCanExec(object Parameter)
        {
            return SetBackgroundAudioCommandDoOrCanDo(Parameter, true);
        }

        /// <summary>
        /// Shared by Execute and CanExecute: with canDo true it only asks the built command whether
        /// it could run, and with canDo false it runs the command. The parameter must be a dropped
        /// asset (IDbObject), and anything else gives false. Filters, transitions, titles, title
        /// projects, montages and DVD menus are rejected as background audio. Other assets, video
        /// included, are passed to ISetBackgroundAudioTitleCommand as a record insert by Guid.
        /// </summary>
        private bool SetBackgroundAudioCommandDoOrCanDo(object Parameter, bool canDo)
        {
            if (Parameter is IDbObject)
            {
                DbRecord record = (Parameter as IDbObject).Record;
                IAssetTypeRegistry reg = PublicInterface.Get<IAssetTypeRegistry>();
                if (reg == null)
                    return false;

                if ((record.AssetType == reg.GetTypeIdByName("Filter")) ||
                    (record.AssetType == reg.GetTypeIdByName("Transition")) ||
                    (record.AssetType == reg.GetTypeIdByName("Title")) ||
                    (record.AssetType == reg.GetTypeIdByName("TitleProject")) ||
                    (record.AssetType == reg.GetTypeIdByName("Montage")) ||
                    (record.AssetType == reg.GetTypeIdByName("DVDMenu")))
                    return false;

                // A new command object is created on every CanExecute query as well as on Execute,
                // so the command's own CanDo decides whether the drop is accepted.
                ISetBackgroundAudioTitleCommand cmd = CreateTitleCommand<ISetBackgroundAudioTitleCommand>();
                if (cmd == null)
                    return false;

                cmd.StartTime = -1;
                cmd.EndTime = -1;

                RecordInsertInfo recordIns = new RecordInsertInfo(record.Guid);
                cmd.AddInsertInfo(recordIns);

                if (canDo)
                    return cmd.CanDo();

                CommandSequence.Execute(cmd);
                return true;
            }

            return false;
        }

		private ModelCommand _EnableBackgroundAudioFadeCommand;
        public System.Windows.Input.ICommand EnableBackgroundAudioFadeCommand { get { return _EnableBackgroundAudioFadeCommand; } }
        /// <summary>
        /// Acts only when the parameter is the boolean false, and then sets the fade duration to 0
        /// and commits it. A true value or any other parameter does nothing here.
        /// </summary>
        void EnableBackgroundAudioFadeCommandExec(object Parameter)
        {
            if (Parameter is bool && (bool)Parameter == false)
            {
                ISetBackgroundAudioFadeDurationTitleCommand cmd = CreateTitleCommand<ISetBackgroundAudioFadeDurationTitleCommand>();
                if (cmd == null)  return;
                cmd.Simulate = false;
                cmd.Duration = 0;
                CommandSequence.Execute(cmd);
            }
        }
		
		
		private ModelCommand _SetBackgroundMediaCommand;
        public System.Windows.Input.ICommand SetBackgroundMediaCommand { get { return _SetBackgroundMediaCommand; } }
        void SetBackgroundMediaCommandExec(object Parameter)
        {
            SetBackgroundMediaCommandDoOrCanDo(Parameter, false);
        }
		
		
		private bool SetBackgroundMediaCommandCanExec(object Parameter)
        {
            return SetBackgroundMediaCommandDoOrCanDo(Parameter, true);
        }

        /// <summary>
        /// Same CanDo/Do split as the audio variant. This one also rejects a null record and Audio
        /// assets, so only assets that can fill the picture get past the filter.
        /// </summary>
        private bool SetBackgroundMediaCommandDoOrCanDo(object Parameter, bool canDo)
        {
            if (Parameter is IDbObject)
            {
                DbRecord record = (Parameter as IDbObject).Record;
                if (record == null)
                    return false;

                IAssetTypeRegistry reg = PublicInterface.Get<IAssetTypeRegistry>();
                if (reg == null)
                    return false;

                if ((record.AssetType == reg.GetTypeIdByName("Filter")) ||
                    (record.AssetType == reg.GetTypeIdByName("Transition")) ||
                    (record.AssetType == reg.GetTypeIdByName("Title")) ||
                    (record.AssetType == reg.GetTypeIdByName("TitleProject")) ||
                    (record.AssetType == reg.GetTypeIdByName("Audio")) ||
                    (record.AssetType == reg.GetTypeIdByName("Montage")) ||
                    (record.AssetType == reg.GetTypeIdByName("DVDMenu")))
                    return false;

                RecordInsertInfo recordIns = null;
                SceneInsertInfo sceneIns = null;
                // A sub-record with HasSceneInformation set in StatusFlags is inserted as a scene of its super
                // record, addressed by its sub-id path. Any other record is inserted by its Guid.
                if (record is DbSubRecord && (record.StatusFlags & DbRecordStatusFlags.HasSceneInformation) == DbRecordStatusFlags.HasSceneInformation)
                {
                    DbSubRecord subRecord = (DbSubRecord)record;
                    // Copies the sub-ID path element by element into a uint array, which the
                    // SceneInsertInfo constructor takes. In and out points are left as
                    // MTime.Unassigned.
                    uint[] pathArray = new uint[subRecord.SubIdPath.Length];
                    for(uint i=0; i < subRecord.SubIdPath.Length; ++i)
                    {
                        pathArray[i] = (uint) subRecord.SubIdPath[i];
                    }
                    sceneIns = new SceneInsertInfo(subRecord.SuperRecordId, pathArray, MTime.Unassigned, MTime.Unassigned);
                }
                else
                {
                    recordIns = new RecordInsertInfo(record.Guid, MTime.Unassigned, MTime.Unassigned);
                }

                ISetBackgroundWithMediaTitleCommand cmd = CreateTitleCommand<ISetBackgroundWithMediaTitleCommand>();
                if (cmd == null)
                    return false;

                // Pixel size 0 and full opacity are passed as fixed values. The media itself is
                // given only by the insert info added below.
                cmd.MediaPath = "Obsolete Not Used";
                cmd.PixelHeight = 0;
                cmd.PixelWidth = 0;
                cmd.Opacity = 1.0f;

                // Exactly one of the two insert infos was built above, and only that one is
                // attached.
                if (recordIns != null)
                {
                    cmd.AddInsertInfo(recordIns);
                }
                else if (sceneIns != null)
                {
                    cmd.AddInsertInfo(sceneIns);
                }

                if (canDo)
                    return cmd.CanDo();

                CommandSequence.Execute(cmd);
                return true;
            }

            return false;
        }
		
		private ModelCommand _SetBackgroundFitModeCommand;
        public System.Windows.Input.ICommand SetBackgroundFitModeCommand { get { return _SetBackgroundFitModeCommand; } }
        /// <summary>
        /// Only a BackgroundFitModeTypes parameter is acted on. The fit mode shown in the view
        /// changes later, when the titler reports "fit" and UpdateBackgroundFit reads it back.
        /// </summary>
        void SetBackgroundFitModeCommandExec(object Parameter)
        {
            if (Parameter is BackgroundFitModeTypes)
            {
                BackgroundFitModeTypes type = (BackgroundFitModeTypes)Parameter;
                ISetBackgroundFitModeTitleCommand cmd = CreateTitleCommand<ISetBackgroundFitModeTitleCommand>();
                if (cmd == null)
                    return;

                cmd.BackgroundFitModeType = type;
                CommandSequence.Execute(cmd);
            }
        }

		private ModelCommand _BackgroundLumaKeyerCommand;
        public System.Windows.Input.ICommand BackgroundLumaKeyerCommand { get { return _BackgroundLumaKeyerCommand; } }
        /// <summary>
        /// Turns the luma keyer on or off from a boolean parameter. HasBackgroundLumaKeyer is
        /// updated only after the titler reports "addlumakeyer" or "deletelumakeyer".
        /// </summary>
        void BackgroundLumaKeyerCommandExec(object Parameter)
        {
            if (Parameter is bool)
            {
                bool useLumaKeyer = (bool)Parameter;
                ISetBackgroundLumaKeyerTitleCommand cmd = CreateTitleCommand<ISetBackgroundLumaKeyerTitleCommand>();
                if (cmd == null)
                    return;

                cmd.UseLumaKeyer = useLumaKeyer;
                CommandSequence.Execute(cmd);
            }
        }
        
        /// <summary>
        /// Shifts the background video input of the titler's montage by TimeShift. Simulate true
        /// sends a preview run asynchronously, for use while dragging, and false commits at once.
        /// InputId must already have been set by CheckInputs, so this is meant to be called after a
        /// video background has been found. It returns without effect when there is no adapter.
        /// </summary>
        public void SetBackgroundVideoMarkInCommand(MTime TimeShift, bool Simulate)
        {
            if (Adapter == null)
                return; 
                
            // This command comes from _cmdReg directly rather than from CreateTitleCommand.
            IMontageShiftInputCommand cmd = _cmdReg.CreateCommand<IMontageShiftInputCommand>();
            cmd.TimeShift = TimeShift;
            cmd.InputId = (int) InputId;
            cmd.TargetObjectId = Adapter.SourceID;
            cmd.Simulate = Simulate;
             
            if(Simulate)
            {
                CommandSequence.ExecuteAsync(cmd);
            }
            else
            {
                CommandSequence.Execute(cmd);
            }
        }
		
		// *******************************************
		// Public Properties
		
        public bool IsViewEnabled
        {
            get { return _isViewEnabled; }

            set
            {
                _isViewEnabled = value;
                OnPropertyChanged("IsViewEnabled");
            }
        }

        /// <summary>
        /// Derived from BackgroundFill, which is why the BackgroundFill setter also raises
        /// "HasBackground".
        /// </summary>
        public bool HasBackground
        {
            get
            {
                 if (_backgroundFill != BackgroundType.None)
                     return true;
                 return false;
            }
        }

        public bool HasBackgroundAudio
        {
            get
            { 
                return _hasBackgroundAudio;
            }
            private set
            {
                _hasBackgroundAudio = value;
                OnPropertyChanged("HasBackgroundAudio");
            }
        }

        public bool IsAudioFade
        {
            get
            {
                return _isAudioFade;
            }
            set
            {
                _isAudioFade = value;
                OnPropertyChanged("IsAudioFade");
            }
        }

        public string AudioDisplayName
        {
            get
            {
                return _audioDisplayName;
            }
            set
            {
                _audioDisplayName = value;
                OnPropertyChanged("AudioDisplayName");
            }
        }

        /// <summary>
        /// Half of the shorter of scene and audio length. UpdateBackgroundAudioFade sets it, and it
        /// is the scale used to convert between the slider value and the titler's fade fraction.
        /// </summary>
        private double MaxAudioFadeDuration
        {
            get
            {
                return _maxAudioFadeDuration;
            }
            set
            {
                _maxAudioFadeDuration = value;
                OnPropertyChanged("MaxAudioFadeDuration");
            }
        }

        public BackgroundType BackgroundFill
        {
            get
            { 
                return _backgroundFill;
            }
            private set
            {
                _backgroundFill = value;
                OnPropertyChanged("BackgroundFill");
                OnPropertyChanged("HasBackground");
            }
        }

        public ISolidColorBrushParameterValue Color
        {
            get
            { 
                return _color;
            }
            private set
            {
                _color = value;
                OnPropertyChanged("Color");
            }
        }

        public ILinearGradientBrushParameterValue Gradient
        {
            get
            { 
                return _gradient;
            }
            set
            {
                _gradient = value;
                OnPropertyChanged("Gradient");
            }
        }
        public ID ClipID
        {
            get
            {
                return _clipID;
            }
            private set
            {
                // The same ID is not stored again, so views are not refreshed for nothing.
                // UpdateBackgroundFill sets ClipID to null first so that the next CheckInputs
                // always stores the clip again.
                if (_clipID == value)
                {
                    return;
                }
                _clipID = value;
                OnPropertyChanged("ClipID");
            }
        }
        uint InputId
        {
            get { return _inputId; }
            set { _inputId = value; }
        }
        public MTime MarkIn
        {
            get { return _markIn; }
            set
            {
                if (_markIn == value)
                {
                    return;
                }
                _markIn = value;
                OnPropertyChanged("MarkIn");
            }
        }
        uint AudioInputId
        {
            get { return _audioInputId; }
            set { _audioInputId = value; }
        }
        public ID AudioClipID
        {
            get
            {
                return _audioClipID;
            }
            private set
            {
                if (_audioClipID == value)
                {
                    return;
                }
                _audioClipID = value;
                OnPropertyChanged("AudioClipID");
            }
        }

        public double AudioDuration
        {
            get
            { return _audioDuration; }

            set
            {
                _audioDuration = value;
                OnPropertyChanged("AudioDuration");
                OnPropertyChanged("AudioDurationString");
            }
        }
        /// <summary>
        /// Empty for a duration of zero or less. Otherwise it uses the "F" format, so 12.5 seconds
        /// becomes "12.50 s" under the usual two-digit culture setting.
        /// </summary>
        public string AudioDurationString
        {
            get
            {
                if (AudioDuration <= 0)
                {
                    return "";
                }
                return string.Format("{0:F} s", AudioDuration);
            }
        }
        public ValuePropertyDouble AudioFadeProperty
        {
            get
            {
                return _audioFadeProperty;
            }
            set
            {
                _audioFadeProperty = value;
                OnPropertyChanged("AudioFadeProperty");
            }
        }
        public ValuePropertyDouble OpacityProperty
        {
            get
            {
                return _opacityProperty;
            }
            set
            {
                _opacityProperty = value;
                OnPropertyChanged("OpacityProperty");
            }
        }

        /// <summary>
        /// Only InitializeModel sets it, from the titler's scene size; for example 1920 by 1080
        /// gives about 1.778.
        /// </summary>
        public double SceneAspectRatio
        {
            get
            {
                return _sceneAspectRatio;
            }
            internal set
            {
                _sceneAspectRatio = value;
                OnPropertyChanged("SceneAspectRatio");
            }
        }
           
        /// <summary>
        /// Used to limit the fade length, so it must be set before UpdateBackgroundAudioFade runs.
        /// </summary>
        public double SceneDuration
        {
            get
            {
                return _sceneDuration;
            }
            internal set
            {
                _sceneDuration = value;
                OnPropertyChanged("SceneDuration");
            }
        }

        public BackgroundFitModeTypes BackgroundFitMode
        {
            get
            {
                return _backgroundFitMode;
            }
            private set
            {
                if (_backgroundFitMode != value)
                {
                    _backgroundFitMode = value;
                    OnPropertyChanged("BackgroundFitMode");
                }
            }
        }

        public bool HasBackgroundLumaKeyer
        {
            get
            {
                return _hasBackgroundLumaKeyer;
            }
            private set
            {
                if (_hasBackgroundLumaKeyer != value)
                {
                    _hasBackgroundLumaKeyer = value;
                    OnPropertyChanged("HasBackgroundLumaKeyer");
                }
            }
        }
        
        // *****************************************
        // Overridden Methods

        public override string Description
        {
            get
            {
                return "Background Attributes Model";
            }
        }

        /// <summary>
        /// Always reports success after base shutdown and after registering the instance with
        /// MemDebug.ShouldCollect.
        /// </summary>
        public override bool Shutdown()
        {
            base.Shutdown();
            MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(BackgroundAttributesModel).Name + " Model");

            return true;
        }

        /// <summary>
        /// Goes through every change in the batch. Background changes and audio changes each carry
        /// a keyword in change.Parameter that the matching Update method interprets. A scene change
        /// reloads the whole model. The keyframe property bags are refreshed once after the whole
        /// batch, even when no change type matched.
        /// </summary>
        public override void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs)
        {
            base.OnTitleChangedUIThread(changedArgs);

            foreach (TitleChangedInfo change in changedArgs.ChangedObjectIds)
            {
                switch (change.type)
                {
                case TitlerNotificationTypes.BackgroundChange:
                    UpdateBackground (change.Parameter);
                    break;
                case TitlerNotificationTypes.BackgroundAudioChanged:
                    UpdateBackgroundAudio(change.Parameter);
                    break;
                case TitlerNotificationTypes.SceneChange:
                    InitializeModel ();
                    break;
                default:
                    break;
                }
            }

            RefreshPropertyBag();
        }
        /// <summary>
        /// Clears keyframe selection in both editors so neither keeps a stale selection. Null
        /// editors are skipped.
        /// </summary>
        public void ClearColorandOpacityKeyframeSelect()
        {
            if(ColorEditor != null)
            {
                ColorEditor.ClearKeyframeSelect();
            }
            if(OpacityEditor != null)
            {
                OpacityEditor.ClearKeyframeSelect();
            }
        }
        protected override void ForceDocumentUpdate()
        {
            UpdateDocument();
        }

        /// <summary>
        /// Selection changes and closing or closed documents are ignored. Any other change
        /// re-checks the clips, refreshes the property bags, and raises "RefreshKeyframeStatus" so
        /// views re-read their keyframe state.
        /// </summary>
        public override void OnDocumentChangedUIThread(IDocument document, DocumentChangedEventArgs changedArgs)
        {
            base.OnDocumentChangedUIThread(Document, changedArgs);

            if (changedArgs.ChangeType == DocumentChangeType.SelectionChanged ||
                changedArgs.ChangeType == DocumentChangeType.Closed ||
                changedArgs.ChangeType == DocumentChangeType.Closing)
            {
                return;
            }

            UpdateDocument();
            RefreshPropertyBag();
            OnPropertyChanged("RefreshKeyframeStatus");
        }

        /// <summary>
        /// Works only when a background or a background audio is known. Only image, video and audio
        /// backgrounds depend on clips in the document, so only those cases refresh the document.
        /// One Document.Refresh result is shared by the media and audio checks.
        /// </summary>
        void UpdateDocument()
        {
            if (Adapter == null || Document == null)
            {
                return;
            }
            if (_backgroundId == -1 && _backgroundAudioId == -1)
            {
                return;
            }

            //Check if Clips are still there 
            if (BackgroundFill == BackgroundType.Image || BackgroundFill == BackgroundType.Video || HasBackgroundAudio)
            {
                UpdateBackgroundFill();
                IList<ObjectChangedInfo> docChangedItems = Document.Refresh();
                ProcessDocChangeMediaInputs(docChangedItems);
                ProcessDocChangeAudioInputs(docChangedItems);
            }
        }

        /// <summary>
        /// Scans the refreshed objects for the titler itself. CheckInputs then re-reads MarkIn,
        /// InputId and ClipID, and the scan stops at the first change that brings a different clip.
        /// </summary>
        private void ProcessDocChangeMediaInputs(IList<ObjectChangedInfo> changes)
        {
            if (BackgroundFill == BackgroundType.Image || BackgroundFill == BackgroundType.Video)
            {
                IImageParameterValue image = Adapter.Titler.GetBackgroundImage();
                if (image == null)
                {
                    return;
                }
                foreach (ObjectChangedInfo changedObject in changes)
                {
                    if (changedObject.ObjectId == Adapter.SourceID &&
                        CheckInputs(image.SourceRefID))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// If the titler object changed and CheckAudioInputs finds a different clip, audio state
        /// and fade are reloaded. Both are reloaded because the new clip may have a different
        /// length, which changes the fade range.
        /// </summary>
        private void ProcessDocChangeAudioInputs(IList<ObjectChangedInfo> changes)
        {
            if (HasBackgroundAudio)
            {
                int refId = Adapter.Titler.GetBackgroundAudioSourceRefID();
                foreach (ObjectChangedInfo changedObject in changes)
                {
                    if (changedObject.ObjectId == Adapter.SourceID &&
                        CheckAudioInputs(refId))
                    {
                        UpdateBackgroundAudio();
                        UpdateBackgroundAudioFade();
                        return;
                    }
                }
            }
        }

        public override void OnDocumentSet()
        {
        }

        /// <summary>
        /// Returns the panel to the "nothing loaded" state. IsViewEnabled becomes false and every
        /// background and audio field is cleared.
        /// </summary>
        public override void ResetModel()
        {
            IsViewEnabled = false;
            SceneDuration = 0;
            ResetBackground();
            ResetBackgroundAudio();
        }
        /// <summary>
        /// Needs an adapter. SceneDuration is read before UpdateBackgroundAll because the audio
        /// fade range depends on it, and the property bags are built last so they reflect the fill
        /// that was just loaded.
        /// </summary>
        public override void InitializeModel()
        {
            if (Adapter == null)
            {
                return;
            }
            IsViewEnabled = true;
            SceneDuration = Adapter.Titler.GetSceneDuration();

            UpdateBackgroundAll();

            SceneAspectRatio = (double)Adapter.Titler.GetSceneWidth() / (double)Adapter.Titler.GetSceneHeight();

            InitialPropertyBag();
        }

        /// <summary>
        /// Does nothing unless there is a document and a valid background audio clip. The clip's
        /// in-point and duration are recorded before the nested editor opens, through the remote
        /// "TitleEditor.OpenNestedEditor" command, with OnNestedAudioEditorClosed as the callback.
        /// </summary>
        public void OpenAudioEditor()
        {
            if (Document == null || AudioClipID == null ||AudioClipID.IsInvalid() ||
                 HasBackgroundAudio == false)
            {
                return;
            }

            IObjectSnapshot obj = Document.GetObject(AudioClipID);
            if (obj.Is<IBaseClip>())
            {
                IBaseClip clip = obj.As<IBaseClip>();
                _beforeEditClipIn = clip.ClipIn;
                _beforeEditClipDur = clip.ClipDuration;
            }

            ID[] objectIds = new[] { AudioClipID };
            ObjectsInDocument objToEdit = new ObjectsInDocument(Document, objectIds);
            var param = new OpenNestedEditorParameter()
            {
                ObjectToEdit = objToEdit,
                NestedEditorClosedCallback = OnNestedAudioEditorClosed
            };
            new RemoteModelCommand(){ RemoteCommandName = "TitleEditor.OpenNestedEditor"}.Execute (param);

        }
        /// <summary>
        /// When the nested editor closes, the edited clip is read again. Only if its in-point or
        /// duration differs from the recorded values is the background audio set again, with an
        /// IDInsertInfo carrying the new range. An edit that changes neither sends no command.
        /// </summary>
        private void OnNestedAudioEditorClosed(object sender, ObjectsInDocument objEdited)
        {
            if (objEdited == null || objEdited.ObjectID == null) return;
            IObjectSnapshot neObject = Document.GetObject(objEdited.ObjectID);
            if (neObject.Is<IBaseClip>())
            {
                IBaseClip clip = (IBaseClip)neObject.As<IBaseClip>();
                MTime clipIn = clip.ClipIn;
                MTime clipDur = clip.ClipDuration;
                if (_beforeEditClipIn != clipIn ||
                    _beforeEditClipDur != clipDur)
                {
                    ISetBackgroundAudioTitleCommand cmd = CreateTitleCommand<ISetBackgroundAudioTitleCommand>();
                    if (cmd == null) return;

                    cmd.StartTime = -1;
                    cmd.EndTime = -1;

                    IDInsertInfo idIns = new IDInsertInfo(objEdited.ObjectID, clipIn, clipDur);
                    cmd.AddInsertInfo(idIns);

                    CommandSequence.Execute(cmd);
                }
            }
        }

        /// <summary>
        /// Shows the color picker to match the fill. A solid color opens the color dialog with the
        /// current Color, and a gradient opens the gradient dialog. Any other fill opens the color
        /// dialog with no color, so picking one creates a solid background. Alpha editing is
        /// offered only outside menu mode. UpdateBackgroundFill calls this with an empty caption
        /// after each fill refresh.
        /// </summary>
        public void RefreshColorPicker(string caption)
        {
            if (BackgroundFill == BackgroundType.SolidColor)
            {
                IShowColorCommandParameter param = ClassTypeImplementingInterface.CreateInstance<IShowColorCommandParameter>();
                param.Color = Color;
                param.ColorChangedCallBack = OnColorChanged;
                param.GradientChangedCallBack = OnGradientChanged;
                param.Caption = caption;
                param.ShowAlpha = !IsMenuMode;
                ColorPickerModel.Show(param);
            }
            else if (BackgroundFill == BackgroundType.LinearGradient)
            {
                IShowGradientCommandParameter param = ClassTypeImplementingInterface.CreateInstance<IShowGradientCommandParameter>();

                param.Gradient = Gradient;
                param.ColorChangedCallBack = OnColorChanged;
                param.GradientChangedCallBack = OnGradientChanged;
                param.Caption = caption;
                param.ShowAlpha = !IsMenuMode;
                ColorPickerModel.Show(param);

            }
            else
            {
                IShowColorCommandParameter param = ClassTypeImplementingInterface.CreateInstance<IShowColorCommandParameter>();
                param.Color = null;
                param.ColorChangedCallBack = OnColorChanged;
                param.GradientChangedCallBack = OnGradientChanged;
                param.Caption = caption;
                param.ShowAlpha = !IsMenuMode;
                ColorPickerModel.Show(param);
            }
        }

        /// <summary>
        /// In menu mode the alpha of the passed brush is forced to 255 before it is sent. The
        /// command time is Position divided by Duration, so a position of 2 s in an 8 s title gives
        /// 0.25.
        /// </summary>
        private void OnColorChanged(ISolidColorBrushParameterValue Color)
        {
            if (IsMenuMode)
            {
                Color.ColorA = 255; // menu bg, does not support alpha.
            }
            ISetBackgroundWithColorTitleCommand cmd = CreateTitleCommand<ISetBackgroundWithColorTitleCommand>();
            if (cmd == null)
                return;

            cmd.Color = Color;
            cmd.Time = Position / Duration;
            CommandSequence.Execute(cmd);
        }

        private void OnGradientChanged(ILinearGradientBrushParameterValue Gradient)
        {
            ISetBackgroundWithGradientTitleCommand cmd = CreateTitleCommand<ISetBackgroundWithGradientTitleCommand>();
            if (cmd == null)
                return;

            cmd.Gradient = Gradient;
            CommandSequence.Execute(cmd);
        }
	
        /// <summary>
        /// Interprets the keyword carried with a background change. Color, media and gradient
        /// changes reload the fill and opacity, "remove" clears the background, "fit" and the luma
        /// keyer keywords reload just that setting, and unknown keywords are ignored.
        /// </summary>
        private void UpdateBackground(string setting)
        {
            switch (setting)
            {
                case "color":
                case "media":
                case "gradient":
                    UpdateBackgroundFill();
                    UpdateBackgroundOpacity();
                    break;
                case "remove":
                    ResetBackground();
                    break;
                case "opacity":
                    // For a solid color the fill is read again as well, so Color is refreshed
                    // together with the opacity value.
                    UpdateBackgroundOpacity();
                    if (BackgroundFill == BackgroundType.SolidColor) 
                    {
                        UpdateBackgroundFill ();
                    }
                    break;
                case "fit":
                    UpdateBackgroundFit();
                    break;
                case "addlumakeyer":
                case "deletelumakeyer":
                    UpdateBackgroundLumaKeyer();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// "replace" reloads the audio and then its fade, because the fade range depends on the new
        /// clip's length. "remove" clears all audio state, and "fade" reloads only the fade.
        /// </summary>
        private void UpdateBackgroundAudio(string setting)
        {
            switch (setting)
            {
                case "replace":
                    UpdateBackgroundAudio();
                    UpdateBackgroundAudioFade();
                    break;
                case "remove":
                    ResetBackgroundAudio();
                    break;
                case "fade":
                    UpdateBackgroundAudioFade();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The order matters. UpdateBackgroundAudio sets _backgroundAudioId and AudioDuration, and
        /// UpdateBackgroundAudioFade relies on both.
        /// </summary>
        private void UpdateBackgroundAll()
        {
            UpdateBackgroundFill();
            UpdateBackgroundOpacity();
            UpdateBackgroundFit();
            UpdateBackgroundLumaKeyer();
            UpdateBackgroundAudio();
            UpdateBackgroundAudioFade();
        }

        /// <summary>
        /// Converts the titler's stored fade fraction into seconds for the slider. With a 10 s
        /// scene and 6 s audio, the maximum is 6 / 2 = 3 s, and a stored fraction of 0.25 gives
        /// 0.25 × 3 × 2 = 1.5 s. A slider at its maximum therefore matches a fraction of 0.5.
        /// _updateCmd is cleared around the write so the change is not sent back as a command.
        /// </summary>
        private void UpdateBackgroundAudioFade()
        {
            if (_backgroundAudioId == -1)
            {
                return;
            }

            _updateCmd = false;
            MaxAudioFadeDuration = SceneDuration < AudioDuration ? SceneDuration / 2 : AudioDuration / 2;
            if (AudioFadeProperty != null)
            {
                AudioFadeProperty.MaxRange = MaxAudioFadeDuration;
            }

            double bgfade = Adapter.Titler.GetBackgroundAudioFadeDuration();

            AudioFadeProperty.Value = bgfade * MaxAudioFadeDuration * 2;
            // The fade counts as on for any nonzero stored fraction.
            IsAudioFade = (bgfade == 0) ?  false: true;
            _updateCmd = true;
        }

        /// <summary>
        /// Reads the audio ID from the titler. When it is -1, all audio state is cleared.
        /// Otherwise, if a source ref ID exists, the clip, duration and display name are found
        /// through CheckAudioInputs.
        /// </summary>
        private void UpdateBackgroundAudio()
        {
            _backgroundAudioId = Adapter.Titler.GetBackgroundAudioID();
            HasBackgroundAudio = _backgroundAudioId == - 1 ? false : true;
            if (_backgroundAudioId == -1)
            {
                ResetBackgroundAudio();
                return;
            }
            int refId = Adapter.Titler.GetBackgroundAudioSourceRefID();
            if (refId != -1)
            {
                CheckAudioInputs(refId);
            }
        }

        void UpdateBackgroundLumaKeyer()
        {
            if (Adapter != null)
            {
                HasBackgroundLumaKeyer = Adapter.Titler.HasBackgroundLumaKeyer();
            }
        }

        void UpdateBackgroundFit()
        {
            if (Adapter != null)
            {
                BackgroundFitMode = Adapter.Titler.GetBackgroundFitModeType();
            }
        }

        /// <summary>
        /// _updateCmd is cleared around the write so OnOpacityPropertyChangeEvent does not send the
        /// value just read as a new opacity command.
        /// </summary>
        void UpdateBackgroundOpacity()
        {
            //update background opacity

            if (Adapter != null)
            {
                _updateCmd = false;
                OpacityProperty.Value = Adapter.Titler.GetBackgroundOpacityValue();
                _updateCmd = true;
            }
        }
        
        /// <summary>
        /// Reads the fill type and then the data for that type. A solid color is read at the
        /// current normalized time, Position / Duration, because it can be keyframed. If the titler
        /// reports a type but returns no data for it, the background is reset. The image or video
        /// case returns before RefreshColorPicker when there is no image.
        /// </summary>
        void UpdateBackgroundFill()
        {
            if (Adapter == null)
            {
                return;
            }

            BackgroundType type = Adapter.Titler.GetBackgroundType();
            BackgroundFill = type;
            _DeleteBackgroundCommand.OnCanExecuteChanged();
            switch (type)
            {
                case BackgroundType.SolidColor:
                    ISolidColorBrushParameterValue color = Adapter.Titler.GetBackgroundColor(Position / Duration);
                    if (color != null)
                    {
                        if (IsMenuMode)
                        {
                            color.ColorA = 255; // menu bg, does not support alpha.
                        }
                        _backgroundId = Adapter.Titler.GetBackgroundID();
                        Color = color;
                    }
                    else
                    {
                        ResetBackground();
                    }
                    break;
                case BackgroundType.LinearGradient:
                    ILinearGradientBrushParameterValue gradient = Adapter.Titler.GetBackgroundGradient();
                    if (gradient != null)
                    {
                        _backgroundId = Adapter.Titler.GetBackgroundID();
                        Gradient = gradient;
                    }
                    else
                    {
                        ResetBackground();
                    }
                    break;
                case BackgroundType.Image:
                case BackgroundType.Video:
                    IImageParameterValue image = Adapter.Titler.GetBackgroundImage();
                    if (image != null)  
                    {
                        // Cleared first so CheckInputs treats any clip it finds as new and always
                        // stores it, together with MarkIn and InputId.
                        ClipID = null;
                        CheckInputs(image.SourceRefID);
                        _backgroundId = Adapter.Titler.GetBackgroundID();
                    }
                    else
                    {
                        ResetBackground();
                        return;
                    }
                    break;
                case BackgroundType.None:
                    ResetBackground();
                    break;
            }
            RefreshColorPicker(string.Empty);
        }

        /// <summary>
        /// Finds the clip behind a titler source reference. The titler object is read from the
        /// document, its video operator inputs are parsed from the full property XML, and the input
        /// whose name equals the ref ID as decimal text is chosen, so ref ID 3 matches the input
        /// named "3". Any missing piece gives false. A valid clip updates MarkIn and InputId. The
        /// result is true only when that clip differs from ClipID, which is then replaced.
        /// </summary>
        bool CheckInputs(int SourceRefID)
        {
            if (Document != null && Adapter != null)
            {
                IObjectSnapshot obj = Document.GetObject(Adapter.SourceID);
                if (obj == null) return false;
                IInputList list = obj.As<IInputList>();
                if (list == null)   return false;
                IAccessProperty prop = obj.As<IAccessProperty>();
                if (prop == null)   return false;
                var xml = prop.GetFullPropertyXML(SourceCategories.Video);
                if (xml == null)    return false;
                IOperatorManager inspector = PublicInterface.Get<IOperatorManager>();
                if (inspector == null)  return false;
                IOperatorInputs inputs = inspector.GetOperatorInputs(xml);
                if (inputs == null) return false;
                
                for (uint index = 0; index < inputs.InputCount; ++index)
                {
                    if (inputs.Name(index) == SourceRefID.ToString())
                    {
                        int InputNumber = inputs.Id(index);
                        ID newClipID = list.GetInput((uint)InputNumber);

                        // An invalid clip ID leaves this input skipped, and the search goes on
                        // with the next input.
                        if (newClipID.IsInvalid() == false)
                        {
                            MTime markIn;
                            MTime markOut;
                            list.GetInputRange(index, out markIn, out markOut);
                            MarkIn = markIn;
                            InputId = index;
                            if (newClipID == ClipID)
                            {
                                // The same clip is still attached, so only MarkIn and InputId were
                                // refreshed and the method reports no change.
                                break;
                            }
                            ClipID = newClipID;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Audio version of CheckInputs. It parses the audio operator inputs, takes AudioDuration
        /// from the input's mark-out in seconds, and on a new clip also sets AudioClipID and takes
        /// AudioDisplayName from the clip object's name. It returns true only for a different clip.
        /// </summary>
        bool CheckAudioInputs(int SourceRefID)
        {
            if (Document != null && Adapter != null)
            {
                IObjectSnapshot obj = Document.GetObject(Adapter.SourceID);
                if (obj == null) return false;
                IInputList list = obj.As<IInputList>();
                if (list == null)   return false;
                IAccessProperty prop = obj.As<IAccessProperty>();
                if (prop == null)   return false;
                var xml = prop.GetFullPropertyXML(SourceCategories.Audio);
                if (xml == null)    return false;
                IOperatorManager inspector = PublicInterface.Get<IOperatorManager>();
                if (inspector == null)  return false;
                IOperatorInputs inputs = inspector.GetOperatorInputs(xml);
                if (inputs == null) return false;
                
                for (uint index = 0; index < inputs.InputCount; ++index)
                {
                    if (inputs.Name(index) == SourceRefID.ToString())
                    {
                        int InputNumber = inputs.Id(index);
                        ID newClipID = list.GetInput((uint)InputNumber);

                        if (newClipID.IsInvalid() == false)
                        {
                            MTime markIn;
                            MTime markOut;
                            list.GetInputRange(index, out markIn, out markOut);
                            AudioInputId = index;
                            AudioDuration = markOut.Seconds;
                            if (newClipID == AudioClipID)
                            {
                                break;
                            }
                            AudioClipID = newClipID;
                            IObjectSnapshot clipObj = Document.GetObject(newClipID);
                            if(clipObj != null)
                            {
                                AudioDisplayName = clipObj.Name;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Setting _backgroundId to -1 also blocks opacity commands until a new background is
        /// loaded. The delete command is told its can-execute state changed.
        /// </summary>
        void ResetBackground()
        {
            _backgroundId = -1;
            BackgroundFill = BackgroundType.None;
            OpacityProperty.ResetValueToDefault();
            _DeleteBackgroundCommand.OnCanExecuteChanged();
        }

        /// <summary>
        /// Clears all audio state and sets the fade limits to 0. The -1 ID makes later fade updates
        /// and fade commands do nothing.
        /// </summary>
        void ResetBackgroundAudio()
        {
            _backgroundAudioId = -1;
            HasBackgroundAudio =  false;
            AudioClipID = ID.InvalidId;
            IsAudioFade = false;
            AudioFadeProperty.ResetValueToDefault();
            AudioDisplayName = "";
            MaxAudioFadeDuration = 0;
            AudioDuration = 0;
        }

        /// <summary>
        /// Reacts only to "Changing" and "Value" notifications, and only when a background exists
        /// and the change came from the user rather than from a titler refresh. The color picker is
        /// hidden first. While the slider is dragged, a simulated command runs asynchronously as a
        /// preview. On release, a real command runs synchronously.
        /// </summary>
        void OnOpacityPropertyChangeEvent(ValuePropertyBase sender, string propertyName)
        {
            if (propertyName != "Changing" && propertyName != "Value")
            {
                return;
            }
            ValuePropertyDouble value = sender as ValuePropertyDouble;

            if (_backgroundId == -1)
            {
                return;
            }
            if (!_updateCmd)
            {
                return;
            }

            //Hide the color picker because we do not care about the double click case here
            ISetBackgroundOpacityTitleCommand cmd = CreateTitleCommand<ISetBackgroundOpacityTitleCommand>();
            if (cmd == null)
                return;
            HideColorPicker();
            if (sender.Changing)
            {
                cmd.Simulate = true;
            }
            else
            {
                cmd.Simulate = false;
            }
            cmd.Opacity = value.Value;

            if (sender.Changing)
            {
                CommandSequence.ExecuteAsync(cmd);
            }
            else
            {
                CommandSequence.Execute(cmd);
            }
        }

        /// <summary>
        /// Same gating as opacity, but nothing is sent while dragging. Only the final value is
        /// committed. It is turned back into the titler's fraction by dividing by twice the
        /// maximum: 1.5 s with a 3 s maximum gives 0.25. A zero maximum sends 0 instead of dividing
        /// by zero.
        /// </summary>
        void OnAudioFadePropertyChangeEvent(ValuePropertyBase sender, string propertyName)
        {
            if (propertyName != "Changing" && propertyName != "Value")
            {
                return;
            }
            ValuePropertyDouble value = sender as ValuePropertyDouble;

            if (_backgroundAudioId == -1)
            {
                return;
            }
            if (!_updateCmd)
            {
                return;
            }

            if (sender.Changing)
            {
                return;
            }
            ISetBackgroundAudioFadeDurationTitleCommand cmd = CreateTitleCommand<ISetBackgroundAudioFadeDurationTitleCommand>();
            if (cmd == null) return;

            cmd.Duration = MaxAudioFadeDuration == 0 ? 0 : value.Value / MaxAudioFadeDuration / 2;
            CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// Hides the color picker through the remote "TitleEditor.HideColorPicker" command.
        /// </summary>
        void HideColorPicker()
        {
            RemoteModelCommand cmd = new RemoteModelCommand() { RemoteCommandName = "TitleEditor.HideColorPicker" };
            cmd.Execute(null);
        }

        #region "PropertyBag"
        /// <summary>
        /// Loads the default opacity and color operators into the editors first. RefreshPropertyBag
        /// then replaces them with the titler's actual background bags, if any.
        /// </summary>
        private void InitialPropertyBag()
        {
            InitialOpacity();
            InitialColorEditor();
            RefreshPropertyBag();
        }
        /// <summary>
        /// Keyframes are shown expanded only outside menu mode. RefreshPropertyBag applies the same
        /// rule again.
        /// </summary>
        private void InitialOpacity()
        {
            IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
            if(helper != null)
            {
                IOperatorProperty opacity = helper.GetOperatorByID(OperatorIDs.TitlerOpacityID);
                _opacityEditor.RefreshPropertyBag(opacity);
                _opacityEditor.PropertyBag.IsKeyframeExpand = !IsMenuMode;
            }
        }
        private void InitialColorEditor()
        {
            IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
            if(helper != null)
            { 
                IOperatorProperty color = helper.GetOperatorByID(OperatorIDs.TitlerColorID);
                _colorEditor.RefreshPropertyBag(color);
            }
        }
        /// <summary>
        /// Asks the titler for the opacity and fill operator bags with no selection, gives each bag
        /// the current Duration, and loads them into the opacity and color editors. After a fill
        /// bag is loaded, the fill is read again so Color matches the keyframed value at the
        /// current position.
        /// </summary>
        private void RefreshPropertyBag()
        {
            if(Adapter == null || Adapter.Titler == null)
            {
                return;
            }
            IOperatorProperty bag = Adapter.Titler.GetBackgroundOpacity( -1/*No selection*/, Duration , FrameLength);
            if(bag != null)
            {
                bag.Duration = (MTime)Duration;
                _opacityEditor.RefreshPropertyBag(bag);
                _opacityEditor.PropertyBag.IsKeyframeExpand = !IsMenuMode;
            }
            bag = Adapter.Titler.GetBackgroundFill( -1/*No selection*/, Duration , FrameLength);
            if(bag != null)
            {
                bag.Duration = (MTime)Duration;
                _colorEditor.RefreshPropertyBag(bag);
                UpdateBackgroundFill ();
            }
        }

        /// <summary>
        /// Shows or hides only the ExtendedParameterValueProperty items in the bag. Other items and
        /// a null bag are left unchanged.
        /// </summary>
        public void SetVisible(ValuePropertyBag bag, bool visible)
        {
            if (bag != null)
            {
                foreach (ValuePropertyBase item in bag.ValuePropertyList)
                {
                    if (item is ExtendedParameterValueProperty)
                    {
                        (item as ExtendedParameterValueProperty).Visible = visible;
                    }
                }
            }

        }
        #endregion
        #region "Keyframe Editor"

        /// <summary>
        /// Passes the opacity editor's changes on. A new bag is raised as "OpacityBag", and the
        /// editor's position becomes the shared Position, which is pushed to both editors. A
        /// request to clear the other editor's selection is raised as "ClearColorKeyframeSelect",
        /// and the drag state is copied to the color editor so both drag together.
        /// </summary>
        private void OnOpacityEditorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PropertyBag")
            {
                OnPropertyChanged("OpacityBag");
            }
            else if (e.PropertyName == "Position")
            {
                Position = _opacityEditor.Position;
            }
            else if (e.PropertyName == "ClearAnotherKeyframeSelect")
            {
                OnPropertyChanged("ClearColorKeyframeSelect");
            }
            else if(e.PropertyName == "IsDragKeyframe")
            {
                _colorEditor.IsDragKeyframe = _opacityEditor.IsDragKeyframe;
            }
        }
        /// <summary>
        /// Mirror of the opacity handler for the color editor, passing its bag, position, selection
        /// clearing and drag state on to the opacity side.
        /// </summary>
        private void OnColorEditorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PropertyBag")
            {
                OnPropertyChanged("ColorBag");
            }
            else if (e.PropertyName == "Position")
            {
                Position = _colorEditor.Position;
            }
            else if (e.PropertyName == "ClearAnotherKeyframeSelect")
            {
                OnPropertyChanged("ClearOpacityKeyframeSelect");
            }
            else if (e.PropertyName == "IsDragKeyframe")
            {
                _opacityEditor.IsDragKeyframe = _colorEditor.IsDragKeyframe;
            }
        }
        /// <summary>
        /// A keyframe display shift in one editor is repeated in the other, so opacity and color
        /// keyframes move together.
        /// </summary>
        private void OnOpacitySyncAnotherDisplayKeyframe(double shift, object p, double lockTime)
        {
            _colorEditor.OnlySyncDisplayKeyframe(shift, p, lockTime);
        }

        private void OnColorSyncAnotherDisplayKeyframe(double shift, object p, double lockTime)
        {
            _opacityEditor.OnlySyncDisplayKeyframe(shift, p, lockTime);
        }

        /// <summary>
        /// The methods from here to OnGetColorPropertyBag answer the "GetAnother…" events wired in
        /// the constructor. Each one hands the request to the named editor, with the same arguments
        /// and out/ref lists.
        /// </summary>
        private void OnGetOpacitySelectPropertyDragRange(double frameLength, out double min, out double max)
        {
            _opacityEditor.GetSelectPropertyDragRange(frameLength, out min, out max);
        }
        private void OnGetColorSelectPropertyDragRange(double frameLength, out double min, out double max)
        {
            _colorEditor.GetSelectPropertyDragRange(frameLength, out min, out max);
        }
        private object OnGetOpacitySelectProperties()
        {
            return _opacityEditor.GetSelectProperties();
        }

        private object OnGetColorSelectProperties()
        {
            return _colorEditor.GetSelectProperties();
        }
        private string OnGetOpacityCopyKeyframePropertyString(ExtendedParameterValueProperty item, MTime time)
        {
            return _opacityEditor.GetCurCopyKeyframePropertyString(item, time);
        }

        private string OnGetColorCopyKeyframePropertyString(ExtendedParameterValueProperty item, MTime time)
        {
            return _colorEditor.GetCurCopyKeyframePropertyString(item, time);
        }

        private void OnGetOpacityDealDragKeyframeActions(string type, ExtendedParameterValueProperty item, ref List<OperatorInterpolationAction> actionList)
        {
            _opacityEditor.GetDealDragSelectPropertyKeyframeActions(type, item, ref actionList);
        }

        private void OnGetColorDealDragKeyframeActions(string type, ExtendedParameterValueProperty item, ref List<OperatorInterpolationAction> actionList)
        {
            _colorEditor.GetDealDragSelectPropertyKeyframeActions(type, item, ref actionList);
        }

        /// <summary>
        /// The out result of CanGetPropFromXmlElement is discarded. Only the return value is passed
        /// back to the asking editor.
        /// </summary>
        private bool OnCanGetOpacityPropFromXmlElement(XmlElement parameterElement)
        {
            bool bRet;
            return _opacityEditor.CanGetPropFromXmlElement(parameterElement, false, out bRet);
        }

        private bool OnCanGetColorPropFromXmlElement(XmlElement parameterElement)
        {
            bool bRet;
            return _colorEditor.CanGetPropFromXmlElement(parameterElement, false, out bRet);
        }

        private void OnGetOpacityPasteActions(ExtendedParameterValueProperty item, bool isPasteBlank, ref List<OperatorInterpolationAction> actionList)
        {
            _opacityEditor.GetCurPropertyPasteKeyframe(item, isPasteBlank, ref actionList);
        }

        private void OnGetColorPasteActions(ExtendedParameterValueProperty item, bool isPasteBlank, ref List<OperatorInterpolationAction> actionList)
        {
            _colorEditor.GetCurPropertyPasteKeyframe(item, isPasteBlank, ref actionList);
        }

        private void OnGetOpacityDeleteKeyframeActions(ref List<OperatorInterpolationAction> actionList)
        {
            _opacityEditor.GetDeleteSelectKeyframeAction(ref actionList);
        }

        private void OnGetColorDeleteKeyframeActions(ref List<OperatorInterpolationAction> actionList)
        {
            _colorEditor.GetDeleteSelectKeyframeAction(ref actionList);
        }

        private int OnGetOpacityMaxGroupIDFromBag()
        {
            return _opacityEditor.GetCurMaxGroupIDFromBag();
        }
        private int OnGetColorMaxGroupIDFromBag()
        {
            return _colorEditor.GetCurMaxGroupIDFromBag();
        }

        private void OnGetOpacityGroupOrUngroupActions(int newGroupID, ref List<OperatorInterpolationAction> actionList)
        {
            _opacityEditor.GetGroupOrUngroupActions(newGroupID, ref actionList);
        }

        private void OnGetColorGroupOrUngroupActions(int newGroupID, ref List<OperatorInterpolationAction> actionList)
        {
            _colorEditor.GetGroupOrUngroupActions(newGroupID, ref actionList);
        }

        private ValuePropertyBag OnGetOpacityPropertyBag()
        {
            return this.OpacityBag;
        }

        private ValuePropertyBag OnGetColorPropertyBag()
        {
            return this.ColorBag;
        }

        /// <summary>
        /// Opacity editor parameter names. ID 0 is the alpha channel, and any other ID has no name.
        /// </summary>
        private string GetParamNameFromID(int id)
        {
            if (id == 0)
            {
                return "ObjectColorAlpha";
            }
            return string.Empty;
        }

        /// <summary>
        /// Color editor parameter names. IDs 0, 1 and 2 are red, green and blue, and any other ID
        /// gives an empty name.
        /// </summary>
        private string GetParamNameFromIDColor(int id)
        {
            if (id == 0)
            {
                return "ObjectColorRed";
            }
            if (id == 1)
            {
                return "ObjectColorGreen";
            }
            if (id == 2)
            {
                return "ObjectColorBlue";
            }
            return string.Empty;
        }
        /// <summary>
        /// Shared by both keyframe editors. It sends their interpolation actions to the background
        /// object with the current Duration. An uncommitted change runs as an asynchronous
        /// simulation for preview, and a committed one runs synchronously.
        /// </summary>
        private void OnParametersChanged(OperatorInterpolationAction[] actions, bool commit)
        {
            ITitlerGeneralOperatorCommand cmd = CreateTitleCommand<ITitlerGeneralOperatorCommand>();
			if(cmd == null)  return;
			
			cmd.Duration = Duration;
			cmd.Actions = actions;
			cmd.IMGObjectID = Adapter.Titler.GetBackgroundID();
			cmd.Simulate = !commit;
			
            if (commit)
            {
                CommandSequence.Execute(cmd);
            }
            else
            {
                CommandSequence.ExecuteAsync(cmd);
            }
        }
        #endregion

        /// <summary>
        /// The _isSetPosition guard stops recursion. Setting an editor's Position makes it raise
        /// "Position", which calls back into this setter. The value is aligned to the frame grid,
        /// and only a real change is stored, notified, passed to both editors, and followed by a
        /// fill refresh for the keyframed color.
        /// </summary>
        public double Position
        {
            get
            {
                return _position;
            }
            set
            {
                if (_isSetPosition)
                {
                    return;
                }
                _isSetPosition = true;
                MTime alignedPosition = new MTime(value).Align(FrameLength);
                if ((MTime)_position != alignedPosition)
                {
                    _position = (double)alignedPosition;
                    OnPropertyChanged("Position");

                    _opacityEditor.Position = value;
                    _colorEditor.Position = value;

                    UpdateBackgroundFill();
                }
                _isSetPosition = false;
            }
        }

        /// <summary>
        /// Passed to both editors only on change. No PropertyChanged is raised for it.
        /// </summary>
        public double FrameLength
        {
            get
            {
                return _frameLength;
            }
            set
            {
                if (_frameLength != value)
                {
                    _frameLength = value;
                    _opacityEditor.FrameLength = value;
                    _colorEditor.FrameLength = value;
                }
            }
        }

        /// <summary>
        /// Divisor for the normalized time used by the color fill and color commands. Passed to
        /// both editors only on change.
        /// </summary>
        public double Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    _opacityEditor.Duration = value;
                    _colorEditor.Duration = value;
                }
            }
        }

        /// <summary>
        /// This and the two visible-range properties follow one pattern. A new value is stored,
        /// copied to both editors so their timelines agree, and then notified.
        /// </summary>
        public double RecIn
        {
            get
            {
                return _recIn;
            }
            set
            {
                if (_recIn != value)
                {
                    _recIn = value;
                    _opacityEditor.RecIn = value;
                    _colorEditor.RecIn = value;
                    OnPropertyChanged("RecIn");
                }
            }
        }
        public double VisibleStartTime
        {
            get
            {
                return _visibleStartTime;
            }
            set
            {
                if (_visibleStartTime != value)
                {
                    _visibleStartTime = value;
                    _opacityEditor.VisibleStartTime = value;
                    _colorEditor.VisibleStartTime = value;
                    OnPropertyChanged("VisibleStartTime");
                }
            }
        }
        public double VisibleTimespan
        {
            get
            {
                return _visibleTimespan;
            }
            set
            {
                if (_visibleTimespan != value)
                {
                    _visibleTimespan = value;
                    _opacityEditor.VisibleTimespan = value;
                    _colorEditor.VisibleTimespan = value;
                    OnPropertyChanged("VisibleTimespan");
                }
            }
        }
        public ValuePropertyBag OpacityBag
        {
            get
            {
                return _opacityEditor.PropertyBag;
            }
        }
        public TitleKeyframeEditorModel OpacityEditor
        {
            get { return _opacityEditor; }
        }
        public ValuePropertyBag ColorBag
        {
            get
            {
                return _colorEditor.PropertyBag;
            }
        }
        public TitleKeyframeEditorModel ColorEditor
        {
            get { return _colorEditor; }
        }

        public IColorPickerModel ColorPickerModel { 
            get { return _colorPickerModel; }
            internal set { _colorPickerModel = value; }
        }

        public IView ColorPickerView { get { return _colorPickerView; } }

        #region "Instance Variable"
        private double _visibleTimespan;
        private double _visibleStartTime;
        private double _recIn;

        /// <summary>
        /// Defaults of one 0.04 s frame and a duration of 1 give Position / Duration and frame
        /// alignment usable values before the title's real timing arrives.
        /// </summary>
        private double _frameLength = 0.04;
        private double _duration = 1;
        /// <summary>
        /// True while the Position setter runs. It blocks the re-entrant calls that come back from
        /// the editors.
        /// </summary>
        bool _isSetPosition;
        private double _position;
        private TitleKeyframeEditorModel _opacityEditor = new TitleKeyframeEditorModel();
        private TitleKeyframeEditorModel _colorEditor = new TitleKeyframeEditorModel();
        IView _colorPickerView;
        IColorPickerModel _colorPickerModel;
        #endregion
    }
}
