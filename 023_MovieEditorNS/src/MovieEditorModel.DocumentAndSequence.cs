/*
 * Manages the editor's current document and its sequence: it creates a new movie document,
 * installs a document and sequence pair, reacts to document change events, and refreshes the
 * preview overlays (path, title, image crop, picture-in-picture) for the selected clips.
 * CreateEmptyMovie asks IDocumentManager for a new document and passes it to
 * SetDocumentAndSequence, which tears down the previous state and then assigns Document and
 * Sequence. Their setters hook change events and switch internal state. The Document setter
 * subscribes OnDocumentChanged, which moves work onto the UI dispatcher, where
 * OnDocumentChangedUIThread picks which refreshes to run from the change type. The preview
 * refreshes use EnumSelectClip to find the first selected clip each one can handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;

using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

using Braveren.RenroTia.Api;

using Braveren.RenroTia.ElromexTools;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;



namespace MovieEditorNS
{
    /// <summary>
    /// The model of Movie editor
    /// </summary>
    public partial class MovieEditorModel : EditorModel, IMovieEditorModel, IPublicInterface, INestedObjectEditorHost, IFeatureService, IExporting, IStuffInsert, ITitleInsert
    {
        #region public functions
        #region Movie Editor

        /// <summary>
        /// Creates a sequence document with float stereo 44.1 kHz audio and the video format of the
        /// currently selected preset, then installs it as the editor document. Returns with no
        /// change when no IDocumentManager is registered.
        /// </summary>
        private void CreateEmptyMovie()
        {
            IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
            if (docManager == null)
            {
                return;
            }

            // audio type, audio channel, sample per second
            AudioFormat af = new AudioFormat();
            af.AudioType = AudioType.Float;
            // Two routed channels (Channel0 and Channel1), so the new movie is stereo.
            af.Channels = Routings.Channel0 | Routings.Channel1;
            af.SamplesPerSecond = 44100;

            IPixieHandler handler = PublicInterface.Get<IPixieHandler>();
            // The movie editor document type is the default. When neither the LT nor the CS
            // feature is enabled, it falls back to ProjectIsMovie. This type is only used by the
            // non-HD-SKU creation call.
            uint type = (uint)DocumentStandardType.DOCUMENT_MOVIE_EDITOR;
            if (!handler.IsFeatureEnabled(PixieFeatureenum.FEATURE_AME_LT) && !handler.IsFeatureEnabled(PixieFeatureenum.FEATURE_AME_CS))
            {
                type = (uint)Braveren.RenroTia.ElromexTools.DocumentType.ProjectIsMovie;
            }

            var videoPreset = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            // Indexes VideoFormatPresets.Presets below, so it must be a valid index into that
            // array.
            int selectedPresetNumber = videoPreset.SelectedPresetNumber;

            // The auto name is computed before the current documents are closed.
            string newName = GetAutoNamedFilePath();

            //close temp movie
            CloseAllDocumentsAndSave(_rootData, false);
            // Clearing Document runs the setter's teardown for the old document (render files,
            // preview, close) before the new one is created.
            Document = null;

            uint newDocId;
            // With the HD SKU feature, a separate creation call is used that takes no document
            // type.
            if (!handler.IsFeatureEnabled(PixieFeatureenum.FEATURE_AME_HD_SKU))
            {
                newDocId = docManager.NewSequenceDocument(type, VideoFormatPresets.Presets[selectedPresetNumber].VideoSourceInfo.VideoFormat, af, newName);
            }
            else
            {
                newDocId = docManager.NewSequenceDocumentHDSKU(VideoFormatPresets.Presets[selectedPresetNumber].VideoSourceInfo.VideoFormat, af, newName);
            }

            // If the id does not resolve to a document, the editor is left with Document null.
            IDocument newDoc = docManager.GetDocument(newDocId);
            if (newDoc != null)
            {
                // The nested data is cleared before GetSequence so that GetCustomSequenceId
                // returns _customSequenceId instead of a stale _currentData.TargetID.
                _currentData = null;
                _defaultDocData = null;
                _rootData = null;

                SetTimelineEnableState();
                
                ISequence sequence = GetSequence(newDoc);
                if (sequence != null)
                {
                    // FilePath is set and the document installed only when a sequence was found.
                    // Otherwise the new document is created but not shown.
                    FilePath = GetFilenamefromDisk(newDoc.FileName);
                    SetDocumentAndSequence(newDoc, sequence);
                }
                RefreshEditorHintText();

                // A hidden smart button is switched back to smart-editing mode for the new movie.
                if (SmartButtonMode == SmartButtonModes.Hide)
                {
                    SmartButtonMode = SmartButtonModes.SmartEditing;
                }
            }
        }


        /// <summary>
        /// Inserts the given database objects as clips on the main track at the scrubber position
        /// through a PutClipInsert edit action. Sequence must already be set.
        /// </summary>
        protected void InsertMediaToTimeline(IList<IDbObject> dbObjList)
        {
            if (ActiveTimelinePreviewModel != null)
            {
                // The seek monitor is reset to its default before the insert.
                ActiveTimelinePreviewModel.SetSeekMonitor(eSeekMonitor.SM_Default);
            }

            _timelineModel.DoEditAction(EditActions.PutClipInsert, EditActionType.Begin, new EditActionParameterClipInsert(Sequence.GetMainTrackIndex(),
                                                                                                                       dbObjList,
                                                                                                                       _timelineModel.ScrubberTime, false, false));

        }

        /// <summary>
        /// Moves the file to the front of a most-recent list of at most five entries and persists
        /// it under the "Movie" settings section as RecentNum and Recent1, Recent2 and so on. It
        /// then refreshes the five recent-file commands and notifies the welcome window. The
        /// settings steps are skipped when ISettings is not registered.
        /// </summary>
        protected void AddDocumenttoRecentList(string filename)
        {
            uint uRecentNum;
            string fileFullPath = GetFilenamefromDisk(filename);
            
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                // When the stored count is above zero, all five slots are read regardless of the
                // count, and names of four characters or fewer are dropped.
                uRecentNum = JalreVia.GetRecentNum();
                List<string> existFile = new List<string>();

                uint i = 0;
                if (uRecentNum > 0)
                {
                    for (i = 0; i < 5; i++)
                    {
                        string fileName;
                        JalreVia.GetRecentFile(i + 1, out fileName);
                        if (fileName.Length > 4)
                            existFile.Add(fileName);
                    }
                }

                // Worked example: the list is [A,B,C] with a count of 3. Opening B removes it, the
                // count drops to 2, B is reinserted first giving [B,A,C], and the count is raised
                // back to 3. Opening a new file D instead gives [D,A,B,C] with a count of 4.
                if(!existFile.Contains(fileFullPath))
                {
                    existFile.Insert(0, fileFullPath);
                }
                else
                {
                    existFile.Remove(fileFullPath);
                    uRecentNum--;
                    existFile.Insert(0, fileFullPath);
                }
                uRecentNum++;
                // The count is capped at five, so a sixth distinct file still stores RecentNum as
                // 5.
                uRecentNum = uRecentNum > 5 ? 5 : uRecentNum;
                settings.WriteSettingUInt("Movie", "RecentNum", uRecentNum);

                // Slots are written from 1 in list order, so the file just added always becomes
                // Recent1.
                i = 1;
                foreach(string file in existFile)
                {
                    string name = "Recent" + i.ToString();
                    i++;
                    settings.WriteSettingString("Movie", name, file);
                }
            }

            // Each recent command re-evaluates CanExecute so its menu entry matches the new list,
            // but only when it is a ModelCommand.
            if (MovieEditorModelFactory.Recent1Command is ModelCommand)
            {
                ((ModelCommand)MovieEditorModelFactory.Recent1Command).OnCanExecuteChanged();
            }
            if (MovieEditorModelFactory.Recent2Command is ModelCommand)
            {
                ((ModelCommand)MovieEditorModelFactory.Recent2Command).OnCanExecuteChanged();
            }
            if (MovieEditorModelFactory.Recent3Command is ModelCommand)
            {
                ((ModelCommand)MovieEditorModelFactory.Recent3Command).OnCanExecuteChanged();
            }
            if (MovieEditorModelFactory.Recent4Command is ModelCommand)
            {
                ((ModelCommand)MovieEditorModelFactory.Recent4Command).OnCanExecuteChanged();
            }
            if (MovieEditorModelFactory.Recent5Command is ModelCommand)
            {
                ((ModelCommand)MovieEditorModelFactory.Recent5Command).OnCanExecuteChanged();
            }

            IWelcomeBookEditor welcomeBookEditor = PublicInterface.Get<IWelcomeBookEditor>();
            if (welcomeBookEditor != null)
            {
                // The welcome window is notified only when it has a live window handle.
                IntPtr wndPtr = welcomeBookEditor.WelcomeBookWindowPtr;
                if(wndPtr != IntPtr.Zero)
                {
                    JalreVia.NotifyWelcomeWindow(wndPtr);
                }
            }
        }
        #endregion

        #region document and sequence

        /// <summary>
        /// Sets the document and its sequence
        /// </summary>
        public virtual void SetDocumentAndSequence(IDocument document, ISequence sequence)
        {
            // Marks that a document switch is in progress. Every return path below clears the flag
            // again.
            _isSetDocumentAndSequence = true;

            // close temp movie
            CloseAllDocumentsAndSave(_rootData, false);

            _rootData = null;
            _defaultDocData = null;
            _currentData = null;

            SetTimelineEnableState();

            // Old document data and the player are released before the tab model is given the new
            // pair.
            ClosePlayer();

            if (_movieEditorTabModel != null)
            {
                _movieEditorTabModel.OnlySetDocumentAndSequence(document, sequence);
            }

            // Document is assigned before Sequence, and SetDocumentToPlayer runs only after both
            // are set.
            Document = document;
            Sequence = sequence;
            SetDocumentToPlayer();
            CurrentObject = document; 

            SetName();
            RefreshEditorHintText();

            if (Sequence != null)
            {
                // Root data is created only when a sequence is present, keyed by that sequence's
                // object id.
                CreateRootData(Sequence.ObjectId);
            }
            _keepLatestImportCollection = false;

            if (_movieEditorTabModel != null)
            {
                _movieEditorTabModel.RefreshAfterSetDocumentAndSequence();
            }

            {
                // Re-evaluates whether the export command can run now that the document has
                // changed.
                IExportEditorModelFactory exportEditorModelFactory = PublicInterface.Get<IExportEditorModelFactory>();
                if (exportEditorModelFactory != null && exportEditorModelFactory.OpenExportModelCommand != null)
                {
                    ((ModelCommand)exportEditorModelFactory.OpenExportModelCommand).OnCanExecuteChanged();
                }
            }

            RefreshMaskViewerEnable(false, true);

            // Each newly installed document starts with the normal timeline edit tool.
            _timelineModel.TimelineEditTool = TimelineEditTools.Normal;

            // record project
            if (document != null)
            {
                // An unnamed document is not recorded in the recent list and not imported. This
                // early return also skips the missing-media check below.
                string name = document.FileName;
                if (string.IsNullOrEmpty(name))
                {
                    _isSetDocumentAndSequence = false;
                    return;
                }
                {
                    IFolderSettingsInspectorControlPanelModel folderSettingModel = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
                    // Both paths are lower-cased and the temp folder's backslashes become forward
                    // slashes before the substring test. For example, a temp folder of
                    // C:\Temp\Docs is matched as c:/temp/docs, so documents in the temp folder are
                    // not recorded.
                    if (name.ToLower().Contains(folderSettingModel.TempDocumentsFolder.Replace("\\", "/").ToLower()))
                    {
                        _isSetDocumentAndSequence = false;
                        return;
                    }
                }

                // Named, non-temp documents go to the recent list and are imported as a project.
                AddDocumenttoRecentList(document.FileName);
                EditorHelper.ImportProject(document.FileName);              
            }
            // The missing-media check also runs when the document is null, using the current
            // used-media container.
            IMissingMediaModel missingMediaModel = PublicInterface.Get<IMissingMediaModel>();
            if (missingMediaModel != null)
            {
                missingMediaModel.CheckDocumentMissingObjectsMessage(_usedMediaContainer);
            }

            _isSetDocumentAndSequence = false;
        }

        /// <summary>
        /// Gets the document
        /// </summary>
        /// <returns>The IDocument</returns>
        public IDocument GetDocument()
        {
            return _document;
        }

        /// <summary>
        /// Gets/sets the document
        /// </summary>
        protected virtual IDocument Document
        {
            get
            {
                return _document;
            }
            set
            {
                // Only a top-level model (one with no ParentModel) tears down the old document: it
                // cleans render files, detaches the preview, clears the path preview and closes
                // the document. A nested model only unsubscribes.
                if (_document != null && ParentModel == null)
                {
                    CleanupRenderFiles();

                    if (ActiveTimelinePreviewModel != null)
                    {
                        ActiveTimelinePreviewModel.SetDocument(null);
                    }

                    _pathPreviewModel.TryEditAndPreviewPath(null, ID.InvalidId, (MTime)0.0);

                    CloseDocument(_document.DocumentId);
                }

                if (_document != null)
                {
                    // The handler is removed before replacement so events from the old document no
                    // longer reach this model.
                    _document.Changed -= OnDocumentChanged;
                }

                // The assignment is made under _documentCS, the same lock object handed to the
                // asynchronous used-media refresh.
                lock (_documentCS)
                {
                    _document = value;
                }

                if (_document != null)
                {
                    // The new document's change events are routed to OnDocumentChanged.
                    _document.Changed += new EventHandler<DocumentChangedEventArgs>(OnDocumentChanged);
                }

                // SwitchDocument runs after the field is updated, and then the dirty-state and
                // IsReadOnly notifications follow.
                SwitchDocument();

                NotifyDirtyStateChanged();

                OnPropertyChanged("IsReadOnly");
            }
        }

        /// <summary>
        /// May be raised on any thread. It runs the handler directly on the UI thread; otherwise it
        /// queues the handler asynchronously at Send priority. Events are ignored while no UI
        /// dispatcher is set.
        /// </summary>
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs changedArgs)
        {
            if (_uiDispatcher == null)
            {
                return;
            }

            DocumentChangeType changeType = (changedArgs != null) ? changedArgs.ChangeType : DocumentChangeType.Modified;
            if (_uiDispatcher.CheckAccess())
            {
                OnDocumentChangedUIThread(changedArgs);
            }
            else
            {
                // UI thread is not blocked here, deadlock will not happen
                _uiDispatcher.BeginInvoke(DispatcherPriority.Send, new Action<DocumentChangedEventArgs>(OnDocumentChangedUIThread), changedArgs);
            }
        }

        /// <summary>
        /// Chooses the refreshes from the change type, with null arguments treated as Modified.
        /// Save sets forceOpen and forces a mask update. Modified, UndoRedo and Save refresh used
        /// media. DirtyState and ClipInfo skip the mask, color-grade and preview steps.
        /// </summary>
        private void OnDocumentChangedUIThread(DocumentChangedEventArgs changedArgs)
        {
            // Events from a missing or invalid document are ignored.
            if (Document == null || !_document.IsValid)
            {
                return;
            }

            Document.Refresh();

            NotifyDirtyStateChanged();

            DocumentChangeType changeType = (changedArgs != null) ? changedArgs.ChangeType : DocumentChangeType.Modified;
            bool forceOpen = (changeType == DocumentChangeType.Save);

            // Recalculate the panorama viewer every time the timeline changes
            SetPanoramaViewer();

            // The one-shot mask flag is consumed by every event, whether or not the mask is
            // refreshed.
            bool forceUpdateMask = ((changeType == DocumentChangeType.Save) || _forceRefreshMaskOnce);
            _forceRefreshMaskOnce = false;

            if (changeType == DocumentChangeType.Modified || changeType == DocumentChangeType.UndoRedo || changeType == DocumentChangeType.Save)
            {
                UsedMediaAsync.RefreshUsedMediaAsync(Document, BrowserModel, UIDispatcher, _documentCS, null, 0);

                // Metadata is restored only when the sequence is among the changed objects.
                // _isInitializingMetadata is set for the duration of the restore.
                if (changedArgs != null && RefreshDetection.IsSequenceInChangedInfos(Sequence, changedArgs.ChangedObjectIds))
                {
                    _isInitializingMetadata = true;
                    RestoreMetadata();
                    _isInitializingMetadata = false;
                }
            }

            RefreshPipItems();
            RefreshPivotPoint();
            UpdateSolo();

            // needRefreshMask ends up true only for types other than DirtyState, ClipInfo and
            // UndoRedo.
            bool needRefreshMask = false;
            if (changeType != DocumentChangeType.DirtyState && changeType != DocumentChangeType.ClipInfo)
            {
                if (changeType != DocumentChangeType.UndoRedo)
                {
                    needRefreshMask = true;
                    AddOrRemoveColorGradeView();
                    RefreshMaskViewerEnable(forceUpdateMask, true);
                }

                // The sub-project check and preview refresh also run for UndoRedo, which skips the
                // mask and color-grade steps.
                CheckSubProjectValid();

                if (changeType != DocumentChangeType.ClipInfo)
                {
                    RefreshPreviewContent(forceOpen);
                }
            }

            // Given needRefreshMask, this branch is reached only for UndoRedo, which refreshes the
            // color-grade viewer instead of the mask.
            if (!needRefreshMask && changeType != DocumentChangeType.ClipInfo && changeType != DocumentChangeType.DirtyState)
            {
                RefreshColorGradeViewer();
            }
            
        }

        /// <summary>
        /// Clears the title monitor by opening the player with uint.MaxValue as the document id,
        /// null objects and the full time range. It keeps the title editor type and does nothing
        /// unless the preview, tab and title editor models all exist.
        /// </summary>
        void CloseTitlePlayer()
        {
            if (_timelinePreviewModel != null && _movieEditorTabModel != null && _movieEditorTabModel.TitleEditorModel != null)
            {
                _timelinePreviewModel.OpenPlayer(
                                        uint.MaxValue,
                                        null,
                                        null,
                                        null,
                                        SoloContextMode.All,
                                        IMGMode.OpenGLMode,
                                        _movieEditorTabModel.TitleEditorModel.TitleEditorType, //disable stil title monitor
                                        (MTime)0.0,
                                        MTime.PInfinity,
                                        false);
            }
        }

        // Preview Content
        private void RefreshPreviewContent(bool isForceOpen = false)
        {
            // The path preview is always refreshed. If RefreshTitle reports a selected title clip,
            // the image-crop refresh is skipped. isForceOpen is passed to the title and crop
            // refreshes only.
            RefreshPath();
            if(RefreshTitle(isForceOpen))
                return;
            RefreshImgCrop(isForceOpen);
        }

        /// <summary>
        /// Walks tracks and then clips in index order, calling the handler for each selected clip.
        /// It stops at the first clip for which the handler returns true. Returns false for a null
        /// handler or when no clip is accepted. The sequence comes from _document through
        /// GetSequence, not from the Sequence property.
        /// </summary>
        private bool EnumSelectClip(SelectClipHandler handler)
        {
            if (handler == null)
                return false;
            
            ISequence sequence = GetSequence(_document);
            uint trackCount = sequence.GetTrackCount();
            for (uint trackIndex = 0; trackIndex < trackCount; ++trackIndex)
            {
                ITrack track = sequence.GetTrack(trackIndex);
                uint clipCount = track.GetClipCount();
                for (uint clipIndex = 0; clipIndex < clipCount; ++clipIndex)
                {
                    if (sequence.GetTrack(trackIndex).IsSelected(clipIndex) && handler(sequence, track, track.GetClip(clipIndex), trackIndex, clipIndex))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Shows a path preview only when exactly one clip is selected and the path editor is
        /// visible. The first selected clip with a path effect is previewed at the scrubber time,
        /// or at 0 without a TimelineModel. In every other case the preview is cleared.
        /// </summary>
        private bool RefreshPath(bool isForceOpen = false)
        {
            if (_pathPreviewModel == null)
            {
                return false;
            }

            if (Document == null || Sequence == null || SelectedClipList == null ||
                SelectedClipList.Count != 1 || _timelineMediaEditorModel == null || !_timelineMediaEditorModel.PathEditorModel.IsPathEditorVisible)
            {
                _pathPreviewModel.TryEditAndPreviewPath(null, ID.InvalidId, (MTime)0.0);
                return false;
            }

            if (EnumSelectClip((ISequence seq, ITrack track, IBaseClip clip, uint trackIndex, uint clipIndex) =>
            {
                ID clipPathEffectID = SequenceHelper.GetClipPathEffectID(seq, track, clip, trackIndex, clipIndex);
                if (clipPathEffectID != ID.InvalidId)
                {
                    _pathPreviewModel.TryEditAndPreviewPath(_document, clipPathEffectID, (MTime)(TimelineModel != null ? TimelineModel.ScrubberTime : 0.0));
                    return true;
                }

                return false;
            }))
            {
                return true;
            }

            _pathPreviewModel.TryEditAndPreviewPath(null, ID.InvalidId, (MTime)0.0);
            return false;
        }

        private bool RefreshImgCrop(bool isForceOpen = false)
        {
            // The current correction type falls back to None when there is no media editor model.
            TimelineMediaEditorModel.CorrectionsType corr = (null != _timelineMediaEditorModel) ? _timelineMediaEditorModel.CurEditCorrections : TimelineMediaEditorModel.CorrectionsType.None; 
            // Crop editing needs a document, a sequence, the media editor model, a Video
            // Adjustments or Crop correction, Property as the current edit effect, and either the
            // Editor tab or a floating editor. Otherwise the crop editor is closed.
            if (Document == null || Sequence == null || _timelineMediaEditorModel == null 
                || ((corr != TimelineMediaEditorModel.CorrectionsType.Adjustments_Video 
                    && corr != TimelineMediaEditorModel.CorrectionsType.Crop) 
                || ((_timelineMediaEditorModel.CurEditEffect != TimelineMediaEditorModel.CurEditEffectType.Property) 
                || ((_movieEditorTabModel.CurTab != CurTabType.Editor) 
                    && !IsEditorFloat))))
            {
                _timelinePreviewModel.EditImgCrop(null);
                return false;
            }

            IAssetTypeRegistry reg = PublicInterface.Get<IAssetTypeRegistry>();
            if (EnumSelectClip((ISequence seq, ITrack track, IBaseClip clip, uint trackIndex, uint clipIndex) =>
            {
                IDbObject dbObj = SequenceHelper.GetClipDbObject(clip);
                // Only clips whose database asset type is Picture or Video qualify.
                if (dbObj != null && (dbObj.Record.AssetType == reg.GetTypeIdByName("Picture") || dbObj.Record.AssetType == reg.GetTypeIdByName("Video")))
                {
                    OpenImgCropParameter param = new OpenImgCropParameter();
                    param.Clip = clip;
                    // Video Adjustments opens color-balance editing. Crop opens image-crop
                    // editing.
                    switch (corr)
                    {
                        case TimelineMediaEditorModel.CorrectionsType.Adjustments_Video:
                            param.Type = ImgCorrectionEditType.ColorBalance;
                            break;
                        case TimelineMediaEditorModel.CorrectionsType.Crop:
                            param.Type = ImgCorrectionEditType.ImgCrop;
                            break;
                    }

                    // On success, the crop model's property bag is copied back to the media
                    // editor. A matching clip still returns true when opening fails.
                    if (_timelinePreviewModel.EditImgCrop(param))
                    {
                        _timelineMediaEditorModel.ValuePropertyBagParameter = _timelinePreviewModel.ImgCropModel.ValuePropertyBagParameter;
                    }
                    
                    return true;
                }
                return false;
            }))
            {
                return true;
            }

            _timelinePreviewModel.EditImgCrop(null);
            return false;
        }

        private bool RefreshTitle(bool isForceOpen = false)
        {
            // Because && binds tighter than ||, the title monitor closes when Document or Sequence
            // is null, or when the Title tab is not current and the title editor is not floating.
            if (Document == null || Sequence == null || (_movieEditorTabModel.CurTab != CurTabType.Title) && !IsTitleFloat)
            {
                _movieEditorTabModel.TitleEditorModel.IsMonitorClose = false;
                CloseTitlePlayer();
                return false;
            }

            if (EnumSelectClip((ISequence seq, ITrack track, IBaseClip clip, uint trackIndex, uint clipIndex) =>
            {
                // Check if it is a title
                if (SequenceHelper.Is2DTitle(clip))
                {
                    // The SafeTitleEditor, TextEditor and EmptyHWPlayer types use PrimaryVideo
                    // mode. Every other title editor type uses OpenGL mode.
                    IMGMode mode = IMGMode.OpenGLMode;
                    if(_movieEditorTabModel.TitleEditorModel.TitleEditorType == TitleEditorType.SafeTitleEditor
                        || _movieEditorTabModel.TitleEditorModel.TitleEditorType == TitleEditorType.TextEditor
                        || _movieEditorTabModel.TitleEditorModel.TitleEditorType == TitleEditorType.EmptyHWPlayer)
                    {
                        mode = IMGMode.PrimaryVideo;
                    }
                
                    SourceCategories trackCategories = seq.GetTrackSourceCategories(trackIndex);
                
                    // Titles are previewed only on Video or VideoAudio tracks. On any other track
                    // the monitor is marked closed and the player cleared.
                    bool isValidTrackForTitle = ((trackCategories == SourceCategories.Video) ||
                                                        (trackCategories == SourceCategories.VideoAudio)) ? true : false;

                    if (!isValidTrackForTitle)
                    {
                        _movieEditorTabModel.TitleEditorModel.IsMonitorClose = true;
                        CloseTitlePlayer();
                    }
                    else
                    {
                        _movieEditorTabModel.TitleEditorModel.IsMonitorClose = false;
                        // Opens the player on the title clip over the range from 0 to the
                        // sequence's clip duration.
                        _timelinePreviewModel.OpenPlayer(
                                                Document.DocumentId,
                                                clip.ObjectId,
                                                seq.ObjectId,
                                                clip.ObjectId,
                                                SoloContextMode.All,
                                                mode,
                                                _movieEditorTabModel.TitleEditorModel.TitleEditorType,
                                                (MTime)0.0,
                                                seq.ClipDuration,
                                                isForceOpen);
                    }
                    // Returning true for any 2D title, even on an unsuitable track, ends the
                    // search and makes RefreshPreviewContent skip the crop refresh.
                    return true;
                }
                
                return false;
            }))
            {
                return true;
            }

            _movieEditorTabModel.TitleEditorModel.IsMonitorClose = false;
            CloseTitlePlayer();
            return false;
        }

        /// <summary>
        /// Returns the indices of clips whose inclusive [start, end] range contains the time, with
        /// argument 0 giving the start and 1 the end. A missing sequence or an out-of-range track
        /// gives an empty list.
        /// </summary>
        private IList<uint> GetClip(uint TrackIndex, MTime time)
        {
            List<uint> result = new List<uint>();
	        
            if (Sequence == null || TrackIndex >= Sequence.GetTrackCount())
    		    return result;

	        ITrack track = Sequence.GetTrack(TrackIndex);
	        uint clipCount =	track.GetClipCount();

	        for (uint i = 0; i < clipCount; i++)
	        {
		        MTime start = (MTime)track.GetClipTime(i, 0);
		        MTime end = (MTime)track.GetClipTime(i, 1);

		        // Scanning stops at the first clip starting after the time, which relies on clips
		        // being ordered by start. For example, with clips [0,5], [5,10] and [12,20] at
		        // time 5, the result is indices 0 and 1, and the loop stops at index 2.
		        if (start > time)
			        return result;

		        if (start <= time && time <= end)
		        {
			        result.Add(i);
		        }
	        }
	        return result;
        }

        /// <summary>
        /// Builds the picture-in-picture list for selected clips under the scrubber when a PiP edit
        /// mode is active, then raises PipEdit. An empty list is raised when nothing matches. If
        /// there is no document or sequence, no event is raised at all.
        /// </summary>
        private void RefreshPipItems()
        {
            List<PipInfo> infos = new List<PipInfo>();
            
            if (Document == null || Sequence == null)
            {
                return;
            }

            bool isInSplitScreenProject = false;
            IDbObject obj = SequenceHelper.GetClipDbObject(Sequence.As<IBaseClip>());
            IAssetTypeRegistry reg = PublicInterface.Get<IAssetTypeRegistry>();
            // The split-screen flag is set when the sequence's database object has the montage
            // template asset type, and it is copied onto every PipInfo.
            if (obj != null && obj.Record.AssetType == reg.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName))
            {
                isInSplitScreenProject = true;
            }
            
            if (TimelineModel.PipEditMode != PipEditMode.None)
            {           
                for (uint trackIndex = 0; trackIndex < Sequence.GetTrackCount(); ++trackIndex)
                {
                    IList<uint> clips = GetClip(trackIndex, (MTime)TimelineModel.ScrubberTime);
                    foreach (var clipIndex in clips)
                    {
                        if (Sequence.GetTrack(trackIndex).IsSelected(clipIndex))
                        {
                            bool hasPip = false;

                            // Only clips that are not an IEffectSource are inspected through their
                            // clip effects.
                            IEffectSource clip = Sequence.GetTrack(trackIndex).GetClip(clipIndex).As<IEffectSource>();
                            if (clip == null)
                            {
                                IEffectCollection clipEffects = Sequence.GetTrack(trackIndex).GetClipEffects(clipIndex);
                                if (clipEffects != null)
                                {
                                    foreach (IEffect effect in clipEffects)
                                    {
                                        IOperatorProperty prop = effect.GetProperty(effect.Categories);
                                        if (prop != null)
                                        {
                                            // The first effect whose operator id equals this fixed
                                            // Guid marks the clip as having PiP.
                                            if (prop.ID.Operator == new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"))
                                            {
                                                hasPip = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (hasPip)
                                    {
                                        // Each entry carries the scrubber time converted to the
                                        // clip's local time, together with the current edit mode.
                                        PipInfo info = new PipInfo(trackIndex, clipIndex, (double)SequenceHelper.TimelineTimeToClipTime((MTime)TimelineModel.ScrubberTime,
                                                        Sequence.GetTrack(trackIndex), clipIndex), TimelineModel.PipEditMode);
                                        info.IsInSplitScreenProject = isInSplitScreenProject;
                                        infos.Add(info);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (PipEdit != null)
            {
                PipEdit(infos);
            }
        }

        #region pivot point

        /// <summary>
        /// Raises PivotPointEdit when it has subscribers.
        /// </summary>
        public void RefreshPivotPoint()
        {
            if (PivotPointEdit != null)
                PivotPointEdit();
        }
        #endregion // pivot point

        private void RefreshUsedMedia()
        {
            // Records the tick count of this refresh. It then passes the document's used media, or
            // null without a document, to the library model.
            _usedMediaTimestamp = Environment.TickCount;

            _usedMediaContainer = (Document != null) ? Document.GetUsedMedia() : null;
            if (BrowserModel != null && BrowserModel.LibraryModel != null)
                BrowserModel.LibraryModel.RefreshUsedMedia(_usedMediaContainer);
        }

        #region customer sequence

        /// <summary>
        /// Defines the custom sequence id
        /// </summary>
        /// <param name="sequenceId">The sequence identified</param>
        protected void DefineCustomSequenceId(ID sequenceId)
        {
            // The stored id is consulted by GetCustomSequenceId only while _currentData is null.
            _customSequenceId = sequenceId;
        }

        /// <summary>
        /// Gets custom sequence id
        /// </summary>
        /// <returns>The sequence id</returns>
        protected ID GetCustomSequenceId()
        {
            // The target of the current nested data takes precedence over the stored custom id.
            if (_currentData != null)
            {
                return _currentData.TargetID;
            }
            return _customSequenceId;
        }

        /// <summary>
        /// Gets sequence from document using id
        /// </summary>
        /// <param name="document">The IDocument open in braveren studio</param>
        /// <returns>The ISequence</returns>
        protected virtual ISequence GetSequence(IDocument document)
        {
            if (document == null)
            {
                return null;
            }

            // A non-null custom id selects that object. Otherwise the document's root object is
            // used. Either one is cast to ISequence.
            ID customSequenceId = GetCustomSequenceId();
            if (customSequenceId != null)
            {
                return document.GetObject(customSequenceId).As<ISequence>();
            }

            return document.GetObject(document.RootObjectId).As<ISequence>();
        }

        /// <summary>
        /// Gets/sets the ISequence
        /// </summary>
        public ISequence Sequence
        {
            get
            {
                return _sequence;
            }
            private set
            {
                // After the field changes, the panorama viewer is rechecked and then
                // SwitchSequence runs. Only this class can set the sequence.
                _sequence = value;
                OnCheckPanoramaViewer();

                SwitchSequence();
            }
        }

        public override Braveren.AppFramework.ICommandSequence CommandSequence
        {
            get
            {
                return base.CommandSequence;
            }
            set
            {
                // The command sequence is also forwarded to each of the tab, seamless-transition
                // and preview models that exist, so their commands share it.
                base.CommandSequence = value;
                if (_movieEditorTabModel != null)
                {
                    _movieEditorTabModel.CommandSequence = value;
                }
                if (_seamlessTransitionModel != null)
                {
                    _seamlessTransitionModel.CommandSequence = value;
                }
                if (_timelinePreviewModel != null)
                {
                    _timelinePreviewModel.CommandSequence = value;
                }
            }
        }
        #endregion

        #endregion

        #endregion
    }
}
