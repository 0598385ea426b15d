/*
 * Builds and runs the editor's split-screen shape commands and keeps its list of inputs in step
 * with the sequence's tracks. Each shape method gets the command registry, creates a command, and
 * fills it with the sequence id, an edit mode, an insert record for the placeholder image spanning
 * the frame-aligned duration, and the preview position; GetPlaceHolderImgInfo must set
 * _placeHolderRecord before any of them run. LoadInputPropList calls LoadTrackIndexList to order
 * the split-screen tracks by their mask order index, then reuses, appends or trims
 * InputValueproperty entries so that entry i describes track _trackIndexList[i]. Edits to an entry
 * come back through InputsChanged, which clears, fills or mutes the matching track. SetInput sets
 * needUpdateInputTrackIndex, and the next list reload uses and then resets that flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;




namespace MontageTemplateEditor
{
	public partial class MontageTemplateEditorModel : EditorModel, IPublicInterface, IMontageTemplateEditorModel
	{
        #region public method
        /// <summary>
        /// 添加图形命令
        /// </summary>
        void AddGraphCommand(SplitGraph graphObject)
		{
			// With no command registry the method returns quietly; nothing is added and no error
			// is raised.
			var commandReg = PublicInterface.Get<ICommandRegistry>();
			if (commandReg == null)
			{
				return;
			}
            var add_split = commandReg.CreateCommand<IAddSplitGraphCommand>();

            // The insert record pairs the placeholder image with a range from 0 to the template
            // duration aligned to the frame length, so _placeHolderRecord must already have been
            // found by GetPlaceHolderImgInfo.
            RecordInsertInfo insertInfo = new RecordInsertInfo(_placeHolderRecord.Guid, 0, _duration.Align(VideoFormat.FrameLength));
            var feature = PublicInterface.Get<IPixieHandler>();
			// Both the command and the feature handler are needed; if either is missing, the shape
			// is not added.
			if (add_split != null && feature != null)
			{
				add_split.SetSequence(_sequence.ObjectId);
				add_split.SetEditMode(SequenceEditMode.Replace);//按声明的模式对序列进行编辑。
                add_split.AddInsertInfo(insertInfo);
                add_split.AddGraph = graphObject;
                add_split.CurrentTime = PreviewModel.Position;
                add_split.Duration = _duration.Align(VideoFormat.FrameLength);
                // The feature flag is read at call time, so turning the feature on or off affects
                // only shapes added afterwards.
                add_split.DynamicSplitScreenFeatureEnable = feature.IsFeatureEnabled(PixieFeatureenum.PixieFeature_DynamicSplitScreen);
                CommandSequence.Execute(add_split);
            }
		}

        /// <summary>
        /// 调整全部图形命令
        /// </summary>
        public void ModifyAllGraph(double borderWidth, uint borderColor, double borderOpacity)
        {
            var commandReg = PublicInterface.Get<ICommandRegistry>();
            if (commandReg == null)
            {
                return;
            }
            // Unlike AddGraphCommand, a missing command stops the method before the insert record
            // is built.
            var modifyAll_Split = commandReg.CreateCommand<IModifyAllSplitGraphBorderProperty>();
            if (modifyAll_Split == null)
            {
                return;
            }
            modifyAll_Split.SetSequence(_sequence.ObjectId);
            modifyAll_Split.SetEditMode(SequenceEditMode.Replace);

            RecordInsertInfo insertInfo = new RecordInsertInfo(_placeHolderRecord.Guid, 0, _duration.Align(VideoFormat.FrameLength));
            modifyAll_Split.AddInsertInfo(insertInfo);
            modifyAll_Split.CurrentTime = PreviewModel.Position;
            modifyAll_Split.Duration = _duration.Align(VideoFormat.FrameLength);

            // The cast to int truncates toward zero, so a width of 2.9 becomes 2 and -0.5 becomes
            // 0; color and opacity are passed through unchanged.
            modifyAll_Split.BorderWidth = (int)borderWidth;
            modifyAll_Split.BorderColor = borderColor;
            modifyAll_Split.BorderOpacity = borderOpacity;
            CommandSequence.Execute(modifyAll_Split);
        }

        /// <summary>
        /// 编辑图形命令
        /// </summary>
        public void MoveGraph(SplitGraph graphObject,bool isSimulate)
        {
            // The shape that gets edited is the one at SelectIndex when the call is made;
            // isSimulate is passed on unchanged as the command's Simulate flag.
            MoveGraphCommand(graphObject, isSimulate, SelectIndex);
        }

        /// <summary>
        /// 编辑图形命令
        /// </summary>
        void MoveGraphCommand(SplitGraph graphObject, bool isSimulate, int selectIndex)
        {
            var commandReg = PublicInterface.Get<ICommandRegistry>();
            if (commandReg == null)
            {
                return;
            }
            var motify_Split = commandReg.CreateCommand<IMotifySplitGraphCommand>();
            RecordInsertInfo insertInfo = new RecordInsertInfo(_placeHolderRecord.Guid, 0, _duration.Align(VideoFormat.FrameLength));
            if (motify_Split != null)
            {
                motify_Split.Simulate = isSimulate;
                motify_Split.SetSequence(_sequence.ObjectId);
                motify_Split.SetEditMode(SequenceEditMode.Replace);
                motify_Split.AddInsertInfo(insertInfo);
                motify_Split.MotifyGraph = graphObject;
                // The index travels with the new shape data so the command can tell which existing
                // shape to replace.
                motify_Split.MotifyGraphIndex = selectIndex;
                motify_Split.CurrentTime = PreviewModel.Position;
                motify_Split.Duration = _duration.Align(VideoFormat.FrameLength);
                CommandSequence.Execute(motify_Split);
            }
        }

        /// <summary>
        /// 销毁图形命令
        /// </summary>
        void DeleteGraphCommand()
		{
            var commandReg = PublicInterface.Get<ICommandRegistry>();
            if (commandReg == null)
            {
                return;
            }
            var delete_Split = commandReg.CreateCommand<IDeleteSplitGraphCommand>();
            RecordInsertInfo insertInfo = new RecordInsertInfo(_placeHolderRecord.Guid, 0, _duration.Align(VideoFormat.FrameLength));
            if (delete_Split != null)
            {
                delete_Split.AddInsertInfo(insertInfo);
                // Deletes the shape at the current SelectIndex; unlike the other shape commands,
                // no current time or duration is set here.
                delete_Split.DeleteGraphIndex = SelectIndex;
                delete_Split.SetSequence(_sequence.ObjectId);
                delete_Split.SetEditMode(SequenceEditMode.Replace);
                CommandSequence.Execute(delete_Split);
			}
		}

		/// <summary>
		/// 选中画面命令
		/// </summary>
		void SelectGraphCommand(TGPoint point)
		{
			var commandReg = PublicInterface.Get<ICommandRegistry>();
			if (commandReg == null)
			{
				return;
			}
            var selectSplit = commandReg.CreateCommand<ISplitGraphSelectCommand>();
            RecordInsertInfo insertInfo = new RecordInsertInfo(_placeHolderRecord.Guid, 0, _duration.Align(VideoFormat.FrameLength));
            if (selectSplit != null)
            {
                selectSplit.SetSequence(_sequence.ObjectId);
                selectSplit.SetEditMode(SequenceEditMode.Replace);
                selectSplit.AddInsertInfo(insertInfo);
                // The command receives the point, and after it runs it reports the hit shape's
                // track in SelectedSplitShapeTrackIndex.
                selectSplit.Point = point;
                selectSplit.CurrentTime = this.PreviewModel.Position;
                selectSplit.Duration = _duration.Align(VideoFormat.FrameLength);
                CommandSequence.Execute(selectSplit);
            }

            // A negative track index means no shape was hit, and the inspector selection is left
            // unchanged.
            if (selectSplit.SelectedSplitShapeTrackIndex < 0)
            {
                return;
            }
            // Maps the track back to its position in _trackIndexList, which is also the order of
            // the input list, so the inspector selects the matching input; for example, with
            // _trackIndexList [3, 1, 5], a hit on track 1 sets Inspector_SelectedIndex to 1. A
            // track that is not in the list changes nothing.
            for(int i = 0;i<_trackIndexList.Count;i++)
            {
                if(selectSplit.SelectedSplitShapeTrackIndex ==(long)_trackIndexList[i])
                {
                    Inspector_SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// 查找placeholderImage
        /// </summary>
        public void GetPlaceHolderImgInfo()
        {
            // Without an asset database, _placeHolderRecord keeps its previous value.
            IAssetDbQuery assetDatabase = PublicInterface.Get<IAssetDbQuery>();
            if (assetDatabase != null)
            {
                //获取当前程序集的位置
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                // CodeBase is a URI, so it is parsed and unescaped to get a file path before the
                // directory is taken; an escaped %20 becomes a space, for example.
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                path = Path.GetDirectoryName(path);
                //生成目标图片的地址
                var placeHolderLoc = Path.Combine(path, "resource\\PlaceHolderBlack.jpg");
                DbFileRecordKeyPattern keyPattern = new DbFileRecordKeyPattern(placeHolderLoc);
                Guid guid = Guid.Empty;
                // If no record is found, _placeHolderRecord is left as it was; if one is found,
                // the cast gives null when the record is not a DbFileRecord.
                if (assetDatabase.FindRecord(keyPattern, out guid) == true)
                {
                    var dbobject = assetDatabase.GetDbObject(guid);
                    _placeHolderRecord = dbobject.Record as DbFileRecord;
                }
            }
        }

        /// <summary>
        /// Exposes the live collection; LoadInputPropList updates existing entries in place and
        /// only adds or removes entries at the end.
        /// </summary>
        public ObservableCollection<InputValueproperty> InputPropList
        {
            get { return _inputPropList; }
        }

        /// <summary>
        /// Rebuilds _trackIndexList with the indices of tracks that carry a geometry mask effect
        /// with a nonzero order index, sorted ascending by that index; with no sequence, the old
        /// list is kept.
        /// </summary>
        void LoadTrackIndexList()
        {
            if (_sequence == null)
                return;
            _trackIndexList = new List<uint>();
            List<int> _globalIndexList = new List<int>();
            var numTracks = _sequence.GetTrackCount();
            for (uint i = 0; i < numTracks; i++)
            {
                ITrack track = _sequence.GetTrack(i);
                IEffectCollection effectCollection = track.Effects;
                if (effectCollection == null)
                {
                    continue;
                }
                // Zero means both "no mask found" and "order index is 0", so a mask whose order
                // index is 0 also leaves the track out.
                int globalIndex = 0;
                foreach (IEffect effect in effectCollection)
                {
                    IOperatorProperty operatorAll = effect.GetProperty(effect.Categories);
                    if (operatorAll == null)
                    {
                        continue;
                    }
                    // Only the first geometry mask effect on a track counts; its parameter 4, read
                    // at time 0, is taken as the order index.
                    if(operatorAll.ID.Equals(JalreVia.GeometryMaskOperatorID))
                    {
                        IParameter parameter = operatorAll.GetParameter(4);
                        globalIndex = (parameter.InterpolatedValue(0) as TypedParameterValue<int>).Value;
                        break;
                    }
                }
                //检验order_idx是否比当前的globalIndex小
                if (globalIndex == 0)
                {
                    //如果order_IDX 不存在，那么这个track不是splitscreen
                    continue;
                }
                // Insertion sort: j is the first slot whose order index is greater than or equal
                // to this one. For example, order indices 2, 1, 2 on tracks 0, 1, 2 give
                // _globalIndexList [1, 2, 2] and _trackIndexList [1, 2, 0].
                int j = 0;
                for (; j < _globalIndexList.Count; j++)
                {
                    if (globalIndex <= _globalIndexList[j])
                    {
                        break;
                    }
                }
                // Both lists are inserted at the same j, so they stay parallel.
                _globalIndexList.Insert(j, globalIndex);
                _trackIndexList.Insert(j, i);
            }
        }
        /// <summary>
        /// 创建input属性
        /// </summary>
        void LoadInputPropList()
        {
            ISequence sequence_editor = _sequence;
            LoadTrackIndexList();
            // Worked out once per reload, because it depends only on the template file and not on
            // the track.
            bool show_ignore_check_box = IsDiamondOrScrapbookSplitScreenTemplate();
            for (int propListIndex = 0; propListIndex < _trackIndexList.Count; propListIndex++)
            {
                uint input_trackIndex = _trackIndexList[propListIndex];
                ITrack track = sequence_editor.GetTrack(input_trackIndex);
                InputValueproperty valueproperty;
                // Tracks are visited in order, so a missing entry can only be the next one at the
                // end; the new drop-zone entry reports its changes to InputsChanged.
                if (propListIndex == _inputPropList.Count)
                {
                    valueproperty = new InputValueproperty(String.Empty, String.Empty, String.Empty, null, true,true, false, "DropZone", InputsChanged,null,true);
                    valueproperty.AllowedMedia = DropZoneControlMedia.Video | DropZoneControlMedia.Audio | DropZoneControlMedia.Still;
                    // For diamond or scrapbook templates, the input on track 0 accepts video and
                    // audio but not stills.
                    if (input_trackIndex == 0 && show_ignore_check_box)
                    {
                        valueproperty.AllowedMedia = DropZoneControlMedia.Video | DropZoneControlMedia.Audio;
                    }
                    _inputPropList.Add(valueproperty);
                    // A newly added input marks its track, so the clip branch below picks a fresh
                    // start position for it.
                    needUpdateInputTrackIndex = (int) input_trackIndex;
                }
                valueproperty = _inputPropList[propListIndex];
                // An empty track is bound by its own id and the sequence id, starts at 0, and
                // always shows its number.
                if (track.GetClipCount() == 0)
                {
                    ID[] id_array = new ID[] { track.ObjectId, sequence_editor.ObjectId };
                    valueproperty.ResetValue(input_trackIndex, new ObjectsInDocument(Document, id_array), new MTime(0).Align(VideoFormat.FrameLength));
                    valueproperty.Value.InputIndex = input_trackIndex;
                    valueproperty.IsModifyPosition = false;
                    valueproperty.DisplayNumber = propListIndex + 1;
                    valueproperty.NumberDisplayEnable = true;
                }
                else
                {
                    ID[] id_array = new ID[] { track.GetClip(0).ObjectId, track.ObjectId, sequence_editor.ObjectId };
                    // By default the entry keeps its current position; only a marked track gets a
                    // new one.
                    var position_cache = valueproperty.Position;
                    if (needUpdateInputTrackIndex == input_trackIndex && !id_array[0].IsInvalid())
                    {
                        IObjectSnapshot clipObj = Document.GetObject(id_array[0]);
                        if (clipObj != null)
                        {
                            var bclip = clipObj.As<IBaseClip>();
                            if (bclip != null)
                            {
                                if (!bclip.ClipDuration.IsInfinity)
                                {
                                    // The offset is 1/30 × 10, a third of a second aligned to a
                                    // frame. A clip with ClipIn 0 and a 2 s duration starts about
                                    // 0.333 s in, while a 0.2 s clip is shorter than the offset
                                    // and starts at ClipIn.
                                    var temp = new MTime(1.0 / 30 * 10).Align(VideoFormat.FrameLength);
                                    position_cache = temp > bclip.ClipDuration ? bclip.ClipIn : bclip.ClipIn + temp;
                                }
                                else
                                {
                                    position_cache = new MTime(0).Align(VideoFormat.FrameLength);
                                }
                            }
                            else
                            {
                                position_cache = new MTime(0).Align(VideoFormat.FrameLength);
                            }
                        }
                        else
                        {
                            position_cache = new MTime(0).Align(VideoFormat.FrameLength);
                        }
                        // The flag is cleared after one use, so later reloads keep the position
                        // the user set.
                        needUpdateInputTrackIndex = -1;
                    }

                    // The number is shown only while the first clip is the placeholder image; real
                    // media hides it.
                    bool TimelinePICNumberEnable = false;
                    int DisplayNumber = propListIndex + 1;
                    IDbObject clipDbObject = SequenceHelper.GetClipDbObject(track.GetClip(0));
                    if (clipDbObject != null)
                    {
                        DbRecord dbRecord = clipDbObject.Record;
                        if (dbRecord.Guid == _placeHolderRecord.Guid)
                        {
                            TimelinePICNumberEnable = true;
                        }

                    }
                    valueproperty.ResetValue(input_trackIndex, new ObjectsInDocument(Document, id_array), position_cache);
                    valueproperty.Value.InputIndex = input_trackIndex;
                    valueproperty.IsModifyPosition = false;
                    valueproperty.DisplayNumber = DisplayNumber;
                    valueproperty.NumberDisplayEnable = TimelinePICNumberEnable;
                }
            }
            // Removes surplus entries from the end so the counts match; for example, 4 entries and
            // 3 split-screen tracks drop the last entry.
            while (_trackIndexList.Count != _inputPropList.Count)
            {
                _inputPropList.RemoveAt(_inputPropList.Count - 1);
            }
        }

        /// <summary>
        /// Returns true only when the template file sits directly in the content directory's
        /// "IMG-Templates/Creative Public" folder and its name contains "diamond" or "scrapbook",
        /// ignoring case.
        /// </summary>
        public bool IsDiamondOrScrapbookSplitScreenTemplate()
        {
            var contentDir = JalreVia.GetContentDirectory();
            if (string.IsNullOrEmpty(contentDir))
                return false;
            // The target is lower-cased and uses backslashes, so it can be compared as a plain
            // string with the lower-cased parent directory of the record.
            var targetDir = Path.Combine(contentDir, "IMG-Templates/Creative Public").ToLower();
            targetDir = targetDir.Replace("/", @"\");

            IDbObject dbObject = null;
            // A template opened from the library is found by its document file name; otherwise the
            // record comes from the sequence viewed as a clip.
            if (_openInLibrary)
            {
                var dbQuery = PublicInterface.Get<IAssetDbQuery>();
                var keyPattern = new Braveren.TaltaNia.AssetDb.DbFileRecordKeyPattern(_document.FileName);
                dbQuery.FindRecord(keyPattern, out uint recordId);
                dbObject = dbQuery.GetDbObject(recordId);
            }
            else
            {
                var clip = Sequence.As<IBaseClip>();
                dbObject = clip == null ? null : SequenceHelper.GetClipDbObject(clip);
            }

            var dbFileRecord = dbObject?.Record as DbFileRecord;
            if (dbFileRecord == null)
            {
                return false;
            }

            var parentDir = Path.GetDirectoryName(dbFileRecord.FullPath);
            // Only an exact directory match counts, so files in subfolders return false.
            if (!parentDir.ToLower().Equals(targetDir))
            {
                return false;
            }
            var fileName = dbFileRecord.FileName.ToLower();
            return fileName.Contains("diamond") || fileName.Contains("scrapbook");
        }

        void InputsChanged(ValuePropertyBase sender, string propertyName)
		{
			if (_inputPropList == null)
			{
				return;
			}
			if(sender is InputValueproperty)
			{
				var inputVal = sender as InputValueproperty;
				if (inputVal.Value == null)
				{
					return;
				}

                if (inputVal.Value.InputIndex > _inputPropList.Count)
				{
					return;
				}
                // A value set to null resets the track, and an object from another document
                // inserts that entry's record; an object still in this editor's document leads to
                // no command.
                if (propertyName == nameof(inputVal.Value.ObjectInDocument))
                {
                    if (inputVal.Value.ObjectInDocument == null)
                    {
                        ClearInput((int)inputVal.Value.InputIndex);
                    }
                    else if (inputVal.Value.ObjectInDocument.Document != _document)
                    {
                        SetInput((int)inputVal.Value.InputIndex, inputVal.DBRecord);
                    }
				}

                // Mute changes are handled separately and pass the entry's current Mute state to
                // the track.
                if (propertyName == nameof(inputVal.Mute))
                {
                    SetInputMute((int)inputVal.Value.InputIndex, inputVal.Mute);
                }
			}
		}
		
		private void ClearInput(int index)
		{
            // Resets the track in Overwrite mode using the placeholder range; Convert.ToUInt32
            // throws OverflowException for a negative index.
            var command = CreateCommand<IMontageTemplateResetTrackCommand>();
            command.TrackIndex = Convert.ToUInt32(index);
            command.SetSequence(_sequence.ObjectId);
            command.SetEditMode(SequenceEditMode.Overwrite);
            command.AddInsertInfo(new RecordInsertInfo(_placeHolderRecord.Guid, 0, _duration.Align(VideoFormat.FrameLength)));
            ExecuteCommand(command);
		}

		void SetInput(int index, DbRecord dbRecord)
		{
            if (dbRecord == null)
            {
                return;
            }
            var projectSettingsInspector = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            var isPicture = false;
            // Pictures are noted so that, below, their resolution is never used as the timeline
            // format.
            if (dbRecord.AssetType == AssetDbHelper.GetTypeId("Picture"))
            {
                isPicture = true;
            }
			// Marks the track so the next LoadInputPropList gives it a new start position.
			needUpdateInputTrackIndex = index;
            var track = _sequence.GetTrack((uint)index);
            var syncPipCmd = CreateCommand<ISyncPipWithSplitShapeCommand>();
            // Whether the picture-in-picture is in sync is checked before the insert; an empty
            // track always counts as in sync.
            var pipSyncWithSplitShape = syncPipCmd.IsPipSyncWithSplitShape(Document, Sequence.ObjectId, (uint) index, 0);
			if (track.GetClipCount() == 0)
			{
				pipSyncWithSplitShape = true;
			}
			var insertCommand = CreateCommand<ISequenceInsertCommand>();
			RecordInsertInfo info = null;
            //If media is a video, insert the whole length of the video into the track
            uint VideoType = AssetDbHelper.GetTypeId("Video");
            // Video keeps its full length because its in and out points are unassigned; other
            // media runs from 0 to the frame-aligned template duration.
            if (dbRecord.AssetType == VideoType)
            {
                info = new RecordInsertInfo(dbRecord.Guid, MTime.Unassigned, MTime.Unassigned);
            }
            else
            {
                var firstOrDefault = new MTime(_duration).Align(VideoFormat.FrameLength);
                info = new RecordInsertInfo(dbRecord.Guid, new MTime(0), firstOrDefault);
            }

            if (info != null)
                insertCommand.AddInsertInfo(info);

            insertCommand.SetSequence(_sequence.ObjectId);
			insertCommand.Is3DEnable = base.IsFeatureEnabled[((PixieFeatureenum)ParameterID_Property_PositionZ).ToString()];
			insertCommand.DeduceFormatFromFirstClip = true;
			insertCommand.ReplaceExistingClip = false;
			// Inserts at time 0 on the chosen track as a subcommand, snapping the first clip and
			// taking the format from it.
			insertCommand.Position = new MTime((double)0).Align(VideoFormat.FrameLength);

			insertCommand.Categories = Braveren.TaltaNia.Commands.Sequence.SourceCategories.Image;
			insertCommand.TrackIndex = (uint)index;
			insertCommand.AutoSnapFirstClip = true;
			insertCommand.SetEditMode(SequenceEditMode.ProtectFit);
			insertCommand.IsSubcommand = true;
            ExecuteCommand(insertCommand);
            // The refresh makes later reads of the document see the inserted clip.
            _document.Refresh();
            //设置TimelineSetting
            if(projectSettingsInspector.IsUseFirstClipSettings)
            {
                //是否为全部占位符(有可能是导入的timeline布局，所以此时不改变timelineSetting)
                bool haveNoPlaceHold = _inputPropList.FirstOrDefault(t => !t.NumberDisplayEnable) == null;
                if (haveNoPlaceHold)
                {
                    if (_parentSequence != null && !_parentSequence.IsTimelineSettingApply && !isPicture)
                    {
                        var documentMgr = PublicInterface.Get<IDocumentManager>();
                        var document = documentMgr?.OpenReadOnlyDocument(dbRecord.Guid);
                        var rootObject = document?.GetObject(document.RootObjectId);
                        var resolution = rootObject?.As<IResolution>();
                        if (resolution != null)
                        {
                            resolution.GetVideoSourceInfo(new MTime(0), out var videoSourceInfo);
                            // A source with no defined frame length takes the editor's frame
                            // length, so the format applied is always usable.
                            if (videoSourceInfo.VideoFormat.FrameLength == MTime.PInfinity)
                            {
                                videoSourceInfo.VideoFormat.FrameLength = VideoFormat.FrameLength;
                            }
                            SetParentSequenceVideoFormat(videoSourceInfo.VideoFormat, true);
                        }
                    }
                }
            }
            else
            {
                if(_parentSequence != null && !_parentSequence.IsTimelineSettingApply)
                {
                    // Without first-clip settings, the project's default format is applied, but
                    // only while the parent sequence has no timeline settings applied.
                    SetParentSequenceVideoFormat(projectSettingsInspector.DefaultVideoFormat, true);
                }
            }
            var resetCommand = CreateCommand<IReSetNumberStateCommand>();
            resetCommand.SetSequence(_sequence.ObjectId);
            resetCommand.SetEditMode(SequenceEditMode.Overwrite);
            resetCommand.AddInsertInfo(new RecordInsertInfo(_placeHolderRecord.Guid, 0, _duration.Align(VideoFormat.FrameLength)));
            // Its subcommand flag follows pipSyncWithSplitShape, which also decides whether the
            // sync command below runs.
            resetCommand.IsSubCommand = pipSyncWithSplitShape;
            ExecuteCommand(resetCommand);
            if (pipSyncWithSplitShape)
            {
                _document.Refresh();
                // A new sync command is created for execution; the earlier one was used only for
                // the sync query.
                syncPipCmd = CreateCommand<ISyncPipWithSplitShapeCommand>();
                syncPipCmd.SetSequence(_sequence.ObjectId);
                syncPipCmd.SetEditMode(SequenceEditMode.Replace);
                syncPipCmd.TrackIndex = index;
                syncPipCmd.ClipIndex = 0;
                CommandSequence.Execute(syncPipCmd);
            }
        }
        
		void SetParentSequenceVideoFormat(VideoFormat videoFormat,bool isSubCommand)
		{
			var command = CreateCommand<ISetVideoFormatCommand>();
			command.VideoFormat = videoFormat;
			// Targets the parent sequence at _trackIndex and _clipIndex; _parentSequence must be
			// non-null, which both callers check before calling.
			command.SetObject(_parentSequence.ObjectId);
			command.ClipIndex = _clipIndex;
			command.TrackIndex = _trackIndex;
			command.IsSubCommand = isSubCommand;
			ExecuteCommand(command);
		}

		void SetInputPosition(int index, MTime Position, bool changing)
		{
            if (_document == null || _inputPropList == null)
            {
                return;
            }
            var sourceObj = _document.GetObject(_sourceID);
            if (sourceObj == null)
            {
                return;
            }
            var inputList = sourceObj.As<IInputList>();
            if (inputList == null)
            {
                return;
            }
            // Reads the input's current start so a request that changes nothing can be skipped.
            inputList.GetInputRange((uint) index, out var currentPosition, out var currentDur);

            // An unchanged position is skipped unless a simulated change is pending, so the final
            // commit after simulated changes still goes through.
            if (Position == currentPosition && !_inSimulation)
            {
                return;
            }
            // The simulation state is updated before the registry lookups, so it changes even when
            // no command can be created.
            _inSimulation = changing;
			var commandReg = PublicInterface.Get<ICommandRegistry>();
			if (commandReg == null)
			{
				return;
			}
            var shiftInput = commandReg.CreateCommand<IMontageShiftInputCommand>();
            if (shiftInput == null)
            {
                return;
            }
            shiftInput.InputId = index;
            shiftInput.TimeShift = Position;
            shiftInput.TargetObjectId = _sourceID;
            // A call with changing true only builds a simulated command and executes nothing; the
            // following call with changing false executes the shift.
            shiftInput.Simulate = changing;
            if (!changing)
            {
                CommandSequence.Execute(shiftInput);
            }
        }
        #endregion
    }
}
