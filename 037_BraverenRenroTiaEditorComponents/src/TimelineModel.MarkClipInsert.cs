/*
 * Inserts the clips carried by a drag data object into a timeline range. The range comes from the
 * timeline mark in/out, the source range from the source's marks, and the code reconciles the two
 * lengths. DoEditAction_newMarkClipInsert protects the current document version, makes sure a mark
 * and the main track are set, builds the ranges with GetInsertParam and hands them to
 * MarkClipInsert. MarkClipInsert picks the equal, long-source or long-timeline path by comparing
 * frame-aligned lengths. The unequal paths either reshape the ranges and finish in
 * MarkClipInsert_Equal, which builds and runs the sequence insert command, or insert first and
 * then apply a speed command. The shared EditActionParameterMarkInsert is changed along the way,
 * and the option chosen on the long-timeline path is stored in InsertAlignOption, which the entry
 * point reads afterwards to reset or move the marks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Implements model of Movie Editor timeline element
    /// </summary>
    public partial class TimelineModel : SequenceModel, ITimelineModel, IModel, System.ComponentModel.INotifyPropertyChanged, IEditActions, ICommandSequenceHolder, INestedObjectEditorHost, IStuffInsert, IVolumeOperator, IResolutionSettings
    {
        /// <summary>
        /// Builds the timeline insert range and the source range for trackIndex. The timeline side
        /// depends on which marks are hard. With both hard it uses the raw marks. With only the out
        /// mark hard, the in point is pulled back to a clip boundary. With only the in mark hard,
        /// the range runs to the track end or the next clip. Otherwise it falls back to MarkIn plus
        /// the source length.
        /// </summary>
        private EditActionParameterMarkInsert GetInsertParam(uint trackIndex)
        {
            // NaN means "not decided yet"; the fallback below runs only when both values are still
            // NaN.
            double insertIn = double.NaN, insertOut = double.NaN;
            MarkType tlinMarktype = GetMarkType(true);
            MarkType tlOutMarktype = GetMarkType(false);

            uint tlInIndex;
            uint tlOutIndex;
            uint inIndex;
            uint outIndex;

            ITrack track = Sequence.GetTrack(trackIndex);
            uint ccount = track.GetClipCount();

            // Marks are snapped to frame boundaries so that clip lookups and comparisons use whole
            // frames.
            MTime tlIn = new MTime(MarkIn).Align(FrameLength);
            MTime tlOut = new MTime(MarkOut).Align(FrameLength);
            // Each lookup uses an empty range at one time; where the two returned indices are
            // equal, the code treats that time as lying inside a clip.
            track.GetRange(tlIn, tlIn, out tlInIndex, out tlOutIndex);
            track.GetRange(tlOut, tlOut, out inIndex, out outIndex);

            MarkInMarkOutStruct ssParam;
            // OnGetMarkInMarkOut supplies the source side: its marks, duration, mark types and
            // category.
            OnGetMarkInMarkOut(out ssParam);

            MTime inTime = ssParam.MarkIn;
            MTime outTime = ssParam.MarkOut;
            MTime duration = ssParam.Duration;

            SourceCategories categories = ssParam.SourceCategory;
            // Both hard: the raw, unaligned MarkIn and MarkOut are used as they are.
            if ((tlinMarktype == MarkType.Hard) && (tlOutMarktype == MarkType.Hard)) //out,in已经打点，不可以修改
            {
                insertIn = MarkIn;
                insertOut = MarkOut;
            }
            else if (tlOutMarktype == MarkType.Hard) //out已经打点,in没有打，可以修改，长素材按照out
            {
                // The in point starts at 0 and may be raised to the boundary of the clip before
                // the one holding the out mark. It is then kept no earlier than the aligned mark
                // in.
                insertOut = (double)tlOut;
                insertIn = (double)new MTime(0d);
                if (inIndex == outIndex) //Mark out在clip中，
                {
                    // GetClipTime(inIndex - 1, 1) gives the boundary of the preceding clip; it
                    // replaces 0 only when it lies before tlOut.
                    MTime inBound = new MTime(track.GetClipTime(inIndex - 1, 1)).Align(FrameLength);
                    if (tlOut > inBound)
                    {
                        insertIn = (double)inBound;
                    }
                }
                // Example: with tlIn 5s, inBound 8s and tlOut 12s, insertIn is 8s; with tlIn 9s
                // instead, insertIn is 9s.
                insertIn = Math.Max((double)tlIn, insertIn);
            }
            else if (tlinMarktype == MarkType.Hard) //进点打点，出点未打点,in <---> out
            {
                insertIn = (double)tlIn;
                // The default out point is GetClipTime of the last clip with selector 1, aligned
                // to a frame.
                insertOut = (double)new MTime(track.GetClipTime(ccount - 1, 1)).Align(FrameLength);
                if (tlInIndex == tlOutIndex)
                {
                    MTime minBound = new MTime(track.GetClipTime(tlInIndex, 0)).Align(FrameLength);

                    // An index at or past the clip count means the in mark lies beyond every clip.
                    // The out point is then in plus the source length, e.g. in 10s with source
                    // 2s..5s gives out 13s.
                    if (tlInIndex >= ccount)
                    {
                        insertOut = (double)((MTime)insertIn + outTime - inTime);
                    }
                    else
                    {
                        // Inside the track, the out point is pulled back to minBound when the in
                        // mark lies before it.
                        if (tlIn < minBound)
                        {
                            insertOut = (double)minBound;
                        }
                    }
                }
            }
            // Neither mark is hard: use MarkIn, and MarkOut if it is set, otherwise MarkIn plus
            // the source length.
            if (double.IsNaN(insertIn) && double.IsNaN(insertOut))
            {
                insertIn = MarkIn;
                if (double.IsNaN(MarkOut))
                {
                    insertOut = (double)((MTime)insertIn + outTime - inTime);
                }
                else
                {
                    insertOut = MarkOut;
                }
            }

            // Overwrite_Trim is passed on as Overwrite, so the insert paths never receive
            // Overwrite_Trim from here.
            var insertParam = new EditActionParameterMarkInsert();
            //edit mode triming to over overlay
            insertParam.EditMode = EditMode == SequenceEditMode.Overwrite_Trim ? SequenceEditMode.Overwrite : EditMode;
            insertParam.InsertIn = insertIn;
            insertParam.InsertOut = insertOut;
            insertParam.SourceIn = (double)inTime;
            insertParam.SourceOut = (double)outTime;
            insertParam.SourceDuration = (double)duration;
            insertParam.TLInMarkType = tlinMarktype;
            insertParam.TLOutMarkType = tlOutMarktype;

            insertParam.SourceInMarkType = ssParam.MarkInType;
            insertParam.SourceOutMarkType = ssParam.MarkOutType;

            DebugLog.Trace(DebugUser.Af.TimelineModel.SmartInsertParam, string.Format("SourceIn : {0}, SourceOut : {1}, InsertIn : {2}, InsertOut : {3}\r\n", inTime,
                outTime, insertIn, insertOut));
            return insertParam;
        }

        /// <summary>
        /// Entry point of the mark clip insert. testOnly returns success without doing any work,
        /// and Undo only clears the insert, allow and scrubbing flags. Otherwise it runs the insert
        /// and then updates the marks according to how the range was filled. Only after a
        /// successful insert does it purge the intermediate document versions and release the
        /// version protection.
        /// </summary>
        private IEditActionResult DoEditAction_newMarkClipInsert(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            // if test only, return result without doing the real action
            if (testOnly)
            {
                return EditActionResultBase.SuccessResult;
            }
            if (actionType == EditActionType.Undo)
            {
                IsInsertMode = false;
                IsInsertAllowed = false;
                IsScrubbing = false;
                return EditActionResultBase.SuccessResult;
            }

            // The saved version is the lower bound passed to PurgeBetween after success, so the
            // versions created by the sub-steps collapse into one.
            _newMarkClipInsertBeginDocumentVersion = Document.DocumentVersion;
            Document.SetVersionProtection(_newMarkClipInsertBeginDocumentVersion, true); //防止在mark clip insert 中document移除命令对象。
            //Make sure in out marks are set
            if (!MarkInState && !MarkOutState)
            {
                // With neither mark set, the scrubber position becomes the mark in, so
                // GetInsertParam has at least one point to work from.
                ExecuteSetMarkInCommand(ScrubberTime);
            }

            //Make sure the destination track is main track.
            if (Sequence.GetMainTrackIndex() != (parameter as EditActionParameterClipInsert).ToTrackIndex)
            {
                // Switching the main track is a separate edit action; Refresh commits it before
                // ranges are read from the sequence.
                this.DoEditAction_setMainTrack(EditActionType.Identify, new EditActionParameterTrackIndex((parameter as EditActionParameterClipInsert).ToTrackIndex), false);
                Document.Refresh(); // make sure the change is commited
            }

            // The ranges are built against the destination track. The original clip-insert
            // parameter is attached so later steps can read ToTrackIndex, UseMagnetic and the
            // data.
            EditActionParameterMarkInsert insertParam = GetInsertParam((parameter as EditActionParameterClipInsert).ToTrackIndex);
            insertParam.param = parameter as EditActionParameterClipInsert;

            // Both lengths are taken here because the insert paths rewrite InsertIn, InsertOut and
            // the source range inside insertParam.
            MTime tlLength = new MTime(insertParam.InsertOut - insertParam.InsertIn).Align(FrameLength);
            MTime sourceLength = new MTime(insertParam.SourceOut - insertParam.SourceIn).Align(FrameLength);

            IEditActionResult result = MarkClipInsert(actionType, parameter, testOnly, insertParam);

            // This flag is set whether or not the insert succeeded.
            _isNewMarkClipInsert = true;
            if (result.CanDo)
            {
                // Marks are cleared when the range was no longer than the source, or after a Slow
                // insert filled it. Only the long-timeline path reaches the AlignIn/AlignOut
                // branches, and that path wrote InsertAlignOption.
                if (tlLength <= sourceLength)
                {
                    ExecuteResetMarkInOutCommand(null);
                }
                else if ((InsertAlignOption & MarkInsertOptionsEnum.Slow) != 0)
                {
                    ExecuteResetMarkInOutCommand(null);
                }
                else if ((InsertAlignOption & MarkInsertOptionsEnum.AlignIn) != 0)
                {
                    // newLength uses the rewritten range. Example: a 10s range at 20s with a 4s
                    // source aligned in gives InsertOut 24s and newLength 4s < 10s, so mark in
                    // moves to 24s and 24s..30s stays marked.
                    MTime newLength = new MTime(insertParam.InsertOut - insertParam.InsertIn).Align(FrameLength);
                    if (newLength >= tlLength)
                    {
                        ExecuteResetMarkInOutCommand(null);
                    }
                    else
                    {
                        ExecuteSetMarkInCommand(insertParam.InsertOut);
                    }
                }
                else if ((InsertAlignOption & MarkInsertOptionsEnum.AlignOut) != 0)
                {
                    MTime newLength = new MTime(insertParam.InsertOut - insertParam.InsertIn).Align(FrameLength);
                    if (newLength >= tlLength)
                    {
                        ExecuteResetMarkInOutCommand(null);
                    }
                    else
                    {
                        // Align out: mark out moves to the start of the inserted clip, leaving the
                        // earlier part of the range marked, and the flag records this case.
                        ExecuteSetMarkOutCommand(insertParam.InsertIn);
                        _isNewMarkClipInsertAlignOut = true;
                    }
                }

                Document.PurgeBetween(_newMarkClipInsertBeginDocumentVersion, Document.DocumentVersion);
                Document.SetVersionProtection(_newMarkClipInsertBeginDocumentVersion, false);
            }


            return result;
        }


        /// <summary>
        /// Dispatches on the frame-aligned lengths: equal goes to the direct insert, a shorter
        /// timeline range to the long-source path, a longer one to the long-timeline path. The
        /// final return is reached only when none of the three comparisons holds.
        /// </summary>
        private IEditActionResult MarkClipInsert(EditActionType actionType, EditActionParameterBase parameter, bool testOnly, EditActionParameterMarkInsert para)
        {
            IEditActionResult result = EditActionResultBase.SuccessResult;
            EditActionParameterClipInsert p = parameter as EditActionParameterClipInsert;
            MTime tlLength = new MTime(para.InsertOut - para.InsertIn).Align(FrameLength);
            MTime sourceLength = new MTime(para.SourceOut - para.SourceIn).Align(FrameLength);
            if (tlLength == sourceLength)
            {
                return MarkClipInsert_Equal(actionType, p, testOnly, para);
            }
            else if (tlLength < sourceLength)
            {
                return MarkClipInsert_LongSource(actionType, p, testOnly, para);
            }
            else if (tlLength > sourceLength)
            {
                return MarkClipInsert_LongTl(actionType, p, testOnly, para);
            }
            return result;
        }

        /// <summary>
        /// Makes room on one track for an Insert or Splice edit. It slices at InsertIn when
        /// aligning in and at InsertOut otherwise, then ripples by InsertOut - InsertIn. Overwrite
        /// modes need no room, so it returns early. The track index is set only in Insert mode. The
        /// command's edit mode comes from the model's EditMode, not from para.EditMode.
        /// </summary>
        private void SliceAndRippleSequence(EditActionType actionType, EditActionParameterMarkInsert para, bool testOnly)
        {
            if (para.EditMode == SequenceEditMode.Overwrite ||
                para.EditMode == SequenceEditMode.Overwrite_Trim)
            {
                return;
            }

            var subCommand = this.CreateCommand<ISequenceSliceCommand>();
            subCommand.SetSequence(GetSequence());
            subCommand.SetEditMode(this.EditMode);
            subCommand.SetPosition((MTime)(para.IsAlignIn ? para.InsertIn : para.InsertOut));
            subCommand.DoRipple = true;
            subCommand.Ripple = (MTime)(para.InsertOut - para.InsertIn);
            subCommand.IsSubcommand = true;

            subCommand.IsNeedFilterkeyFrameTimeOffset = IsEditingTemplateDocument();

            if (para.EditMode == SequenceEditMode.Insert)
            {
                subCommand.TrackIndex = para.param.ToTrackIndex;
            }

            this.ExecuteCommand(subCommand, actionType == EditActionType.Execute, testOnly);
        }

        /// <summary>
        /// Builds one ISequenceInsertCommand from the DbObject list in param.Data and runs it. It
        /// is used directly when the lengths match, and as the last step of the other paths after
        /// they rewrite para. subCommand marks the command as part of a larger operation. It is
        /// forced on for a single montage project clip when the action is not Execute.
        /// </summary>
        private IEditActionResult MarkClipInsert_Equal(EditActionType actionType, EditActionParameterClipInsert param, bool testOnly, EditActionParameterMarkInsert para, bool subCommand = false)
        {
            IEditActionResult result = EditActionResultBase.SuccessResult;
            IList<IDbObject> insertList = null;
            if (param.Data is System.Windows.IDataObject)
            {
                insertList = DataObjectHelper.GetData(param.Data as IDataObject, DragDropFormats.DbObjectList) as IList<IDbObject>;
            }
            // Without an IDataObject holding a DbObject list there is nothing to insert, so the
            // action fails.
            if (null == insertList)
            {
                return EditActionResultBase.ErrorResult;
            }

            // 素材模版为 Montage 的 Project Clip.
            bool isMontageProjectClip = false;

            IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            // A montage template is detected only for exactly one item, and only when an asset
            // type registry is available.
            if (insertList.Count == 1
                && assetTypeRegistry != null
                && insertList[0].Record.AssetType == assetTypeRegistry.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName))
            {
                isMontageProjectClip = true;
            }

            var icmd = CreateCommand<ISequenceInsertCommand>();

            // The tc's rate must be 1001 based therefore we align the time with 1001/30000, otherwise all toll packing functions like
            // insert from timeremap track fails, due to the time does not really lies on the boundary of a frame
            double frameLength = (double)VideoFormat.FrameLength;

            bool isSubscribe = IsFeatureEnabled[PixieFeatureenum.IsSupportSubscribeMusic.ToString()];
            foreach (IDbObject dbo in insertList)
            {
                RecordInsertInfo insertInfo = null;
                SceneInsertInfo subRecordInserInfo = null;

                // 防止断网状态下导致插入失败
                PurchaseMusicItem purchaseItem = PurchaseMusicItem.Create(dbo);
                // Music items that report no HTTP connection are skipped instead of failing the
                // command, so the command can hold fewer infos than the list has items.
                if (purchaseItem != null && !purchaseItem.IsHttpWebConnection())
                {
                    continue;
                }

                // Sub-records with scene information get a SceneInsertInfo with the super record
                // and its SubIdPath converted to uint. The source range applies to them even when
                // the list has several items.
                if (dbo.Record is DbSubRecord
                    && (((DbSubRecord)(dbo.Record)).StatusFlags & DbRecordStatusFlags.HasSceneInformation) == DbRecordStatusFlags.HasSceneInformation)
                {
                    var subRecord = ((DbSubRecord)(dbo.Record));
                    var subid = new uint[subRecord.SubIdPath.Length];
                    for (uint i = 0; i < subRecord.SubIdPath.Length; ++i)
                    {
                        subid[i] = (uint)subRecord.SubIdPath[i];
                    }
                    subRecordInserInfo = new SceneInsertInfo(subRecord.SuperRecordId, subid, (MTime)para.SourceIn, (MTime)(para.SourceOut - para.SourceIn));
                }
                else if (insertList.Count == 1)
                {
                    // Only a single plain record uses the source in/out; with several items the
                    // range is left Unassigned.
                    insertInfo = new RecordInsertInfo(dbo.Record.Guid, (MTime)para.SourceIn, (MTime)(para.SourceOut - para.SourceIn));
                }
                else
                {
                    insertInfo = new RecordInsertInfo(dbo.Record.Guid, MTime.Unassigned, MTime.Unassigned);
                }

                if (insertInfo != null)
                {
                    icmd.AddInsertInfo(insertInfo);
                }
                else if (subRecordInserInfo != null)
                {
                    icmd.AddInsertInfo(subRecordInserInfo);
                }
            }

            icmd.SetSequence(GetSequence());
            icmd.Is3DEnable = IsFeatureEnabled[PixieFeatureenum.IsEnable3dTimeline.ToString()];

            // Ordinary sources follow the first-clip setting. A montage project clip deduces its
            // format from the first clip only when that setting is on and the timeline setting has
            // not been applied.
            if (!isMontageProjectClip)
            {
                icmd.DeduceFormatFromFirstClip = ProjectSettings.IsUseFirstClipSettings;
            }
            // ProjectClip 的 FormatDeducted 属性不会在素材中心预设为 true，所以按照选中时间线创建的 projectclip
            // 和素材中心初始化的 projectClip 拖出来插入时间线（插入类型为：内部素材插入）是一样的，无论时间线选哪个
            else if (ProjectSettings.IsUseFirstClipSettings)
            {
                // 1.当时间线设置格式切换过（只要切换过，不论返回还是保存，都会将IsTimelineSettingApply置位），则自动对齐当前第一个clip的格式
                // 2.当时间线设置格式没有切换过：再插入时，如果 projectClip 的格式和当前时间线格式一致，按设置“按第一个clip格式对齐”插入
                // 如果 projectClip 格式与当前时间线格式不一致，设置自动对齐当前第一个clip的格式进行插入
                if (Sequence.IsTimelineSettingApply)
                {
                    icmd.DeduceFormatFromFirstClip = false;
                }
                else
                {
                    icmd.DeduceFormatFromFirstClip = ProjectSettings.IsUseFirstClipSettings;
                }
            }
            else
            {
                icmd.DeduceFormatFromFirstClip = false;
            }
            icmd.ReplaceExistingClip = false;

            // The position is chosen by the model's EditMode: overwrite modes place at InsertIn,
            // and other modes place at InsertIn or InsertOut depending on IsAlignIn. The command's
            // own mode is para.EditMode, which the long-timeline path changes on its own.
            if (EditMode == SequenceEditMode.Overwrite_Trim || EditMode == SequenceEditMode.Overwrite)
            {
                icmd.Position = new MTime(para.InsertIn).Align(frameLength);
            }
            else
            {
                icmd.Position = new MTime(para.IsAlignIn ? para.InsertIn : para.InsertOut).Align(frameLength);
            }

            icmd.InsertNewTrack = false;
            icmd.Categories = (Braveren.TaltaNia.Commands.Sequence.SourceCategories)para.SourceCategory;
            icmd.NewTrackName = string.Empty;
            icmd.TrackIndex = param.ToTrackIndex;
            // Magnetic snapping uses MagneticFrames only when the caller asked for it.
            icmd.SnapFrames = param.UseMagnetic ? MagneticFrames : 0;
            icmd.AutoSnapFirstClip = false;
            icmd.SetEditMode(para.EditMode);

            //有从时间线中插入clip时，按照时间线clip的format设置，否则按照用户偏好设置中的设置
            if (!ProjectSettings.IsUseFirstClipSettings)
            {
                icmd.DefaultFormat = ProjectSettings.DefaultVideoFormat;
            }
            // For a montage project clip outside Execute, the insert runs as a subcommand and its
            // result is then replaced by the result of the split-screen format step.
            if (isMontageProjectClip && actionType != EditActionType.Execute)
            {
                subCommand = true;
            }

            icmd.IsSubcommand = subCommand;
            result.CanDo = ExecuteCommand(icmd, actionType == EditActionType.Execute, testOnly);

            // 如果插入的是 montageProjectClip，则使用和素材中心插入时一样的分屏逻辑
            if (isMontageProjectClip && actionType != EditActionType.Execute)
            {
                // 目前只对单个素材的分屏插入做支持
                result.CanDo = AsyncSplitScreenVideoFormat(param.ToTrackIndex, param.ToTime, false);
            }

            return result;
        }

        /// <summary>
        /// Handles a timeline range longer than the source. With IsKeepSpeed, the options dialog is
        /// shown unless exactly one of AlignIn/AlignOut is enabled and no sub-options are, and
        /// cancelling fails the action. Slow inserts the source and then sets its speed to fill the
        /// range. AlignIn and AlignOut fit the range to the source. With no option chosen, it
        /// returns success without inserting anything.
        /// </summary>
        private IEditActionResult MarkClipInsert_LongTl(EditActionType actionType, EditActionParameterClipInsert param, bool testOnly, EditActionParameterMarkInsert para)
        {
            IEditActionResult result = EditActionResultBase.SuccessResult;
            MarkInsertOptions parm = new MarkInsertOptions();
            parm.InitialLongTl(para, param);
            if (param.IsKeepSpeed == true)
            {
                bool onlyAlignIn = (parm.EnalbedAlignOption & MarkInsertOptionsEnum.AlignIn) != 0 &&
                    (parm.EnalbedAlignOption & MarkInsertOptionsEnum.AlignOut) == 0 &&
                    parm.EnabledSubOptions == MarkInsertOptionsAlignSubOptionsEnum.None;
                bool onlyAlignOut = (parm.EnalbedAlignOption & MarkInsertOptionsEnum.AlignOut) != 0 &&
                    (parm.EnalbedAlignOption & MarkInsertOptionsEnum.AlignIn) == 0 &&
                    parm.EnabledSubOptions == MarkInsertOptionsAlignSubOptionsEnum.None;
                // ShowWindow runs only when neither single-alignment case applies; a false return
                // aborts the action.
                if (!onlyAlignIn && !onlyAlignOut && false == parm.ShowWindow())
                {
                    return EditActionResultBase.ErrorResult;
                }
            }

            // Stored before any insert so that DoEditAction_newMarkClipInsert can decide
            // afterwards how to move the marks.
            this.InsertAlignOption = parm.AlignOption;

            if ((parm.AlignOption & MarkInsertOptionsEnum.Slow) != 0)
            {
                // First step of the Slow path: insert the source as a subcommand at its own
                // length, then Refresh so the lookups that follow see the new clip.
                if (false == MarkClipInsert_Equal(actionType, param, testOnly, para, true).CanDo)
                {
                    return EditActionResultBase.ErrorResult;
                }
                else
                {
                    // Important!!! make sure time line layout is updated after the clip insert
                    Document.Refresh();
                }

                MTime tlLength = new MTime(para.InsertOut - para.InsertIn);
                uint serialIndex;
                uint inIndex;
                if (this.EditMode == SequenceEditMode.Splice ||
                    this.EditMode == SequenceEditMode.Insert)
                {
                    // For Splice/Insert, InsertOut is moved so that InsertOut - InsertIn equals
                    // the extra time. Example: range 20s..30s with source 2s..6s gives InsertOut
                    // 26s and a ripple of 6s. The clip is then inserted again with para in
                    // Overwrite mode.
                    para.InsertOut = (double)((MTime)para.InsertIn + tlLength - (MTime)(para.SourceOut - para.SourceIn));
                    para.EditMode = SequenceEditMode.Insert;
                    this.SliceAndRippleSequence(actionType, para, testOnly);
                    // Important!!! make sure time line layout is updated after the slicing
                    Document.Refresh();
                    para.EditMode = SequenceEditMode.Overwrite;

                    if (false == MarkClipInsert_Equal(actionType, param, testOnly, para, true).CanDo)
                    {
                        return EditActionResultBase.ErrorResult;
                    }
                    else
                    {
                        // Important!!! make sure time line layout is updated after the clip re insert
                        Document.Refresh();
                    }

                    // Splice also ripples every other track by the same amount. It borrows
                    // para.param.ToTrackIndex and restores it after the loop, and sets
                    // para.EditMode to Insert so that SliceAndRippleSequence sets the track index.
                    if (this.EditMode == SequenceEditMode.Splice)
                    {
                        uint inserted_track = para.param.ToTrackIndex;
                        para.EditMode = SequenceEditMode.Insert;
                        for (uint i = 0; i < Sequence.GetTrackCount(); ++i)
                        {
                            if (i == inserted_track) continue;
                            para.param.ToTrackIndex = i;
                            this.SliceAndRippleSequence(actionType, para, testOnly);
                        }
                        para.param.ToTrackIndex = inserted_track;
                    }
                }

                // The speed change targets the clip found at InsertIn on the destination track.
                this.Sequence.GetRange(param.ToTrackIndex, (MTime)para.InsertIn, (MTime)para.InsertIn, out serialIndex, out inIndex);

                var cmds = new List<SpeedSetCommandBase>();
                var type = new SpeedSetCommandSpeedTypesSet();
                type.value = SpeedTypes.Keyframe;
                cmds.Add(type);
                var speed = new SpeedSetCommandDoubleSet();
                speed.Type = SpeedDoubleSetType.SpeedTimewarpValue;
                // The speed value is the extra timeline length, aligned to a frame: in the
                // example, 10s - 4s = 6s.
                speed.value = (double)new MTime((double)(tlLength - (MTime)(para.SourceOut - para.SourceIn))).Align(this.FrameLength);
                cmds.Add(speed);

                ISequenceSpeedCommand slowcmd = CreateCommand<ISequenceSpeedCommand>();
                slowcmd.TrackIndex = param.ToTrackIndex;
                slowcmd.ClipIndex = serialIndex;
                slowcmd.CommandList = cmds;
                slowcmd.Duration = (MTime)0d;
                slowcmd.Position = (MTime)0d;
                slowcmd.SetSequence(GetSequence());
                slowcmd.SetEditMode(this.EditMode);
                slowcmd.FrameLength = (MTime)FrameLength;
                slowcmd.IsSubcommand = false;
                result.CanDo = this.ExecuteCommand(slowcmd, actionType == EditActionType.Execute, testOnly);
                return result;
            }
            else if ((parm.AlignOption & MarkInsertOptionsEnum.AlignIn) != 0)
            {
                // AlignIn keeps InsertIn. IgnoreSourceOut first stretches SourceOut over the whole
                // range, capped at SourceDuration. Example: source 2s..6s, duration 9s, range 10s
                // gives SourceOut min(9, 12) = 9s and InsertOut = InsertIn + 7s. Without the
                // sub-option, InsertOut = InsertIn + 4s.
                if (parm.SubOption == MarkInsertOptionsAlignSubOptionsEnum.IgnoreSourceOut)
                {
                    para.SourceOut = Math.Min(para.SourceDuration, para.SourceIn + (para.InsertOut - para.InsertIn));
                }
                para.InsertOut = para.InsertIn + para.SourceOut - para.SourceIn;
                return MarkClipInsert_Equal(actionType, param, testOnly, para);
            }
            else if ((parm.AlignOption & MarkInsertOptionsEnum.AlignOut) != 0)
            {
                // AlignOut keeps InsertOut and clears IsAlignIn, so non-overwrite inserts are
                // placed at InsertOut. IgnoreSourceIn moves SourceIn back by the range length, but
                // not below 0. Example: source 2s..6s with range 10s gives SourceIn max(0, -4) = 0
                // and InsertIn = InsertOut - 6s.
                para.IsAlignIn = false;
                if (parm.SubOption == MarkInsertOptionsAlignSubOptionsEnum.IgnoreSourceIn)
                {
                    para.SourceIn = Math.Max(0.0d, para.SourceOut - (para.InsertOut - para.InsertIn));
                }
                para.InsertIn = para.InsertOut - (para.SourceOut - para.SourceIn);
                return MarkClipInsert_Equal(actionType, param, testOnly, para);
            }
            else
            {
                // No alignment was selected, so success is returned without an insert.
                return result;
            }
        }

        /// <summary>
        /// Handles a source longer than the timeline range. The options dialog follows the same
        /// rule as the long-timeline path, but InsertAlignOption is not updated here. Increase
        /// inserts a trimmed source and then gives the clip its original source marks through a
        /// speed command. AlignIn and AlignOut either trim the source or extend the timeline range.
        /// </summary>
        private IEditActionResult MarkClipInsert_LongSource(EditActionType actionType, EditActionParameterClipInsert param, bool testOnly, EditActionParameterMarkInsert para)
        {
            IEditActionResult result = EditActionResultBase.SuccessResult;
            MarkInsertOptions parm = new MarkInsertOptions();
            parm.InitialLongSource(para, param);

            if (param.IsKeepSpeed == true)
            {
                bool onlyAlignIn = (parm.EnalbedAlignOption & MarkInsertOptionsEnum.AlignIn) != 0 &&
                    (parm.EnalbedAlignOption & MarkInsertOptionsEnum.AlignOut) == 0 &&
                    parm.EnabledSubOptions == MarkInsertOptionsAlignSubOptionsEnum.None;
                bool onlyAlignOut = (parm.EnalbedAlignOption & MarkInsertOptionsEnum.AlignOut) != 0 &&
                    (parm.EnalbedAlignOption & MarkInsertOptionsEnum.AlignIn) == 0 &&
                    parm.EnabledSubOptions == MarkInsertOptionsAlignSubOptionsEnum.None;
                if (!onlyAlignIn && !onlyAlignOut && false == parm.ShowWindow())
                {
                    return EditActionResultBase.ErrorResult;
                }
            }

            if ((parm.AlignOption & MarkInsertOptionsEnum.Increase) != 0)
            {
                // The original source marks are kept for the speed command. Example: range 4s with
                // source 2s..12s inserts the clip as 2s..6s, then marks it 2s..12s.
                double oldin = para.SourceIn;
                double oldout = para.SourceOut;
                para.SourceOut = para.SourceIn + (para.InsertOut - para.InsertIn);
                if (false == MarkClipInsert_Equal(actionType, param, testOnly, para).CanDo)
                {
                    return EditActionResultBase.ErrorResult;
                }
                else
                {
                    // Important!!! make sure time line layout is updated after the clip insert
                    Document.Refresh();
                }

                uint serialIndex;
                uint inIndex;

                // Finds the clip that now starts at InsertIn on the destination track.
                this.Sequence.GetRange(param.ToTrackIndex, (MTime)para.InsertIn, (MTime)para.InsertIn, out serialIndex, out inIndex);
                var cmds = new List<SpeedSetCommandBase>();
                var type = new SpeedSetCommandSpeedTypesSet();
                type.value = SpeedTypes.Keyframe;
                cmds.Add(type);
                var speed = new SpeedSetCommandOrigionMarkSet();
                speed.MarkIn = (double)(new MTime(oldin)).Align(this.FrameLength);
                speed.MarkOut = (double)(new MTime(oldout)).Align(this.FrameLength);
                cmds.Add(speed);


                ISequenceSpeedCommand slowcmd = CreateCommand<ISequenceSpeedCommand>();
                slowcmd.TrackIndex = param.ToTrackIndex;
                slowcmd.ClipIndex = serialIndex;
                slowcmd.CommandList = cmds;
                slowcmd.Duration = (MTime)0d;
                slowcmd.Position = (MTime)0d;
                slowcmd.SetSequence(GetSequence());
                slowcmd.SetEditMode(this.EditMode);
                slowcmd.FrameLength = (MTime)FrameLength;
                slowcmd.IsSubcommand = false;
                result.CanDo = this.ExecuteCommand(slowcmd, actionType == EditActionType.Execute, testOnly);

                return result;
            }
            else if ((parm.AlignOption & MarkInsertOptionsEnum.AlignIn) != 0)
            {
                // AlignIn: SourceInTrimSourceClip cuts SourceOut to fit the range (source 2s..12s
                // with range 4s gives 2s..6s). Without it, the timeline range grows to InsertIn
                // plus the full source length.
                if (parm.SubOption == MarkInsertOptionsAlignSubOptionsEnum.SourceInTrimSourceClip)
                {
                    para.SourceOut = para.SourceIn + (para.InsertOut - para.InsertIn);
                }
                else
                {
                    para.InsertOut = para.InsertIn + para.SourceOut - para.SourceIn;
                }
                return MarkClipInsert_Equal(actionType, param, testOnly, para);
            }
            else if ((parm.AlignOption & MarkInsertOptionsEnum.AlignOut) != 0)
            {
                // AlignOut: SourceOutTrimSourceClip moves SourceIn so the source ends at SourceOut
                // and fills the range. InsertIn is then InsertOut minus the source length, which
                // equals the original InsertIn after a trim and is earlier otherwise.
                if (parm.SubOption == MarkInsertOptionsAlignSubOptionsEnum.SourceOutTrimSourceClip)
                {
                    para.SourceIn = para.SourceOut - (para.InsertOut - para.InsertIn);
                }
                para.InsertIn = para.InsertOut - (para.SourceOut - para.SourceIn);

                return MarkClipInsert_Equal(actionType, param, testOnly, para);
            }
            else
            {
                // No alignment was selected, so success is returned without an insert.
                return result;
            }
        }
    }
}
