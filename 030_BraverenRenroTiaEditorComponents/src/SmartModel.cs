/*
 * Backs a WPF panel that gathers video and audio clips from the asset database into a document
 * with two sub-collections, mirrors them as MediaItem lists with index selections, and runs a
 * transformer service on that document to build an output document. Edits go out through
 * CommandHelper; lists, themes and settings change only when the document reports back on the UI
 * dispatcher through OnDocument_Changed and ParseDocumentChanges. A run flows from
 * StartTransformation through progress and finish events that either set OutputDocumentId or
 * restore the earlier state. Initialize, UiDispatcher and InitModel must come before other calls.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using IDbObject = Braveren.TaltaNia.AssetDb.IDbObject;
using SourceCategories = Braveren.TaltaNia.SourceCategories;
using VideoStandard = Braveren.RenroTia.ElromexTools.VideoStandard;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;


namespace Braveren.RenroTia.EditorComponents.Smart
{

    public abstract class SmartModel : Model, ISmartModel, INestedObjectEditorHost, IContextNavigationModel
    {
        /// <summary>
        /// Localized texts are read once when the instance is constructed. SmartSlideText and
        /// SmartMovieText are the idle info lines chosen by Mode; the TransformerMessage fields are
        /// format strings that UpdateUserInfo picks from the transformer's message id.
        /// </summary>
        public readonly string SmartSlideText = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.SmartSlideText");
        public readonly string SmartMovieText = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.SmartMovieText");
        public readonly string TransformerMessage00 = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.TransformerMessage00");
        public readonly string TransformerMessage01 = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.TransformerMessage01");
        public readonly string TransformerMessage02 = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.TransformerMessage02");
        public readonly string TransformerMessage03 = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.TransformerMessage03");
        public readonly string TransformerMessage04 = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.TransformerMessage04");
        public readonly string TransformerMessage05 = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.TransformerMessage05");
        public readonly string TransformerMessage06 = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.TransformerMessage06");
        public readonly string TransformerMessage07 = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.TransformerMessage07");
        public readonly string TransformerMessage08 = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.TransformerMessage08");
        public readonly string TransformerMessage09 = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.TransformerMessage09");
        public readonly string TransformerMessage10 = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.TransformerMessage10");
        public readonly string TransformerAdjustmentErrorInfo = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info.TransformerAdjustmentErrorInfo");

        /// <summary>
        /// Brushes are looked up in application resources at construction, so Application.Current
        /// must hold these keys. UpdateUserInfo switches InfoBrush among them: default when idle,
        /// stop when transformation is impossible or a parameter is missing, attention when it is
        /// possible, and go when a duration target is reached.
        /// </summary>
        public readonly Brush DefaultInfoTextBrush = (Brush)Application.Current.FindResource("Skin02_DefaultInfoText_Brush");
        public readonly Brush StopInfoTextBrush = (Brush)Application.Current.FindResource("Skin02_StopInfoText_Brush");
        public readonly Brush AttentionInfoTextBrush = (Brush)Application.Current.FindResource("Skin02_AttentionInfoText_Brush");
        public readonly Brush GoInfoTextBrush = (Brush)Application.Current.FindResource("Skin02_GoInfoText_Brush");

        #region Message

        /// <summary>
        /// Dispatcher of the UI thread. Every message box and most property notifications are
        /// marshalled through it, and OnDocument_Changed drops document changes while it is null.
        /// </summary>
        private Dispatcher _uiDispatcher;

        /// <summary>
        /// Subclasses supply the mode-specific pieces: the message for rejected drops, the Mode
        /// that picks info texts, the transformer target type set before transformers are listed,
        /// and whether an object fits the mode as a graphic.
        /// </summary>
        public abstract string GetWrongSourcesMessage();

        public abstract BarTool.Mode Mode { get; }

        public abstract void InitTransformerTargetType();

        public abstract bool GraphicFitWithMode(IDbObject dbObject);

        public Dispatcher UiDispatcher
        {
            get
            {
                return _uiDispatcher;
            }
            set
            {
                _uiDispatcher = value;
            }
        }

        private string _specificErrorMessage;

        public string SpecificErrorMessage
        {
            get
            {
                return _specificErrorMessage;
            }
            set
            {
                // Null or empty values are ignored and keep the previous text. This lets
                // OnTransformerError assign an empty message for error types it has no text for
                // without showing a box.
                if (!string.IsNullOrEmpty(value))
                {
                    _specificErrorMessage = value;
                    // Invoke with Send priority is synchronous, so the thread that sets the
                    // property waits until the user closes the box. UiDispatcher must already be
                    // set.
                    UiDispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(() => BraverenMessageBox.Show(Application.Current.MainWindow, _specificErrorMessage, LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.SpecificErrorCaption"), MessageBoxButton.OK)));
                }
            }
        }

        private string _genericErrorMessage;

        public string GenericErrorMessage
        {
            get
            {
                return _genericErrorMessage;
            }
            set
            {
                // Same contract as SpecificErrorMessage, shown under the generic error caption.
                // OnTransformationFinished and OnTransformerError use it for unspecified
                // transformation failures.
                if (!string.IsNullOrEmpty(value))
                {
                    _genericErrorMessage = value;
                    UiDispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(() => BraverenMessageBox.Show(Application.Current.MainWindow, _genericErrorMessage, LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.GenericErrorCaption"), MessageBoxButton.OK)));
                }
            }
        }

        private string _infoMessage;

        public string InfoMessage
        {
            get
            {
                return _infoMessage;
            }
            set
            {
                // Unlike the error properties, any value, including an empty one, is stored and
                // shown at once. ProcessDropEventArgs uses it to explain rejected drops.
                _infoMessage = value;
                UiDispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(() => BraverenMessageBox.Show(Application.Current.MainWindow, _infoMessage, LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Info"), MessageBoxButton.OK)));
            }
        }

        #endregion

        #region AssetType

        private ProgressDisplay _progressDisplay;
        /// <summary>
        /// _hasMinumumAsset follows VideoList being non-empty, and _isOutputEnabled follows the
        /// transformer's CanDo result. The preview, editor, export and save commands need both.
        /// </summary>
        private bool _hasMinumumAsset;
        private bool _isOutputEnabled;
        private uint? _audioAssetType;
        private uint? _soundStageAssetType;
        private uint? _videoAssetType;
        private uint? _pictureAssetType;

        public bool HasMinumumAsset
        {
            get
            {
                return _hasMinumumAsset;
            }
            set
            {
                _hasMinumumAsset = value;
                // Each change re-queries the four output commands, so bound buttons enable or
                // disable at once.
                OpenPreviewCommand.OnCanExecuteChanged();
                OpenEditorCommand.OnCanExecuteChanged();
                OpenExportCommand.OnCanExecuteChanged();
                SaveCommand.OnCanExecuteChanged();
            }
        }

        public bool IsOutputEnabled
        {
            get
            {
                return _isOutputEnabled;
            }
            set
            {
                _isOutputEnabled = value;
                OpenPreviewCommand.OnCanExecuteChanged();
                OpenEditorCommand.OnCanExecuteChanged();
                OpenExportCommand.OnCanExecuteChanged();
                SaveCommand.OnCanExecuteChanged();
            }
        }

        public uint AudioAssetType
        {
            get
            {
                // The type id is resolved by name from the asset database on first read and cached
                // in the nullable field, so the lookup runs once per model.
                if (_audioAssetType == null)
                    _audioAssetType = AssetDbHelper.GetTypeId("Audio");
                return (uint)_audioAssetType;
            }
        }

        public uint SoundStageAssetType
        {
            get
            {
                if (_soundStageAssetType == null)
                    _soundStageAssetType = AssetDbHelper.GetTypeId("SoundStage");
                return (uint)_soundStageAssetType;
            }
        }

        public uint VideoAssetType
        {
            get
            {
                if (_videoAssetType == null)
                    _videoAssetType = AssetDbHelper.GetTypeId("Video");
                return (uint)_videoAssetType;
            }
        }

        public uint PictureAssetType
        {
            get
            {
                if (_pictureAssetType == null)
                    _pictureAssetType = AssetDbHelper.GetTypeId("Picture");
                return (uint)_pictureAssetType;
            }
        }

        #endregion

        #region Progress

        private string _audioInfo;
        private string _videoInfo;
        /// <summary>
        /// _outputDocumentState tracks whether the transformed output is current. NotReady forces
        /// recompilation, ParametersChanged re-runs without it, Ready reuses the output, and Empty
        /// means there are no video clips.
        /// </summary>
        private SmartDocumetState _outputDocumentState;
        private bool _isEnableUI;
        /// <summary>
        /// _currentProgressStage is the SmartProgress stage reported last. It decides whether a
        /// cancel request from the progress display is honoured.
        /// </summary>
        private SmartProgress.Stage _currentProgressStage;

        /// <summary>
        /// Raised on the UI thread when a transformation ends after the user cancelled it.
        /// </summary>
        public event EventHandler CancelProgress;

        public string AudioInfo
        {
            get
            {
                return _audioInfo;
            }
            set
            {
                _audioInfo = value;
                SendNotifyPropertyChanged("AudioInfo");
            }
        }

        public string VideoInfo
        {
            get
            {
                return _videoInfo;
            }
            set
            {
                _videoInfo = value;
                SendNotifyPropertyChanged("VideoInfo");
            }
        }

        public SmartDocumetState OutputDocumentState
        {
            get
            {
                return _outputDocumentState;
            }
            set
            {
                // ParametersChanged is ignored when there is no output document yet or the state
                // is NotReady, so a parameter tweak never downgrades a pending full recompilation.
                // Example: with the state NotReady, assigning ParametersChanged leaves it
                // NotReady.
                if (value == SmartDocumetState.ParametersChanged)
                {
                    if (!OutputDocumentId.HasValue || _outputDocumentState == SmartDocumetState.NotReady)
                    {
                        return;
                    }
                }
                _outputDocumentState = value;
            }
        }

        public bool IsEnableUI
        {
            get
            {
                return _isEnableUI;
            }
            set
            {
                _isEnableUI = value;
                SendNotifyPropertyChanged("IsEnableUI");
            }
        }

        public bool IsProgressRunning
        {
            get
            {
                return ProgressDisplay.IsRunning;
            }
        }

        /// <summary>
        /// Created lazily on first use; StartProgress and StopProgress share this single instance.
        /// </summary>
        private ProgressDisplay ProgressDisplay
        {
            get
            {
                if (_progressDisplay == null)
                {
                    _progressDisplay = new ProgressDisplay();
                }
                return _progressDisplay;
            }
        }

        public void StartProgress()
        {
            // The cancel handler is attached for each run and removed in StopProgress.
            // StartProgress and StopProgress must be paired, or the handler is attached twice and
            // runs twice.
            ProgressDisplay.JobCanceling += ProgressDisplay_JobCanceling;
            ProgressDisplay.JobStarted(true);
            // Disables the bound UI for the length of the run.
            IsEnableUI = false;
        }

        public void StopProgress()
        {
            ProgressDisplay.JobCanceling -= ProgressDisplay_JobCanceling;
            ProgressDisplay.JobEnded();
            IsEnableUI = true;
            // Resetting the stage to None makes later cancel requests from the progress display do
            // nothing until a stage is reported again.
            _currentProgressStage = SmartProgress.Stage.None;
        }

        public void ReportProgress(SmartProgress.Stage progressStage, double completed)
        {
            // Stages not listed below, such as None, leave the detail text empty; the completed
            // value is still passed on.
            string details = string.Empty;
            _currentProgressStage = progressStage;
            switch (_currentProgressStage)
            {
                case (SmartProgress.Stage.Transforming):
                    details = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.TransformationInProgress");
                    break;

                case (SmartProgress.Stage.AnalyzingMedia):
                    details = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.AnalyzingMedia");
                    break;

                case (SmartProgress.Stage.CreatingMovie):
                    details = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.CreatingMovie");
                    break;

                case (SmartProgress.Stage.Completed):
                    details = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.TransformationCompleted");
                    break;

                case (SmartProgress.Stage.Canceled):
                    details = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.TransformationCanceled");
                    break;

                case (SmartProgress.Stage.Failure):
                    details = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.TransformationFailure");
                    break;
            }

            ProgressDisplay.ProgressChanged(completed, details);
        }

        public void SendNotifyPropertyChanged(string propName)
        {
            // Notifications raised through this helper run synchronously on the UI thread and are
            // dropped while no dispatcher is set. The list and selection properties call
            // OnPropertyChanged directly on the calling thread instead.
            if (_uiDispatcher != null)
            {
                _uiDispatcher.Invoke(DispatcherPriority.Send, (NotifyPropertyChangedDelegate)NotifyPropertyChanged, propName);
            }
        }

        private delegate void NotifyPropertyChangedDelegate(string arg);

        private void NotifyPropertyChanged(string info)
        {
            OnPropertyChanged(info);
        }

        private void ProgressDisplay_JobCanceling(object sender, EventArgs e)
        {
            // A cancel request takes effect only during media analysis or movie creation. It sets
            // the flag that OnTransformerProgress checks on the next update from the transformer
            // service.
            if ((_currentProgressStage == SmartProgress.Stage.AnalyzingMedia) || (_currentProgressStage == SmartProgress.Stage.CreatingMovie))
            {
                CancelTransformation();
            }
        }

        #endregion

        #region Info

        private string _infoText;
        private Brush _infoBrush;

        public string InfoText
        {
            get
            {
                return _infoText;
            }
            set
            {
                _infoText = value;
                SendNotifyPropertyChanged("InfoText");
            }
        }

        public Brush InfoBrush
        {
            get
            {
                return _infoBrush;
            }
            set
            {
                _infoBrush = value;
                SendNotifyPropertyChanged("InfoBrush");
            }
        }

        /// <summary>
        /// Resets the info area to the idle text for the current Mode; every mode other than
        /// SmartSlide gets the SmartMovie text.
        /// </summary>
        public void SetDefaultInfoText()
        {
            InfoBrush = DefaultInfoTextBrush;
            switch (Mode)
            {
                case (BarTool.Mode.SmartSlide):
                    {
                        InfoText = SmartSlideText;
                        break;
                    }
                default:
                    {
                        InfoText = SmartMovieText;
                        break;
                    }
            }
        }

        public void SetTargetType(Guid targetId)
        {
            // Forwards directly to the transformer service fetched in InitModel, so it must not be
            // called before InitModel.
            _transformerService.TargetType = targetId;
        }

        #endregion

        #region Selection

        /// <summary>
        /// _videoList and _audioList are rebuilt from the document collections. An item's position
        /// matches its clip index, which is what the selection models store.
        /// </summary>
        private List<MediaItem> _videoList = new List<MediaItem>();
        private List<MediaItem> _audioList = new List<MediaItem>();
        /// <summary>
        /// _prevFirstObjId holds the primary record id of the first video clip from the previous
        /// update; 0 means no update has recorded one yet.
        /// </summary>
        private uint _prevFirstObjId;

        public List<MediaItem> VideoList
        {
            get
            {
                return _videoList;
            }
            set
            {
                SetVideoList(value);
            }
        }

        /// <summary>
        /// test equality and notify if difference
        /// create new list affectation
        /// </summary>
        private bool SetVideoList(List<MediaItem> list)
        {
            // Replaces the list only when its contents differ under MediaItemComparer; returning
            // false tells UpdateVideoList to refresh the existing items in place instead. The null
            // check comes first because SequenceEqual cannot compare against a null sequence.
            if (_videoList == null || !list.SequenceEqual(_videoList, MediaItemComparer))
            {
                _videoList = list;
                OnPropertyChanged("VideoList");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shared by both list setters; MediaItemEqualityComparer defines when two MediaItems count
        /// as equal.
        /// </summary>
        private static IEqualityComparer<MediaItem> MediaItemComparer = new MediaItemEqualityComparer();

        public List<MediaItem> AudioList
        {
            get
            {
                return _audioList;
            }
            set
            {
                SetAudioList(value);
            }
        }

        private bool SetAudioList(List<MediaItem> list)
        {
            // Same replace-only-on-difference rule as SetVideoList, applied to the audio list.
            if (_audioList == null || !list.SequenceEqual(_audioList, MediaItemComparer))
            {
                _audioList = list;
                OnPropertyChanged("AudioList");
                return true;
            }
            return false;
        }

        /// <summary>
        /// The selection models hold clip indices, not MediaItems. They are created in Initialize
        /// and are null before it runs.
        /// </summary>
        private SelectionModel<uint> _selectionVideoModel;

        public SelectionModel<uint> SelectionVideoModel
        {
            get
            {
                return _selectionVideoModel;
            }
        }

        private SelectionModel<uint> _selectionAudioModel;

        public SelectionModel<uint> SelectionAudioModel
        {
            get
            {
                return _selectionAudioModel;
            }
        }

        public IList<uint> SelectedVideoItems
        {
            get
            {
                return _selectionVideoModel.SelectedItems;
            }
            set
            {
                // Replaces the whole selection: null clears it, otherwise the indices are added
                // and the first becomes the current item. Example: the value [4, 2] selects both
                // items and makes 4 current.
                _selectionVideoModel.SelectedItems.Clear();
                if (value != null)
                {
                    _selectionVideoModel.AddItems(value);
                }
                if (_selectionVideoModel.SelectedItems.Count > 0)
                {
                    _selectionVideoModel.CurrentItem = _selectionVideoModel.SelectedItems[0];
                }
                OnPropertyChanged("SelectedVideoItems");
            }
        }

        public IList<uint> SelectedAudioItems
        {
            get
            {
                return _selectionAudioModel.SelectedItems;
            }
            set
            {
                // Same replace-and-set-current rule as SelectedVideoItems, for audio indices.
                _selectionAudioModel.SelectedItems.Clear();
                if (value != null)
                {
                    _selectionAudioModel.AddItems(value);
                }
                if (_selectionAudioModel.SelectedItems.Count > 0)
                {
                    _selectionAudioModel.CurrentItem = _selectionAudioModel.SelectedItems[0];
                }
                OnPropertyChanged("SelectedAudioItems");
            }
        }

        public void ClearVideoSelection()
        {
            // Only SelectedItems is cleared; CurrentItem is left as it was.
            _selectionVideoModel.SelectedItems.Clear();
            OnPropertyChanged("SelectedVideoItems");
        }

        public void ClearAudioSelection()
        {
            _selectionAudioModel.SelectedItems.Clear();
            OnPropertyChanged("SelectedAudioItems");
        }

        public void Refresh(bool clearModel)
        {
            // Passing null as the change list rebuilds both lists without touching the selection,
            // because the selection branches in UpdateVideoList and UpdateAudioList need a change
            // list or a Deleted state.
            UpdateVideoList(null);
            UpdateAudioList(null);
            UpdateUserInfo();
        }

        public void AddDbVideo(IList<IDbObject> dbObjects)
        {
            // Sub-records are remembered only after the command helper reports that the insertion
            // succeeded, so UpdateLastUsedSmartCollection can later match clips that were taken
            // from sub-records.
            if (!CommandHelper.AddDbVideo(dbObjects))
            {
                return;
            }
            AppendUsedDbSubRecords(dbObjects);
        }

        public void AddDbAudio(IList<IDbObject> dbObjects)
        {
            CommandHelper.AddDbAudio(dbObjects);
        }

        public void AddDbAudio(List<IDInsertInfo> insertInfos)
        {
            // Queued with BeginInvoke, so the call returns before the insertion is made and the
            // caller cannot see its result.
            UiDispatcher.BeginInvoke(DispatcherPriority.Send, new ThreadStart(() => { CommandHelper.AddDbAudio(insertInfos); }));
        }

        public void AddDbAudio(List<RecordInsertInfo> insertInfos, IList<IDbObject> dbObjects)
        {
            // Queued on the UI dispatcher like the ID overload, so it also returns before the
            // insertion.
            UiDispatcher.BeginInvoke(DispatcherPriority.Send, new ThreadStart(() => { CommandHelper.AddDbAudio(insertInfos); }));
        }

        public void InsertDbVideo(IList<IDbObject> dbObjects, int index)
        {
            // As in AddDbVideo, sub-records are remembered only when the positional insertion
            // succeeds.
            if (!CommandHelper.InsertDbVideo(dbObjects, index))
            {
                return;
            }
            AppendUsedDbSubRecords(dbObjects);
        }

        public void InsertDbAudio(IList<IDbObject> dbObjects, int index)
        {
            CommandHelper.InsertDbAudio(dbObjects, index);
        }

        public void DeleteVideoClips(List<uint> clipIndices)
        {
            CommandHelper.DeleteVideoClips(clipIndices);
        }

        public void DeleteAudioClips(List<uint> clipIndices)
        {
            CommandHelper.DeleteAudioClips(clipIndices);
        }

        public void ClearContent()
        {
            // After a successful clear, IsVideoSettingsDefined is reset so that the next first
            // clip may define the output video settings again in UpdateVideoList.
            if (CommandHelper.ClearContentCommand())
            {
                IsVideoSettingsDefined = false;
            }
        }

        public void MoveVideoClips(List<uint> clipIndices, uint index)
        {
            CommandHelper.MoveVideoClips(clipIndices, index);
        }

        public void MoveAudioClips(List<uint> clipIndices, uint index)
        {
            CommandHelper.MoveAudioClips(clipIndices, index);
        }

        public void UpdateLastUsedSmartCollection()
        {
            IAssetDb assetDb = PublicInterface.Get<IAssetDb>();
            string lastCollStr = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.LatestSmartCollection");

            // The latest-collection system tag is deleted and added again before
            // AddLastUsedSmartCollectionTags attaches the current clips' record ids to it.
            assetDb.DeleteSystemTag(SystemTagsClass.Collection, lastCollStr);
            assetDb.AddSystemTag(SystemTagsClass.Collection, lastCollStr);

            IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            if (assetDbQuery == null)
            {
                return;
            }

            // usedSubRecords stops one remembered sub-record from being matched to two clips in
            // the same pass. entryId carries the record id to tag for each clip.
            IList<DbSubRecord> usedSubRecords = new List<DbSubRecord>();
            IList<uint> collectionEntries = new List<uint>();
            uint entryId = 0;

            uint videoClipsCount = VideoCollection.Count;
            uint audioClipsCount = AudioCollection.Count;

            for (uint i = 0; i < videoClipsCount; i++)
            {
                uint videoDbRecordId = VideoCollection.GetPrimaryDbRecordId(i);
                uint[] idPath = VideoCollection.GetSubIdPath(i);
                // A clip without a sub id path comes straight from a primary record, and that
                // record's id is tagged as is.
                if ((idPath == null) || (idPath.Length == 0))
                {
                    entryId = videoDbRecordId;
                }
                else
                {
                    // A clip with a path is matched against the sub-records remembered by
                    // AppendUsedDbSubRecords. A match needs the same super record as the clip's
                    // primary record and an identical id path, element by element. Example: clip
                    // path [3, 7] matches a remembered path [3, 7] under that record, but not [3]
                    // or [3, 8].
                    if (_usedDbSubRecords != null)
                    {
                        foreach (DbSubRecord subRecord in _usedDbSubRecords)
                        {
                            if (usedSubRecords.Contains(subRecord))
                            {
                                continue;
                            }

                            IDbObject superRecord = assetDbQuery.GetDbObject(subRecord.SuperRecordId);
                            if (superRecord == null)
                            {
                                continue;
                            }

                            if (superRecord.Record.Id != videoDbRecordId)
                            {
                                continue;
                            }
                            if (idPath.Length != subRecord.SubIdPath.Length)
                            {
                                continue;
                            }

                            bool isEqual = true;

                            for (int j = 0; j < idPath.Length; j++)
                            {
                                if (idPath[j] != subRecord.SubIdPath[j])
                                {
                                    isEqual = false;
                                    break;
                                }
                            }

                            if (isEqual)
                            {
                                // A copy of the matched sub-record, with its display names, is
                                // added to the asset database, and the new record's id is the one
                                // that gets tagged.
                                DbSubRecord usedSubRec = new DbSubRecord(subRecord.AssetType, subRecord.SuperRecordId, subRecord.SubIdPath);
                                usedSubRec.DisplayName = subRecord.DisplayName;
                                usedSubRec.DisplayGroupName = subRecord.DisplayGroupName;

                                if (assetDb.AddRecord(usedSubRec))
                                {
                                    usedSubRecords.Add(subRecord);
                                    entryId = usedSubRec.Id;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (entryId != 0)
                {
                    collectionEntries.Add(entryId);
                }
            }

            // Audio clips are tagged by primary record id only; ids of 0 are skipped.
            for (uint i = 0; i < audioClipsCount; i++)
            {
                entryId = AudioCollection.GetPrimaryDbRecordId(i);
                if (entryId != 0)
                {
                    collectionEntries.Add(entryId);
                }
            }

            CommandHelper.AddLastUsedSmartCollectionTags(collectionEntries);
        }

        public void ProcessDropEventArgs(DropEventArgs e)
        {
            bool videoAudioNotFit = false;
            // Only asset database object lists can be accepted. File drops get an explanatory
            // message, and any other data is refused.
            if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DbObjectList))
            {
                IList<IDbObject> dbObjects = DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DbObjectList) as IList<IDbObject>;
                if (dbObjects != null && dbObjects.Count > 0)
                {
                    // If any dropped object is offline, the whole drop is refused; the
                    // missing-media model may first offer to relink the list.
                    IDbObject missingObject = dbObjects.FirstOrDefault(obj => (obj.Record.StatusFlags & DbRecordStatusFlags.Offline) != 0);
                    if (missingObject != null)
                    {
                        IMissingMediaModel missingMediaModel = PublicInterface.Get<IMissingMediaModel>();
                        if (missingMediaModel != null)
                        {
                            if (missingMediaModel.ShowRelinkNotification())
                            {
                                missingMediaModel.RelinkMedia(dbObjects);
                            }
                        }

                        e.DragEventArgs.Effects = DragDropEffects.None;
                        return;
                    }
                    // Copy is allowed when at least one online object either fits the current Mode
                    // as a graphic or is audio or sound-stage. Otherwise the effect is None and
                    // the message at the end applies.
                    bool containsAcceptedMedia = dbObjects.Any(dbObject =>
                        ((dbObject.Record.StatusFlags & DbRecordStatusFlags.Offline) == 0) &&
                        (GraphicFitWithMode(dbObject) || (dbObject.Record.AssetType == AudioAssetType) || (dbObject.Record.AssetType == SoundStageAssetType)));

                    e.DragEventArgs.Effects = containsAcceptedMedia ? DragDropEffects.Copy : DragDropEffects.None;
                    e.Handled = true;

                    bool isAllMediaMissing = IsAllMediaMissing(dbObjects);
                    if (isAllMediaMissing)
                    {
                        return;
                    }
                    // In SmartSlide mode, records whether the objects would fit SmartMovie, so
                    // that a refusal can show the project-specific text instead of the subclass
                    // message.
                    if (Mode == BarTool.Mode.SmartSlide)
                    {
                        videoAudioNotFit = IsAcceptedWithSmartMovie(dbObjects);
                    }

                }
            }
            else if (e.DragEventArgs.Data.GetDataPresent(DataFormats.FileDrop))
            {
                InfoMessage = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.DragFromWrongSources");
                e.DragEventArgs.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            else
            {
                e.DragEventArgs.Effects = DragDropEffects.None;
                e.Handled = true;
            }

            // A message appears only when the drop was refused and the source allowed Copy, so
            // drags that never offered Copy stay silent. Example: a refused video list in
            // SmartSlide mode shows the wrong-sources-for-project text; other refusals show
            // GetWrongSourcesMessage.
            if ((e.DragEventArgs.Effects == DragDropEffects.None) && (e.DragEventArgs.AllowedEffects & DragDropEffects.Copy) > 0)
            {
                InfoMessage = videoAudioNotFit ? LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.SmartSlide.WrongSourcesForProject") : GetWrongSourcesMessage();
            }
        }

        public bool IsAcceptedWithSmartMovie(IList<IDbObject> dbObjects)
        {
            // True when any online object is video, picture, audio or sound-stage, whatever the
            // current Mode.
            return dbObjects.Any(dbObject => (((dbObject.Record.StatusFlags & DbRecordStatusFlags.Offline) == 0) && (dbObject.Record.AssetType == VideoAssetType || dbObject.Record.AssetType == PictureAssetType
                                || (dbObject.Record.AssetType == AudioAssetType) || (dbObject.Record.AssetType == SoundStageAssetType))));
        }

        public bool IsAllMediaMissing(IList<IDbObject> dbObjects)
        {
            // Also true for an empty list, because All holds when there is nothing to check.
            return dbObjects.All(dbObject => (dbObject.Record.StatusFlags & DbRecordStatusFlags.Offline) != 0);
        }

        public void SeparateMediaObjects(IList<IDbObject> dbObjects, out IList<IDbObject> mediaObjects, out IList<IDbObject> audioObjects)
        {
            // Offline objects are dropped. Graphic objects that fit the Mode go to mediaObjects if
            // they are sub-records of a file record, have a replacement, or the media manager
            // knows them as video; otherwise they go to audioObjects if it knows them as audio.
            // Other online objects go to audioObjects only when their type is audio or
            // sound-stage. Both lists stay empty without a media manager.
            mediaObjects = new List<IDbObject>();
            audioObjects = new List<IDbObject>();

            IMediaManager mediaManager = PublicInterface.Get<IMediaManager>();
            if (mediaManager == null)
            {
                return;
            }
            foreach (IDbObject currentObj in dbObjects)
            {
                if ((((currentObj.Record.StatusFlags & DbRecordStatusFlags.Offline) == 0) && GraphicFitWithMode(currentObj)))
                {
                    DbSubRecord subRecord = currentObj.Record as DbSubRecord;
                    if (((subRecord != null && (subRecord.SuperRecord is DbFileRecord) || (currentObj.Record.StatusFlags & DbRecordStatusFlags.HasReplacement) != 0))
                        || mediaManager.QueryMediaObject(currentObj.Record.Guid, SourceCategories.Video))
                    {
                        mediaObjects.Add(currentObj);
                    }
                    else if (mediaManager.QueryMediaObject(currentObj.Record.Guid, SourceCategories.Audio))
                    {
                        audioObjects.Add(currentObj);
                    }
                }
                else if ((currentObj.Record.StatusFlags & DbRecordStatusFlags.Offline) == 0)
                {
                    if (currentObj.Record.AssetType == AudioAssetType || currentObj.Record.AssetType == SoundStageAssetType)
                    {
                        audioObjects.Add(currentObj);
                    }
                }
            }
        }

        public RecordInsertInfo[] GetAdmissibleVideos(IList<IDbObject> dbObjects)
        {
            // Keeps online objects that fit the Mode and turns each one into an insert info keyed
            // by its record guid.
            return dbObjects.Where(dbObject => (((dbObject.Record.StatusFlags & DbRecordStatusFlags.Offline) == 0) && GraphicFitWithMode(dbObject))).Select(dbObject => new RecordInsertInfo(dbObject.Record.Guid)).ToArray();
        }

        public bool GetAdmissibleMedia(IList<IDbObject> dbObjects, out List<RecordInsertInfo> insertInfos, out List<SceneInsertInfo> sceneInfos)
        {
            // Sub-records that carry a replacement become scene insertions, addressed by super
            // record id and a copied id path. Every other object, online or not, becomes a record
            // insertion by guid. The return value says whether anything was produced, so an empty
            // input returns false.
            insertInfos = new List<RecordInsertInfo>();
            sceneInfos = new List<SceneInsertInfo>();

            foreach (IDbObject currentObj in dbObjects)
            {
                if ((currentObj.Record is DbSubRecord) && ((currentObj.Record.StatusFlags & DbRecordStatusFlags.HasReplacement) == DbRecordStatusFlags.HasReplacement))
                {
                    DbSubRecord subRecord = (DbSubRecord)currentObj.Record;
                    uint[] idPath = new uint[subRecord.SubIdPath.Length];
                    for (uint i = 0; i < subRecord.SubIdPath.Length; i++)
                    {
                        idPath[i] = (uint)subRecord.SubIdPath[i];
                    }
                    sceneInfos.Add(new SceneInsertInfo(subRecord.SuperRecordId, idPath));
                }
                else
                {
                    insertInfos.Add(new RecordInsertInfo(currentObj.Record.Guid));
                }
            }

            return (insertInfos.Count > 0) || (sceneInfos.Count > 0);
        }

        public RecordInsertInfo[] GetAdmissibleAudios(IList<IDbObject> dbObjects)
        {
            // Returns null, not an empty array, when no media manager is available. Otherwise
            // keeps online objects that are audio or sound-stage or that the media manager knows
            // as audio.
            IMediaManager mediaManager = PublicInterface.Get<IMediaManager>();
            if (mediaManager == null)
            {
                return null;
            }
            return dbObjects.Where(dbObject =>
                (((dbObject.Record.StatusFlags & DbRecordStatusFlags.Offline) == 0) && (dbObject.Record.AssetType == AudioAssetType || dbObject.Record.AssetType == SoundStageAssetType
                || mediaManager.QueryMediaObject(dbObject.Record.Guid, SourceCategories.Audio))))
                .Select(dbObject => new RecordInsertInfo(dbObject.Record.Guid)).ToArray();
        }

        #endregion

        #region VideoList

        private void UpdateVideoList(IList<ObjectChangedInfo> changes)
        {
            // Does nothing when the video collection is missing.
            if (VideoCollection == null)
            {
                return;
            }
            // The selection is copied before the list is rebuilt, because the delete branch needs
            // the indices that were selected before the change.
            IList<uint> selectedMediaVideoItems = SelectedVideoItems.ToList();

            // Always run a full update to avoid calculation of differences (because it's complex with drag'n drop)
            if (!SetVideoList(GetUpdatedMediaList(VideoCollection)))
            {
                foreach (MediaItem item in VideoList)
                {
                    item.Refresh(changes, ViewChangeStates.None);
                }
            }
            // Drives the four output commands' CanExecute through HasMinumumAsset.
            HasMinumumAsset = VideoList.Count > 0;

            // Output settings are derived when no first clip has been recorded yet, or when the
            // first clip changed and the user has not defined settings. Example: first record id
            // 12 replaced by 15 with IsVideoSettingsDefined false derives them again; with it
            // true, they stay as they are.
            if ((_prevFirstObjId == 0) || ((_prevFirstObjId != VideoCollection.GetPrimaryDbRecordId(0)) && !IsVideoSettingsDefined))
            {
                SetOutputVideoSettings();
            }
            _prevFirstObjId = VideoCollection.GetPrimaryDbRecordId(0);

            // changedState stays None for a full refresh with null changes, so neither selection
            // branch runs in that case.
            MediaObjectsChangedState changedState = MediaObjectsChangedState.None;
            if (changes != null)
            {
                changedState = GetObjectChangedState(VideoCollection, changes);
            }

            // Moves and plain additions select the newly added clips; deletions select the clip
            // just before the lowest removed index.
            if (changes != null && (changedState == MediaObjectsChangedState.Moved || changedState == MediaObjectsChangedState.None))
            {
                SelectedVideoItems = SelectAddedMediaItems(VideoList, changes);
            }
            else if (changedState == MediaObjectsChangedState.Deleted)
            {
                SelectedVideoItems = GetSelectedMediaItemsAfterDelete(selectedMediaVideoItems, VideoCollection);
            }
        }

        #endregion

        #region AudioList

        private void UpdateAudioList(IList<ObjectChangedInfo> changes)
        {
            // Mirrors UpdateVideoList for the audio collection, without the output settings or
            // HasMinumumAsset steps.
            if (AudioCollection == null)
            {
                return;
            }
            IList<uint> selectedMediaAudioItems = SelectedAudioItems.ToList();

            // Always run a full update to avoid calculation of differences because it's complex with drag'n drop
            if (!SetAudioList(GetUpdatedMediaList(AudioCollection)))
            {
                foreach (MediaItem item in AudioList)
                {
                    item.Refresh(changes, ViewChangeStates.None);
                }
            }
            MediaObjectsChangedState changedState = MediaObjectsChangedState.None;
            if (changes != null)
            {
                changedState = GetObjectChangedState(AudioCollection, changes);
            }
            if (changes != null && (changedState == MediaObjectsChangedState.Moved || changedState == MediaObjectsChangedState.None))
            {
                SelectedAudioItems = SelectAddedMediaItems(AudioList, changes);
            }
            else if (changedState == MediaObjectsChangedState.Deleted)
            {
                SelectedAudioItems = GetSelectedMediaItemsAfterDelete(selectedMediaAudioItems, AudioCollection);

            }
        }

        #endregion

        #region Helpers

        private List<MediaItem> GetUpdatedMediaList(ISmartCollection coll)
        {
            // Builds one MediaItem per clip in collection order and passes the clip index, so a
            // position in the list equals the clip index.
            List<MediaItem> mediaList = new List<MediaItem>();

            for (uint i = 0; i < coll.Count; i++)
            {
                IBaseClip clip = coll.GetObject(i).As<IBaseClip>();

                MediaItem mediaItem = new MediaItem(this, clip, i);
                mediaList.Add(mediaItem);
            }

            Dbg.Write(DbgLevel.General, "SmartModel.GetUpdatedMediaList", "Add media/audio: " + mediaList.Count);
            return mediaList;

        }

        private IList<uint> GetSelectedMediaItemsAfterDelete(IList<uint> selectedMediaItems, ISmartCollection coll)
        {
            // Selects the item just before the lowest index that was selected before the deletion.
            // Example: a selection of [3, 5] yields [2]; a selection of [0] yields [0] if any clip
            // remains, otherwise nothing. An empty selection yields an empty list.
            IList<uint> res = new List<uint>();

            Dbg.Write(DbgLevel.General, "SmartModel.SelectMediaItemsAfterDelete", "Items count: " + selectedMediaItems.Count);
            if (selectedMediaItems != null && selectedMediaItems.Count > 0)
            {
                uint minIndex = selectedMediaItems.Min();
                if (minIndex > 0)
                {
                    res.Add(minIndex - 1);
                }
                else if (coll.Count > 0)
                {
                    res.Add(0);
                }
            }

            return res;
        }

        private MediaObjectsChangedState GetObjectChangedState(ISmartCollection coll, IList<ObjectChangedInfo> changes)
        {
            // Scans for the block that starts with this collection's ChildParentModification and
            // ends at the next ChildParentModification. In that block, an Added after a Removed
            // means Moved, an Added first means None, and a Removed with no later Added means
            // Deleted. Example: [ChildParentModification(coll), Removed, Added] gives Moved;
            // [ChildParentModification(coll), Removed] gives Deleted; no matching entry gives
            // None.
            bool isMoved = false; // has objects moved
            bool isFound = false; // is collection found
            
            foreach (ObjectChangedInfo objectChangedInfo in changes)
            {
                if (objectChangedInfo.ChangeType == ObjectChangeType.ChildParentModification)
                {
                    if (isFound)
                    {
                        // In case of moved/deleted the ObjectChanged is followed by ChildParentModification
                        break;
                    }
                    else if (objectChangedInfo.ObjectId == coll.ObjectId)
                    {
                        isFound = true;
                    }
                }
                if (isFound)
                {
                    if (objectChangedInfo.ChangeType == ObjectChangeType.Added)
                    {
                        return isMoved ? MediaObjectsChangedState.Moved : MediaObjectsChangedState.None;
                    }
                    else if (objectChangedInfo.ChangeType == ObjectChangeType.Removed)
                    {
                        isMoved = true;
                    }
                }
            }
            if (!isMoved)
            {
                return MediaObjectsChangedState.None;
            }

            return MediaObjectsChangedState.Deleted;
        }

        private List<uint> SelectAddedMediaItems(List<MediaItem> MediaList, IList<ObjectChangedInfo> changes)
        {
            // Maps each Added change to the index of the MediaItem with that ClipId; additions not
            // found in the list (index -1) are dropped. Example: added ids that match the items at
            // positions 4 and 5 yield [4, 5].
            return changes.Where(t => t.ChangeType == ObjectChangeType.Added).Select(t => MediaList.FindIndex(mediaItem => mediaItem.ClipId == t.ObjectId)).Where(index => index > -1).Select(index => (uint)index).ToList();
        }

        #endregion

        #region Video/Audio Settings

        private bool SetOutputVideoSettings()
        {
            VideoFormat videoFormat;
            // Stored settings take priority; the first clip's format is used only when the stored
            // values are empty. Both routes go through the VideoSettings setter, which writes the
            // format to the document and back to settings.
            if (ReadVideoSettings(out videoFormat) && !IsVideoFormatEmpty(videoFormat))
            {
                VideoSettings = videoFormat;
                return true;
            }
            if (SetFirstClipBasedVideoSettings(out videoFormat))
            {
                VideoSettings = videoFormat;
                return true;
            }
            return false;
        }

        private bool ReadVideoSettings(out VideoFormat videoFormat)
        {
            // Missing keys read as 0, and the method reports success even without an ISettings
            // service, so the caller checks the result with IsVideoFormatEmpty.
            videoFormat = new VideoFormat();

            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                videoFormat.FrameLength = (MTime)settings.ReadSettingDouble("SMART", "FrameLength", 0);
                videoFormat.InterlacedType = (InterlacedType)settings.ReadSettingUInt("SMART", "InterlacedType", 0);
                videoFormat.PixelAspect = settings.ReadSettingDouble("SMART", "PixelAspect", 0);
                videoFormat.PixelX = settings.ReadSettingUInt("SMART", "PixelX", 0);
                videoFormat.PixelY = settings.ReadSettingUInt("SMART", "PixelY", 0);
                videoFormat.StereoscopicType = (StereoscopicType)settings.ReadSettingUInt("SMART", "StereoscopicType", 0);
            }
            return true;
        }

        private bool WirteVideoSetting(VideoFormat videoFormat)
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                // Empty formats are not written by this method. Without an ISettings service
                // nothing is written, but true is still returned.
                if (IsVideoFormatEmpty(videoFormat))
                {
                    return false;
                }
                settings.WriteSettingDouble("SMART", "FrameLength", (double)videoFormat.FrameLength);
                settings.WriteSettingUInt("SMART", "InterlacedType", (uint)videoFormat.InterlacedType.Value);
                settings.WriteSettingDouble("SMART", "PixelAspect", videoFormat.PixelAspect.Value);
                settings.WriteSettingUInt("SMART", "PixelX", videoFormat.PixelX.Value);
                settings.WriteSettingUInt("SMART", "PixelY", videoFormat.PixelY.Value);
                settings.WriteSettingUInt("SMART", "StereoscopicType", (uint)videoFormat.StereoscopicType.Value);
            }
            return true;
        }

        private bool SetFirstClipBasedVideoSettings(out VideoFormat videoFormat)
        {
            // Succeeds only when the project settings ask for first-clip settings, a first video
            // item with a clip exists, and that clip exposes IResolution with source info at time
            // zero. Any missing step returns false with an empty format.
            videoFormat = new VideoFormat();
            IProjectSettingsInspectorControlPanelModel projectSettingsInspectorModel = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            if (projectSettingsInspectorModel == null)
            {
                return false;
            }
            if (!projectSettingsInspectorModel.IsUseFirstClipSettings)
            {
                return false;
            }
            if (VideoList.Count == 0)
            {
                return false;
            }
            IObjectSnapshot clip = VideoList[0].Clip;
            if (clip == null)
            {
                return false;
            }
            IResolution resolution = clip.As<IResolution>();
            if (resolution == null)
            {
                return false;
            }

            VideoSourceInfo videoSourceInfo;
            if (!resolution.GetVideoSourceInfo(new MTime(0.0), out videoSourceInfo))
            {
                return false;
            }
            // Pictures carry no frame rate of their own, so the frame length comes from the
            // default video standard: about 0.0334 s for NTSC, otherwise 0.04 s, which is 25
            // frames per second.
            if (VideoList[0].IsPicture)   // For Picture asset type need take a standart values for frame length
            {
                if (VideoStandard.Default == VideoStandard.NTSC)
                {
                    videoFormat.FrameLength = (MTime)0.033366666666666669;
                }
                else
                {
                    videoFormat.FrameLength = (MTime)0.040000000000000001;
                }
            }
            else
            {
                videoFormat.FrameLength = videoSourceInfo.VideoFormat.FrameLength;
            }
            videoFormat.InterlacedType = videoSourceInfo.VideoFormat.InterlacedType;
            videoFormat.PixelAspect = videoSourceInfo.VideoFormat.PixelAspect;
            videoFormat.PixelX = videoSourceInfo.VideoFormat.PixelX;
            videoFormat.PixelY = videoSourceInfo.VideoFormat.PixelY;
            videoFormat.StereoscopicType = videoSourceInfo.VideoFormat.StereoscopicType;
            return true;
        }

        private void AppendUsedDbSubRecords(IEnumerable<IDbObject> dbObjects)
        {
            // Remembers inserted sub-records and skips any whose super record id and id path are
            // already stored. Objects that are not sub-records are ignored.
            foreach (IDbObject dbObject in dbObjects)
            {
                DbSubRecord subRec = dbObject.Record as DbSubRecord;
                if (subRec != null)
                {
                    bool isExistInUsed = _usedDbSubRecords.Any(storedSubRec => storedSubRec.SuperRecordId.Equals(subRec.SuperRecordId) && storedSubRec.SubIdPath.SequenceEqual(subRec.SubIdPath));
                    if (!isExistInUsed)
                    {
                        _usedDbSubRecords.Add(subRec);
                    }
                }
            }
        }

        #endregion

        #region ClearContentCommand

        public ModelCommand ClearContentCommand { get; private set; }

        protected virtual void ExecuteClearContentCommand(object parameter)
        {
            // Asks for confirmation with Yes as the default button, and clears only when the
            // answer is Yes.
            if (BraverenMessageBox.Show(Application.Current.MainWindow, LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.ClearProjectDialogMessage"), "SmartMovie", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) != MessageBoxResult.Yes)
                return;

            ClearContent();
        }

        protected virtual bool CanClearContentCommand(object parameter)
        {
            return true;
        }

        #endregion

        #region Bag

        /// <summary>
        /// _settingsBag presents the collection's parameter set as editable properties. InitModel
        /// replaces it and moves the event handlers to the new instance.
        /// </summary>
        private OperatorPropertyBag _settingsBag;

        public ValuePropertyBag TheBag
        {
            get
            {
                // Each read forces the bag and its direct child bags open and non-collapsible, so
                // the settings panel shows every group expanded.
                if (_settingsBag.TheBag != null)
                {
                    _settingsBag.TheBag.IsExpanded = true;
                    _settingsBag.TheBag.CanCollapse = false;
                    foreach (var item in _settingsBag.TheBag.ValuePropertyList)
                    {
                        if (item is ValuePropertyBag)
                        {
                            (item as ValuePropertyBag).IsExpanded = true;
                            (item as ValuePropertyBag).CanCollapse = false;
                        }
                    }
                }
                return _settingsBag.TheBag;
            }
        }

        public void ChangeVideoSettings(VideoFormat settings)
        {
            // Queued at Normal priority, so the call returns before the document receives the
            // settings.
            UiDispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => CommandHelper.SetVideoSettings(settings)));
        }

        public void Interpolation(OperatorInterpolationAction[] actions, bool commit)
        {
            CommandHelper.Interpolation(actions, commit);
        }

        public void ParametersChanged(OperatorParameterAction action, int[] parameter_ids)
        {
            CommandHelper.ParametersChanged(action, parameter_ids);
        }

        private void BagChanged(ValuePropertyBase sender, string propertyName)
        {
            object action, param_ids;
            // Translates the edited property into either interpolation actions or a parameter
            // action for the document.
            _settingsBag.GetActionsForModifiedProperty(sender, out action, out param_ids);

            if (action is OperatorInterpolationAction[])
            {
                OperatorInterpolationAction[] interpolation = action as OperatorInterpolationAction[];

                // While the sender is still changing, as during a drag, interpolations are sent
                // uncommitted; the final value commits them.
                bool commit = !sender.Changing;
                OnInterpolationChanged(interpolation, commit);
            }
            else if (action is OperatorParameterAction)
            {
                OnParametersChanged((OperatorParameterAction)action, param_ids as Int32[]);
            }
        }

        private void BagDefaultPropertyCreated(object sender, PropertyCreatedArgs e)
        {
            ValuePropertyString stringProp = e.ValueProperty as ValuePropertyString;
            if (stringProp != null)
            {
                // String properties update on commit rather than on every keystroke, so typing
                // does not issue one document command per key.
                stringProp.UpDateOnEveryKey = false;
            }
        }

        private void OnInterpolationChanged(OperatorInterpolationAction[] actions, bool commit)
        {
            // Edits are forwarded only once a document and its command sequence exist.
            if (SmartCollection != null && _comSequence != null)
            {
                CommandHelper.Interpolation(actions, commit);
            }
        }

        private void OnParametersChanged(OperatorParameterAction action, int[] parameter_ids)
        {
            if (SmartCollection == null || _comSequence == null)
            {
                return;
            }

            CommandHelper.ParametersChanged(action, parameter_ids);

        }

        #endregion

        #region Themes

        public ObservableCollection<SmartTheme> ThemeItems { get; protected set; }

        private int _themeCurrentIndex;

        public int ThemeCurrentIndex
        {
            get
            {
                return _themeCurrentIndex;
            }
            set
            {
                // The setter does not store the index. It asks the document to select the theme,
                // and _themeCurrentIndex is updated by SetTheme when the resulting change comes
                // back through ParseDocumentChanges. An index of -1 only clears DemoPath.
                if (value != -1)
                {
                    if (SmartCollection == null)
                    {
                        return;
                    }

                    CommandHelper.SelectTheme(ThemeItems[value].ID);
                }
                else
                {
                    DemoPath = string.Empty;
                }
            }
        }

        public SmartTheme CurrentTheme
        {
            get
            {
                // Returns null for an index outside ThemeItems, including -1.
                if (ThemeCurrentIndex >= 0 && ThemeCurrentIndex < ThemeItems.Count)
                {
                    return ThemeItems[ThemeCurrentIndex];
                }

                return null;
            }
        }

        /// <summary>
        /// Demo movie of the current transformer. SetTheme sets it, and setting ThemeCurrentIndex
        /// to -1 clears it.
        /// </summary>
        public string DemoPath { get; private set; }

        public void SetTheme(OperatorId themeId)
        {
            // First throws if no theme has that id, so themeId must be one of the ids in
            // ThemeItems.
            SmartTheme item = ThemeItems.First(theme => theme.ID == themeId);

            _themeCurrentIndex = ThemeItems.IndexOf(item);

            // Puts the transformer service on the new theme before its editor description is read
            // for the demo path.
            SynchronizeCurrentTransformer(_themeCurrentIndex);

            if (_transformerService != null && _transformerService.CurrentTransformerEditorDescription != null)
            {
                DemoPath = _transformerService.CurrentTransformerEditorDescription.DemoMovie;
            }

            // The info text is recomputed with the transformer that was just set.
            UpdateUserInfo();
            OnPropertyChanged("ThemeCurrentIndex");
        }

        public void SynchronizeCurrentTransformer(int themeCurrentIndex)
        {
            // Out-of-range indices leave the transformer unchanged.
            if (themeCurrentIndex >= 0 && themeCurrentIndex < ThemeItems.Count)
            {
                _transformerService.CurrentTransformer = ThemeItems[themeCurrentIndex].ID;
            }
        }

        public void SelectTheme(OperatorId theme)
        {
            CommandHelper.SelectTheme(theme);
        }

        private ObservableCollection<SmartTheme> GetThemes()
        {
            ObservableCollection<SmartTheme> result = new ObservableCollection<SmartTheme>();
            // The engine and target type are set before Transformers is enumerated. Themes are
            // numbered from 1 in the service's order.
            _transformerService.TargetEngine = SmartGeneratorDefines.UnmanagedEngineGuid;

            InitTransformerTargetType();

            int index = 1;
            foreach (var item in _transformerService.Transformers)
            {
                result.Add(new SmartTheme(index, item));
                index++;
            }
            return result;
        }

        public ITransformerService TransformerService
        {
            get
            {
                return _transformerService;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised after each parsed batch of document changes.
        /// </summary>
        public event EventHandler DocumentChanged;

        /// <summary>
        /// Raised once a transformation has been handed to the service, not when it finishes.
        /// </summary>
        public event EventHandler TransformationStarted;

        public event EventHandler<TransformationResultEventArgs> TransformationFinished;

        /// <summary>
        /// Carries the parsed changes after each document update, or null with RefreshAll when
        /// RefreshView runs.
        /// </summary>
        public event Action<IEnumerable<ObjectChangedInfo>, ViewChangeStates> ViewRefreshEvent;

        #endregion

        #region TransformationMethods

        public void StartTransformation()
        {
            // A Ready output is reused: listeners get an immediate Success and no transformation
            // runs.
            if (OutputDocumentState == SmartDocumetState.Ready)
            {
                if (TransformationFinished != null)
                {
                    TransformationFinished(this, new TransformationResultEventArgs(TransformationResult.Success));
                }
                return;
            }

            // The service is pointed at the current document and its events are subscribed before
            // the run starts, so no progress or finish event is missed.
            TransformerService.SetDocument(_documentId);

            SubscribeTransformerServiceEvents();
            UpdateLastUsedSmartCollection();
            // The state before the run is kept so that a failed or cancelled run can restore it.
            _previousOutputDocumentState = OutputDocumentState;
            // NotReady requires recompilation; other states, such as ParametersChanged, re-run
            // without it.
            if (OutputDocumentState == SmartDocumetState.NotReady)
            {
                DoTransformation(isRecompilationNeed: true);
            }
            else
            {
                DoTransformation(isRecompilationNeed: false);
            }

            if (TransformationStarted != null)
            {
                TransformationStarted(this, null);
            }
        }

        public void CancelTransformation()
        {
            // Only sets a flag. OnTransformerProgress passes it to the service on the next update,
            // and OnTransformationFinished then reports Cancel.
            _needCancelTransformating = true;
        }

        private void DoTransformation(bool isRecompilationNeed)
        {
            // An empty video format on the document is replaced by the selected project preset
            // before the run starts.
            if (IsVideoFormatEmpty(SmartCollection.VideoSettings))
            {
                SetDefaultVideoSettings();
            }
            StartProgress();

            OutputDocumentState = SmartDocumetState.Transforming;

            // GBMess instances for the whole run and for media analysis; OnTransformerProgress
            // disposes and creates others as stages advance.
            CreateSmartGBMess(ref _totalTransformation, "Smart: total transformation", "Smart_TotalTransformation");
            CreateSmartGBMess(ref _analyzingMedia, "Smart: analyze media", "Smart_AnalyzeMedia");

            // The stage starts at Transforming, so the first later stage the service reports
            // counts as an advance.
            _currentTransformationStage = UpdateEventArgs.SMARTStage.Transforming;
            TransformerService.Do(isRecompilationNeed);
        }

        private void SubscribeTransformerServiceEvents()
        {
            // Clears the cancel flag for the new run before subscribing.
            _needCancelTransformating = false;
            _transformerService.DisplayError += OnTransformerError;
            _transformerService.Update += OnTransformerProgress;
            _transformerService.TransformationFinished += OnTransformationFinished;
        }

        private void UnSubscribeTransformerServiceEvents()
        {
            _transformerService.DisplayError -= OnTransformerError;
            _transformerService.Update -= OnTransformerProgress;
            _transformerService.TransformationFinished -= OnTransformationFinished;
        }

        private void OnTransformationFinished(object sender, TransformationFinishedEventArgs e)
        {
            DisposeGBMess(_movieCreation);
            DisposeGBMess(_totalTransformation);
            _currentTransformationStage = UpdateEventArgs.SMARTStage.Completed;
            // The handlers are removed here, so the next StartTransformation subscribes afresh
            // without duplicates.
            UnSubscribeTransformerServiceEvents();
            TransformationResult transformationResult = TransformationResult.Success;

            // A zero document id or an unsuccessful result counts as Cancel if the user asked to
            // stop, otherwise as Error. Either way the previous output state is restored.
            if (e.NewDocumentID == 0 || !e.IsSucceed)
            {
                StopProgress();

                if (_needCancelTransformating)
                {
                    transformationResult = TransformationResult.Cancel;
                }
                else
                {
                    transformationResult = TransformationResult.Error;
                }

                if (transformationResult == TransformationResult.Error)
                {
                    GenericErrorMessage = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.TransformationError");
                }
                else if (transformationResult == TransformationResult.Cancel)
                {
                    FireCancelProgress();
                }

                OutputDocumentState = _previousOutputDocumentState;
            }
            else
            {
                // On success, progress is shown as full before stopping, and setting
                // OutputDocumentId marks the state Ready so the next StartTransformation reuses
                // the output.
                ReportProgress(SmartProgress.Stage.CreatingMovie, 100);

                StopProgress();

                OutputDocumentId = e.NewDocumentID;
            }

            // Listeners are notified last, on the UI thread, with the final result.
            FireTransformationFinished(transformationResult);
        }

        private void OnTransformerError(object sender, DisplayErrorEventArgs e)
        {
            // Cleans up the run and notifies listeners with Error before any message box, because
            // the box blocks the caller until it is closed.
            DisposeGBMess(_movieCreation);
            DisposeGBMess(_totalTransformation);
            _currentTransformationStage = UpdateEventArgs.SMARTStage.Failure;

            StopProgress();
            UnSubscribeTransformerServiceEvents();
            OutputDocumentState = _previousOutputDocumentState;
            FireTransformationFinished(TransformationResult.Error);

            string message = string.Empty;
            // Unknown errors show the generic message and the two plugin failures show specific
            // texts. Any other type leaves the message empty, which SpecificErrorMessage ignores.
            switch (e.ErrorType)
            {
                case DisplayErrorType.Unknown:
                    GenericErrorMessage = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.TransformationError");
                    return;

                case DisplayErrorType.Smart_PluginLoadingFailed:
                    message = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.PluginLoadingFailed");
                    break;

                case DisplayErrorType.Smart_PluginInitializationFailed:
                    message = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.PluginInitializationFailed");
                    break;
            }
            SpecificErrorMessage = message;
        }

        private void OnTransformerProgress(object sender, UpdateEventArgs e)
        {
            // GBMess objects are swapped only when the service reports a later stage than before.
            // Entering analysis disposes the analysis object and starts theme processing; entering
            // EDL creation disposes theme processing and starts movie creation.
            if (e.SmartStage > _currentTransformationStage)
            {
                switch (e.SmartStage)
                {
                    case UpdateEventArgs.SMARTStage.AnalyzingMedia:
                        DisposeGBMess(_analyzingMedia);
                        CreateSmartGBMess(ref _themeAlgoProcessing, "Smart: theme algo processing", "Smart_ThemeAlgoProcessing");
                        break;

                    case UpdateEventArgs.SMARTStage.EDLCreation:
                        DisposeGBMess(_themeAlgoProcessing);
                        CreateSmartGBMess(ref _movieCreation, "Smart: movie creation", "Smart_MovieCreation");
                        break;
                }
            }
            _currentTransformationStage = e.SmartStage;

            // A pending cancel is passed back through the event args, and no progress is reported
            // for that update.
            if (_needCancelTransformating)
            {
                e.CancelTransform = true;
                return;
            }

            SmartProgress.Stage stage = SmartProgress.GetStageFromThemeProgress(_currentTransformationStage);
            // Permille is scaled to percent; for example, 450 becomes 45.
            ReportProgress(stage, e.Permille / 10);
        }

        private void CreateSmartGBMess(ref GBMess mess, string text, string id)
        {
            mess = new GBMess(DebugUser.Perf.Misc.SmartTransformation, text, new GBMessResult(TAUManager.TauMessResult), id);
        }

        private void DisposeGBMess(GBMess mess)
        {
            if (mess != null)
            {
                mess.Dispose();
                mess = null;
            }
        }

        protected void SetDefaultVideoSettings()
        {
            IProjectSettingsInspectorControlPanelModel projectSettingsInspectorModel = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            // Uses the preset selected in project settings and falls back to preset 0 when the
            // number is beyond the list. Example: with 5 presets and 7 selected, preset 0 is used.
            int presetNumber = projectSettingsInspectorModel.SelectedPresetNumber;
            if (VideoFormatPresets.Presets.Count <= presetNumber)
            {
                presetNumber = 0;
            }
            VideoFormat videoFormat = VideoFormatPresets.Presets[presetNumber].VideoSourceInfo.VideoFormat;
            VideoSettings = videoFormat;
        }

        private void FireTransformationFinished(TransformationResult result)
        {
            // Raised through Invoke, so listeners run on the UI thread even when the service
            // finishes on another thread, and the caller waits until they return.
            UiDispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(() =>
            {
                if (TransformationFinished != null)
                {
                    TransformationFinished(this, new TransformationResultEventArgs(result));
                }
            }));
        }

        private void FireCancelProgress()
        {
            UiDispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(() =>
            {
                if (CancelProgress != null)
                {
                    CancelProgress(this, null);
                }
            }));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Used when the translated new-project name is missing or empty.
        /// </summary>
        private const string DefaultSmartProjectName = "New Smart Project";
        private string _defaultName;

        public SmartModel()
        {

            // Create commandHelper
            CommandHelper = new CommandHelper(this);

            // The commands are created here, before Initialize and InitModel, so the
            // HasMinumumAsset and IsOutputEnabled setters can re-query them from then on.
            OpenPreviewCommand = new ModelCommand(ExecuteOpenPreviewCommand, CanOpenPreviewCommand);
            OpenEditorCommand = new ModelCommand(ExecuteOpenEditorCommand, CanOpenEditorCommand);
            OpenExportCommand = new ModelCommand(ExecuteOpenExportCommand, CanOpenExportCommand);
            SaveCommand = new ModelCommand(ExecuteSaveCommand, CanSaveCommand);
            DeleteMediaCommand = new ModelCommand(ExecuteDeleteMediaCommand, CanDeleteMediaCommand);
            SelectAllMediaCommand = new ModelCommand(ExecuteSelectAllMediaCommand, CanSelectAllMediaCommand);
            SelectAllAudioCommand = new ModelCommand(ExecuteSelectAllAudioCommand, CanSelectAllAudioCommand);
            ClearContentCommand = new ModelCommand(ExecuteClearContentCommand, CanClearContentCommand);

            _defaultName = StringTranslator.GetString("Desktop.NewSmartProjectName");
            if (string.IsNullOrEmpty(_defaultName))
            {
                _defaultName = DefaultSmartProjectName;
            }
        }

        public override void Initialize(MVCInfo info)
        {
            // The selection models exist only after this runs, and InitModel and the list updates
            // depend on them. The state stays NeedInit until InitModel completes.
            _selectionVideoModel = new SelectionModel<uint>();
            AddNestedModel(_selectionVideoModel);

            _selectionAudioModel = new SelectionModel<uint>();
            AddNestedModel(_selectionAudioModel);

            ModelState = ModelStates.NeedInit;
            base.Initialize(info);
        }

        /// <summary>
        /// OnDocumentChangedUIThread waits for Inited before parsing changes.
        /// </summary>
        public ModelStates ModelState
        {
            get;
            set;
        }

        private CommandHelper CommandHelper
        {
            get;
            set;
        }

        /// <summary>
        /// Records the bar-tool action most recently passed to ExecBarToolAction.
        /// </summary>
        public OutAction LastOutAction
        {
            get;
            set;
        }

        private uint? _outputDocumentId;

        public uint? OutputDocumentId
        {
            get
            {
                return _outputDocumentId;
            }

            set
            {
                _outputDocumentId = value;
                // Assigning a value marks the output Ready. Assigning null clears the id but
                // leaves the state for the caller to set, as UpdateTheme and UpdateMedia do.
                if (_outputDocumentId.HasValue)
                {
                    OutputDocumentState = SmartDocumetState.Ready;
                    SendNotifyPropertyChanged("OutputDocument");
                }

            }

        }
        private uint _documentId;
        private IDocument _document;
        /// <summary>
        /// _comSequence groups commands on this document; it and _comRegistry are set whenever a
        /// document is opened or created.
        /// </summary>
        private ICommandSequence _comSequence;
        private ICommandRegistry _comRegistry;

        internal ICommandSequence ComSequence
        {
            get
            {
                return _comSequence;
            }

        }

        internal ICommandRegistry ComRegistry
        {
            get
            {
                return _comRegistry;
            }

        }

        internal ISmartCollection SmartCollection
        {
            get
            {

                // Root object of the open document; it needs a document opened or created by
                // InitModel.
                return _document.GetObject(_document.RootObjectId).As<ISmartCollection>();
            }
        }

        internal ISmartCollection VideoCollection
        {
            get
            {
                // Sub-collection 0 holds video clips and 1 holds audio, matching the two
                // sub-collections created by InitSmartCollection.
                return SmartCollection.GetObject(0).As<ISmartCollection>();
            }
        }

        internal ISmartCollection AudioCollection
        {
            get
            {
                return SmartCollection.GetObject(1).As<ISmartCollection>();
            }
        }

        private const uint SUB_COLLECTION_COUNT = 2;

        private const uint VIDEO_COLLECTION_INDEX = 0;

        private const uint AUDIO_COLLECTION_INDEX = 1;

        /// <summary>
        /// These bound the wait in OnDocumentChangedUIThread: up to 2000 ms, checked every 200 ms,
        /// so at most 10 sleeps.
        /// </summary>
        private int _sleepLimit = 2000;
        private int _sleepCheckInterval = 200;
        private IPixieHelper _isFeatureEnabled;
        /// <summary>
        /// _videoSettings mirrors the document's video format as last seen by ParseDocumentChanges;
        /// the VideoSettings setter does not write it.
        /// </summary>
        private VideoFormat _videoSettings;

        /// <summary>
        /// When true, a change of the first clip no longer derives new output settings in
        /// UpdateVideoList.
        /// </summary>
        public bool IsVideoSettingsDefined
        {
            get { return _isVideoSettingsDefined; }
            set
            {
                _isVideoSettingsDefined = value;
                OnPropertyChanged("IsVideoFormatDefined");
            }
        }
        private bool _isVideoSettingsDefined;


        public VideoFormat VideoSettings
        {
            get
            {
                return _videoSettings;
            }
            set
            {
                // Writes the format to the document asynchronously and persists it in settings.
                // The getter changes only when the document change returns and SetVideoSettings
                // runs. Empty formats are ignored.
                if (SmartCollection == null)
                {
                    return;
                }
                if (!IsVideoFormatEmpty(value))
                {
                    ChangeVideoSettings(value);
                    WirteVideoSetting(value);
                }
            }
        }

        public bool IsTransformationPossible
        {
            get
            {
                // A transformation needs at least one video item; audio alone is not enough.
                return VideoList.Count > 0;
            }
        }

        /// <summary>
        /// _lastUsedTheme holds the transformer saved by SaveLastTheme; OperatorId.Empty means none
        /// was saved.
        /// </summary>
        private OperatorId _lastUsedTheme;

        public void InitModel()
        {
            // Requires Initialize to have created the selection models.
            _selectionVideoModel.ClearSelectedItems(true);
            _selectionAudioModel.ClearSelectedItems(true);

            _themeCurrentIndex = 0;
            _outputDocumentId = null;
            // The transformer service is fetched on each init, so methods that use
            // _transformerService need InitModel first.
            _transformerService = PublicInterface.Get<ITransformerService>();
            // The handlers are moved from the old bag to the new one, so a repeated InitModel does
            // not leave the old bag calling into this model.
            if (_settingsBag != null)
            {
                _settingsBag.BagChanged -= BagChanged;
                _settingsBag.DefaultPropertyCreated -= BagDefaultPropertyCreated;

            }
            _settingsBag = new OperatorPropertyBag();
            _settingsBag.BagChanged += BagChanged;
            _settingsBag.DefaultPropertyCreated += BagDefaultPropertyCreated;

            // Reopens the file remembered under ActiveEditorFile, and creates a new auto-named
            // document only when that fails.
            if (!OpenDocFile())
            {
                InitSmartCollection();
            }
            // A fresh or reopened document starts NotReady, so the first run recompiles.
            OutputDocumentState = SmartDocumetState.NotReady;

            InitThemes();

            // Setting index 0 sends a select-theme command to the document; the resulting change
            // later calls SetTheme.
            if (ThemeItems.Count > 0)
            {
                ThemeCurrentIndex = 0;
            }
            else
            {
                Dbg.Write(DbgLevel.Warning, "Smart model", "We have not any transformers.");
            }

            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null)
            {
                desktop.FeatureActivated += OnDesktopFeatureActivated;
                desktop.PreviewClosing += MainWindowClosing;
            }

            // Inited releases OnDocumentChangedUIThread, which waits for this state before parsing
            // changes.
            ModelState = ModelStates.Inited;
            IsEnableUI = true;
        }

        public void ExecBarToolAction(OutAction outAction, IBaseClip clip)
        {
            // The action is recorded in LastOutAction first. Preview, editor and export start a
            // transformation unless the output state is Empty; save writes the document; any other
            // action does nothing.
            LastOutAction = outAction;
            BarToolActionEventArgs e = new BarToolActionEventArgs(clip, LastOutAction);
            switch (outAction)
            {
                case OutAction.Preview:
                case OutAction.Editor:
                case OutAction.Export:
                    if (OutputDocumentState != SmartDocumetState.Empty)
                    {
                        StartTransformation();
                    }
                    break;

                case OutAction.Save:
                    SaveSmartDocument();
                    break;
            }
        }

        public void CloseSmartDocument()
        {
            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();

            // Closes the document through the document manager and sets the id to 0.
            docMgr.CloseDocument(_documentId);
            _documentId = 0;
        }

        public override bool Shutdown()
        {
            CloseSmartDocument();
            var desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null)
            {
                desktop.FeatureActivated -= OnDesktopFeatureActivated;
            }
            return base.Shutdown();
        }

        public void ChangeSmartModel()
        {
            // Sends the select-theme command for the current index, then points the service at the
            // theme only if it is not already current, setting the target type first.
            CommandHelper.SelectTheme(ThemeItems[ThemeCurrentIndex].ID);

            if (_transformerService.CurrentTransformer == CurrentTheme.ID)
            {
                return;
            }
            InitTransformerTargetType();
            _transformerService.CurrentTransformer = CurrentTheme.ID;
        }

        public void Activate()
        {
            _transformerService.TargetEngine = SmartGeneratorDefines.UnmanagedEngineGuid;
            // An empty or missing video collection clears IsVideoSettingsDefined, so the first
            // clip added may set the output settings.
            if ((VideoCollection == null) || (VideoCollection.Count == 0))
            {
                IsVideoSettingsDefined = false;
            }
        }

        public void Deactivate()
        {
        }

        public void SaveLastTheme()
        {
            _lastUsedTheme = _transformerService.CurrentTransformer;
        }

        public void RestoreLastTheme()
        {
            // Restores only when a theme was saved; the engine and target type are set again
            // first, as in GetThemes.
            _transformerService.TargetEngine = SmartGeneratorDefines.UnmanagedEngineGuid;
            InitTransformerTargetType();
            if (_lastUsedTheme != OperatorId.Empty)
            {
                _transformerService.CurrentTransformer = _lastUsedTheme;
            }
        }

        public void TryToEditMediaSource(bool isAudio)
        {
            // Clears the other list's selection so only one clip source stays selected, then opens
            // an editor only if exactly one item of the chosen list is selected.
            if (isAudio)
            {
                ClearVideoSelection();
            }
            else
            {
                ClearAudioSelection();
            }

            IBaseClip clip = GetFirstSelectedClipObject(isAudio);

            if (clip != null)
            {
                SendToEditor(clip, false);
            }
        }

        public void RefreshView()
        {
            // Rebuilds both lists and the info area, then asks views to refresh everything.
            Refresh(false);
            OnRefreshView(null, ViewChangeStates.RefreshAll);
        }

        #endregion

        #region EventHandlers

        private void MainWindowClosing(object sender, CancelEventArgs e)
        {
            ResDebug.wPrintf(804, 30, "SmartMovieClosing\n");
            // Saves the smart document to its remembered file when the main window starts closing.
            SaveSmartDocument();
        }

        private void OnDesktopFeatureActivated(uint featureId)
        {
            // Any feature activation triggers a full view refresh; featureId is not examined.
            RefreshView();
        }

        private void OnRefreshView(IEnumerable<ObjectChangedInfo> changedInfos, ViewChangeStates changeState)
        {
            if (ViewRefreshEvent != null)
            {
                ViewRefreshEvent(changedInfos, changeState);
            }
        }

        #endregion

        #region Implementation

        private IBaseClip GetFirstSelectedClipObject(bool isAudio)
        {
            // Returns null unless exactly one item is selected in the chosen list.
            IBaseClip clip = null;

            if (!isAudio && SelectedVideoItems.Count == 1)
            {
                clip = GetClipObjectByIndex(SelectedVideoItems[0], isAudio);
            }
            else if (isAudio && SelectedAudioItems.Count == 1)
            {
                clip = GetClipObjectByIndex(SelectedAudioItems[0], isAudio);
            }
            return clip;
        }

        private IBaseClip GetClipObjectByIndex(uint clipIndex, bool isAudio)
        {
            IBaseClip clip = null;
            if (!isAudio)
            {
                clip = VideoCollection.GetObject(clipIndex).As<IBaseClip>();
            }
            else
            {
                clip = AudioCollection.GetObject(clipIndex).As<IBaseClip>();
            }
            return clip;
        }

        private string GetAutoNamedFilePath()
        {
            // Builds a path from the temp documents folder and the default name plus
            // SmartFileType, passes it through FileUtil.AutonameFile, and keeps only the resulting
            // file name, placed in the temp folder. Returns null when the folder settings model is
            // not available.
            IFolderSettingsInspectorControlPanelModel folderSettingsInspectorModel = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            if (folderSettingsInspectorModel == null)
            {
                return null;
            }
            string filePath = Path.Combine(folderSettingsInspectorModel.TempDocumentsFolder, _defaultName + SmartFileType);

            filePath = Path.Combine(folderSettingsInspectorModel.TempDocumentsFolder, Path.GetFileName(FileUtil.AutonameFile(filePath)));

            return filePath;
        }

        private void InitSmartCollection()
        {
            // Unhooks the previous document first so its changes no longer reach this model.
            if (_document != null)
            {
                _document.Changed -= OnDocument_Changed;
            }
            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
            string filePath = GetAutoNamedFilePath();

            // Creates a document with two sub-collections, video at index 0 and audio at index 1.
            _documentId = documentManager.NewSmartCollectionDocument(SUB_COLLECTION_COUNT, filePath);
            _document = documentManager.GetDocument(_documentId);
            _document.Changed += OnDocument_Changed;

            ICommandSequenceManager commandSequenceManager = PublicInterface.Get<ICommandSequenceManager>();
            _comSequence = commandSequenceManager.CreateCommandSequence(_document.Context, "SmartCollection Sequence");
            _comRegistry = PublicInterface.Get<ICommandRegistry>();

            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                // Remembering the path lets OpenDocFile reopen this document on the next InitModel
                // and lets SaveSmartDocument save to it.
                settings.WriteSettingString("SMART", "ActiveEditorFile", filePath);
            }
        }

        private bool OpenDocFile()
        {
            if (_document != null)
            {
                _document.Changed -= OnDocument_Changed;
            }

            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
            ISettings settings = PublicInterface.Get<ISettings>();

            if (settings != null)
            {
                string lastFileUsed = settings.ReadSettingString("SMART", "ActiveEditorFile", string.Empty);
                // Returns false when no path is stored or the file no longer exists; InitModel
                // then creates a new document instead.
                if (!string.IsNullOrEmpty(lastFileUsed))
                {
                    if (File.Exists(lastFileUsed))
                    {
                        _documentId = documentManager.OpenDocument(lastFileUsed, true);
                        _document = documentManager.GetDocument(_documentId);
                        _document.Changed += OnDocument_Changed;

                        ICommandSequenceManager commandSequenceManager = PublicInterface.Get<ICommandSequenceManager>();
                        _comSequence = commandSequenceManager.CreateCommandSequence(_document.Context, "SmartCollection Sequence");
                        _comRegistry = PublicInterface.Get<ICommandRegistry>();

                        settings.WriteSettingString("SMART", "ActiveEditorFile", lastFileUsed);

                        return true;
                    }
                }
            }

            return false;
        }

        protected delegate void OnDocumentChangedDelegate(IDocument Document, DocumentChangedEventArgs changedArgs);

        private void OnDocument_Changed(object sender, DocumentChangedEventArgs e)
        {
            IDocument document = sender as IDocument;

            // Ignores changes from other documents, and all changes while there is no UI
            // dispatcher; the rest are queued to the UI thread with Send priority.
            if (_document != null && _document == document)
            {
                if (UiDispatcher != null)
                {
                    UiDispatcher.BeginInvoke(DispatcherPriority.Send,
                        new OnDocumentChangedDelegate(
                            OnDocumentChangedUIThread), document, new object[] { e });
                }
            }
        }

        private void OnDocumentChangedUIThread(IDocument Document, DocumentChangedEventArgs changedArgs)
        {
            // While the state is Empty, changes are returned here without Refresh being called and
            // without being parsed.
            if (OutputDocumentState == SmartDocumetState.Empty)
            {
                return;
            }

            if (changedArgs != null)
            {
                Dbg.Write(DbgLevel.General, "OnDocumentChangedUIThread", changedArgs.ChangeType.ToString());
            }

            // Refresh supplies the change list; nothing more happens when it is empty.
            IList<ObjectChangedInfo> changes = Document.Refresh();
            if (changes.Count == 0)
            {
                return;
            }

            // Waits in 200 ms steps until InitModel has set Inited, and gives up after 2000 ms,
            // dropping this batch of changes.
            int sleep = 0;
            while (ModelState != ModelStates.Inited)
            {
                if (sleep >= _sleepLimit)
                {
                    return;
                }
                sleep += _sleepCheckInterval;
                System.Threading.Thread.Sleep(_sleepCheckInterval);
            }

            ParseDocumentChanges(changes);

            if (changes.Count > 0)
            {
                OnRefreshView(changes, ViewChangeStates.None);
            }
        }

        private void ParseDocumentChanges(IList<ObjectChangedInfo> changes)
        {
            // A single change is read as a theme, video format or parameter edit; several changes
            // are read as a media edit.
            if (changes.Count == 1)
            {
                OperatorId selectedTheme = SmartCollection.Theme;

                // A theme that differs from the service's current transformer invalidates the
                // output and switches the theme.
                if (_transformerService.CurrentTransformer != selectedTheme)
                {
                    UpdateTheme(selectedTheme);
                    UpdateSettings();
                }
                else
                {
                    VideoFormat currentVideoSettings = SmartCollection.VideoSettings;
                    // Otherwise a changed video format is stored. If neither changed, the edit is
                    // a parameter change, which the ParametersChanged state records only when an
                    // output exists and is not already NotReady.
                    if (!currentVideoSettings.Equals(VideoSettings))
                    {
                        SetVideoSettings(currentVideoSettings);
                    }
                    else
                    {
                        OutputDocumentState = SmartDocumetState.ParametersChanged;
                        UpdateUserInfo();
                        UpdateSettings();
                    }
                }
            }
            else if (changes.Count > 1)
            {
                // Media edits refresh the settings, rebuild the lists and info area, then pick up
                // any video format change the document now holds.
                UpdateSettings();
                UpdateMedia(changes);
                UpdateUserInfo();

                VideoFormat currentVideoSettings = SmartCollection.VideoSettings;
                if (!currentVideoSettings.Equals(VideoSettings))
                {
                    SetVideoSettings(currentVideoSettings);
                }
            }

            // DocumentChanged fires for every parsed batch, whichever branch ran.
            if (DocumentChanged != null)
            {
                DocumentChanged(this, null);
            }
        }

        private void SendToEditor(IBaseClip clip, bool isJustAdded)
        {
            ObjectsInDocument objectInDocument = GetObjectsInDocument(clip);

            IEditorModelManager modelManager = PublicInterface.Get<IEditorModelManager>();
            // Opens an editor only when at least one editor factory matches the clip; for a
            // just-added clip, the first factory decides whether opening is wanted. The editor
            // shares this model's command sequence and is nested in it.
            IList<IEditorModelFactory> matchingFactories = modelManager.GetMatchingEditors(objectInDocument, null);
            if (matchingFactories != null && matchingFactories.Any())
            {
                bool goOn = true;
                if (isJustAdded)
                {
                    goOn = matchingFactories.First().CanOpenWhenAdded(clip, null);
                }

                if (goOn)
                {
                    IDesktop desktop = PublicInterface.Get<IDesktop>();
                    IEditorModel editorModel = desktop.OpenNewEditor(objectInDocument, null, true, this, false, ComSequence);
                    if (editorModel != null)
                    {
                        AddNestedModel(editorModel);
                    }
                }
            }
        }

        private ObjectsInDocument GetObjectsInDocument(IBaseClip clip)
        {
            // The clip id fills the first of three ID slots; the other two stay null.
            return new ObjectsInDocument(_document, new ID[] { clip.ObjectId, null, null });
        }

        private void UpdateSettings()
        {
            // Builds the bag lazily on first use, then loads the document's current parameter
            // values into it.
            if (_settingsBag == null)
            {
                return;
            }
            if (_settingsBag.TheBag == null)
            {
                InitSettings();
            }
            IOperatorProperty optProperty = SmartCollection.ParameterSet;
            _settingsBag.UpdateValues(optProperty);
        }

        private void InitSettings()
        {
            if (_settingsBag == null)
            {
                return;
            }
            IOperatorProperty optProperty = SmartCollection.ParameterSet;
            IOperatorEditorDescription editorDescription = _transformerService.CurrentTransformerEditorDescription;

            // Without an editor description for the current transformer, the bag stays
            // uninitialised and TheBag is not announced.
            if (editorDescription == null)
            {
                return;
            }

            _settingsBag.Init(optProperty, editorDescription.EditorID, false, false);

            OnPropertyChanged("TheBag");
        }

        private void UpdateTheme(OperatorId themeId)
        {
            // A theme switch invalidates the output and drops its id before SetTheme updates the
            // index and demo path.
            OutputDocumentState = SmartDocumetState.NotReady;
            OutputDocumentId = null;

            SetTheme(themeId);
        }

        private void UpdateMedia(IList<ObjectChangedInfo> changes)
        {
            OutputDocumentState = SmartDocumetState.NotReady;
            OutputDocumentId = null;

            UpdateVideoList(changes);
            UpdateAudioList(changes);

            // With no video clips the output becomes Empty and the remembered sub-records are
            // forgotten, since only video clips are matched against them.
            if (VideoCollection.Count == 0)
            {
                OutputDocumentState = SmartDocumetState.Empty;
                _usedDbSubRecords.Clear();
            }
        }

        private void SetVideoSettings(VideoFormat value)
        {
            _videoSettings = value;

            // A non-default format invalidates the output; the all-default VideoFormat instead
            // marks settings as not defined, so the next first clip can supply them.
            if (!_videoSettings.Equals(new VideoFormat()))
            {
                OutputDocumentState = SmartDocumetState.NotReady;
            }
            else
            {
                IsVideoSettingsDefined = false;
            }
        }

        private void UpdateUserInfo()
        {
            Dbg.Write(DbgLevel.General, "SmartModel.SetDropAreaInfo()", "Start");

            // With no clips at all, both durations show (0:00) and the idle text is used, without
            // asking the transformer.
            if (VideoList.Count == 0 && AudioList.Count == 0)
            {
                VideoInfo = "(0:00)";
                AudioInfo = "(0:00)";

                SetDefaultInfoText();
                return;
            }

            // CanDo is asked on the current document and fills mediaInfo with the message id and
            // parameters used below.
            TransformerService.SetDocument(_documentId);

            PluginMediaInfo mediaInfo;
            bool canDo = TransformerService.CanDo(out mediaInfo);

            // Audio durations are summed and rounded to whole seconds by Convert.ToInt32, which
            // rounds halves to even.
            double audioTime = 0;
            foreach (MediaItem item in AudioList)
            {
                audioTime += item.Duration;
            }

            AudioInfo = GetFormattedDurationStr(Convert.ToInt32(audioTime), true);

            // In SmartMovie mode, pictures count with the project's default stills duration; if
            // every item is a picture, the count is shown instead of a time. Example: one 65 s
            // clip plus a picture at 5 s shows (1:10); two pictures show (2).
            if (Mode == BarTool.Mode.SmartMovie)
            {
                IProjectSettingsInspectorControlPanelModel projectSettingsInspectorModel = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
                double videoTime = 0.0;
                bool allHaveFrames = true;
                foreach (MediaItem item in VideoList)
                {
                    if (!item.IsPicture)
                    {
                        videoTime += item.Duration;
                        allHaveFrames = false;
                    }
                    else if (projectSettingsInspectorModel != null)
                    {
                        videoTime += projectSettingsInspectorModel.DefaultStillsDuration;
                    }
                }

                VideoInfo = allHaveFrames ? "(" + VideoList.Count + ")" : GetFormattedDurationStr(Convert.ToInt32(videoTime), true);
            }
            else
            {
                VideoInfo = "(" + VideoList.Count + ")";
            }

            // The transformer's verdict sets both the brush and IsOutputEnabled, which gates the
            // output commands.
            if (canDo)
            {
                InfoBrush = AttentionInfoTextBrush;
                IsOutputEnabled = true;
            }
            else
            {
                InfoBrush = StopInfoTextBrush;
                IsOutputEnabled = false;
            }

            // Adjustment error
            if ((mediaInfo.MessageParams != null) && (mediaInfo.MessageParams.Count > 0))
            {
                foreach (string msgParam in mediaInfo.MessageParams)
                {
                    if (string.IsNullOrEmpty(msgParam))
                    {
                        InfoBrush = StopInfoTextBrush;

                        SetAdjustmentErrorInfo();
                        return;
                    }
                }
            }

            // Info about clips
            switch (mediaInfo.MessageId)
            {
                // No messages
                case (int)SMARTInfoMsgID.NoMessages:
                    // Message ids choose a format string. Ids that need parameters update the text
                    // only when the expected count is present; otherwise the previous text stays.
                    InfoText = TransformerMessage00;
                    break;

                // Need any video or audio
                case (int)SMARTInfoMsgID.NeedAnyVideoOrAudi:
                    if (mediaInfo.MessageParams.Count > 1)
                    {
                        // Parameters are parsed as invariant-culture integers and formatted as
                        // durations in seconds. Example: "95" and "300" become 1:35 and 5:00.
                        string param1 = GetFormattedDurationStr(Convert.ToInt32(mediaInfo.MessageParams[0], CultureInfo.InvariantCulture), false);
                        string param2 = GetFormattedDurationStr(Convert.ToInt32(mediaInfo.MessageParams[1], CultureInfo.InvariantCulture), false);

                        InfoText = String.Format(TransformerMessage01, param1, param2);
                    }
                    break;

                // Need video
                case (int)SMARTInfoMsgID.NeedVideo:
                    if (mediaInfo.MessageParams.Count > 1)
                    {
                        // The parameters for the need-video message are inserted without
                        // formatting.
                        InfoText = String.Format(TransformerMessage02, mediaInfo.MessageParams[0], mediaInfo.MessageParams[1]);
                    }
                    break;

                // Need audio
                case (int)SMARTInfoMsgID.NeedAudio:
                    InfoText = TransformerMessage03;
                    break;

                // Video min duration
                case (int)SMARTInfoMsgID.FootageMinDurationACHIEVED:
                    if (mediaInfo.MessageParams.Count == 1)
                    {
                        // Reaching the minimum footage duration switches to the go brush through
                        // SetReadyToGoInfo.
                        SetReadyToGoInfo(TransformerMessage04, mediaInfo.MessageParams[0]);
                    }
                    break;

                // Video max duration
                case (int)SMARTInfoMsgID.FootageMaxDurationHIT:
                    if (mediaInfo.MessageParams.Count > 0)
                    {
                        InfoText = String.Format(TransformerMessage05, mediaInfo.MessageParams[0]);
                    }
                    break;

                // Audio min duration
                case (int)SMARTInfoMsgID.AudioMinDurationACHIEVED:
                    InfoText = TransformerMessage06;
                    break;

                // Audio max duration
                case (int)SMARTInfoMsgID.AudioMaxDurationHIT:
                    if (mediaInfo.MessageParams.Count == 1)
                    {
                        SetReadyToGoInfo(TransformerMessage07, mediaInfo.MessageParams[0]);
                    }
                    break;

                // Body interval
                case (int)SMARTInfoMsgID.SMBodyIntervalChanged:
                    InfoText = TransformerMessage08;
                    break;

                // Remainder
                case (int)SMARTInfoMsgID.NonEmptyRemainder:
                    if (mediaInfo.MessageParams.Count == 1)
                    {
                        string remainder = GetFormattedDurationStr(Convert.ToInt32(mediaInfo.MessageParams[0], CultureInfo.InvariantCulture), true);
                        InfoText = string.Format(TransformerMessage09, remainder);
                    }
                    break;

                // NonEmptyRemainderIgnored
                case (int)SMARTInfoMsgID.NonEmptyRemainderIgnored:
                    if (mediaInfo.MessageParams.Count == 1)
                    {
                        string remainder = GetFormattedDurationStr(Convert.ToInt32(mediaInfo.MessageParams[0], CultureInfo.InvariantCulture), true);
                        InfoText = string.Format(TransformerMessage10, remainder);
                    }
                    break;

                default:
                    // Unknown ids fall back to the idle text and the default brush.
                    SetDefaultInfoText();
                    break;
            }
        }

        private void SetAdjustmentErrorInfo()
        {
            InfoText = TransformerAdjustmentErrorInfo;
        }

        private string GetFormattedDurationStr(double seconds, bool isBracketsNeed)
        {
            // Below one hour the format is m:ss, otherwise TimeSpan's own h:mm:ss form. Example:
            // 75 gives 1:15, 3725 gives 01:02:05, and with brackets 75 gives (1:15).
            string durationStr;

            TimeSpan span = TimeSpan.FromSeconds(seconds);

            if (span.Hours == 0)
            {
                durationStr = string.Format("{0}:{1:00}", span.Minutes, span.Seconds);
            }
            else
            {
                durationStr = span.ToString();
            }

            if (isBracketsNeed)
            {
                durationStr = "(" + durationStr + ")";
            }

            return durationStr;
        }

        private void SetReadyToGoInfo(string readyToGoMessage, string durationStr)
        {
            // durationStr is parsed as seconds with the current culture. Example: "125" shows as
            // 2:05 in the message, together with the go brush.
            double seconds = Convert.ToDouble(durationStr);
            string res = GetFormattedDurationStr(seconds, false);

            InfoText = String.Format(readyToGoMessage, res);
            InfoBrush = GoInfoTextBrush;
        }

        private void SaveSmartDocument()
        {
            // Saves only when both services exist and a file path is remembered; the setting is
            // written again after a successful save.
            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
            ISettings settings = PublicInterface.Get<ISettings>();

            if (settings != null && documentManager != null)
            {
                string filePath = settings.ReadSettingString("SMART", "ActiveEditorFile", string.Empty);
                if (!string.IsNullOrEmpty(filePath))
                {
                    if (documentManager.SaveDocument(_documentId, filePath, false, true, false))
                    {
                        settings.WriteSettingString("SMART", "ActiveEditorFile", filePath);
                    }
                }
            }
        }

        private bool IsVideoFormatEmpty(VideoFormat vf)
        {
            // A format is empty when interlacing, pixel aspect or either pixel size is unset, or
            // when all six fields equal the zero, progressive and mono defaults. Example:
            // 1920x1080 with frame length zero is not empty.
            if (!vf.InterlacedType.HasValue || !vf.PixelAspect.HasValue || !vf.PixelX.HasValue || !vf.PixelY.HasValue)
            {
                return true;
            }

            if ((vf.FrameLength == MTime.Zero) && (vf.InterlacedType == InterlacedType.Progressive) && (vf.PixelAspect == 0) && (vf.PixelX == 0) && (vf.PixelY == 0) && (vf.StereoscopicType == StereoscopicType.Mono))
            {
                return true;
            }

            return false;
        }

        private void InitThemes()
        {
            ThemeItems = GetThemes();
        }

        /// <summary>
        /// Extension appended to auto-named document files.
        /// </summary>
        public static readonly string SmartFileType = ".AXP";
        /// <summary>
        /// Sub-records that entered the video collection through AddDbVideo or InsertDbVideo.
        /// UpdateLastUsedSmartCollection matches clips against them, and UpdateMedia clears them
        /// when the video collection empties.
        /// </summary>
        private readonly List<DbSubRecord> _usedDbSubRecords = new List<DbSubRecord>();
        private ITransformerService _transformerService;
        // it shows that stop button was pressed
        private bool _needCancelTransformating;

        /// <summary>
        /// State before the current run, restored by OnTransformationFinished and
        /// OnTransformerError when the run does not produce an output.
        /// </summary>
        private SmartDocumetState _previousOutputDocumentState;

        /// <summary>
        /// The service stage seen last; new stages are compared against it to decide when GBMess
        /// objects are swapped.
        /// </summary>
        private UpdateEventArgs.SMARTStage _currentTransformationStage;
        /// <summary>
        /// One GBMess per stage plus one for the whole run. Each is created by CreateSmartGBMess
        /// and disposed when its stage or the run ends.
        /// </summary>
        private GBMess _analyzingMedia;
        private GBMess _themeAlgoProcessing;
        private GBMess _movieCreation;
        private GBMess _totalTransformation;

        #endregion


        public string Description
        {
            get
            {
                return "Smart model";
            }
        }


        public event Action<IContextNavigationModel, object, string> EditingObjectChanged;

        private ObjectsInDocument _objectsToEdit;

        /// <summary>
        /// handler to detect if user select another object
        /// </summary>
        public void OnEditingObjectChanged(uint clipIndex, bool isAudio)
        {
            // Wraps the clip at that index of the video or audio collection, keeps it as
            // CurrentActiveObject, and tells listeners with an empty hint.
            IBaseClip clip = GetClipObjectByIndex(clipIndex, isAudio);
            if (clip == null)
            {
                return;
            }
            _objectsToEdit = GetObjectsInDocument(clip);
            if (_objectsToEdit == null)
            {
                return;
            }

            if (EditingObjectChanged != null)
            {
                EditingObjectChanged(this, _objectsToEdit, "");
            }
        }

        public object CurrentActiveObject
        {
            get { return _objectsToEdit; }
        }

        public string HostName
        {
            get { return "Smart"; }
        }

        public bool OpenObjectEditor(object objData, string hint)
        {
            // Returns true only when the desktop opens an editor, which is then nested in this
            // model. Unlike SendToEditor, it passes no command sequence or host.
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null)
            {
                IEditorModel newModel = desktop.OpenNewEditor(objData, hint, true, null, false, null);
                if (newModel != null)
                {
                    AddNestedModel(newModel);
                    return true;
                }
            }

            return false;
        }

        public MTime GetSuggestedDuration()
        {
            // No duration is proposed to editors.
            return MTime.Unassigned;
        }

        public bool InsertNewObject(object objData)
        {
            // Object lists and ID lists are both added as audio; any other payload is refused with
            // false.
            if (objData is IList<IDbObject>)
            {
                return ReceiveNewIDbObjects(objData as IList<IDbObject>);
            }
            if (objData is IList<ID>)
            {
                return ReceiveNewIDs(objData as IList<ID>);
            }

            return false;
        }

        private bool ReceiveNewIDbObjects(IList<IDbObject> objData)
        {
            // The list goes through a DataObject with an insert hint and is read back. Each object
            // becomes an audio insertion with unassigned in and out points; the result is true
            // even for an empty list, and the insertion itself is queued.
            DataObject dataObject = new DataObject();
            string insertHint = "UseSourceMarkInMarkOut";
            dataObject.SetData(DragDropFormats.DbObjectList, objData);
            dataObject.SetData(DragDropFormats.InsertClipHint, insertHint);

            IList<IDbObject> dbObjects = null;
            if (dataObject != null)
            {
                dbObjects = DataObjectHelper.GetData(dataObject, DragDropFormats.DbObjectList) as IList<IDbObject>;
            }
            if (dbObjects != null )
            {
                List<RecordInsertInfo> audioInfos = new List<RecordInsertInfo>();
                foreach (IDbObject dbObject in dbObjects)
                {
                    RecordInsertInfo info = new RecordInsertInfo(dbObject.Record.Guid, MTime.Unassigned, MTime.Unassigned);
                    audioInfos.Add(info);
                }
                if (audioInfos.Count > 0)
                {
                    AddDbAudio(audioInfos, objData);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        private bool ReceiveNewIDs(IList<ID> objData)
        {
            // Same route for object IDs, using the ID overload of AddDbAudio.
            DataObject dataObject = new DataObject();
            dataObject.SetData(DragDropFormats.ObjectIdList, objData);

            IList<ID> idList = null;
            if (dataObject != null)
            {
                idList = DataObjectHelper.GetData(dataObject, DragDropFormats.ObjectIdList) as IList<ID>;
            }
            if (idList != null )
            {
                List<IDInsertInfo> audioIdInfos = new List<IDInsertInfo>();
                foreach (ID id in idList)
                {
                    IDInsertInfo info = new IDInsertInfo(id, MTime.Unassigned, MTime.Unassigned);
                    audioIdInfos.Add(info);
                }
                if (audioIdInfos.Count > 0)
                {
                    AddDbAudio(audioIdInfos);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        public ModelCommand OpenPreviewCommand { get; private set; }

        protected virtual void ExecuteOpenPreviewCommand(object parameter)
        {
            ExecBarToolAction(OutAction.Preview, null);
        }

        protected virtual bool CanOpenPreviewCommand(object parameter)
        {
            // All four output commands need at least one video item and a positive CanDo result.
            return HasMinumumAsset && IsOutputEnabled;
        }

        public ModelCommand OpenEditorCommand { get; private set; }

        protected virtual void ExecuteOpenEditorCommand(object parameter)
        {
            ExecBarToolAction(OutAction.Editor, null);
        }

        protected virtual bool CanOpenEditorCommand(object parameter)
        {
            return HasMinumumAsset && IsOutputEnabled;
        }

        public ModelCommand OpenExportCommand { get; private set; }

        protected virtual void ExecuteOpenExportCommand(object parameter)
        {
            ExecBarToolAction(OutAction.Export, null);
        }

        protected virtual bool CanOpenExportCommand(object parameter)
        {
            return HasMinumumAsset && IsOutputEnabled;
        }

        public ModelCommand SaveCommand { get; private set; }

        protected virtual void ExecuteSaveCommand(object parameter)
        {
            ExecBarToolAction(OutAction.Save, null);
        }

        protected virtual bool CanSaveCommand(object parameter)
        {
            return HasMinumumAsset && IsOutputEnabled;
        }

        public ModelCommand DeleteMediaCommand { get; private set; }

        protected virtual void ExecuteDeleteMediaCommand(object parameter)
        {
            // Indices are copied before deletion; when both selections are non-empty, video and
            // audio are deleted in separate commands.
            if (SelectedVideoItems.Count > 0)
            {
                List<uint> collectionRemoveIndices = new List<uint>(SelectedVideoItems);
                DeleteVideoClips(collectionRemoveIndices);
            }
            if (SelectedAudioItems.Count > 0)
            {
                List<uint> collectionRemoveIndices = new List<uint>(SelectedAudioItems);
                DeleteAudioClips(collectionRemoveIndices);
            }
        }

        protected virtual bool CanDeleteMediaCommand(object parameter)
        {
            return (SelectedVideoItems.Count > 0) || (SelectedAudioItems.Count > 0);
        }

        public ModelCommand SelectAllMediaCommand { get; private set; }

        protected virtual void ExecuteSelectAllMediaCommand(object parameter)
        {
            // Selects every video item by its index.
            SelectedVideoItems = VideoList.Select(d => d.Index).ToList();
        }

        protected virtual bool CanSelectAllMediaCommand(object parameter)
        {
            return true;
        }

        public ModelCommand SelectAllAudioCommand { get; private set; }

        protected virtual void ExecuteSelectAllAudioCommand(object parameter)
        {
            // Selects every audio item by its index.
            SelectedAudioItems = AudioList.Select(d => d.Index).ToList();
        }

        protected virtual bool CanSelectAllAudioCommand(object parameter)
        {
            return true;
        }

        public IPixieHelper IsFeatureEnabled
        {
            get
            {
                // Fetched on first read and cached. While the service is unavailable the cached
                // value stays null, so the next read fetches again.
                return _isFeatureEnabled ?? (_isFeatureEnabled = PublicInterface.Get<IPixieHelper>());
            }
        }
    }
}
