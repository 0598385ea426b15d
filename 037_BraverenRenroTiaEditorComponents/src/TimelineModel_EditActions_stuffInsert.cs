/*
 * Handles a "stuff insert" edit action on the timeline. It turns the dropped or passed data (a
 * data object, a list of database objects or a list of IDs) into insert-info entries on a sequence
 * insert command, then sets up that command from the project settings, the action parameter and
 * the timeline's modes, and executes or only tests it. A Cancel action just clears the insert-mode
 * flags. Source mark-in/mark-out is used only when the drag hint asks for it. For a montage
 * template scene, non-Start actions also protect the document version and run the split-screen
 * video format step. When not testing, the insert and scrubbing flags are then updated from the
 * result.
 */
using System.Collections.Generic;
using System.Windows;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.AppFramework;
using Braveren.RenroTia.ElromexTools;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineModel
    {
        /// <summary>
        /// With testOnly set, the command is only checked and none of the timeline's state
        /// properties are changed. The returned CanDo combines the locked-track check, the command
        /// execution and, for scenes, the split-screen step.
        /// </summary>
        private IEditActionResult DoEditAction_stuffInsert(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            IEditActionResult result = EditActionResultBase.SuccessResult;

            // Cancel does not read the parameter and resets the flags only for a real (non-test)
            // call.
            if (actionType == EditActionType.Cancel)
            {
                if (!testOnly)
                {
                    IsInsertMode = false;
                    IsInsertAllowed = false;
                    IsScrubbing = false;
                }
                return result;
            }

            // Everything below reads ToTime, Data, track index and flags from this clip insert
            // parameter.
            EditActionParameterClipInsert param = parameter as EditActionParameterClipInsert;
            double frameLength = (double)VideoFormat.FrameLength;

            // The requested drop time is snapped to a multiple of the video format's frame length,
            // so the insert lands on a frame boundary.
            MTime insertTime = new MTime(param.ToTime).Align(frameLength);

            ISequenceStuffInsertCommand command = CreateCommand<ISequenceStuffInsertCommand>();
            string hint = "";
            IList<IDbObject> records = null;
            IList<ID> ids = null;
            // A drag-and-drop data object can carry IDs, database records and a hint string
            // together, and each of them is read separately.
            if (param.Data is IDataObject)
            {
                ids = DataObjectHelper.GetData(param.Data as IDataObject, DragDropFormats.ObjectIdList) as IList<ID>;
                records = DataObjectHelper.GetData(param.Data as IDataObject, DragDropFormats.DbObjectList) as IList<IDbObject>; ;
                hint = (string)DataObjectHelper.GetData(param.Data as IDataObject, DragDropFormats.InsertClipHint);
            }
            else if (param.Data is IList<IDbObject>)
            {
                records = param.Data as IList<IDbObject>; ;
            }
            else if (param.Data is IList<ID>)
            {
                ids = param.Data as IList<ID>;
            }

            // Data of any other type, or a data object holding neither list, cannot be inserted.
            if(records == null && ids == null)
            {
                return EditActionResultBase.ErrorResult;
            }

            // Unassigned marks mean no source range, and the destination covers both video and
            // audio until the source says otherwise.
            MTime markIn = MTime.Unassigned;
            MTime markOut = MTime.Unassigned;
            MTime duration = MTime.Unassigned;
            SourceCategories destinationCategory = SourceCategories.Video | SourceCategories.Audio;
            // Only with this hint are the marks and source category fetched through
            // OnGetMarkInMarkOut, which fills the struct.
            if (hint == "UseSourceMarkInMarkOut")
            {
                MarkInMarkOutStruct markInOut;
                OnGetMarkInMarkOut(out markInOut);
                markIn = markInOut.MarkIn;
                markOut = markInOut.MarkOut;
                duration = markInOut.Duration;
                destinationCategory = markInOut.SourceCategory;
            }



            // stuffVisualContent gates new-track creation, isScene changes format deduction,
            // subcommand mode and version protection, and titleProjectName becomes the command's
            // UniqueName.
            bool stuffVisualContent = false;
            bool isScene = false;
            bool isTitleProject = false;
            string titleProjectName = string.Empty;

            if (records != null)
            {
                IAssetTypeRegistry registry = PublicInterface.Get<IAssetTypeRegistry>();
                // Only a drop of exactly one montage template record counts as a scene. Without a
                // registry it never does.
                if (records != null && records.Count == 1 && registry != null)
                {
                    if (records[0].Record.AssetType == registry.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName))
                    {
                        isScene = true;
                    }
                }

                // When the music purchase feature is on, project-type assets are not rejected
                // below, because a music project is also a project asset.
                bool isMusic = IsFeatureEnabled[PixieFeatureenum.FeatureMusicPurchaseSupport.ToString()];

                foreach (var dbObject in records)
                {

                    RecordInsertInfo info = null;
                    SceneInsertInfo sceneInsertInfo = null;

                    // don't add music since it is about to be downloaded, all actions are in the attached event's processing routine.
                    PurchaseMusicItem item = PurchaseMusicItem.Create(dbObject);
                    if (item != null && !item.IsHttpWebConnection())
                    {
                        continue;
                    }

                    // Any record that is not an effect asset counts as visual content, so a drop
                    // of effects alone never creates a new track.
                    if (!AssetDbHelper.AssetTypeRegistry.IsFxAsset(dbObject.Record.AssetType))
                    {
   
                        stuffVisualContent = true;
                    }
                    // Multi-record drops, and single records that are neither audio nor video, get
                    // type-specific handling. Source marks are applied to records only in the
                    // single audio or video case.
                    if (records.Count > 1 || (dbObject.Record.AssetType != _audioAssetType && dbObject.Record.AssetType != _videoAssetType))
                    {
                        if (dbObject.Record.AssetType == _pictureAssetType)
                        {
                            // Stills have no length of their own, so they get the project's
                            // default stills duration, or 1 second when there are no settings,
                            // both aligned to frames and starting at offset 0.
                            MTime desiredDuration;
                            if (ProjectSettings != null)
                            {
                                desiredDuration = new MTime(ProjectSettings.DefaultStillsDuration).Align(frameLength);
                            }
                            else
                            {
                                desiredDuration = new MTime(1.0).Align(frameLength);
                            }
                            info = new RecordInsertInfo(dbObject.Record.Guid, new MTime(0.0), desiredDuration);
                        }
                        else if (dbObject.Record.AssetType == _titleAssetType && hint == "UseDefaultDuration")
                        {
                            // Reached only for titles carrying the UseDefaultDuration hint; other
                            // titles fall to the later branches.
                            MTime desiredDuration;
                            if (ProjectSettings != null)
                            {
                                DbFxRecord fxRec = dbObject.Record as DbFxRecord;
                                // 3D titles take their own default duration instead of the
                                // ordinary title default.
                                if (fxRec.EffectGuid == JalreVia.Title3DID)
                                {
                                    desiredDuration = new MTime(ProjectSettings.Default3DTitleDuration).Align(frameLength);
                                }
                                else
                                {
                                    desiredDuration = new MTime(ProjectSettings.DefaultTitleDuration).Align(frameLength);
                                }
                            }
                            else
                            {
                                desiredDuration = new MTime(1.0).Align(frameLength);
                            }
                            info = new RecordInsertInfo(dbObject.Record.Guid, new MTime(0.0), desiredDuration);
                        }
                        else if (dbObject.Record.AssetType == _dvdProjectType ||
                          dbObject.Record.AssetType == _dvdMenuType ||
                          dbObject.Record.AssetType == _movieBundleType ||
                          dbObject.Record.AssetType == _dvdBundleType ||
                          (!isMusic && AssetDbHelper.AssetTypeRegistry.IsProjectAsset(dbObject.Record.AssetType))) // music project is also a project asset type
                        {
                            // Rejecting here drops the whole action: entries already added are
                            // discarded, and the command is never executed.
                            return EditActionResultBase.ErrorResult;
                        }
                        else if (dbObject.Record.AssetType == _transitionAssetType)
                        {
                            // A transition hands the entire action, with the same action type and
                            // test flag, to the transition insert path.
                            return DoEditAction_transitionInsert(actionType, param, testOnly);
                        }
                        else if (dbObject.Record is DbSubRecord && ((dbObject.Record.StatusFlags & DbRecordStatusFlags.HasSceneInformation) == DbRecordStatusFlags.HasSceneInformation))
                        {
                            // The sub-id path is copied element by element into a uint array, and
                            // the scene is addressed through its super record's id, with no offset
                            // or duration.
                            DbSubRecord subRec = (DbSubRecord)dbObject.Record;
                            uint[] path = new uint[subRec.SubIdPath.Length];
                            for (uint i = 0; i < subRec.SubIdPath.Length; ++i)
                            {
                                path[i] = (uint)subRec.SubIdPath[i];
                            }
                            sceneInsertInfo = new SceneInsertInfo(subRec.SuperRecordId, path, MTime.Unassigned, MTime.Unassigned);
                        }
                        else if (dbObject.Record.AssetType == _titleProjectAssetType)
                        {
                            // If several title projects are dropped, the last one's display name
                            // is the one kept.
                            info = new RecordInsertInfo(dbObject.Record.Guid, MTime.Unassigned, MTime.Unassigned);
                            DbFileRecord fileRec = dbObject.Record as DbFileRecord;
                            if(fileRec != null)
                            {
                                titleProjectName = fileRec.DisplayName;
                            }
                        }
                        else
                        {
                            info = new RecordInsertInfo(dbObject.Record.Guid, MTime.Unassigned, MTime.Unassigned);
                        }
                    }
                    else if (dbObject.Record is DbSubRecord && ((dbObject.Record.StatusFlags & DbRecordStatusFlags.HasSceneInformation) == DbRecordStatusFlags.HasSceneInformation))
                    {
                        DbSubRecord subRec = (DbSubRecord)dbObject.Record;
                        uint[] path = new uint[subRec.SubIdPath.Length];
                        for (uint i = 0; i < subRec.SubIdPath.Length; ++i)
                        {
                            path[i] = (uint)subRec.SubIdPath[i];
                        }
                        // Only a positive range is used. For example, mark-in 2 s and mark-out 5 s
                        // give offset 2 s and duration 3 s, while equal or reversed marks fall
                        // back to unassigned times.
                        if (markIn.IsAssigned && markOut.IsAssigned && (markOut - markIn) > MTime.FromSeconds(0.0))
                        {
                            sceneInsertInfo = new SceneInsertInfo(subRec.SuperRecordId, path, markIn, (markOut - markIn));
                        }
                        else
                        {
                            sceneInsertInfo = new SceneInsertInfo(subRec.SuperRecordId, path, MTime.Unassigned, MTime.Unassigned);
                        }
                    }
                    else if (markIn.IsAssigned && markOut.IsAssigned && (markOut - markIn) > MTime.FromSeconds(0.0))
                    {
                        info = new RecordInsertInfo(dbObject.Record.Guid, markIn, (markOut - markIn));
                    }
                    else
                    {
                        info = new RecordInsertInfo(dbObject.Record.Guid, MTime.Unassigned, MTime.Unassigned);
                    }
                        

                    // Each branch above sets at most one of these, and a record info takes
                    // precedence.
                    if (info != null)
                    {
                        command.AddInsertInfo(info);
                    }
                    else if (sceneInsertInfo != null)
                    {
                        command.AddInsertInfo(sceneInsertInfo);
                    }
                }
            }

            if (ids != null)
            {
                // IDs always count as visual content and take the source marks no matter how many
                // there are.
                foreach (ID id in ids)
                {
                    stuffVisualContent = true;
                    IDInsertInfo info;
                    if (markIn.IsAssigned && markOut.IsAssigned && (markOut - markIn) > MTime.FromSeconds(0.0))
                    {
                        info = new IDInsertInfo(id, markIn, (markOut - markIn));
                    }
                    else
                    {
                        info = new IDInsertInfo(id, MTime.Unassigned, MTime.Unassigned);
                    }
                    command.AddInsertInfo(info);
                }
            }

            // Stays empty unless a title project record was seen.
            command.UniqueName = titleProjectName;
            command.IsGraphStuff = param.IsGraphStuff;
            command.SetSequence(GetSequence());
            command.Is3DEnable = IsFeatureEnabled[PixieFeatureenum.Feature3DProjects.ToString()];
            // A scene never deduces the sequence format from its first clip.
            if (!isScene)
            {
                command.DeduceFormatFromFirstClip = ProjectSettings.IsUseFirstClipSettings;
            }
            else
            {
                command.DeduceFormatFromFirstClip = false;
            }
            command.ReplaceExistingClip = param.Replace;

            command.Position = insertTime;
            // A new track is created only when the parameter asks for one and something non-effect
            // is being inserted.
            command.InsertNewTrack = param.InsertTrack && stuffVisualContent;
            command.Categories = (Braveren.TaltaNia.Commands.Sequence.SourceCategories)destinationCategory;
            // Names the track that would follow the current last one; with 3 tracks, the name is
            // built for 4.
            command.NewTrackName = GetNewTrackName(Sequence.GetTrackCount() + 1);
            command.TrackIndex = param.ToTrackIndex;
            // Magnetic snapping uses the timeline's MagneticFrames, and 0 disables snapping.
            command.SnapFrames = param.UseMagnetic ? MagneticFrames : 0;
            command.AutoSnapFirstClip = IsMagneticMode;
            command.SetEditMode(EditMode);
            // An explicit default format is given only when the format is not taken from the first
            // clip.
            if (!ProjectSettings.IsUseFirstClipSettings)
            {
                command.DefaultFormat = ProjectSettings.DefaultVideoFormat;
            }
            // Non-Start scene actions run as a subcommand.
            if (isScene && actionType != EditActionType.Start)
            {
                command.IsSubcommand = true;
            }
            command.ReplaceDefaultTitleString = param.ReplaceDefaultTitleString;
            IBaseClip insertClip = this.Sequence.As<IBaseClip>();
            IDbObject dragDropClip = null;
            if (insertClip != null)
            {
                dragDropClip = SequenceHelper.GetClipDbObject(insertClip);
            }

            // A protected target track marks the result as a locked-track error, which skips
            // execution below. An index at or beyond the track count is not checked.
            if((param.ToTrackIndex < Sequence.GetTrackCount() && Sequence.IsTrackProtected(param.ToTrackIndex)))
            {
                result = new EditActionMessageError(EditActionErrorTypes.LockedTrackError, EditActions.StuffInsert);
            }

            if (!testOnly)
            {
                InsertScrubberTime = param.ToTime;
                // Insert mode stays on only while the action is in its Start phase.
                IsInsertMode = actionType == EditActionType.Start;
                if (param.ForceScrubbing)
                {
                    IsScrubbing = true;
                }
            }

            // The document version is captured and protected before the command runs, so the state
            // before the montage template insert is preserved.
            if (isScene && actionType != EditActionType.Start && !testOnly)
            {
                MontageTemplateBeginDocumentVersion = Document.DocumentVersion;
                Document.SetVersionProtection(MontageTemplateBeginDocumentVersion, true);
            }
            // ExecuteCommand is told whether this is the Start phase and whether to only test.
            if (result.CanDo)
            {
                result.CanDo = ExecuteCommand(command, actionType == EditActionType.Start, testOnly);
            }
            if (isScene && actionType != EditActionType.Start && !testOnly)
            {
                // also stuff split-screen video format at this track time duration
                result.CanDo = AsyncSplitScreenVideoFormat(param.ToTrackIndex, param.ToTime, true) && result.CanDo;

            }
            // Insertion stays allowed only during Start; any later phase ends it and stops
            // scrubbing.
            if (!testOnly)
            {
                IsInsertAllowed = result.CanDo;
                if (actionType != EditActionType.Start)
                {
                    IsInsertAllowed = false;
                    IsScrubbing = false;
                }

            }
            return result;

        }
    }
}
