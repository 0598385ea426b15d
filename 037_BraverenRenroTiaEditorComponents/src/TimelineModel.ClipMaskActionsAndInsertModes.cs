/*
 * Implements timeline edit actions for this partial timeline model: grouping selected clips into a
 * saved nested project, pasting, deleting, selecting and moving clip masks, inserting mask clips,
 * and selecting or moving transitions. Each action handler takes an action type, an optional typed
 * parameter and a testOnly flag. It either answers a query early or builds a sequence command from
 * the command registry and runs it through ExecuteCommand. OnEditAction and OnCanEditAction are
 * the entry points that reach these handlers through ExecuteEditAction. Real runs pass testOnly
 * false and capability checks pass true. The file also holds the insert, ruler and mark in/out
 * mode properties, which raise property-change notifications for binding.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Window = System.Windows.Window;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineModel : SequenceModel, ITimelineModel, IEditActions, ICommandSequenceHolder, INestedObjectEditorHost, IStuffInsert, IVolumeOperator, IResolutionSettings
    {
        #region Group As Project

        //Group As Project
        private IEditActionResult DoEditAction_GroupAsProject(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            // A Check request succeeds immediately, before any of the selection or callback
            // requirements below are looked at.
            if (actionType == EditActionType.Check)
            {
                return EditActionResultBase.SuccessResult;
            }

            //select some clips?
            List<PipInfo> clips = SelectedClipList;
            // Grouping needs at least one selected clip, and a null list counts as empty.
            if (clips == null || clips.Count == 0)
                return EditActionResultBase.ErrorResult;
            
            //check query save path callback function
            if (QuerySaveProjectPath == null)
            {
                // The save-path callback is only tested for presence here and is never invoked.
                // Without it, both real runs and test runs report failure.
                return EditActionResultBase.ErrorResult;
            }

            //testOnly?
            if (testOnly)
            {
                // A test run stops once the selection and callback checks pass, so it never shows
                // the dialog or touches the disk.
                return EditActionResultBase.SuccessResult;
            }

            //start
            string projectPath = string.Empty;
            // The document manager is fetched here and used later for the already-open check, for
            // cloning the clips, and for saving and closing the new document.
            IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
            uint documentId = (uint)0;

            // get settings from the application defaults, Application must be running for this
            IFolderSettingsInspectorControlPanelModel folderModel = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            // The new project is always placed in the application's default documents folder,
            // whatever folder the dialog might suggest.
            string defaultPath = folderModel.DefaultDocumentsFolder;

            //new file name
            string newFullPath = Path.Combine(defaultPath, StringTranslator.GetString("Desktop.NewMovieName"));
            // The localized default movie name goes through FileUtil.AutonameFile, and only the
            // bare name without its extension is offered in the dialog.
            newFullPath = FileUtil.AutonameFile(newFullPath);
            string unique_filename = Path.GetFileNameWithoutExtension(newFullPath);

            //choose file name
            NewGroupWindow saveUI = new NewGroupWindow()
            {
                FileName = unique_filename,
                Title = StringTranslator.GetString("Desktop.ProjectSettings.NewMovie"),
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = this
            };

            //show new window, limit the save path 
            bool? showResult = saveUI.ShowDialog();

            //cancel
            if (showResult == null || !showResult.Value)
            {
                // A dialog result of null or false is treated as the user cancelling, and the
                // action fails without creating anything.
                return EditActionResultBase.ErrorResult;
            }

            //get the chosen file name
            unique_filename = saveUI.FileName;

            //check if user typed something proper
            char[] invalidFileChars = Path.GetInvalidFileNameChars();
            // An empty name, or one containing any character from Path.GetInvalidFileNameChars, is
            // rejected with a message box before any file work starts.
            if (string.IsNullOrEmpty(unique_filename) || unique_filename.IndexOfAny(invalidFileChars) != -1)
            {
                // The invalid-name text is reused from the tag name window's string table.
                string msg = StringTranslator.GetString("TagNameWindow.invalidNameString");
                string desktopProjectSettings = StringTranslator.GetString("Desktop.RuntimeSettings.Header");
                BraverenMessageBox.Show(msg, desktopProjectSettings, MessageBoxButton.OK);
                return EditActionResultBase.ErrorResult;
            }

            //add default file extension
            if (unique_filename.ToLower().EndsWith(".movie"))//no sub name
            {
                // Every accepted name ends up with the ".Movie.AXP" suffix. For example,
                // "Trip.movie" loses its 6-character ending to become "Trip.Movie.AXP". The
                // matching ignores case, but the suffix that gets added is always in this exact
                // casing.
                unique_filename = unique_filename.Substring(0, unique_filename.Length - 6);
                unique_filename += ".Movie.AXP";
            }
            else if (unique_filename.ToLower().EndsWith(".movie.axp"))
            {
                // This test must run before the plain ".axp" test. Otherwise "Trip.movie.axp"
                // would match ".axp" and turn into "Trip.movie.Movie.AXP" instead of losing its
                // 10-character ending.
                unique_filename = unique_filename.Substring(0, unique_filename.Length - 10);
                unique_filename += ".Movie.AXP";
            }
            else if (unique_filename.ToLower().EndsWith(".axp"))//no Movie
            {
                // A name such as "Trip.axp" loses its 4-character ending, and the combined suffix
                // is added in its place.
                unique_filename = unique_filename.Substring(0, unique_filename.Length - 4);
                unique_filename += ".Movie.AXP";
            }
            else
            {
                // A name with none of the recognised endings, such as "Trip", simply becomes
                // "Trip.Movie.AXP".
                unique_filename += ".Movie.AXP";
            }

            //regenerate full save path
            projectPath = Path.Combine(defaultPath, unique_filename);
            // The final path goes through AutonameFile again, because the user's chosen name may
            // differ from the name suggested earlier.
            projectPath = FileUtil.AutonameFile(projectPath);

            //check if same project file is already opened as table
            if (docManager.IsDocumentEdited(projectPath))
            {
                //warning the user
                string warningMessage = StringTranslator.GetString("MNS.NestedProject.WarnSaveError");
                // If the target path is already open for editing in the document manager, the user
                // is warned and nothing is cloned or saved.
                string desktopProjectSettings = StringTranslator.GetString("Desktop.RuntimeSettings.Header");
                BraverenMessageBox.Show(warningMessage, desktopProjectSettings, MessageBoxButton.OK);

                return EditActionResultBase.ErrorResult;
            }

            //clone a group
            documentId = docManager.CreateDucumentBySelectedClips(Sequence.ObjectId, Document.DocumentId);
            // Both 0 and UInt32.MaxValue mean the clone of the selected clips failed.
            if (documentId == UInt32.MaxValue || documentId == 0)
            {
                return EditActionResultBase.ErrorResult;
            }

            //save the group
            docManager.SaveDocument(documentId, projectPath, false, false, false);
            // The cloned document is closed straight after it is saved. From here on it is reached
            // only through its file on disk.
            docManager.CloseDocument(documentId);

            //check if saved successed
            if (!File.Exists(projectPath))
            {
                // Whether the save succeeded is judged only by the file existing at the expected
                // path.
                return EditActionResultBase.ErrorResult;
            }

            //get first project bin tag
            if (GetFirstProjectBinEvent == null)
            {
                // Without the project-bin callback the file stays saved on disk, but it is never
                // imported or inserted.
                return EditActionResultBase.ErrorResult;
            }

            IMediaImportAccess import_access = PublicInterface.Get<IMediaImportAccess>();

            bool findFirstprojectbin = false;
            string MaxUsageTagName = string.Empty;
            // The callback fills MaxUsageTagName through its ref parameter. Its return value picks
            // which of the two import branches below is used.
            findFirstprojectbin = GetFirstProjectBinEvent(ref MaxUsageTagName);

            //import into GMC
            MediaImportJobSummary sum = new MediaImportJobSummary();
            if (!findFirstprojectbin)
            {
                // With no project bin found, the single file is imported into the latest-import
                // collection only, with no extra metadata.
                sum.TotalFileCount = 1;
                sum.KeepLatestImportCollection = true;
                sum.AddToLatestImportCollection = true;
                sum.NewLatestImportCollection = false;
                import_access.BeginJob(sum);
                import_access.PrepareFileImport(projectPath);
                try
                {
                    // A MediaImportException from the import is swallowed. The job is still ended,
                    // and the asset database lookup below decides the result.
                    import_access.ImportFile();
                }
                catch (MediaImportException)
                {
                }
            }
            else
            {
                // The import job settings are the same in both branches. This branch only adds the
                // project-bin tag class and the collection name.
                sum.TotalFileCount = 1;
                sum.KeepLatestImportCollection = true;
                sum.AddToLatestImportCollection = true;
                sum.NewLatestImportCollection = false;
                //set first project bin default;
                sum.SystemTagsClassType = SystemTagsClass.ProjectBin;
                import_access.BeginJob(sum);
                import_access.PrepareFileImport(projectPath);
                try
                {
                    MediaImportFilePostMetaData metaData = new MediaImportFilePostMetaData();
                    List<string> IList = new List<string>();
                    // The collection list holds exactly the one tag name returned by the
                    // project-bin callback.
                    IList.Add(MaxUsageTagName);
                    metaData.Collections = IList;
                    metaData.SystemTagsClassType = SystemTagsClass.ProjectBin;
                    import_access.ImportFile(metaData);
                }
                catch (MediaImportException)
                {
                }
            }
            // EndJob closes the job opened by BeginJob in whichever branch ran.
            import_access.EndJob();

            //add clip
            if (testOnly == false)
            {
                // Inside this block testOnly is always false, since test runs returned earlier.
                // The newly imported project is found again in the asset database by its file
                // path.
                DbFileRecordKeyPattern pattern = new DbFileRecordKeyPattern(projectPath);
                IAssetDbQuery query = PublicInterface.Get<IAssetDbQuery>();
                Guid record_guid;
                if (query.FindRecord(pattern, out record_guid))
                {
                    IDbObject dbObject = query.GetDbObject(record_guid);
                    // The group project is inserted back into the current sequence as a splice
                    // edit, using the imported record's GUID.
                    ISequenceInsertGroupProjectCommand cmd = CreateCommand<ISequenceInsertGroupProjectCommand>();
                    if (cmd == null)
                    {
                        return EditActionResultBase.ErrorResult;
                    }
                    cmd.SetSequence(Sequence.ObjectId);
                    cmd.SetEditMode(SequenceEditMode.Splice);
                    cmd.RecordGuid = record_guid;
                    // simulate is false at this point, because Check requests returned at the top
                    // of the method.
                    bool simulate = (actionType == EditActionType.Check);
                    IEditActionResult ret = EditActionResultBase.ErrorResult;
                    ret.CanDo = ExecuteCommand(cmd, simulate, testOnly);
                    // The command's outcome is reported through CanDo on the returned result
                    // object.
                    return ret;
                }
            }

            // This is reached when the imported project cannot be found in the asset database.
            return EditActionResultBase.ErrorResult;
        }

        #endregion Group As Project

        #region paste clip mask action
        //paste clip mask
        private IEditActionResult DoEditAction_PasteClipMask(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            // The clipboard is read through ClipboardWrapper rather than directly.
            IDataObject data = ClipboardWrapper.GetDataObject();
            if (data == null) return EditActionResultBase.ErrorResult;

            if (data.GetDataPresent(DragDropFormats.Braveren_PinnacleServices_IClipboardObject))
            {
                // The extracted object is used only to confirm that the clipboard holds a usable
                // clipboard object. The whole data object is what gets passed on.
                var newClip1 = DataObjectHelper.GetData(data, DragDropFormats.Braveren_PinnacleServices_IClipboardObject)
                     as IClipboardObject;
                if (newClip1 != null)
                {
                    // The actual paste into the clip mask, including its own check and test
                    // handling, is done by DoEditAction_PasteToClipMask.
                    return DoEditAction_PasteToClipMask(actionType, parameter, data, testOnly);
                }
            }

            return EditActionResultBase.ErrorResult;
        }
        #endregion paste clip mask action

        #region delete clip mask(including trans mask, image mask,fade mask) action

        private IEditActionResult DoEditAction_DeleteClipMask(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            // Check requests and test runs always succeed without looking at the parameter, so the
            // capability check cannot reject a bad parameter.
            if (actionType == EditActionType.Check || testOnly)
            {
                return EditActionResultBase.SuccessResult;
            }

            var clipMaskPara = parameter as EditActionParameterClipMask;
            if (clipMaskPara != null)
            {
                // The clip, track and source mask indices from the parameter identify which mask
                // is removed.
                EditActionParameterClipMask it = parameter as EditActionParameterClipMask;
                var commandRegistry = PublicInterface.Get<ICommandRegistry>();
                var delete_mask = commandRegistry.CreateCommand<ISequenceDeleteClipMask>();
                delete_mask.SetSequence(GetSequence());
                delete_mask.SetEditMode(EditMode);
                delete_mask.ClipIndex = it.ClipIndex;
                delete_mask.TrackIndex = it.TrackIndex;
                delete_mask.ClipMaskIndex = it.SrcClipMaskIndex;
                // The command's return value is ignored, so once a valid parameter is given this
                // action always reports success.
                ExecuteCommand(delete_mask, actionType == EditActionType.Check, testOnly);
                return EditActionResultBase.SuccessResult;
            }

            return EditActionResultBase.ErrorResult;
        }
        #endregion delete clip mask action


        #region select clip mask(including trans mask, image mask) action

        private IEditActionResult DoEditAction_SelectClipMask(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.Check || testOnly)
            {
                // The same early success as for delete applies: the parameter is only examined on
                // a real run.
                return EditActionResultBase.SuccessResult;
            }

            var clipMaskPara = parameter as EditActionParameterClipMask;
            if (clipMaskPara != null)
            {
                EditActionParameterClipMask it = parameter as EditActionParameterClipMask;
                var commandRegistry = PublicInterface.Get<ICommandRegistry>();
                var select_mask = commandRegistry.CreateCommand<ISequenceSelectClipMask>();
                select_mask.SetSequence(GetSequence());
                select_mask.SetEditMode(EditMode);
                select_mask.ClipIndex = it.ClipIndex;
                select_mask.TrackIndex = it.TrackIndex;
                select_mask.ClipMaskIndex = it.SrcClipMaskIndex;
                // After the selection command runs, the current tab switches to the mask tab.
                ExecuteCommand(select_mask, actionType == EditActionType.Check, testOnly);
                SetCurrentTabType(CurTabType.Mask);
                return EditActionResultBase.SuccessResult;
            }

            return EditActionResultBase.ErrorResult;
        }

        #endregion select clip mask(including trans mask, image mask) action

        #region move clip mask(including trans mask, image mask) action
        //move clip mask
        private IEditActionResult DoEditAction_MoveClipMask(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            // Only real runs go on to build the move command, so Check and test runs succeed with
            // any parameter.
            if (actionType == EditActionType.Check || testOnly)
            {
                return EditActionResultBase.SuccessResult;
            }
            var clipMaskPara = parameter as EditActionParameterClipMask;
            if (clipMaskPara != null)
            {
                EditActionParameterClipMask it = parameter as EditActionParameterClipMask;

                var commandRegistry = PublicInterface.Get<ICommandRegistry>();
                var move_mask = commandRegistry.CreateCommand<ISequenceMoveClipMask>();
                move_mask.SetSequence(GetSequence());
                move_mask.SetEditMode(EditMode);
                move_mask.ClipIndex = it.ClipIndex;
                move_mask.TrackIndex = it.TrackIndex;
                // The mask at SrcClipMaskIndex is moved to DstClipMaskIndex within the same clip
                // on the same track.
                move_mask.SrcClipMaskIndex = it.SrcClipMaskIndex;
                move_mask.DstClipMaskIndex = it.DstClipMaskIndex;
                // As with delete and select, the execution result is not passed back to the
                // caller.
                ExecuteCommand(move_mask, actionType == EditActionType.Check, testOnly);

                return EditActionResultBase.SuccessResult;
            }

            return EditActionResultBase.ErrorResult;
        }
        #endregion move clip mask action

        /// <summary>
        /// Looks up the placeholder image record once and caches it in _placeholderRecord. If the
        /// lookup fails, the field stays null and the lookup is tried again on the next call.
        /// </summary>
        public void GetPlaceHolderImgInfo()
        {
            if (_placeHolderRecord != null)
            {
                return;
            }
            var query = PublicInterface.Get<IAssetDbQuery>();
            if (query != null)
            {
                // Get the exe path.
                string codeBaseUrl = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uriBuilder = new UriBuilder(codeBaseUrl);

                string assemblyPath = Uri.UnescapeDataString(uriBuilder.Path);
                string directoryName = Path.GetDirectoryName(assemblyPath);
                // The placeholder is expected in a "resource" folder next to the assembly, and it
                // must already be in the asset database to be found.
                string placeHolderImgPath = Path.Combine(directoryName, "resource\\PlaceHolderBlack.jpg");
                DbFileRecordKeyPattern placeHolderPattern = new DbFileRecordKeyPattern(placeHolderImgPath);

                Guid guid = Guid.Empty;
                if (query.FindRecord(placeHolderPattern, out guid))
                {
                    IDbObject ptr = query.GetDbObject(guid);
                    _placeHolderRecord = ptr.Record as DbFileRecord;
                }
            }
        }

        /// <summary>
        /// Walks down from the track just below TrackIndex and returns one past the first non-mask
        /// track it finds. For example, with tracks 0 video, 1 mask, 2 mask and TrackIndex 3, it
        /// skips tracks 2 and 1 and returns 1. It returns 0 when TrackIndex is 0 or every lower
        /// track is a mask track.
        /// </summary>
        public uint GetInsertMaskTrackIndex(uint TrackIndex)
        {
            uint trackRes = 0;
            for (int index = (int)TrackIndex - 1; index >= 0; index--)
            {
                ITrack temp_track = Sequence.GetTrack((uint)index);
                if (temp_track.GetTrackType() != TrackType.Mask)
                {
                    trackRes = (uint)(index + 1);
                    break;
                }
            }
            return trackRes;
        }
        /// <summary>
        /// Sends the mask-creation start and drag times to the sequence, aligned to the frame
        /// length.
        /// </summary>
        private IEditActionResult DoEditAction_maskSetCreateSign(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            var maskClipInsertPara = parameter as EditActionParameterMaskClipInsert;
            if (maskClipInsertPara == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            else
            {
                var commandRegistry = PublicInterface.Get<ICommandRegistry>();
                var set_mask_sign = commandRegistry.CreateCommand<ISequenceSetMaskCreateSignCommand>();
                MTime end = (MTime)maskClipInsertPara.EndTime;
                MTime start = (MTime)maskClipInsertPara.StartTime;
                set_mask_sign.SetSequence(GetSequence());
                set_mask_sign.SetEditMode(EditMode);
                set_mask_sign.RecIn = start.Aligned(FrameLength);
                set_mask_sign.DragTime = end.Aligned(FrameLength);
                set_mask_sign.TrackIndex = maskClipInsertPara.TrackIndex;
                IEditActionResult ret = EditActionResultBase.ErrorResult;
                // The command result is stored on a local result object, but the method returns
                // SuccessResult regardless.
                ret.CanDo = ExecuteCommand(set_mask_sign, actionType == EditActionType.Check, testOnly);

                return EditActionResultBase.SuccessResult;
            }
        }
        /// <summary>
        /// Inserts a mask clip onto an existing track, with the placeholder image as its content,
        /// between the dragged start and end times.
        /// </summary>
        private IEditActionResult DoEditAction_maskClipInsert(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            var maskClipInsertPara = parameter as EditActionParameterMaskClipInsert;
            if (maskClipInsertPara == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            GetPlaceHolderImgInfo();
            // Without the placeholder record there is no asset to insert, so the action fails.
            if (_placeHolderRecord == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            // The SelectedEffectTrack change notification is raised before the command is built
            // and run.
            OnPropertyChanged("SelectedEffectTrack");
            uint trackCount = GetMaskTrackCnt(maskClipInsertPara.TrackIndex);
            var commandRegistry = PublicInterface.Get<ICommandRegistry>();
            var add_effect = commandRegistry.CreateCommand<ISequenceAddEffectClipCommand>();
            MTime end = (MTime)maskClipInsertPara.EndTime;
            MTime start = (MTime)maskClipInsertPara.StartTime;
            // The placeholder is inserted from source time 0 with an unassigned out point.
            add_effect.AddInsertInfo(new RecordInsertInfo(_placeHolderRecord.Guid, (MTime)0.0, MTime.Unassigned));
            add_effect.SetSequence(GetSequence());
            add_effect.SetEditMode(EditMode);
            // The new-track name is built from the mask track count plus one, even though NewTrack
            // is false and the existing TrackIndex is used.
            add_effect.NewTrackName = GetNewMaskTrackName(trackCount + 1);
            add_effect.TrackIndex = maskClipInsertPara.TrackIndex;
            add_effect.NewTrack = false;
            add_effect.MaskType = 0;
            // Both ends of the drag are aligned to FrameLength, so the clip starts and ends on
            // frame boundaries.
            add_effect.RecIn = start.Aligned(FrameLength);
            add_effect.IsDragAndCreate = true;
            add_effect.DragTime = end.Aligned(FrameLength);
            IEditActionResult ret = EditActionResultBase.ErrorResult;
            ret.CanDo = ExecuteCommand(add_effect, actionType == EditActionType.Check, testOnly);

            return EditActionResultBase.SuccessResult;
        }

        /// <summary>
        /// Check requests succeed at once. Other requests select the transition found on StartTrack
        /// at StartTime.
        /// </summary>
        private IEditActionResult DoEditAction_selectTransition(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.Check)
            {
                return EditActionResultBase.SuccessResult;
            }

            var selectPara = parameter as EditActionParameterSelect;
            if (selectPara == null)
            {
                return EditActionResultBase.ErrorResult;
            }

            var command = CreateCommand<ISequenceSelectTransCommand>();
            command.SetSequence(GetSequence());
            command.SetEditMode(EditMode);
            // Simulate is false at this point, because Check requests have already returned.
            command.Simulate = (actionType == EditActionType.Check);
            command.TrackIndex = (uint)selectPara.StartTrack;
            command.Position = (MTime)selectPara.StartTime;

            IEditActionResult ret = EditActionResultBase.ErrorResult;
            ret.CanDo = ExecuteCommand(command, actionType == EditActionType.Check, testOnly);

            return EditActionResultBase.SuccessResult;
        }
        /// <summary>
        /// Moves a transition by the distance between the drag's from and to times.
        /// </summary>
        private IEditActionResult DoEditAction_moveTransition(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.Check)
            {
                return EditActionResultBase.SuccessResult;
            }

            var moveTransitionPara = parameter as EditActionParameterClipMove;
            if (moveTransitionPara == null)
            {
                return EditActionResultBase.ErrorResult;
            }

            var command = CreateCommand<ISequenceAdjustTransitionCommand>();
            command.Simulate = (actionType == EditActionType.Check);
            command.SetSequence(GetSequence());
            command.SetEditMode(EditMode);
            command.TrackIndex = (uint)moveTransitionPara.FromTrackIndex;
            // The shift is the time difference. For example, dragging from 10.0 to 12.5 gives a
            // shift of 2.5, applied to the transition at position 10.0 on FromTrackIndex.
            command.Shift = (MTime)(moveTransitionPara.ToTime - moveTransitionPara.FromTime);
            command.UsePosition = true;
            command.TargetPosition = (MTime)moveTransitionPara.FromTime;
            IEditActionResult ret = EditActionResultBase.ErrorResult;
            ret.CanDo = ExecuteCommand(command, actionType == EditActionType.Check, testOnly);

            return EditActionResultBase.SuccessResult;
        }
        /// <summary>
        /// isGainCurClip is set only for a real Do action, never for checks or test runs.
        /// </summary>
        private void SetIsGainCurClip(EditActionType actionType, bool testOnly)
        {
            if ((!testOnly) && (actionType == EditActionType.Do))
            {
                isGainCurClip = true;
                ResDebug.wPrintf(804, 0x1E, "ExecuteEditAction\n");
            }
        }
        /// <summary>
        /// Runs on a background STA thread started from OnEditAction. For dragged purchase-music
        /// assets, it asks the purchase music manager to download a preview where needed.
        /// </summary>
        private void CheckDargInsertData(object data)
        {
            IList<IDbObject> assets = DataObjectHelper.GetData(data as IDataObject, DragDropFormats.DbObjectList) as IList<IDbObject>;

            if (assets != null)
            {
                PurchaseMusicItem item = null;
                foreach (IDbObject asset in assets)
                {
                    // The item is created from the first asset that yields one. After that, every
                    // later asset is checked through that same item.
                    if (item == null)
                    {
                        item = PurchaseMusicItem.Create(asset);
                    }
                    if (item != null)
                    {
                        // Check this item's status, download preview if needed.
                        if (item.IsPurchaseMusicDownLoadPreview(asset))
                        {
                            IPurchaseMusicManager mng = PublicInterface.Get<IPurchaseMusicManager>();
                            if (mng != null)
                            {
                                mng.DownLoadMusic(asset.Record.Id);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Real edit requests enter here. The Document must exist, and the action runs with
        /// testOnly false.
        /// </summary>
        protected override IEditActionResult OnEditAction(EditActions action, EditActionType actionType,
                                                          EditActionParameterBase parameter)
        {
            if (Document == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            if (action == EditActions.ClipInsert)
            {
                var clipInsertPara = parameter as EditActionParameterClipInsert;
                if (clipInsertPara != null)
                {
                    // For clip inserts, the dragged data is checked on a separate background STA
                    // thread. The thread is not waited on, so the insert runs alongside it.
                    System.Threading.Thread thread = new System.Threading.Thread(CheckDargInsertData);
                    thread.SetApartmentState(System.Threading.ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start(clipInsertPara.Data);
                }
            }
            IEditActionResult retValue = ExecuteEditAction(action, actionType, parameter, false);

            // The mode is updated after the action has run, whatever its result.
            UpdateModeOnAction(action, actionType);

            return retValue;
        }

        /// <summary>
        /// Capability queries enter here and run the same handlers with testOnly true. A missing
        /// Document gives a message error rather than the shared error result.
        /// </summary>
        protected override IEditActionResult OnCanEditAction(EditActions action, EditActionType actionType,
                                                             EditActionParameterBase parameter)
        {
            if (Document == null)
            {
                return new EditActionMessageError();
            }

            return ExecuteEditAction(action, actionType, parameter, true);
        }

        /// <summary>
        /// Gives each track a metadata bag holding default timeline-view properties, then merges
        /// any stored metadata from the track's document object into it.
        /// </summary>
        public override void OnTrackMetaDataRestore(ITrackViewStructure track, uint trackIndex)
        {
            //copy the meta first
            ValuePropertyBag MetaData = new ValuePropertyBag("MetaData");
            ValuePropertyBag TimelineView = new ValuePropertyBag("TimelineViewGuid");
            ValuePropertyDouble trackHeight;
            if (Sequence.GetTrack(trackIndex).GetTrackType() == TrackType.Mask)
            {
                // Mask tracks get TrackHeight values of 14, 1000 and 28, while other tracks get
                // 40, 1000 and 80.
                trackHeight = new ValuePropertyDouble("TrackHeight", "", 14, 1000, 28, true);
            }
            else
            {
                trackHeight = new ValuePropertyDouble("TrackHeight", "", 40, 1000, 80, true);
            }
            TimelineView.Add(trackHeight);

            ValuePropertyBool showWaveFormProp = new ValuePropertyBool("ShowWaveForm", "", true, true, true);
            TimelineView.Add(showWaveFormProp);

            MetaData.Add(TimelineView);

            // When the track has no document object or no stored "MetaData", only the defaults are
            // applied.
            var track_snapshot = Document.GetObject(Sequence.GetTrackId(trackIndex));
            if (track_snapshot != null)
            {
                var meta = track_snapshot.GetMetadata("MetaData");
                if (meta != null)
                {
                    MetaData.XMLMerge(meta);
                }
            }

            track.PropertyBag = MetaData;
        }

        /// <summary>
        /// Returns the largest value GetClipTime gives with argument 1 across every clip on every
        /// track, or 0 when there are no clips.
        /// </summary>
        public double GetLastClipTime()
        {
            double endTime = 0;
            // The loop runs over TrackStructure.Count but reads tracks from Sequence, and null
            // tracks are skipped.
            for (uint ix = 0; ix < TrackStructure.Count; ix++)
            {
                ITrack trk = Sequence.GetTrack(ix);
                if (trk != null)
                {
                    uint size = (uint)trk.GetTrackLength();
                    for (uint i = 0; i < size; i++)
                    {
                        double end = trk.GetClipTime(i, 1);
                        if (end > endTime)
                        {
                            endTime = end;
                        }
                    }
                }
            }
            return endTime;
        }

        public bool IsInsertMode
        {
            set
            {
                if (_isInsertMode != value)
                {
                    _isInsertMode = value;
                    OnPropertyChanged("IsInsertMode");
                    // IsTransitionInsertMode depends on IsInsertMode, so both notifications are
                    // raised when it changes.
                    OnPropertyChanged("IsTransitionInsertMode");
                }
            }
            get
            {
                return _isInsertMode;
            }
        }

        /// <summary>
        /// The stored flag takes effect only while insert mode is on. When IsInsertMode is false,
        /// the getter returns false.
        /// </summary>
        public bool IsTransitionInsertMode
        {
            private set
            {
                if (_isTransitionInsertMode != value)
                {
                    _isTransitionInsertMode = value;
                    OnPropertyChanged("IsTransitionInsertMode");
                }
            }
            get
            {
                return _isTransitionInsertMode && IsInsertMode;
            }
        }

        public bool IsInsertAllowed
        {
            set
            {
                if (_isInsertAllowed != value)
                {
                    _isInsertAllowed = value;
                    OnPropertyChanged("IsInsertAllowed");
                }
            }
            get
            {
                return _isInsertAllowed;
            }
        }

        public double InsertScrubberTime
        {
            set
            {
                // The value is passed through OnRangeScrubberTime, and the result also becomes
                // ScrubberTime. This setter raises its notification even when the value has not
                // changed.
                _insertScrubberTime = OnRangeScrubberTime(value);
                OnPropertyChanged("InsertScrubberTime");
                ScrubberTime = _insertScrubberTime;
            }
            get
            {
                return _insertScrubberTime;
            }
        }

        public bool IsRulerEnabled
        {
            set
            {
                if (_isRulerEnabled != value)
                {
                    _isRulerEnabled = value;
                    OnPropertyChanged("IsRulerEnabled");
                }
            }
            get
            {
                return _isRulerEnabled;
            }
        }
        /// <summary>
        /// Turning mark in/out mode on or off also sets isMarkMode to the same value.
        /// </summary>
        public bool IsMarkInOutMode
        {
            set
            {
                if (_isMarkInOutMode != value)
                {
                    _isMarkInOutMode = value;
                    //Set Splice Drage Mode
                    isMarkMode = _isMarkInOutMode;
                    OnPropertyChanged("IsMarkInOutMode");
                }
            }
            get
            {
                return _isMarkInOutMode;
            }
        }
        /// <summary>
        /// This computed property raises no change notification of its own.
        /// </summary>
        public bool IsAddTrackButtonVisible
        {
            get
            {
                return !JalreVia.IsMultiCameraView;
            }
        }

        /// <summary>
        /// Notifications are raised only when the value actually changes.
        /// </summary>
        public bool IsMarkInOutEdit
        {
            set
            {
                if (_isMarkInOutEdit != value)
                {
                    _isMarkInOutEdit = value;
                    OnPropertyChanged("IsMarkInOutEdit");
                }
            }

            get
            {
                return _isMarkInOutEdit;
            }
        }
    }
}
