/*
 * Turns menu and toolbar commands of the movie editor into timeline edits, player seeks, exports
 * and snapshot imports. Most insert paths first point the active preview's seek monitor at the
 * timeline, then build an EditActionParameterClipInsert for the main track at the scrubber time
 * and pass it to TimelineModel. Source-player content reaches the timeline through a DataObject
 * that GetSourcePlayerData fills. ExecuteCreateSnapshot queues snapshot file names and positions
 * in _snapshotDetailsList. CreateSnapshot later renders and imports every queued entry and then
 * empties the queue, with _keepLatestImportCollection carried between those imports.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections;
using System.Windows.Input;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using ICommand = System.Windows.Input.ICommand;
using RD = Braveren.RenroTia.EditorComponents.MovieEditorComponents.RD;



namespace MovieEditorNS
{
    public partial class MovieEditorModel : EditorModel, Braveren.RenroTia.Api.IMovieEditorModel
    {
        #region Properties
        #region 17.4 AdvanceExecute
        /// <summary>
        /// Playback is paused and the preview suspended before the multi-camera handler runs, so
        /// the timeline is not advancing while it changes. The user is asked to confirm only when
        /// the multi-camera sequence is flagged as changed, the project sits in the temp folder, or
        /// the model is dirty. Otherwise the handler runs without a prompt.
        /// </summary>
        private void AdvanceExecute(object parameter)
        {
            if (TimelineModel.TimelinePlayer.State == PlayerStates.Playing)
            {
                TimelineModel.TimelinePlayer.Pause();
            }
            TimelinePreviewModel.Suspend();
            // Looks up the multi-camera sequence object by its fixed id and views it as an
            // ISequence only when the snapshot supports that interface. A missing object leaves
            // masterSequence null.
            IObjectSnapshot masterSequenceObject = Document.GetObject(JalreVia.MultiCameraSequenceObjectId);
            ISequence masterSequence = null;
            if (masterSequenceObject != null && masterSequenceObject.Is<ISequence>())
            {
                masterSequence = masterSequenceObject.As<ISequence>();
            }
            bool SequenceIsChanged = false;
            // SequenceChanged is locked for both the read here and the reset further down. A
            // missing key counts as unchanged, so with no entry the decision rests on
            // IsProjectInTempFolder and Dirty alone.
            lock (SequenceChanged)
            {
                if (SequenceChanged.ContainsKey(JalreVia.MultiCameraSequenceObjectId))
                {
                    SequenceIsChanged = SequenceChanged[JalreVia.MultiCameraSequenceObjectId];
                }
            }
            if (SequenceIsChanged || IsProjectInTempFolder || Dirty)
            {

                OnAdvancedPrompt Window = new OnAdvancedPrompt();
                // When the dialog returns false, neither the handler nor the flag reset runs.
                if (Window.ShowDialog().Value)
                {
                    base.HandlerTimeLineForMultiCamera();
                    // The flag is cleared only after the handler has run, and only if the key
                    // exists. The next advance then skips the prompt unless the project is still
                    // in the temp folder or dirty.
                    lock (SequenceChanged)
                    {
                        if (SequenceChanged.ContainsKey(JalreVia.MultiCameraSequenceObjectId))
                        {
                            SequenceChanged[JalreVia.MultiCameraSequenceObjectId] = false;
                        }
                    }
                }
            }
            else
            {
                base.HandlerTimeLineForMultiCamera();
            }
        }

        #endregion

        /// <summary>
        /// The CreateDiscFromMovieCommand property gets the command for the menu item
        /// "Transfer to Interplay.../Create Disc..."
        /// </summary>
        public ICommand CreateDiscFromMovieCommand
        {
            get { return _createDiscFromMovieCommand; }
        }

        /// <summary>
        /// Does nothing without a desktop service. In authoring mode with a sequence loaded, it
        /// opens a new "DVD" editor on the sequence; the parameter becomes its insert menu, or null
        /// when the parameter is not an IDbObject. Outside authoring mode it only sets
        /// IsAuthoringActive, and no editor is opened.
        /// </summary>
        private void ExecuteCreateDiscFromMovieCommand(object parameter)
        {
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop == null)
            {
                return;
            }
            if (desktop.AuthoringModeModel.EnabledAuthoringMode)
            {
                if (Sequence != null)
                {
                    ICreateDVDFromSequence createDvd = ClassTypeImplementingInterface.CreateInstance<ICreateDVDFromSequence>();
                    createDvd.Sequence = Sequence;
                    createDvd.InsertMenu = parameter as IDbObject;
                    desktop.OpenNewEditor(createDvd, "DVD", false, (IModel)null, false, (ICommandSequence)null);
                }
            }
            else
            {
                IsAuthoringActive = true;
            }
        }

        /// <summary>
        /// The ExportCommand property gets the command for exporting the movie.
        /// </summary>

        public ICommand ExportCommand
        {
            get { return _exportCommand; }  
        }

        /// <summary>
        /// Forwards the parameter unchanged to whatever command the active model has registered
        /// under "ExportEditor.Export".
        /// </summary>
        private void ExecuteExport(object parameter)
        {
            ICommand exportCommand = CommandRegistry.GetActiveModelCommand("ExportEditor.Export");
            exportCommand.Execute(parameter);
        }

        /// <summary>
        /// The ToggleTrimCmd property gets the command for the menu item "Timeline / Toggle Trim"
        /// </summary>
        public ICommand ToggleTrimCommand
        {
            get { return _toggleTrimCommand; }
        }

        /// <summary>
        /// Delegates to the timeline model's own trim-mode toggle, so trim state is held there and
        /// not in this model.
        /// </summary>
        private void ToggleTrimCommandExecute(object parameter)
        {
            _timelineModel.ToggleTrimModeCommand.Execute(null);
        }


        /// <summary>
        /// The InsertMovieCommand property gets the command for inserting a Movie from the Source 
        /// Player to the Timeline.
        /// </summary>
        public ICommand InsertToTimelineCommand
        {
            get { return _insertToTimelineCommand; }
        }

        /// <summary>
        /// Every read builds a new DataObject and queries the asset database again.
        /// CanExecuteInsertToTimeline reads it on each can-execute check, so that check repeats the
        /// lookup too.
        /// </summary>
        protected IDataObject SourcePlayerData
        {
            get
            {
                DataObject dataObject = new DataObject();
                GetSourcePlayerData(dataObject);
                return dataObject;
            }
        }

        #region GetSourcePlayerData
        /// <summary>
        /// Tries three lookups in turn to find the source clip's database object: by the clip GUID,
        /// then through the virtual record mapped from that GUID, then through the browser's
        /// current object. At most one object is added. InsertClipHint is set even when nothing is
        /// found, so the target can carry a hint without a DbObjectList entry.
        /// </summary>
        public void GetSourcePlayerData(IDataObject targetDataObject)
        {
            List<IDbObject> dbObjects = new List<IDbObject>();
            if (_sourcePreviewModel != null && _sourcePreviewModel.Clip != null)
            {
                IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
                if (assetDbQuery != null)
                {
                    IDbObject dbObject = assetDbQuery.GetDbObject(_sourcePreviewModel.ClipGuid);
                    if (dbObject != null)
                    {
                        dbObjects.Add(dbObject);
                    }
                    else
                    {
                        // Reached when the GUID has no direct database object. The GUID is
                        // converted to a virtual id, and the virtual record's own Id is used for a
                        // second lookup.
                        DbRecord record = assetDbQuery.GetVirtualRecord(assetDbQuery.VirtualIdForGuid(_sourcePreviewModel.ClipGuid));
                        if (record != null)
                        {
                            dbObject = assetDbQuery.GetDbObject(record.Id);
                            if (dbObject != null)
                            {
                                dbObjects.Add(dbObject);
                            }
                        }
                        // if this sublcip is NOT from source, check media browser's current selected sourceclip
                        else if (record == null && CurrentBrowserObject != null)
                        {
                            dbObject = assetDbQuery.GetDbObject(CurrentBrowserObject.Record.Id);
                            if (dbObject != null)
                            {
                                dbObjects.Add(dbObject);
                            }
                        }
                    }
                }
            }
            // The list format is written only when non-empty, so a consumer has to check for
            // DbObjectList before reading it.
            if (dbObjects.Count > 0)
            {
                targetDataObject.SetData(DragDropFormats.DbObjectList, dbObjects);
            }
            targetDataObject.SetData(DragDropFormats.InsertClipHint, InsertClipHint);
        }
        #endregion
        #region ExecuteInsertToTimeline
        /// <summary>
        /// Resumes the preview before editing. A null parameter takes the plain insert path with
        /// requireSeek false. Any other parameter takes the new-mark insert, which derives its
        /// keep-duration flag from that parameter.
        /// </summary>
        protected virtual void ExecuteInsertToTimeline(object parameter)
        {
            if (ActiveTimelinePreviewModel != null)
            {
                ActiveTimelinePreviewModel.Resume();
            }
            
            if (parameter == null)
            {
                InsertToTimeline(SourcePlayerData, false);
            }
            else
            {
                NewMarkInsertToTimeline(SourcePlayerData, parameter);
            }
        }

        #region NewMarkInsertToTimeline
        /// <summary>
        /// 12.8 NewMarkInsertToTimeline
        /// </summary>
        /// <param name="insertObject"></param>
        /// <param name="parameter">Keep Duration, the flag details can be seen: EditActionParameterClipInsert.KeepDuration</param>
        private void NewMarkInsertToTimeline(object insertObject, object parameter)
        {
            // False only when the parameter is exactly the string "KeepDuration". Any other value
            // gives true, for example another string, a number or a boxed bool.
            bool bKeepDuration = !((parameter is string) && ((parameter as string) == "KeepDuration"));
            if (ActiveTimelinePreviewModel != null)
            {
                ActiveTimelinePreviewModel.SetSeekMonitor(eSeekMonitor.Timeline);
            }

            // Uses the error-handling variant of the edit call, with the clip placed at the main
            // track index and the current scrubber time.
            this.TimelineModel.DoEditActionHandleErrors(EditActions.NewMarkInsert, EditActionType.Failover,
                                                        new EditActionParameterClipInsert(TimelineModel.Sequence.GetMainTrackIndex(),
                                                                                          insertObject,
                                                                                          TimelineModel.ScrubberTime, false, false, false, false, false, bKeepDuration));
        }

        #endregion
        /// <summary>
        /// requireSeek defaults to true, so a call such as OnBrowserTransitionItemAction's passes
        /// true. ExecuteInsertToTimeline passes false explicitly.
        /// </summary>
        private void InsertToTimeline(object insertObject, bool requireSeek = true)
        {
            if (ActiveTimelinePreviewModel != null)
            {
                ActiveTimelinePreviewModel.SetSeekMonitor(eSeekMonitor.Timeline);
            }

            #region check clip insert error
            // This constructor overload takes requireSeek first and has one fewer trailing flag
            // than the new-mark overload.
            this.TimelineModel.DoEditActionHandleErrors(EditActions.Insert, EditActionType.Failover,
                new EditActionParameterClipInsert(requireSeek, TimelineModel.Sequence.GetMainTrackIndex(),
                                                                                  insertObject,
                                                                                  TimelineModel.ScrubberTime,false,false,false,false));
            #endregion
        }
        #endregion ExecuteInsertMovie

        #region CanExecuteInsertToTimeline
        /// <summary>
        /// Returns false while the timeline is disabled or has no sequence. Otherwise it asks the
        /// timeline whether a new-mark insert of the current source data is possible. The check is
        /// the same for a null parameter, even though Execute then performs a plain Insert.
        /// </summary>
        protected virtual bool CanExecuteInsertToTimeline(object parameter)
        {
            if (!IsTimelineEnabled)
            {
                return false;
            }

            bool bCanInsert = false;

            if (TimelineModel != null && TimelineModel.Sequence != null)
            {
                // Same result as the flag in NewMarkInsertToTimeline, written in De Morgan form:
                // false only for the string "KeepDuration".
                bool bKeepDuration = (!(parameter is string) || !((parameter as string) == "KeepDuration"));
                bCanInsert = TimelineModel.CanDoEditAction(EditActions.NewMarkInsert, EditActionType.Failover,
                    new EditActionParameterClipInsert(TimelineModel.Sequence.GetMainTrackIndex(),
                                                                      SourcePlayerData
                                                                      , TimelineModel.ScrubberTime, false, false, false, false, false, bKeepDuration)).CanDo;
            }

            return bCanInsert;
        } 
        #endregion ExecuteInsertMovie

        /// <summary>
        /// Copies the source player's marks into a new struct. A NaN mark-out falls back to the
        /// clip end, so with MarkOut NaN and EndPos at 10s the struct holds 10s. Each mark is Hard
        /// when its transport state is set and Soft otherwise.
        /// </summary>
        private void OnGetMarkInMarkOut(out MarkInMarkOutStruct param)
        {
            param = new MarkInMarkOutStruct();
            param.Duration = _sourcePreviewModel.Duration;
            param.MarkIn = _sourcePreviewModel.MarkIn;
            param.MarkOut = Double.IsNaN((double)_sourcePreviewModel.MarkOut) ? _sourcePreviewModel.EndPos : _sourcePreviewModel.MarkOut;
            param.SourceCategory = _sourcePreviewModel.SourceCategoryMode;
            param.MarkInType = _sourcePreviewModel.M_Transport.MarkInState ? MarkType.Hard : MarkType.Soft;
            param.MarkOutType = _sourcePreviewModel.M_Transport.MarkOutState ? MarkType.Hard : MarkType.Soft;
        }

        // Handler for transition items dropped on the Bin
        private void OnBrowserTransitionItemAction(IDbObject dbObject, object tag,
                                                   IMediaLibraryModel libraryModel)
        {
            // Wraps the single dropped object in a list under the same formats GetSourcePlayerData
            // uses, so InsertToTimeline receives the same shape of data from either path.
            DataObject data = new DataObject();
            data.SetData(DragDropFormats.DbObjectList, new List<IDbObject> { dbObject });
            data.SetData(DragDropFormats.InsertClipHint, InsertClipHint);
            InsertToTimeline(data);
        }

        // Handler for selected items dropped on the Bin
        private void OnBrowserItemAction(IDbObject dbObject, object tag,
                                         IMediaLibraryModel libraryModel)
        {
            // Inserts the library model's whole current selection, not only the dbObject argument,
            // and passes requireSeek false. A disabled timeline drops the action silently.
            if (!IsTimelineEnabled)
            {
                return;
            }
            if (ActiveTimelinePreviewModel != null)
            {
                ActiveTimelinePreviewModel.SetSeekMonitor(eSeekMonitor.Timeline);
            }

            TimelineModel.DoEditActionHandleErrors(EditActions.Insert, EditActionType.Failover,
                                                new EditActionParameterClipInsert(false,
                                                                                    TimelineModel.Sequence.GetMainTrackIndex(),
                                                                                    libraryModel.SelectedDbObjects,
                                                                                    TimelineModel.ScrubberTime,false,false,false,false)); 
        }

        /// <summary>
        /// 9.4 
        /// </summary>
        /// <param name="dbObject"></param>
        /// <param name="tag"></param>
        /// <param name="libraryModel"></param>
        private void OnFindMediaActionCallBack(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            // Does nothing when either the library model or the object is null. A sub-record whose
            // in and out points the library can resolve gets a ranged find. Any other object is
            // searched as a whole.
            EditActionParameterBase Parameter;
            if (libraryModel != null && dbObject != null)
            {
                MTime clipInPoint = new MTime();
                MTime clipOutPoint = new MTime();
               
               DbSubRecord subRecord = dbObject.Record as DbSubRecord;
               if (subRecord != null)
               {   
                    // API gets sub record's start and end out the record object
                    if (libraryModel.GetSubRecordClipInOut(subRecord, out clipInPoint, out clipOutPoint))
                    {
                        // if both sub clip start and end points are valid, call new parameter object with match clip in and out points
                        Parameter = new EditActionParameterFindMedia(dbObject, clipInPoint, clipOutPoint);
                    }
                    else
                    {
                        // otherwise, keep the original value
                        Parameter = new EditActionParameterFindMedia(dbObject);
                    }
               }
               else
               {
                   Parameter = new EditActionParameterFindMedia(dbObject);
               }

               // Uses the plain DoEditAction, not the error-handling variant, so failures are not
               // routed through DoEditActionHandleErrors here.
               TimelineModel.DoEditAction(EditActions.FindMedia, EditActionType.Failover, Parameter);
            }           
        }

        /// <summary>
        /// Builds the context-menu entries for a browser item. The list is empty unless the item
        /// has a record that the library reports as used. In that case it holds one localized "find
        /// in timeline" action that calls OnFindMediaActionCallBack.
        /// </summary>
        private List<ItemAction> OnFindMediaAction(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> listAction = new List<ItemAction>();
            if (dbObject != null && dbObject.Record != null)
            {
                if (_browserModel.LibraryModel.IsMediaUsed(dbObject.Record))
                {
                    ItemAction findMediaAction = new ItemAction();
                    findMediaAction.Label = (string)Application.Current.FindResource("FindMediaInTimeline_String");
                    findMediaAction.ActionCallback += OnFindMediaActionCallBack;
                    listAction.Add(findMediaAction);
                }
            }
            return listAction;
        }

        /// <summary>
        /// The SendToTimelineCommand property gets the command for sending the selected Movie Browser
        /// item to the Timeline.
        /// </summary>
        public ICommand SendToTimelineCommand
        {
            get { return _sendToTimelineCommand; }
        }

        /// <summary>
        /// Sends the browser's current selection to the scrubber position on the main track. Unlike
        /// the other inserts, this goes through DoEditAction without error handling.
        /// </summary>
        protected virtual void ExecuteSendToTimeline(object parameter)
        {
            if (ActiveTimelinePreviewModel != null)
            {
                ActiveTimelinePreviewModel.SetSeekMonitor(eSeekMonitor.Timeline);
            }
            TimelineModel.DoEditAction(EditActions.Insert, EditActionType.Failover,
                                                new EditActionParameterClipInsert(TimelineModel.Sequence.GetMainTrackIndex(),
                                                                                    _browserModel.LibraryModel.SelectedDbObjects,
                                                                                    TimelineModel.ScrubberTime,false,false,false,false));
        }

        /// <summary>
        /// The ToggleDualModeCommand property gets the command for toggling dual-player mode for
        /// the Multi-level +Source Dual preview view mode.
        /// </summary>
        public ICommand ToggleDualModeCommand
        {
            get { return _toggleDualModeCommand; }
        }

        private void ExecuteToggleDualModeCommand(object parameter)
        {
            IsDualMode = !IsDualMode;
        }

        private void OnTimeFreeze(object Parameter)
        {
            // The direct cast requires an EditActionParameterTimeFreeze. Any other non-null type
            // throws InvalidCastException before the edit runs.
            EditActionParameterTimeFreeze param = (EditActionParameterTimeFreeze)Parameter;
            TimelineModel.DoEditActionHandleErrors(EditActions.TimeFreeze, EditActionType.Failover, param);
        }

        /// <summary>
        /// The CreateSnapshotCommand property gets the command for creating a snapshot
        /// </summary>
        /// 
        public ICommand CreateSnapshotCommand
        {
            get { return _createSnapshotCommand; }
        }

        /// <summary>
        /// Guards the snapshot on the timeline being enabled. The returned file name is discarded.
        /// </summary>
        private void ExecuteCreateSnapshotCommand(object Parameter)
        {
            if (!IsTimelineEnabled)
            {
                return;
            }
            ExecuteCreateSnapshot(Parameter);
        }

        /// <summary>
        /// Returns null when the importer panel or its snapshot path is missing, when there is no
        /// document, or when the preview is playing. Otherwise it returns the final snapshot file
        /// name. During playback the entry is still queued, and the next CreateSnapshot call writes
        /// it.
        /// </summary>
        private string ExecuteCreateSnapshot(object Parameter)
        {
            #region Error-checking. Return if any fail
            IImporterControlPanelModel importerControlPanelModel = PublicInterface.Get<IImporterControlPanelModel>();
            if ((importerControlPanelModel == null) || (String.IsNullOrEmpty(importerControlPanelModel.SnapshotPath)) || (Document == null))
            {
                return null;
            }
            #endregion

            #region Get file path, extension, filename, and initialize sub-folder strings
            string SourceFilePath = FilePath;
            if (String.IsNullOrEmpty(SourceFilePath))
            {
                SourceFilePath = Document.FileName;
            }
            if (String.IsNullOrEmpty(SourceFilePath))
            {
                SourceFilePath = GetAutoNamedFilePath();
            }
            string SnapshotFileName = Path.GetFileNameWithoutExtension(SourceFilePath);
            string SnapshotFileExt = importerControlPanelModel.SnapshotFormat;
            string SubSnapshotFolder, SubSnapshotPath, SubSnapshotFilePath;
            #endregion

            // check 3D extension, if yes, 3D Snapshot format should be used, otherwise, current 2D format will be used
            if (_timelineModel.VideoFormat.StereoscopicType != StereoscopicType.None) SnapshotFileExt = importerControlPanelModel.Snapshot3DFormat;

            #region Path String Processing
            // Generate sub-folder name
            SubSnapshotFolder = GenerateSubFolderNameFromProjectBinName();

            // Check for valid existing directory. If No valid directory, use default 
            SubSnapshotPath = importerControlPanelModel.SnapshotPath;
            // The snapshot path stays the importer's base path unless a bin-derived subfolder name
            // exists and that folder can be created.
            SubSnapshotFilePath = null;
            if (SubSnapshotFolder != null)
            {
                SubSnapshotFilePath = Path.Combine(importerControlPanelModel.SnapshotPath, SubSnapshotFolder);
                SubSnapshotFilePath = CreateSubSnapshotFolder(SubSnapshotFilePath);
                if (SubSnapshotFilePath != null)
                {
                    SubSnapshotPath = SubSnapshotFilePath;
                }
            }
            #endregion

            #region Process creating snapshot and importing file into MB
            // Create snapshot path using sourcefilename & snapshot path, autoname file to prevent overwrite.
            string tempfullpath = Path.Combine(SubSnapshotPath, SnapshotFileName + "_" + importerControlPanelModel.SnapshotFileDefaultName + "." + SnapshotFileExt);
            SnapshotFileName = FileUtil.AutonameFile(tempfullpath);

            // The scrubber time is captured now, at queue time, and not when the frame is
            // rendered.
            _snapshotDetailsList.Add(new SnapshotDetails(SnapshotFileName, TimelineModel.ScrubberTime));

            // The active preview model is used here without a null check, unlike the checks in the
            // insert paths.
            if (!ActiveTimelinePreviewModel.IsPlaying)
            {
                CreateSnapshot();
                return SnapshotFileName;
            }
            else
            {
                return null;
            }

            #endregion
        }
        #endregion Properties

        #region Commands Execution

        /// <summary>
        /// The ColorGradingSeekCommand property gets the command for color grading toolbar seek buttons
        /// </summary>
        public ICommand ColorGradingSeekCommand
        {
            get { return _colorGradingSeekCmd; }
        }

        // 0: Default
        // 1: PreviousEdit
        // 2: PreviousFrame
        // 3: Next Frame
        // 4: NextEdit
        protected virtual void ExecuteColorGradingSeek(object parameter)
        {
            // Strings and ints are parsed as mode numbers. Any other type, including null, stays 0
            // and does nothing. Convert.ToInt32 rounds a double to the nearest even integer, so
            // 2.5 gives 2 and 3.5 gives 4. A non-numeric string throws FormatException.
            int mode = 0;
            if (parameter is string)
            {
                mode = Convert.ToInt32(parameter);
            }
            else if (parameter is int || parameter is double)
            {
                mode = Convert.ToInt32(parameter);
            }

            switch (mode)
            {
                case 1: // PreviousEdit
                    {
                        // SnapToNonGap across all tracks, searching backward here and forward in
                        // case 4, gives the adjacent edit point to seek to.
                        MTime pos = Sequence.SnapToNonGap(_timelinePreviewModel.Position, TrackSelector.All, false);
                        _timelinePreviewModel.Seek(pos);
                        break;
                    }
                case 2: // PreviousFrame
                    {
                        // Steps exactly one frame, using FrameLength added to or subtracted from
                        // the current preview position.
                        _timelinePreviewModel.Seek(_timelinePreviewModel.Position - FrameLength);
                        break;
                    }
                case 3: // NextFrame
                    {
                        _timelinePreviewModel.Seek(_timelinePreviewModel.Position + FrameLength);
                        break;
                    }
                case 4: // NextEdit
                    {
                        MTime pos = Sequence.SnapToNonGap(_timelinePreviewModel.Position, TrackSelector.All, true);
                        _timelinePreviewModel.Seek(pos);
                        break;
                    }
                default:
                    break;
            }

            return;
        }

        /// <summary>
        /// The ColorGradingPlayCommand property gets the command for color grading toolbar play button
        /// </summary>
        public ICommand ColorGradingPlayCommand
        {
            get { return _ColorGradingPlayCmd; }
        }

        /// <summary>
        /// Hides the color grading preview before starting playback. Nothing happens when no
        /// timeline media editor model exists.
        /// </summary>
        protected virtual void ExecuteToggleColorGradingPlay(object parameter)
        {
            if ((_timelineMediaEditorModel != null))
            {
                _timelineMediaEditorModel.IsShowColorGradingPreview = false;

                _timelinePreviewModel.Play();
            }

            return;
        }

        /// <summary>
        /// Returns the path on success or null on any exception, and the caller then keeps the base
        /// snapshot path. A path of 248 characters or more is returned cut to its first 247
        /// characters, so a 260-character input yields 247. Existence is checked, and the directory
        /// created, on the path as passed in.
        /// </summary>
        private string CreateSubSnapshotFolder(string subSnapshotPath)
        {
            //The MAX_PATH constant specifies the maximum allowed length for the full path of a folder and is defined as -- 248
            int MAX_PATH = 248;
            string snapshotPath = subSnapshotPath;
            // check path length
            if (subSnapshotPath.Length >= MAX_PATH)
            {
                snapshotPath = subSnapshotPath.Substring(0, MAX_PATH- 1);
            }

            // Check for root path in to see if its valid, if not return null
            try
            {

                if (!System.IO.Directory.Exists(subSnapshotPath))
                {
                    System.IO.Directory.CreateDirectory(subSnapshotPath);
                }
            }
            catch (System.IO.IOException ex)
            {
                ResDebug.wPrintf(RD.User, RD.Error, "CreateSnapshotSubFolder Exception " + ex.Message + "\n");
                return null;
            }
            catch (System.UnauthorizedAccessException ex)
            {
                ResDebug.wPrintf(RD.User, RD.Error, "CreateSnapshotSubFolder Exception " + ex.Message + "\n");
                return null;
            }
            catch (Exception ex)
            {
                ResDebug.wPrintf(RD.User, RD.Error, "CreateSnapshotSubFolder Exception " + ex.Message + "\n");
                return null;
            }
            return snapshotPath;
        }

        /// <summary>
        /// Yields a subfolder name only when the browser's view label splits at its first colon and
        /// the prefix equals the localized bin group name. Each invalid file-name character in the
        /// remainder becomes an underscore, so "&lt;bin&gt;:A?B" gives "A_B". A label with no colon
        /// or another prefix gives null.
        /// </summary>
        private string GenerateSubFolderNameFromProjectBinName()
        {
            if (BrowserModel != null && BrowserModel.LibraryModel != null && BrowserModel.LibraryModel.CurrentViewFilterPresetLabel != null)
            {
                int colonIndex = BrowserModel.LibraryModel.CurrentViewFilterPresetLabel.IndexOf(":");
                // no valid data found
                if (colonIndex == -1)
                {
                    return null;
                }
                string prefix = BrowserModel.LibraryModel.CurrentViewFilterPresetLabel.Substring(0, colonIndex);
                string name = BrowserModel.LibraryModel.CurrentViewFilterPresetLabel.Substring(colonIndex + 1);

                // prefix has to be Bin to for a valid snapshot folder
                if (StringTranslator.GetString("groupNameBinString").Equals(prefix) && name != null)
                {
                    foreach (char c in Path.GetInvalidFileNameChars())
                    {
                        //replace invalid chars with "_" 
                        name = name.Replace(c.ToString(), "_");
                    }
                    return name;
                }

            }
            return null;
        }

        /// <summary>
        /// Leaves name unchanged and returns false unless the current view filter is a project bin.
        /// In that case name becomes the first project bin's name.
        /// </summary>
        public bool GetFirstProjectBin(ref string name)
        {
            bool bIsProjBin = IsCurrentViewFilterIsProjectBin();
            if (!bIsProjBin)
            {
                return false;
            }
            name = BrowserModel.LibraryModel.CurrentViewFilter.GetFirstProjectBinName();
            return true;
        }

        /// <summary>
        /// Runs a one-file import job. Outside a project bin, openInNewTab decides whether a new
        /// latest-import collection is started. Inside one, the file is tagged as ProjectBin and
        /// added to the first project bin collection, with no new collection.
        /// </summary>
        private bool ImportFile(string fileName, bool openInNewTab)
        {
            bool bIsProjBin = IsCurrentViewFilterIsProjectBin();
            IMediaImportAccess importAccess = PublicInterface.Get<IMediaImportAccess>();
            if (importAccess == null)
            {
                return false;
            }
            MediaImportJobSummary jobSummary = new MediaImportJobSummary();
            if (!bIsProjBin)
            {
                jobSummary.TotalFileCount = 1;
                jobSummary.KeepLatestImportCollection = _keepLatestImportCollection;
                jobSummary.AddToLatestImportCollection = true;
                jobSummary.NewLatestImportCollection = openInNewTab;

                importAccess.BeginJob(jobSummary);
                importAccess.PrepareFileImport(fileName, null);
                try
                {
                    // Only MediaImportException is caught; other exceptions from the import leave
                    // the method before EndJob runs.
                    importAccess.ImportFile(null);
                }
                catch (MediaImportException)
                {
                    //swallow the exception because we don't want snapshot import failure to show the
                    //dialog warning about a failed import.
                }
            }
            else
            {
                jobSummary.TotalFileCount = 1;
                jobSummary.KeepLatestImportCollection = _keepLatestImportCollection;
                jobSummary.AddToLatestImportCollection = true;
                jobSummary.NewLatestImportCollection = false;
                jobSummary.SystemTagsClassType = SystemTagsClass.ProjectBin;

                importAccess.BeginJob(jobSummary);
                importAccess.PrepareFileImport(fileName, null);
                try
                {
                    MediaImportFilePostMetaData metaData = new MediaImportFilePostMetaData();
                    IList<string> list = new List<string>();
                    string CollectionName = BrowserModel.LibraryModel.CurrentViewFilter.GetFirstProjectBinName();
                    list.Add(CollectionName);
                    metaData.Collections = list;
                    metaData.SystemTagsClassType = SystemTagsClass.ProjectBin;
                    importAccess.ImportFile(metaData);
                }
                catch (MediaImportException)
                {
                    //swallow the exception because we don't want snapshot import failure to show the
                    //dialog warning about a failed import.
                }
            }
            // EndJob runs after either branch, even when the import raised a MediaImportException.
            // The method returns true whenever the import service exists.
            importAccess.EndJob(false, null, false);
            _keepLatestImportCollection = true;
            return true;
        }

        /// <summary>
        /// Renders each queued snapshot at its stored position and imports it. The queue is cleared
        /// only after the loop completes. An early return on a failed import leaves every entry in
        /// place, including those already written.
        /// </summary>
        private bool CreateSnapshot()
        {
            _keepLatestImportCollection = true;
            bool bIsProjBin = IsCurrentViewFilterIsProjectBin();
            // True when the view is not the latest-import collection. It is passed as openInNewTab
            // for the first file only, so at most one new collection is started per call.
            bool bIsLatestImport = !IsCurrentViewFilterIsLatestCollection();

            ISequenceToSnapshot sequenceToSnapshotInstance = PublicInterface.Get<ISequenceToSnapshot>();
            if (SequenceId == null || sequenceToSnapshotInstance == null)
            {
                return false;
            }
            foreach (SnapshotDetails snapshotDetail in _snapshotDetailsList)
            {
                // An entry whose render returns false is skipped for import, and the loop moves
                // on.
                bool iCreateSnapshot = sequenceToSnapshotInstance.CreateSnapshot(SequenceId, snapshotDetail.Position, snapshotDetail.FileName);
                if (iCreateSnapshot && !ImportFile(snapshotDetail.FileName, bIsLatestImport))
                {
                    return false;
                }
                bIsLatestImport = false;
            }
            _snapshotDetailsList.Clear();
            return true;
        }

       #region ViewerModeToggleCommand

        /// <summary>
        /// The ViewerModeToggleCommand property gets the command for toggling the viewer mode.
        /// </summary>
        public ICommand ViewerModeToggleCommand
        {
            get { return _ViewerModeToggleCommand; }
        }

        #region ExecuteViewerModeToggle
        /// <summary>
        /// Asks the timeline to take focus. MultiLevel switches to Dual, and every other mode
        /// switches to MultiLevel.
        /// </summary>
        private void ExecuteViewerModeToggle(object parameter)
        {
            _timelineModel.DoFocusOnTimeline = true;

            ViewerMode = (ViewerMode == PlayerBarViewModes.MultiLevel) ? PlayerBarViewModes.Dual : PlayerBarViewModes.MultiLevel;            
        }
        #endregion
              
        #endregion ViewerModeToggleCommand
    #endregion Commands and Execution

        /// <summary>
        /// Null when no browser model exists. Otherwise this is the library model's live selection
        /// list.
        /// </summary>
        public IList<IDbObject> BrowserSelectedDbObjects
        {
            get
            {
                if (_browserModel == null)
                    return null;

                return _browserModel.LibraryModel.SelectedDbObjects;
            }
        }

        #region GetCurSelecteClipTrackIndex
        /// <summary>
        /// 13.3
        /// </summary>
        /// <param name="clipIndex"></param>
        /// <returns></returns>
        private uint GetCurSelecteClipTrackIndex(ref uint clipIndex)
        {

            uint uiTrackCount = Sequence.GetTrackCount();

            for (uint i = 0; i < uiTrackCount; i++)
            {
                ITrack pTrack = Sequence.GetTrack(i);
                uint uiTrackClipCount = pTrack.GetClipCount();

                for (uint j = 0; j < uiTrackClipCount; j++)
                {
                    if (pTrack.IsSelected(j))
                    {
                        clipIndex = j;
                        return i;
                    }
                }
            }
            return uint.MaxValue;
        }

        #endregion
    }
}
