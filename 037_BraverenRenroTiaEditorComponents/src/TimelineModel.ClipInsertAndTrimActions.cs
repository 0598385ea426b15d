/*
 * Handles three timeline edit actions: inserting dropped media, selecting trim points and trimming
 * clips. Each method receives an action type, a typed parameter and a testOnly flag, and returns
 * early for TestDrop. Otherwise it creates a sequence command with CreateCommand, configures it
 * and hands it to ExecuteCommand, passing a do flag that is true only for EditActionType.Do. The
 * outcome is reported through result.CanDo. When testOnly is false the methods also update shared
 * UI state (IsInsertAllowed, IsScrubbing, InsertScrubberTime, IsInsertMode, TimelineEditModes), so
 * callers see the drop or trim reflected while it is being previewed.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Timeline model
    /// </summary>
    public partial class TimelineModel : SequenceModel, ITimelineModel
    {
        #region DoEditAction_clipInsert

        /// <summary>
        /// Turns a drop payload into insert infos and runs one of two kinds of command: a
        /// panel-source command when the target is a visual track, or an ISequenceInsertCommand
        /// otherwise. Returns ErrorResult for unusable payloads, a locked-track error for protected
        /// tracks, or a result whose CanDo comes from the executed command(s). Action types other
        /// than Do execute with the do flag false, and the insert flags are cleared afterwards.
        /// </summary>
        private IEditActionResult DoEditAction_clipInsert(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {

            // Starts from success, so the CanDo checks further down let execution proceed unless
            // an earlier step has changed the result.
            IEditActionResult result = EditActionResultBase.SuccessResult;

            // TestDrop does not inspect the payload at all; when testOnly is false it only clears
            // the insert and scrubbing flags.
            if (actionType == EditActionType.TestDrop)
            {

                if (!testOnly)
                {
                    IsInsertAllowed = false;
                    IsScrubbing = false;
                }


                return result;
            }

            EditActionParameterClipInsert parameterClipInsert = parameter as EditActionParameterClipInsert;

            double frameLength = VideoFormat.FrameLength;

            // Drop time is aligned to the frame length of the current video format before it
            // becomes the insert position; the visual-track branch below uses the unaligned ToTime
            // instead.
            MTime time = new MTime(parameterClipInsert.ToTime).Align(frameLength);
            // Created up front but configured and executed only on the non-visual path.
            ISequenceInsertCommand command = CreateCommand<ISequenceInsertCommand>();

            // Stays empty unless the payload is an IDataObject, so both hint branches below apply
            // only to data-object drops.
            string insertClipHint = "";

            System.Collections.Generic.IList<IDbObject> dbObjectList = null;
            System.Collections.Generic.IList<ID> idList = null;
            // Three payload shapes are accepted, checked in this order: a WPF IDataObject that may
            // carry an id list, a db object list and a hint string; a bare list of db objects; or
            // a bare list of ids.
            if (parameterClipInsert.Data is IDataObject)
            {
                idList = DataObjectHelper.GetData(parameterClipInsert.Data as IDataObject, DragDropFormats.ObjectIdList) as System.Collections.Generic.IList<ID>;
                dbObjectList = DataObjectHelper.GetData(parameterClipInsert.Data as IDataObject, DragDropFormats.DbObjectList) as System.Collections.Generic.IList<IDbObject>;
                insertClipHint = (string)DataObjectHelper.GetData(parameterClipInsert.Data as IDataObject, DragDropFormats.InsertClipHint);
            }
            else if (parameterClipInsert.Data is System.Collections.Generic.IList<IDbObject>)
            {
                dbObjectList = parameterClipInsert.Data as System.Collections.Generic.IList<IDbObject>;
            }
            else if (parameterClipInsert.Data is System.Collections.Generic.IList<ID>)
            {
                idList = parameterClipInsert.Data as System.Collections.Generic.IList<ID>;
            }

            // A payload that yields neither list, such as an unrecognised type, is rejected.
            if (dbObjectList == null && idList == null)
            {
                return EditActionResultBase.ErrorResult;
            }

            // Marks stay unassigned and the category stays AV unless one of the two hints supplies
            // other values.
            MTime markIn = MTime.Unassigned;
            MTime markOut = MTime.Unassigned;
            MTime duration = MTime.Unassigned;
            SourceCategories sourceCategory = SourceCategories.AV;


            // The source hint copies the current mark-in, mark-out, duration and source category
            // reported by OnGetMarkInMarkOut.
            if (insertClipHint == "UseSourceMarkInMarkOut")
            {
                MarkInMarkOutStruct markInMarkOutStruct;
                OnGetMarkInMarkOut(out markInMarkOutStruct);

                markIn = markInMarkOutStruct.MarkIn;
                markOut = markInMarkOutStruct.MarkOut;
                duration = markInMarkOutStruct.Duration;
                sourceCategory = markInMarkOutStruct.SourceCategory;

            }

            ISettings applicationSettings = PublicInterface.Get<ISettings>();
            Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo> dict = new Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo>();
            // The library hint reads the persisted preview history, keyed by record Guid. An
            // MInfinity mark-in becomes 0 and a PInfinity mark-out becomes the record's duration;
            // for example, a stored (MInfinity, 5s) entry on a 10s record gives markIn 0 and
            // markOut 5s.
            if (insertClipHint == "UseLibraryMarkInMarkOut")
            {
                dict = applicationSettings.ReadObjectBin<Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo>>("MediaEditor", "PreviewClipHistoryD", new Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo>());
                // Only a single-object drop seeds the shared marks here; multi-object drops look
                // up each record inside the loop below.
                if (dbObjectList.Count == 1)
                {
                    if (dict.ContainsKey(dbObjectList[0].Record.Guid))
                    {
                        markIn = dict[dbObjectList[0].Record.Guid].MarkIn == MTime.MInfinity? new MTime(0): dict[dbObjectList[0].Record.Guid].MarkIn;
                        markOut = dict[dbObjectList[0].Record.Guid].MarkOut == MTime.PInfinity? dbObjectList[0].Record.Duration : dict[dbObjectList[0].Record.Guid].MarkOut;
                    }
                }
            }


            ITrack track = Sequence.GetTrack(parameterClipInsert.ToTrackIndex);

            // On a visual track the dropped media does not become a new clip. Instead it is
            // attached as the panel source of the mask effect clip found at the drop time.
            if (track != null && track.GetTrackType() == TrackType.Visual)
            {

                //get track info
                uint trackNST;
                uint trackNET;
                MTime imTime = new MTime(parameterClipInsert.ToTime);
                // GetRange fills trackNST and trackNET for the given time. A nonzero difference is
                // treated as a clip being present, and trackNST is then used as that clip's index.
                Sequence.GetRange(parameterClipInsert.ToTrackIndex, imTime, imTime, out trackNST, out trackNET);
                if (!testOnly)
                {
                    InsertScrubberTime = (double)imTime;
                }

                result.CanDo = trackNET - trackNST != 0;

                RecordInsertInfo recInfo = null;
                // Id-list drops leave recInfo null. A db-object drop must contain exactly one
                // item, and that item must be a Video or Picture asset; anything else is an error.
                if (dbObjectList != null)
                {
                    if (dbObjectList.Count > 1)
                    {
                        return EditActionResultBase.ErrorResult;
                    }

                    var dbobj = dbObjectList[0];
                    if (dbobj != null)
                    {
                        if (dbobj.Record.AssetType == AssetDbHelper.GetTypeId("Video") ||
                            dbobj.Record.AssetType == AssetDbHelper.GetTypeId("Picture"))
                        {
                            recInfo = new RecordInsertInfo(dbobj.Record.Guid, MTime.Unassigned, MTime.Unassigned);
                        }
                        else
                        {
                            return EditActionResultBase.ErrorResult;
                        }
                    }
                }

                if (result.CanDo)
                {
                    // The target clip must be an effect source whose mask type is Panel; plain
                    // clips and other mask types reject the drop.
                    var clip = track.GetClip(trackNST);
                    var source = clip.As<ISource>();
                    var effect = source == null ? null : source.As<IEffectSource>();

                    if (effect == null || effect.MaskType != MaskType.Panel)
                    {
                        return EditActionResultBase.ErrorResult;
                    }

                    var srcEffect = effect.GetSourceEffect();

                    // Whether the effect already has a panel of the panel asset type decides
                    // between the Add and Replace commands.
                    var panelSource = effect.GetMaskPanel(MaskEditorModel.PanelAssetType);

                    // UI state is set before execution so that the preview follows the drop
                    // position; insert mode is on only for Do.
                    if (!testOnly)
                    {
                        InsertScrubberTime = parameterClipInsert.ToTime;
                        IsInsertMode = actionType == EditActionType.Do;
                        if (parameterClipInsert.ForceScrubbing)
                        {
                            IsScrubbing = true;
                        }
                    }

                    // Adding a new panel needs the property the source effect exposes for its
                    // categories. That property becomes the mask shape operator, and the target is
                    // addressed by track index and clip index.
                    if (panelSource == null)
                    {
                        var property = srcEffect == null ? null : srcEffect.GetProperty(srcEffect.Categories);
                        if (property == null)
                        {
                            return EditActionResultBase.ErrorResult;
                        }

                        var panelCmd = CreateCommand<ISequencePanelSourceCommand_Add>();
                        panelCmd.AddInsertInfo(recInfo);
                        panelCmd.SetFilterSourceID(source.ObjectId);
                        panelCmd.TrackIndex = parameterClipInsert.ToTrackIndex;
                        panelCmd.ClipIndex = trackNST;
                        panelCmd.SourceType = MaskEditorModel.PanelAssetType;
                        panelCmd.MaskShapeOp = property;
                        panelCmd.PanelSourcePropertyID = EffectGuidParameterIDs.MaskPanelPropertyID;

                        result.CanDo = ExecuteCommand(panelCmd, actionType == EditActionType.Do, testOnly);

                    }
                    else
                    {
                        // Replacing an existing panel only needs the record, the filter source and
                        // the source type.
                        var panelCmd = CreateCommand<ISequencePanelSourceCommand_Replace>();
                        panelCmd.AddInsertInfo(recInfo);
                        panelCmd.SetFilterSourceID(source.ObjectId);
                        panelCmd.SourceType = MaskEditorModel.PanelAssetType;
                        result.CanDo = ExecuteCommand(panelCmd, actionType == EditActionType.Do, testOnly);
                    }
                }

                // IsInsertAllowed mirrors CanDo only for Do; for every other action type both
                // flags are cleared once the preview has run.
                if (!testOnly)
                {
                    IsInsertAllowed = result.CanDo;

                    if (actionType != EditActionType.Do)
                    {
                        IsInsertAllowed = false;
                        IsScrubbing = false;
                    }
                }

                return result;
            }

            // isTransitionNotExist becomes true as soon as any non-Fx asset or any id is dropped,
            // and it gates new-track creation. isProjectTemplate marks a drop consisting of a
            // single montage template.
            bool isTransitionNotExist = false;
            bool isProjectTemplate = false;

            if (dbObjectList != null)
            {
                var registry = PublicInterface.Get<IAssetTypeRegistry>();

                if (dbObjectList != null && dbObjectList.Count == 1 &&
                    dbObjectList[0].Record.AssetType == registry.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName))
                {
                    isProjectTemplate = true;
                }
                // When this feature flag is off, project assets are rejected in the loop below.
                bool xDcamPlugin = IsFeatureEnabled[PixieFeatureenum.UseXDCamProxyMediaPackage.ToString()];

                // Each db object contributes at most one record or scene insert info to the shared
                // command.
                foreach (var dbObj in dbObjectList)
                {
                    RecordInsertInfo recInfo = null;
                    SceneInsertInfo sceneInfo = null;
                    // Purchasable music items are skipped, not rejected, when IsHttpWebConnection
                    // reports no connection.
                    var pm = PurchaseMusicItem.Create(dbObj);
                    if (pm != null && !pm.IsHttpWebConnection())
                        continue;

                    if (!AssetDbHelper.AssetTypeRegistry.IsFxAsset(dbObj.Record.AssetType))
                    {
                        isTransitionNotExist = true;
                    }

                    // Multi-object drops, and single drops of anything other than audio or video,
                    // get per-type defaults. A single audio or video drop uses the shared marks
                    // taken from the hints.
                    if(dbObjectList.Count > 1 || (dbObj.Record.AssetType != _audioAssetType && dbObj.Record.AssetType != _videoAssetType))
                    {
                        // Pictures are inserted from 0 for the project's default still duration,
                        // aligned to the frame length; without project settings one time unit,
                        // aligned, is used instead.
                        if (dbObj.Record.AssetType == _pictureAssetType)
                        {
                            MTime stillDuration;
                            if (ProjectSettings != null)
                            {
                                stillDuration = new MTime(ProjectSettings.DefaultStillsDuration).Align(frameLength);
                            }
                            else
                            {
                                stillDuration = new MTime(1).Align(frameLength);
                            }
                            recInfo = new RecordInsertInfo(dbObj.Record.Guid, new MTime(0), stillDuration);
                        }
                        else if (dbObj.Record.AssetType == _titleAssetType)
                        {
                            MTime titleDuration;
                            if (ProjectSettings != null)
                            {
                                DbFxRecord record = dbObj.Record as DbFxRecord;
                                if (record.EffectGuid == JalreVia.Title3DID)
                                {
                                    titleDuration = new MTime(ProjectSettings.Default3DTitleDuration).Align(frameLength);
                                }
                                else
                                {
                                    titleDuration = new MTime(ProjectSettings.DefaultTitleDuration).Align(frameLength);
                                }
                            }
                            else
                            {
                                titleDuration = new MTime(1).Align(frameLength);
                            }
                            // Title records are inserted from 0 with an unassigned length.
                            recInfo = new RecordInsertInfo(dbObj.Record.Guid, new MTime(0), MTime.Unassigned);
                        }
                        else
                        {
                            // Disc projects, menus, bundles and (with the feature off) project
                            // assets abort the whole drop with an error, even if earlier items
                            // already added insert infos.
                            if (dbObj.Record.AssetType == _dvdProjectType ||
                                     dbObj.Record.AssetType == _dvdMenuType ||
                                     dbObj.Record.AssetType == _movieBundleType ||
                                     dbObj.Record.AssetType == _dvdBundleType ||
                                     (!xDcamPlugin && AssetDbHelper.AssetTypeRegistry.IsProjectAsset(dbObj.Record.AssetType)))
                            {
                                return EditActionResultBase.ErrorResult;
                            }

                            // A transition hands the entire action to
                            // DoEditAction_transitionInsert; the remaining items and the infos
                            // already added to this command are not used.
                            if (dbObj.Record.AssetType == _transitionAssetType)
                            {
                                return DoEditAction_transitionInsert(actionType, parameterClipInsert, testOnly);
                            }

                            // Sub-records carrying scene information become a scene insert
                            // addressed by the super record id and the sub-id path converted to
                            // uint, with unassigned marks.
                            if (dbObj.Record is DbSubRecord && ((dbObj.Record.StatusFlags & DbRecordStatusFlags.HasSceneInformation) == DbRecordStatusFlags.HasSceneInformation))
                            {
                                var info = (DbSubRecord)dbObj.Record;
                                uint[] ids = new uint[info.SubIdPath.Length];

                                for (var i = 0u; i < info.SubIdPath.Length; i++)
                                {
                                    ids[i] = (uint)info.SubIdPath[i];
                                }

                                sceneInfo = new SceneInsertInfo(info.SuperRecordId, ids, MTime.Unassigned, MTime.Unassigned);
                            }
                            else
                            {
                                // Marks are reset for each object and then read from history. A
                                // positive span such as 2s..7s inserts from 2s for 5s; a mark-in
                                // alone gives an open-ended insert; any other case inserts the
                                // full record.
                                if (insertClipHint == "UseLibraryMarkInMarkOut")
                                {
                                    // If the settings service is unavailable, no insert info is
                                    // built and the item adds nothing to the command.
                                    if (applicationSettings != null)
                                    {
                                        markIn = MTime.Unassigned;
                                        markOut = MTime.Unassigned;
                                        if (dict.ContainsKey(dbObj.Record.Guid))
                                        {
                                            markIn = dict[dbObj.Record.Guid].MarkIn == MTime.MInfinity ? new MTime(0) : dict[dbObj.Record.Guid].MarkIn;
                                            markOut = dict[dbObj.Record.Guid].MarkOut == MTime.PInfinity ? dbObj.Record.Duration : dict[dbObj.Record.Guid].MarkOut;
                                        }

                                        if (markIn.IsAssigned && markOut.IsAssigned && ((markOut - markIn) > new MTime(0)))
                                        {
                                            recInfo = new RecordInsertInfo(dbObj.Record.Guid, markIn, markOut - markIn);
                                        }
                                        else if (markIn.IsAssigned && markOut.IsUnassigned)
                                        {
                                            recInfo = new RecordInsertInfo(dbObj.Record.Guid, markIn, MTime.Unassigned);
                                        }
                                        else
                                        {
                                            recInfo = new RecordInsertInfo(dbObj.Record.Guid, MTime.Unassigned, MTime.Unassigned);
                                        }

                                    }
                                }
                                else
                                {
                                    recInfo = new RecordInsertInfo(dbObj.Record.Guid, MTime.Unassigned, MTime.Unassigned);
                                }
                            }
                        }
                    }
                    else if (dbObj.Record is DbSubRecord && ((dbObj.Record.StatusFlags & DbRecordStatusFlags.HasSceneInformation) == DbRecordStatusFlags.HasSceneInformation))
                    {
                        var info = (DbSubRecord)dbObj.Record;
                        uint[] ids = new uint[info.SubIdPath.Length];

                        for (var i = 0u; i < info.SubIdPath.Length; i++)
                        {
                            ids[i] = (uint)info.SubIdPath[i];
                        }

                        if (markIn.IsAssigned && markOut.IsAssigned && ((markOut - markIn) > new MTime(0)))
                        {
                            sceneInfo = new SceneInsertInfo(info.SuperRecordId, ids, markIn, markOut - markIn);
                        }
                        else
                        {
                            sceneInfo = new SceneInsertInfo(info.SuperRecordId, ids, MTime.Unassigned, MTime.Unassigned);
                        }
                    }
                    else
                    {
                        // A single plain audio or video record works the same way: source marks
                        // 1s..4s insert from 1s for 3s, while a zero, negative or unassigned span
                        // inserts the full record.
                        if (markIn.IsAssigned && markOut.IsAssigned && ((markOut - markIn) > new MTime(0)))
                        {
                            recInfo = new RecordInsertInfo(dbObj.Record.Guid, markIn, markOut - markIn);
                        }
                        else
                        {
                            recInfo = new RecordInsertInfo(dbObj.Record.Guid, MTime.Unassigned, MTime.Unassigned);
                        }
                    }

                    // Each branch sets at most one of the two infos, so each object adds at most
                    // one entry.
                    if (recInfo != null)
                    {
                        command.AddInsertInfo(recInfo);
                    }
                    else if (sceneInfo != null)
                    {
                        command.AddInsertInfo(sceneInfo);
                    }
                }
            }

            // DropIDs
            if (idList != null)
            {
                // Every id gets the shared marks under the same positive-span rule, and any id
                // drop allows new-track creation.
                foreach (var id in idList)
                {
                    isTransitionNotExist = true;
                    IDInsertInfo idinfo;
                    if (markIn.IsAssigned && markOut.IsAssigned && ((markOut - markIn) > new MTime(0)))
                    {
                        idinfo = new IDInsertInfo(id, markIn, markOut - markIn);
                    }
                    else
                    {
                        idinfo = new IDInsertInfo(id, MTime.Unassigned, MTime.Unassigned);
                    }

                    command.AddInsertInfo(idinfo);
                }
            }

            command.SetSequence(GetSequence());
            command.Is3DEnable = IsFeatureEnabled[PixieFeatureenum.Timeline3DFormat.ToString()];

            // Normally the first clip decides the format when the project setting asks for it. For
            // a template drop this happens only while the sequence has no applied timeline
            // setting.
            if(!isProjectTemplate)
            {
                command.DeduceFormatFromFirstClip = ProjectSettings.IsUseFirstClipSettings;
            }
            else
            {
                if (ProjectSettings.IsUseFirstClipSettings)
                {
                    if (Sequence.IsTimelineSettingApply == false)
                    {
                        command.DeduceFormatFromFirstClip = ProjectSettings.IsUseFirstClipSettings;
                    }
                    else
                    {
                        command.DeduceFormatFromFirstClip = false;
                    }

                }
                else
                {
                    command.DeduceFormatFromFirstClip = false;
                }
            }

            command.ReplaceExistingClip = parameterClipInsert.Replace;
            command.Position = time;
            // A new track is created only if the caller requests one and the drop contains
            // something that is not an Fx asset, so an all-Fx drop never adds a track.
            command.InsertNewTrack = parameterClipInsert.InsertTrack && isTransitionNotExist;
            command.Categories = (Braveren.TaltaNia.Commands.Sequence.SourceCategories)sourceCategory;

            // Do names the track that will exist after the insert, while a preview uses the
            // current count; with 3 tracks, Do passes 4 and a preview passes 3.
            command.NewTrackName = GetNewTrackName(actionType == EditActionType.Do ? Sequence.GetTrackCount() + 1 : Sequence.GetTrackCount());
            command.TrackIndex = parameterClipInsert.ToTrackIndex;
            // Magnetic snapping applies only when the parameter asks for it; otherwise zero frames
            // are used.
            command.SnapFrames = parameterClipInsert.UseMagnetic ? MagneticFrames : 0;
            command.AutoSnapFirstClip = IsMagneticMode;
            command.SetEditMode(this.EditMode);

            // The project's default format is supplied only when the format is not taken from the
            // first clip.
            if(!ProjectSettings.IsUseFirstClipSettings)
            {
                command.DefaultFormat = ProjectSettings.DefaultVideoFormat;
            }

            // Previews of a template drop, and previews inside a sequence that is itself a montage
            // template clip, run the insert as a subcommand.
            if (isProjectTemplate && actionType != EditActionType.Do)
            {
                command.IsSubcommand = true;
            }

            // The sequence is queried as a base clip so that its own db object can be checked for
            // the montage template asset type.
            var photoshopClip = ((IQueryInterface)Sequence).As<IBaseClip>();
            IDbObject currentClipDbObject = null;
            if (photoshopClip != null)
            {
                currentClipDbObject = SequenceHelper.GetClipDbObject(photoshopClip);
            }

            var assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            bool isProjectTemplateClip = false;

            if (currentClipDbObject != null && assetTypeRegistry != null && currentClipDbObject.Record.AssetType == assetTypeRegistry.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName))
            {
                isProjectTemplateClip = true;
            }

            if (isProjectTemplateClip && actionType != EditActionType.Do)
            {
                command.IsSubcommand = true;
            }

            // A protected target track replaces the result with a locked-track error. Execution
            // below then runs only if that result's CanDo allows it.
            if (parameterClipInsert.ToTrackIndex < Sequence.GetTrackCount())
            {
                if(Sequence.IsTrackProtected(parameterClipInsert.ToTrackIndex))
                {
                    result = new EditActionMessageError(EditActionErrorTypes.LockedTrackError, EditActions.Insert);
                }
            }

            // UI state is set before execution, the same way as on the visual-track path.
            if (!testOnly)
            {
                InsertScrubberTime = parameterClipInsert.ToTime;
                IsInsertMode = actionType == EditActionType.Do;
                if (parameterClipInsert.ForceScrubbing)
                {
                    IsScrubbing = true;
                }
            }

            if (result.CanDo)
            {
                result.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);
            }

            // As on the visual-track path, non-Do actions clear the insert and scrubbing flags
            // after running.
            if (!testOnly)
            {
                IsInsertAllowed = result.CanDo;

                if (actionType != EditActionType.Do)
                {
                    IsInsertAllowed = false;
                    IsScrubbing = false;
                }
            }

            // After a preview inside a template clip sequence, a number-state reset command runs
            // directly (do and test flags false) in Undefined edit mode, and its outcome
            // overwrites CanDo.
            if (isProjectTemplateClip && actionType != EditActionType.Do)
            {
                var cmdSequenceIntegration = CreateCommand<IReSetNumberStateCommand>();

                cmdSequenceIntegration.SetSequence(GetSequence());
                cmdSequenceIntegration.SetEditMode(Braveren.TaltaNia.SequenceEditMode.Undefined);

                if (isProjectTemplate)
                {
                    cmdSequenceIntegration.IsSubCommand = true;
                }

                result.CanDo = ExecuteCommand(cmdSequenceIntegration, false, false);
            }

            // A template drop preview finishes with AsyncSplitScreenVideoFormat at the drop
            // position, whose return value overwrites CanDo.
            if (isProjectTemplate && actionType != EditActionType.Do)
            {
                result.CanDo = AsyncSplitScreenVideoFormat(parameterClipInsert.ToTrackIndex, parameterClipInsert.ToTime, false);
            }

            // For non-Do actions a RequireSeek property change is raised when the parameter
            // requests it, so listeners can seek to the new position.
            if (actionType != EditActionType.Do)
            {
                if (parameterClipInsert.RequireSeek)
                {
                    OnPropertyChanged("RequireSeek");
                }
            }

            return result;
        }

        #endregion

        #region DoEditAction_setTrimPoint
        /// <summary>
        /// DoEditAction_SetTrimPoint
        /// </summary>
        private IEditActionResult DoEditAction_setTrimPoint(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            // TestDrop is accepted without building a command.
            if (actionType == EditActionType.TestDrop)
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult result = EditActionResultBase.ErrorResult;

            EditActionParameterSetTrimPoint parameterTrim = parameter as EditActionParameterSetTrimPoint;

            // Trim points on an existing visual track are reported as successful without running
            // any command.
            if (parameterTrim.TrackIndex < Sequence.GetTrackCount()) 
            {
                ITrack track = Sequence.GetTrack(parameterTrim.TrackIndex);
                if (track != null && track.GetTrackType() == TrackType.Visual)
                {
                    return EditActionResultBase.SuccessResult;
                }
            }

            ISequenceSetTrimPointCommand command = CreateCommand<ISequenceSetTrimPointCommand>();
            command.TrackIndex = parameterTrim.TrackIndex;
            command.Position = new MTime(parameterTrim.Time);
            // Cycle is always off here; fade and both-sides options come straight from the
            // parameter.
            command.Cycle = false;
            command.bFade = parameterTrim.FadeArea;
            command.bBoth = parameterTrim.Both;
            command.SetEditMode(this.EditMode);
            command.SetSequence(GetSequence());

            // Selection precedence: an explicit SelectType wins. Otherwise Control gives AddClip
            // with Shift or AddTrack without it, Shift alone gives AddRange, and no modifier gives
            // AddPoint; for example, Control+Shift gives AddClip.
            TrimSelectType selectType = TrimSelectType.AddPoint;
            if (parameterTrim.SelectType.HasValue)
            {
                selectType = parameterTrim.SelectType.Value;
            }
            else if (KeyboardModeControl)
            {
                selectType = KeyboardModeShift ? TrimSelectType.AddClip : TrimSelectType.AddTrack;
            }
            else if (KeyboardModeShift)
            {
                selectType = TrimSelectType.AddRange;
            }

            command.SelectType = selectType;

            // The timeline enters point-selecting mode only for real, non-test calls.
            if (!testOnly)
            {
                TimelineEditModes = TimelineEditModes.trimPointSelecting;
            }

            // With the anchor-points feature off, a track that already has one or more trim points
            // is forced back to AddPoint, overriding any modifier or explicit selection.
            if(IsFeatureEnabled[PixieFeatureenum.SoundStageAnchorPoints.ToString()] == false)
            {
                var track = Sequence.GetTrack(parameterTrim.TrackIndex);

                if(GetTrimPoints(track).Count >= 1)
                {
                    command.SelectType = TrimSelectType.AddPoint;
                }
            }

            result.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);

            return result;
        }
        #endregion

        #region DoEditAction_clipTrim
        /// <summary>
        /// DoEditAction_clipTrim
        /// </summary>
        private IEditActionResult DoEditAction_clipTrim(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            // TestDrop is accepted without building a trim command.
            if (actionType == EditActionType.TestDrop)
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult result = EditActionResultBase.ErrorResult;
            EditActionParameterTrim parameterTrim = parameter as EditActionParameterTrim;

            ISequenceTrimCommand command = CreateCommand<ISequenceTrimCommand>();

            double frameLength = VideoFormat.FrameLength;
            // Trim time is aligned to the frame length of the current video format before it is
            // handed to the command.
            MTime time = new MTime(parameterTrim.Time).Align(frameLength);
            #region Pan and Zoom keyframes and SmartSound clips

            // Keyframe and extension-clip checks run only on a real Drop, so previews and Do calls
            // never show the dialog or the error below.
            if (!testOnly && actionType == EditActionType.Drop)
            {
                if (parameterTrim.TrackIndex != null)
                {
                    bool currentClipHasPanAndZoom = false;
                    bool currentClipIsSoundStageExtClip = false;
                    uint trimnowTrackIndex = (uint)parameterTrim.TrackIndex;

                    uint trimnst, trimnet;
                    uint trimnowClipIndex = uint.MaxValue;
                    TrimType trimnstType, trimnetType;
                    ITrack curTrack = Sequence.GetTrack(trimnowTrackIndex);
                    // Trim_GetSelection marks an unused side with uint.MaxValue. The start-side
                    // clip is preferred, and the end-side clip is used only if no start is
                    // selected.
                    curTrack.Trim_GetSelection(out trimnst, out trimnstType, out trimnet, out trimnetType);
                    if (trimnst != uint.MaxValue)
                    {
                        trimnowClipIndex = trimnst;
                    }
                    else if (trimnet != uint.MaxValue)
                    {
                        trimnowClipIndex = trimnet;
                    }

                    if (trimnowClipIndex != uint.MaxValue)
                    {
                        // A clip counts as having pan and zoom keyframes only if pan and zoom is
                        // assigned and at least one formatter parameter has keyframes enabled.
                        if (SequenceHelper.IsClipPanAndZoomAssignedAssigned(curTrack, trimnowClipIndex))
                        {
                            IOperatorProperty prop = curTrack.GetFormatterCustomProperty(trimnowClipIndex);
                            if (prop != null)
                            {
                                for (int i = 0; i < prop.Parameters.Count; ++i)
                                {
                                    if (prop.Parameters[i].KeyframesEnabled)
                                    {
                                        currentClipHasPanAndZoom = true;
                                        break;
                                    }
                                }
                            }
                        }

                        currentClipIsSoundStageExtClip = SequenceHelper.IsSoundStageExtClip(Sequence, (uint)parameterTrim.TrackIndex, trimnowClipIndex);
                    }

                    // The user decides: Remove makes the command strip the keyframes, Cancel
                    // aborts with an error, and any other choice trims while keeping them.
                    if (currentClipHasPanAndZoom == true)
                    {
                        PanAndZoomAskRemoveKeyframeDialog panAndZoomAskRemoveKeyframeDialog = new PanAndZoomAskRemoveKeyframeDialog();
                        panAndZoomAskRemoveKeyframeDialog.ShowDialog();
                        if (panAndZoomAskRemoveKeyframeDialog.PanAndZoomAskRemoveKeyframeMode == PanAndZoomAskRemoveKeyframeEnum.Remove)
                        {
                            command.NeedRemovePAZKeyframe = true;
                        }
                        else if (panAndZoomAskRemoveKeyframeDialog.PanAndZoomAskRemoveKeyframeMode == PanAndZoomAskRemoveKeyframeEnum.Cancel)
                        {
                            return EditActionResultBase.ErrorResult;
                        }
                    }

                    // Trimming a sound stage extension clip is refused: a modal error is reported
                    // if an error handler exists, and the error result is returned without
                    // trimming.
                    if (currentClipIsSoundStageExtClip == true)
                    {
                        IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();
                        if(errorHandler != null)
                        {
                            errorHandler.ReportModalError(null, "SmartSound", StringTranslator.GetString("Desktop.MusicGenerator.RenderNeedsUI"), "SmartSound");
                        }

                        return result;
                    }
                }
            }
            #endregion
            // The timeline enters clip-trimming mode only for non-test calls.
            if (!testOnly)
            {
                TimelineEditModes = TimelineEditModes.clipTrimming;
            }

            command.TrimTime = time;


            // Optional parameter values are copied only when present; the command keeps its own
            // defaults for fade, focus time and track index otherwise.
            if (parameterTrim.FadeArea.HasValue)
            {
                command.bFade = parameterTrim.FadeArea.Value;
            }

            if (parameterTrim.FocusTime.HasValue)
            {
                command.TrimFocus = (MTime)parameterTrim.FocusTime.Value;
            }

            if (parameterTrim.TrackIndex.HasValue)
            {
                command.TrackIndex = parameterTrim.TrackIndex.Value;
            }
            command.bAdjustTran = parameterTrim.AdjustTran;
            command.bOverlap = parameterTrim.IsOverlap;

            command.SetEditMode(this.EditMode);

            command.SetSequence(GetSequence());
            // Snapping uses the magnetic frame count unless the parameter turns it off, in which
            // case zero frames are used.
            command.SnapFrames = parameterTrim.MagneticOff ? 0 : MagneticFrames;
            // The do flag is true only for Do, so Drop and other action types run the trim as a
            // preview through the same command.
            result.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);

            return result;
        }
        #endregion
    }
}
