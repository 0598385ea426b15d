/*
 * Opens library assets (titles, title projects, pictures, audio and video) from a browser into a
 * new source-sequence document inside the movie editor, and manages which sub-project document is
 * shown and how edited sources are saved. OpenLibraryEditor sorts a record by its registry asset
 * type and reuses an already open record through IsRecordOpened. Otherwise it creates a document
 * through IDocumentManager, attaches it with SetDocumentNotClose and restores stored marks.
 * Per-record mark in/out values persist in settings under the MediaEditor section as a dictionary
 * plus an insertion-order list capped at 1000 entries; SetMarkInOut reads them and
 * UpdatePreviewClipSettings writes them. Closing walks the sub-project tree, saving titles through
 * the title editor and media through variations before each document is closed, while tab button
 * states follow the current record's type.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;

namespace MovieEditorNS
{
    public partial class MovieEditorModel : Braveren.RenroTia.ElromexTools.EditorModel, IMovieEditorModel, IPublicInterface, INestedObjectEditorHost, IFeatureService, IExporting, IStuffInsert, ITitleInsert
    {
        static string InsertClipHint = "UseSourceMarkInMarkOut";
        /// <summary>
        /// Static, so one dictionary is shared by every instance of this editor model.
        /// </summary>
        static Dictionary<ID, bool> SequenceChanged = new Dictionary<ID, bool>();

        /// <summary>
        /// Only acts when a different item is passed, so re-selecting the current item neither
        /// refreshes the tab nor raises a notification. RefreshTab works from _currentData, not
        /// from the item passed here.
        /// </summary>
        private void SetSelectedProject(SubProjectStruct item)
        {
            if (_selectedProject != item)
            {
                _selectedProject = item;
                RefreshTab();
                OnPropertyChanged("SelectedProject");
            }
        }

        /// <summary>
        /// Returns false when nothing was executed; only the first executed object is opened and
        /// any others are ignored.
        /// </summary>
        private bool TryOpenLibraryEditor(BrowserItemExecuteEventArgs e)
        {
            IList<IDbObject> objs = e.ExecutedDbObjects;
            return (objs != null && objs.Count > 0 && OpenLibraryEditor(objs[0]));
        }

        /// <summary>
        /// Returns true when the record ends up shown, either because it was already open or
        /// because a new document was created for it. Returns false for a null record, a type that
        /// is neither title nor media, a missing document manager, or a document whose root is not
        /// a sequence.
        /// </summary>
        private bool OpenLibraryEditor(IDbObject dbObject)
        {
            if (dbObject == null || dbObject.Record == null)
            {
                return false;
            }

            DbRecord record = dbObject.Record;
            uint assetType = record.AssetType;
            IAssetTypeRegistry assetTypeReg = PublicInterface.Get<IAssetTypeRegistry>();
            CurTabType openTab = CurTabType.None;
            // If the record is not a file record or the conversion returns null, the title project
            // record is kept; IsTitleType also accepts TitleProject, so it still opens on the
            // Title tab.
            if (IsTitleProjectType(assetType))//the title project record is converted to a title record in that case
            {
                DbFileRecord fileRecord = record as DbFileRecord;
                if (fileRecord != null)
                {
                    IDbObject titleRecord = _movieEditorTabModel.TitleEditorModel.ConvertTitleProject(fileRecord.FullPath);
                    if (titleRecord != null)
                    {
                        record = titleRecord.Record;
                    }
                }
            }
            // Re-read because the record may have been replaced by the converted title record
            // above.
            assetType = record.AssetType;
            if (IsTitleType(assetType))
            {
                openTab = CurTabType.Title;
            }
            else if (IsMediaType(assetType))
            {
                openTab = CurTabType.Editor;
            }

            if (openTab == CurTabType.None)
            {
                return false;
            }

            // Checked after the conversion, so the converted title's Guid is the one compared. A
            // match also selects that project as a side effect of IsRecordOpened.
            if (IsRecordOpened(record.Guid))
            {
                return true;
            }

            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
            if (docMgr != null)
            {
                // Source documents get a fixed stereo format at 44100 samples per second on
                // channels 0 and 1.
                AudioFormat audioFormat = new AudioFormat
                {
                    AudioType = AudioType.Stereo,
                    Channels = Routings.Channel0 | Routings.Channel1,
                    SamplesPerSecond = 44100u
                };
                bool isMultiTrack = IsFeatureEnabled[PixieFeatureenum.SF_Multitrack.ToString()];
                IProjectSettingsInspectorControlPanelModel psModel = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
                // The selected preset number is used directly as an index into
                // VideoFormatPresets.Presets, so it must be a valid index.
                int presetNumber = psModel.SelectedPresetNumber;
                VideoFormat videoFormat = VideoFormatPresets.Presets[presetNumber].VideoSourceInfo.VideoFormat;
                string displayName = record.DisplayName;
                // GetRecordDuration supplies project defaults for titles and pictures that have no
                // duration of their own.
                RecordInsertInfo recInsertInfo = new RecordInsertInfo(record.Guid, MTime.Unassigned, GetRecordDuration(record));
                string filePath = GetAutoNamedFilePath();

                uint docId = docMgr.NewSourceSequenceDocument(1, videoFormat, audioFormat, filePath, displayName
                    , recInsertInfo, isMultiTrack);
                IDocument doc = docMgr.GetDocument(docId);
                if (doc != null)
                {
                    ISequence sequence = doc.GetObject(doc.RootObjectId).As<ISequence>();
                    if (sequence != null)
                    {
                        // Makes the new document current without closing the previously shown one,
                        // which stays available as another sub-project.
                        SetDocumentNotClose(doc);
                        Guid id = Guid.NewGuid();
                        RefreshCurrentData(sequence.ObjectId, id, record, true);
                        // Restores any marks saved for this record once the new document has been
                        // attached.
                        SetMarkInOut(record.Guid);
                        // Exactly one of the editor and title buttons is enabled, matching the
                        // chosen tab; the mask button is always disabled while a library item is
                        // open.
                        if (openTab == CurTabType.Editor)
                        {
                            _movieEditorTabModel.IsEditorButtonEnable = true;
                            _movieEditorTabModel.IsMaskButtonEnable = false;
                            _movieEditorTabModel.IsTitleButtonEnable = false;
                        }
                        else if (openTab == CurTabType.Title)
                        {
                            _movieEditorTabModel.IsEditorButtonEnable = false;
                            _movieEditorTabModel.IsMaskButtonEnable = false;
                            _movieEditorTabModel.IsTitleButtonEnable = true;
                        }
                        _movieEditorTabModel.CurTab = openTab;

                        // The player bar switches to source mode for the opened item.
                        ViewerMode = PlayerBarViewModes.Source;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Swaps the current document and moves the Changed subscription, so only the current
        /// document reports to OnDocumentChanged. The previous document is not closed here, unlike
        /// RefreshDocument with needClose. Passing the current document does nothing; passing null
        /// unsubscribes and leaves _document null.
        /// </summary>
        private void SetDocumentNotClose(IDocument doc)
        {
            if (_document != doc)
            {
                if (_document != null)
                {
                    _document.Changed -= OnDocumentChanged;
                }
                // Only the assignment is done under _documentCS; the event wiring and refresh
                // calls run outside the lock.
                lock (_documentCS)
                {
                    _document = doc;
                }
                if (_document != null)
                {
                    _document.Changed += OnDocumentChanged;
                }
                SwitchDocument();
                NotifyDirtyStateChanged();
                OnPropertyChanged("IsReadOnly");
            }
        }

        /// <summary>
        /// Applies the mark in and mark out stored for the record, each independently, skipping NaN
        /// or infinite values. For example, MarkIn 2.5 with MarkOut NaN sets only the mark in and
        /// then pushes it to the sequence. SetMarkInOutToSequence runs only if at least one mark
        /// was applied.
        /// </summary>
        private void SetMarkInOut(Guid guid)
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings == null) return;
            Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo> previewClipHistoryDict =
                new Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo>();
            // When nothing is stored yet, an empty dictionary comes back as the default.
            previewClipHistoryDict = settings.ReadObjectBin<Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo>>("MediaEditor", "PreviewClipHistoryD", new Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo>());
            if (previewClipHistoryDict.ContainsKey(guid))
            {
                double MarkIn = previewClipHistoryDict[guid].MarkIn;
                double MarkOut = previewClipHistoryDict[guid].MarkOut;
                bool hasSet = false;
                if (!double.IsNaN(MarkIn) && !double.IsInfinity(MarkIn))
                {
                    _timelineModel.SetMarkIn(MarkIn);
                    hasSet = true;
                }
                if (!double.IsNaN(MarkOut) && !double.IsInfinity(MarkOut))
                {
                    _timelineModel.SetMarkOut(MarkOut);
                    hasSet = true;
                }
                if (hasSet)
                {
                    _timelineModel.SetMarkInOutToSequence(false);
                }
            }
        }

        private void SaveVariation(SubProjectData data)
        {
            // The default document and record-less data are never saved as variations.
            if (data.DocID == _defaultDocData.DocID || data.Record == null)
            {
                return;
            }
            Guid newGuidID = Guid.Empty;
            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
            if (docMgr != null)
            {
                docMgr.SaveVariation(data.DocID, data.Record.Guid, out newGuidID);
            }
            // The clip settings are stored under the original record GUID, because SaveVariation
            // keeps the same record. The timeline holds the marks of the shown document only.
            if (Document != null && data.DocID == Document.DocumentId)
            {
                UpdatePreviewClipSettings(data.Record.Guid);
            }
        }


        /// <summary>
        /// Save New Variation
        /// </summary>
        private void SaveNewVariation(SubProjectData data, bool addToProject = false, string displayName = null)
        {
            // Same guard as SaveVariation: the default document and data without a record are
            // skipped.
            if (data.DocID == _defaultDocData.DocID || data.Record == null)
            {
                return;
            }
            Guid newGuidID = Guid.Empty;
            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
            if (docMgr != null)
            {
                // displayName may be null and is passed through as given.
                docMgr.SaveNewVariation(data.DocID, data.Record.Guid, out newGuidID,displayName, addToProject);
            }
            if (addToProject)
            {
                // Only when the library was opened from a bin or collection does the new variation
                // get tagged and get its marks stored; in any other case nothing further happens.
                if (SelectedProject.OpenLibraryBrowserType == BrowserType.Bin || SelectedProject.OpenLibraryBrowserType == BrowserType.Collection)
                {
                    IAssetDbQuery qry = PublicInterface.Get<IAssetDbQuery>();
                    IDbObject dbObject = qry.GetDbObject(newGuidID);
                    // If no document manager was found, newGuidID is still Guid.Empty and the
                    // lookup decides whether to continue.
                    if (dbObject == null) return;
                    // Stores the current marks under the new record's Guid so reopening the
                    // variation restores them.
                    UpdatePreviewClipSettings(newGuidID);
                    // add the record to special bin or collection
                    IAssetDbRecordAddTagsCmd cmd = CreateCommand<IAssetDbRecordAddTagsCmd>();
                    cmd.Tags = new List<string>() { SelectedProject.OpenLibraryGroupName };
                    // The tag class follows the browser type: ProjectBin for a bin, Collection
                    // otherwise.
                    cmd.SysTagClassId = SelectedProject.OpenLibraryBrowserType == BrowserType.Bin ? SystemTagsClass.ProjectBin : SystemTagsClass.Collection;
                    cmd.Records.Add(dbObject.Record);
                    // Runs through CommandSequence rather than executing the command directly.
                    CommandSequence.Execute(cmd);
                }
            }
        }

        private bool CheckSubProjectHasChanged(uint InitDocumentVersion, uint DocumentID)
        {
            // UInt32.MaxValue stands for having no starting version, and such a sub-project is
            // treated as unchanged; a missing manager or document also gives false.
            if (InitDocumentVersion == UInt32.MaxValue) return false;
            IDocumentManager dm = PublicInterface.Get<IDocumentManager>();
            if (dm != null)
            {
                IDocument doc = dm.GetDocument(DocumentID);
                if (doc != null)
                {
                    return (doc.IsChangedFromVersion(InitDocumentVersion));
                }
            }

            return false;
        }

        #region misc
        /// <summary>
        /// The outputs default to saving without asking, so a null record, a non-media record or
        /// missing settings leave save true. Unchanged media clears all flags.
        /// </summary>
        private void AskMediaToSave(SubProjectStruct project, out bool cancel, out bool save, out bool saveAs, out string saveAsName)
        {
            cancel = false;
            save = true;
            saveAs = false;
            saveAsName = null;

            if (project.Data.Record != null && IsMediaType(project.Data.Record.AssetType))
            {
                if (!CheckSubProjectHasChanged(project.Data.InitDocumentVersion, project.Data.DocID))
                {
                    cancel = false;
                    save = false;
                    saveAs = false;
                    saveAsName = null;
                    return;
                }
                ISettings settings = PublicInterface.Get<ISettings>();
                if (settings == null) return;
                // SaveAskAgain holds 0 to show the dialog, 1 to save silently and 2 to save-as
                // silently; any other value gives neither save nor save-as.
                int _askAgain = settings.ReadSettingInt("SourceCorrections", "SaveAskAgain", 0);
                if (_askAgain == 0)
                {
                    saveAsName = createSaveAsName(project);

                    SaveDialogNS.SaveDialog sd = new SaveDialogNS.SaveDialog(true, project.Name, false, true, saveAsName, false);
                    sd.ShowDialog();
                    cancel = sd.WasCanceled;
                    save = sd.DoSave;
                    saveAs = sd.DoSaveAs;
                    saveAsName = sd.SaveName;

                    // The choice is remembered only when the user picked save or save-as without
                    // cancelling, and save-as (2) takes priority over save (1).
                    if (sd.NoAskAgain && (save || saveAs) && !cancel)
                    {
                        settings.WriteSettingInt("SourceCorrections", "SaveAskAgain", saveAs ? 2 : (save ? 1 : 0));
                    }
                }
                else
                {
                    // A remembered save-as returns a null name, so the caller must supply one.
                    cancel = false;
                    save = (_askAgain == 1);
                    saveAs = (_askAgain == 2);
                    saveAsName = null;
                }
            }
        }

        /// <summary>
        /// Returns false without changes when both sides share a document id. Closes the source
        /// document only when needClose is set, then attaches the target and reloads _sequence from
        /// it.
        /// </summary>
        private bool RefreshDocument(SubProjectData to, SubProjectData from, bool needClose)
        {
            if (from.DocID == to.DocID)
                return false;

            IDocumentManager dm = PublicInterface.Get<IDocumentManager>();
            if (dm != null)
            {
                if (needClose)
                    dm.CloseDocument(from.DocID);
                IDocument doc = dm.GetDocument(to.DocID);
                SetDocumentNotClose(doc);
                _sequence = Braveren.RenroTia.EditorComponents.MovieEditorComponents.SequenceHelper.GetSequence(doc);
                return true;

            }

            return false;
        }

        /// <summary>
        /// Linear search of _projects by record Guid; the first match wins. It also brings a match
        /// to the front: the already selected project only gets RefreshTab, because assigning it
        /// again to SelectedProject would do nothing.
        /// </summary>
        private bool IsRecordOpened(Guid recordID)
        {

            foreach (var item in _projects)
            {
                if ((item != null) && (item.Data != null) && (item.Data.Record != null) && (item.Data.Record.Guid == recordID))
                {
                    if (SelectedProject == item)
                    {
                        RefreshTab();
                    }
                    else
                    {
                        SelectedProject = item;
                    }
                    return true;
                }
            }

            return false;
        }

        private bool OnTryOpenLibraryEditor(IDbObject dbObject)
        {
            return OpenLibraryEditor(dbObject);
        }

        /// <summary>
        /// True only while the main movie (the default document data) is shown; library source
        /// documents disable the timeline.
        /// </summary>
        public bool IsTimelineEnabled
        {
            get
            {
                if (IsDefaultDocData) { return true; }
                return _currentData.DocID == _defaultDocData.DocID;
            }
        }

        /// <summary>
        /// Visible only for a picture opened as a source document, and not while the media editor
        /// is in Effect editing mode.
        /// </summary>
        public bool IsRotateButtonVis
        {
            get
            {
                bool isPicture = false;
                if (_currentData != null && _currentData.Record != null)
                {
                    var assetTypeReg = PublicInterface.Get<IAssetTypeRegistry>();
                    if (assetTypeReg != null)
                    {
                        isPicture = _currentData.Record.AssetType == assetTypeReg.GetTypeIdByName("Picture");
                    }
                }

                return isPicture && !IsTimelineEnabled && !(TimelineMediaEditorModel.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.Effect);
            }
        }

        /// <summary>
        /// Pushes both derived values into the sub-models before raising the notifications, so
        /// bound views read state that is already in place.
        /// </summary>
        private void SetTimelineEnableState()
        {
            if (_timelineModel != null)
            {
                _timelineModel.SetTimelineEnabled(IsTimelineEnabled);
            }
            if (_timelineMediaEditorModel != null)
            {
                _timelineMediaEditorModel.IsCanRotate = IsRotateButtonVis;
            }
            OnPropertyChanged("IsTimelineEnabled");
            OnPropertyChanged("IsRotateButtonVis");
        }

        private void RefreshEditorHintText()
        {
            if (_timelineModel != null)
            {
                _timelineModel.RefreshEditorHintText();
            }
        }
        /// <summary>
        /// Stores the current marks for a record. A NaN mark in becomes 0 and a NaN mark out
        /// becomes the preview duration in seconds; Position is always saved as 0.
        /// </summary>
        private void UpdatePreviewClipSettings(Guid guid)
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings == null) return;
            Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo> previewClipHistoryDict =
                new Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo>();
            Collection<Guid> previewClipHistoryList = new Collection<Guid>();
            previewClipHistoryDict = settings.ReadObjectBin<Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo>>("MediaEditor", "PreviewClipHistoryD", new Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo>());
            previewClipHistoryList = settings.ReadObjectBin<Collection<Guid>>("MediaEditor", "PreviewClipHistoryL", new Collection<Guid>());

            PreviewMediaPlayerModel.PreviewClipSettingsInfo previewSettings = new PreviewMediaPlayerModel.PreviewClipSettingsInfo();
            MTime MarkInTime = double.IsNaN(_timelineModel.MarkIn) ? 0 : _timelineModel.MarkIn;
            MTime MarkOutTime = double.IsNaN(_timelineModel.MarkOut) ? _timelinePreviewModel.Duration.Seconds : _timelineModel.MarkOut;
            previewSettings.MarkIn = MarkInTime;
            previewSettings.MarkOut = MarkOutTime;
            previewSettings.SourceCategory = _timelinePreviewModel.SourceCategoryMode;
            previewSettings.Position = 0;

            // Marks spanning the whole clip, with mark in at 0 or unset and mark out at the
            // duration or unset, count as no trim: only the dictionary entry is dropped, the order
            // list is left as is, and the mark indicators on both preview transports are cleared.
            if ((_timelineModel.MarkIn == 0 || double.IsNaN(_timelineModel.MarkIn))
                && ((MTime)_timelineModel.MarkOut == _timelinePreviewModel.Duration || double.IsNaN(_timelineModel.MarkOut)))
            {
                previewClipHistoryDict.Remove(guid);
                _activeTimelinePreviewModel.M_Transport.MarkOutState = false;
                _activeTimelinePreviewModel.M_Transport.MarkInState = false;
                _timelinePreviewModel.M_Transport.MarkOutState = false;
                _timelinePreviewModel.M_Transport.MarkInState = false;
            }
            else
            {
                // Updating an existing entry keeps its place in the order list, so it does not
                // become newer for eviction.
                if (previewClipHistoryDict.ContainsKey(guid))
                {
                    previewClipHistoryDict[guid] = previewSettings;
                }
                else
                {
                    previewClipHistoryDict.Add(guid, previewSettings);
                    previewClipHistoryList.Add(guid);
                    // The history holds at most 1000 records: adding the 1001st evicts the oldest
                    // Guid from both the list and the dictionary.
                    while (previewClipHistoryList.Count > 1000)
                    {
                        previewClipHistoryDict.Remove(previewClipHistoryList[0]);
                        previewClipHistoryList.RemoveAt(0);
                    }
                }
            }
            // Both collections are written back on every call, even when unchanged.
            settings.WriteObjectBin("MediaEditor", "PreviewClipHistoryD", previewClipHistoryDict);
            settings.WriteObjectBin("MediaEditor", "PreviewClipHistoryL", previewClipHistoryList);
        }

        /// <summary>
        /// With checkDirty false the save-as always runs; otherwise it runs only when the title
        /// editor is dirty. needAsk is passed straight to DoSaveAs.
        /// </summary>
        private void SaveTitleAs(bool needAsk = true, bool checkDirty = true)
        {
            if (_movieEditorTabModel != null && _movieEditorTabModel.TitleEditorModel != null)
            {
                if (!checkDirty)
                {
                    _movieEditorTabModel.TitleEditorModel.DoSaveAs(needAsk);
                    return;
                }

                if (_movieEditorTabModel.TitleEditorModel.Dirty)
                {
                    _movieEditorTabModel.TitleEditorModel.DoSaveAs(needAsk);
                }
            }
        }

        /// <summary>
        /// Derives tab and button states from the current record's type. Titles hide the create
        /// button and refresh the preview; records of other types set CurTab to None and leave the
        /// button states as they were.
        /// </summary>
        private void RefreshTab()
        {
            if (_currentData.Record != null)
            {
                IAssetTypeRegistry assetTypeReg = PublicInterface.Get<IAssetTypeRegistry>();
                CurTabType openTab = CurTabType.None;
                uint assetType = _currentData.Record.AssetType;
                if (IsTitleType(assetType))
                {
                    openTab = CurTabType.Title;
                    _movieEditorTabModel.IsEditorButtonEnable = false;
                    _movieEditorTabModel.IsMaskButtonEnable = false;
                    _movieEditorTabModel.IsTitleButtonEnable = true;
                    _movieEditorTabModel.TitleEditorModel.IsCreateButtonVisible = false;
                    RefreshPreviewContent(false);
                }
                else if (IsMediaType(assetType))
                {
                    openTab = CurTabType.Editor;
                    _movieEditorTabModel.IsEditorButtonEnable = true;
                    _movieEditorTabModel.IsMaskButtonEnable = false;
                    _movieEditorTabModel.IsTitleButtonEnable = false;
                }
                _movieEditorTabModel.CurTab = openTab;
            }
            else
            {
                // With no record (the main movie) every tab is available and the tab stays as it
                // was, unless the media source is missing.
                _movieEditorTabModel.IsEditorButtonEnable = true;
                _movieEditorTabModel.IsMaskButtonEnable = true;
                _movieEditorTabModel.IsTitleButtonEnable = true;
                _movieEditorTabModel.TitleEditorModel.IsCreateButtonVisible = true;
                //when source is missing, switch to the new title tab
                if (TimelineMediaEditorModel != null && !TimelineMediaEditorModel.IsSourceExists())
                {
                    _movieEditorTabModel.CurTab = CurTabType.Title;
                }
            }
        }

        /// <summary>
        /// Depth-first: each node is saved and closed before its sub-projects. With exceptSubMoive
        /// set, the first project's data and its whole subtree are skipped, because the method
        /// returns before recursing.
        /// </summary>
        private void CloseAllDocumentsAndSave(SubProjectData data, bool exceptSubMoive = false)
        {
            if (data == null)
            {
                return;
            }

            if (exceptSubMoive && Projects != null && Projects.Count > 0 && Projects[0].Data == data)
            {
                return;
            }

            // UInt32.MaxValue marks data with no open document, which is neither saved nor closed,
            // but its sub-projects are still visited.
            if (data.DocID != UInt32.MaxValue)
            {
                IAssetTypeRegistry assetTypeReg = PublicInterface.Get<IAssetTypeRegistry>();
                // The default document is closed without saving. SaveTitleAs works on the title
                // editor model, not on data, and saves only if that editor is dirty.
                if (data.DocID != _defaultDocData.DocID && data.Record != null)
                {
                    if (IsTitleType(data.Record.AssetType))
                    {
                        SaveTitleAs(false);
                    }
                    else if (IsMediaType(data.Record.AssetType))
                    {
                        SaveVariation(data);
                    }
                }
                CloseDocument(data.DocID);
            }

            foreach (SubProjectData subData in data.SubProjects)
            {
                CloseAllDocumentsAndSave(subData, exceptSubMoive);
            }
        }

        /// <summary>
        /// Type ids are looked up by name in the registry on every call, and the registry is
        /// dereferenced without a null check. Title projects count as titles here.
        /// </summary>
        private bool IsTitleType(uint type)
        {
            IAssetTypeRegistry assetTypeReg = PublicInterface.Get<IAssetTypeRegistry>();
            if (type == assetTypeReg.GetTypeIdByName("Title") || type == assetTypeReg.GetTypeIdByName("TitleProject"))
            {
                return true;
            }
            return false;
        }

        private bool IsTitleProjectType(uint type)
        {
            IAssetTypeRegistry assetTypeReg = PublicInterface.Get<IAssetTypeRegistry>();
            if (type == assetTypeReg.GetTypeIdByName("TitleProject"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Media means picture, audio or video; titles are not media.
        /// </summary>
        private bool IsMediaType(uint type)
        {
            IAssetTypeRegistry assetTypeReg = PublicInterface.Get<IAssetTypeRegistry>();
            if (type == assetTypeReg.GetTypeIdByName("Picture") || type == assetTypeReg.GetTypeIdByName("Audio") || type == assetTypeReg.GetTypeIdByName("Video"))
            {
                return true;
            }
            return false;
        }

        private bool IsPictureType(uint type)
        {
            IAssetTypeRegistry assetTypeReg = PublicInterface.Get<IAssetTypeRegistry>();
            if (type == assetTypeReg.GetTypeIdByName("Picture"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null record gives zero. A known duration is returned as is; a NaN duration becomes the
        /// project's default title or still duration, and any other type returns the NaN unchanged.
        /// </summary>
        private MTime GetRecordDuration(DbRecord record)
        {
            if (record == null) { return new MTime(0.0); }
            if (!Double.IsNaN(record.Duration))
            {
                return record.Duration;
            }
            var psModel = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            if (IsTitleType(record.AssetType))
            {
                return psModel.DefaultTitleDuration;
            }
            else if (IsPictureType(record.AssetType))
            {
                return psModel.DefaultStillsDuration;
            }
            return record.Duration;
        }

        private void SelectSubMovieAndCloseOthers()
        {
            // Acts only when this editor's name matches the translated sub-movie string and more
            // than one project is open. It selects the first project, then saves and closes the
            // others while skipping the first project's subtree.
            if ((Name == StringTranslator.GetString("MNS.SubMovie")) && (Projects != null) && (Projects.Count > 1))
            {
                SelectedProject = Projects[0];
                CloseAllDocumentsAndSave(_rootData, true);
            }
        }

        /// <summary>
        /// Does nothing until the media editor model exists.
        /// </summary>
        public void Rotate(double r)
        {
            if (_timelineMediaEditorModel != null)
            {
                _timelineMediaEditorModel.Rotate(r, false);
            }
        }

        /// <summary>
        /// Resets to the editor tab and, when the media editor model exists, to property editing
        /// rather than effect editing.
        /// </summary>
        public void SetCurrentTabTypeToEditorDefault()
        {
            if (_movieEditorTabModel != null)
            {
                _movieEditorTabModel.CurTab = CurTabType.Editor;
                if (_timelineMediaEditorModel != null)
                {
                    _timelineMediaEditorModel.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.Property;
                }
            }
        }

        #region IFeatureService
        /// <summary>
        /// Explicit interface implementation that exposes the base class feature lookup through
        /// IFeatureService.
        /// </summary>
        IPixieHelper IFeatureService.IsFeatureEnabled
        {
            get { return base.IsFeatureEnabled; }
        }
        #endregion
        #endregion

        public delegate void PipEditEvent(IList<PipInfo> list);
        public delegate void PivotPointEditEvent();

        #region PanoramaInfo
        /// <summary>
        /// Groups a clip's position (track and clip index), the effect property and id, and a time
        /// range, plus an extra Idx value.
        /// </summary>
        private struct PanoramaInfo
        {
            public IBaseClip Clip;
            public uint TrackIndex;
            public uint ClipIndex;
            public IOperatorProperty Property;
            public ID EffectId;
            public MTime StartPos;
            public MTime EndPos;
            public int Idx;

            public PanoramaInfo(IBaseClip clip, uint trackIndex, uint clipIndex, IOperatorProperty property, ID effectId,
                MTime startPos, MTime endPos, int idx)
            {
                Clip = clip;
                TrackIndex = trackIndex;
                ClipIndex = clipIndex;
                Property = property;
                EffectId = effectId;
                StartPos = startPos;
                EndPos = endPos;
                Idx = idx;
            }
        }
        #endregion

        #region PAZInfo
        /// <summary>
        /// Same data as PanoramaInfo without the Idx value.
        /// </summary>
        private struct PAZInfo
        {
            public IBaseClip Clip;
            public uint TrackIndex;
            public uint ClipIndex;
            public IOperatorProperty Property;
            public ID EffectId;
            public MTime StartPos;
            public MTime EndPos;

            public PAZInfo(IBaseClip clip, uint trackIndex, uint clipIndex, IOperatorProperty property, ID effectId,
                MTime startPos, MTime endPos)
            {
                Clip = clip;
                TrackIndex = trackIndex;
                ClipIndex = clipIndex;
                Property = property;
                EffectId = effectId;
                StartPos = startPos;
                EndPos = endPos;
            }
        }
        #endregion

        /// <summary>
        /// Callback signature for choosing a clip, given the sequence, its track and the clip
        /// together with their indices.
        /// </summary>
        private delegate bool SelectClipHandler(ISequence seq, ITrack track, IBaseClip clip, uint trackIndex,
            uint clipIndex);
    }
}
