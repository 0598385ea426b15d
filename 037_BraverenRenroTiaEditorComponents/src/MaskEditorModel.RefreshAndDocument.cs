/*
 * Keeps the mask editor model in step with the timeline and the open document. It derives the
 * editable time range and playhead offsets from the selected clip, decides which mask tabs are
 * visible, rebuilds the list of tracks above the selected clip, and reads shape groups out of the
 * mask effect's parameters. Document change events are moved onto the UI thread, where the
 * document is refreshed and the cached effect dropped; then the selected clip is resolved again
 * and TryUpdate runs RefreshEditor at most once per event, because _isUpdated is cleared only at
 * the end of the handler. Position changes pass through SetPosition or SetPositionWhilePlaying
 * into editor-relative offsets, found by subtracting RecIn. SetDocumentAndSequence moves the
 * Changed subscription to the new document before anything is refreshed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;


using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents;

using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class MaskEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {

        /// <summary>
        /// 刷新Editor中当前的位置
        /// </summary>
        private void RefreshEditorPosition()
        {
            // With no tab open (the state in which RefreshEditList maintains the track list),
            // nothing is pushed: not the sub-editors, not the operator properties, and not the
            // effect time.
            if (CurMaskTab == CurMaskTabType.None) return;
            if (CurMaskTab == CurMaskTabType.Shape || CurMaskTab == CurMaskTabType.Content)
            {
                // Sub-editors work in offsets from RecIn. For example, a _position of 150 with
                // RecIn 100 gives a CurrentPos of 50.
                EffectEditor.CurrentPos = _position - RecIn;
            }
            if (CurMaskTab == CurMaskTabType.Effect)
            {
                // Both filter editors get the same offset, so their keyframe positions line up.
                ToMaskFilterEditor.CurrentPos = _position - RecIn;
                BgMaskFilterEditor.CurrentPos = _position - RecIn;
            }
            // The operator property objects are updated for every tab except None, whenever they
            // exist.
            if (_operatorProperty != null)
            {
                _operatorProperty.CurrentPos = _position - RecIn;
            }
            if (_panelContentOperatorProperty != null)
            {
                _panelContentOperatorProperty.CurrentPos = _position - RecIn;
            }
            if (_shapeObjectOperatorProperty != null)
            {
                _shapeObjectOperatorProperty.CurrentPos = _position - RecIn;
            }
            if (_track != null && _track.Valid)
            {
                // Effect time is measured from the clip time returned by GetClipTime(_clipIndex,
                // 0). It is not measured from RecIn, which RefreshTime widens by the overlaps and
                // aligns to frames.
                MTime position = _position - _track.GetClipTime(_clipIndex, 0);
                // The work is done only when the offset actually moves, so the same frame does not
                // repeat the property writes and the EffectTime notification.
                if (_effectPosition != position)
                {
                    _effectDuration = _track.GetClipTime(_clipIndex, 1) - _track.GetClipTime(_clipIndex, 0);
                    _effectPosition = position;
                    SetActivePropertyValue(true);
                    // While _isDraggingKeyframe is set, only the active property value is
                    // reapplied; the operator property values are left as they are.
                    if (!_isDraggingKeyframe)
                    {
                        SetOpPropertysValue(true);
                    }
                    OnPropertyChanged("EffectTime");
                }
            }

        }

		/// <summary>
		/// 如果条件满足，则做相关的刷新操作
		/// </summary>
		private void TryUpdate(bool isClipRefresh = false)
		{
            // _isUpdated collapses the many TryUpdate calls made while one document event is
            // handled into a single refresh. Without a source, nothing happens at all.
            if (!_isUpdated && _source != null)
            {
                // The panel source library filter is reset to None before every refresh that
                // actually runs.
                CurPanelSourceType = PanelSourceLibraryState.None;
                SetPanelSourceLibraryFilter(CurPanelSourceType);
				_isUpdated = true;
				RefreshEditor(isClipRefresh);
            }
        }
        /// <summary>
        /// 当设置了新的Document和Sequence后，强行刷新，并同步在App中的全局数据
        /// </summary>
        public void RefreshAfterSetDocumentAndSequence()
        {
            // Does nothing when the model is inactive or has no sequence. The modification flag
            // from RefreshCurSelectClip is ignored here, so the refresh is always a non-clip
            // refresh.
            if (IsActive && _seq != null)
            {
                bool temp;
                RefreshCurSelectClip(out temp);
                RefreshEditor(false);
            }
        }
        /// <summary>
        /// 刷新显示页面
        /// </summary>
        private void RefreshCategoryVisible()
        {
            // Both asset flags start false, and only the Effect and Video cases set one. The two
            // notifications are raised on every path, including the early return.
            _isEffectAssetEnable = false;
            _isVideoAssetEnable = false;
            // Having no source, or a source that is not an IEffectSource, leaves only the Create
            // tab visible and selects it.
            IEffectSource effectSource = _source != null ? _source.As<IEffectSource>() : null;
            if (effectSource == null)
            {
                CreateVis = Visibility.Visible;
                SetMaskTypeVis = Visibility.Collapsed;
                ShapeVis = Visibility.Collapsed;
                EffectVis = Visibility.Collapsed;
                PanelVis = Visibility.Collapsed;
                Property3DVis = Visibility.Collapsed;
                CurMaskTab = CurMaskTabType.Create;
                CurMaskType = MaskType.Mask;
                OnPropertyChanged("IsEffectAssetEnable");
                OnPropertyChanged("IsVideoAssetEnable");
                return;
            }
            // Each mask type chooses its visible tabs. Mask shows only the mask-type tab; Effect
            // adds the shape and effect tabs; Video adds the shape, panel and 3D tabs.
            switch (effectSource.MaskType)
            {
                case MaskType.Mask:
                    {
                        CreateVis = Visibility.Collapsed;
                        SetMaskTypeVis = Visibility.Visible;
                        ShapeVis = Visibility.Collapsed;
                        EffectVis = Visibility.Collapsed;
                        PanelVis = Visibility.Collapsed;
                        Property3DVis = Visibility.Collapsed;
                        CurMaskTab = CurMaskTabType.MaskType;
                        CurMaskType = MaskType.Mask;
                        break;
                    }
                case MaskType.Effect:
                    {
                        CreateVis = Visibility.Collapsed;
                        SetMaskTypeVis = Visibility.Visible;
                        ShapeVis = Visibility.Visible;
                        EffectVis = Visibility.Visible;
                        PanelVis = Visibility.Collapsed;
                        Property3DVis = Visibility.Collapsed;
                        // The current tab is kept if it exists for effect masks; otherwise Shape
                        // is chosen. For example, coming from a video mask's Content tab switches
                        // to Shape.
                        if (CurMaskTab != CurMaskTabType.Shape && CurMaskTab != CurMaskTabType.Effect && CurMaskTab != CurMaskTabType.MaskType)
                        {
                            CurMaskTab = CurMaskTabType.Shape;
                        }
                        CurMaskType = MaskType.Effect;
                        _isEffectAssetEnable = true;
                    }
                    break;
                case MaskType.Video:
                    {
                        CreateVis = Visibility.Collapsed;
                        SetMaskTypeVis = Visibility.Visible;
                        ShapeVis = Visibility.Visible;
                        EffectVis = Visibility.Collapsed;
                        PanelVis = Visibility.Visible;
                        Property3DVis = Visibility.Visible;
                        // Same rule for video masks, whose valid tabs are Shape, MaskType and
                        // Content. An Effect tab left over from an effect mask falls back to
                        // Shape.
                        if (CurMaskTab != CurMaskTabType.Shape && CurMaskTab != CurMaskTabType.MaskType && CurMaskTab != CurMaskTabType.Content)
                        {
                            CurMaskTab = CurMaskTabType.Shape;
                        }
                        CurMaskType = MaskType.Video;
                        _isVideoAssetEnable = true;
                    }
                    break;

                // TextColor changes only CurMaskType. Tab visibility and the current tab keep
                // whatever values they had, as in the default case.
                case MaskType.TextColor:
                    {
                        CurMaskType = MaskType.TextColor;
                    }
                    break;
                default:
                    break;
            }
            OnPropertyChanged("IsEffectAssetEnable");
            OnPropertyChanged("IsVideoAssetEnable");
        }

        /// <summary>
        /// Index of the shape to select again after a clip is pasted back, used together with
        /// IsNeedReSelect at the end of RefreshEditor. Every assignment raises a notification, even
        /// when the value is unchanged.
        /// </summary>
        public int SelectIndex
        {
            get
            {
                return _selectIndex;
            }
            set
            {
                if (_selectIndex != value)
                {
                    _selectIndex = value;
                }
                OnPropertyChanged("SeleteIndex");
            }
        }
        /// <summary>
        /// When set, the next RefreshEditor selects SelectIndex again and then clears this flag, so
        /// the reselection happens once.
        /// </summary>
        public bool IsNeedReSelect
        {
            get
            {
                return _isNeedReSelect;
            }
            set
            {
                if (_isNeedReSelect != value)
                {
                    _isNeedReSelect = value;
                }
                OnPropertyChanged("IsNeedReSelete");
            }

        }

        /// <summary>
        /// 刷新蒙版界面
        /// </summary>
        /// <param name="isClipRefresh">是否是新选择了段</param>
        private void RefreshEditor(bool isClipRefresh = false)
		{
            // With no sequence, no part of the editor is refreshed.
            if (_seq == null)
            {
                return;
            }
            // RefreshTime runs first, so the range fields (_recIn, _recOut, _duration) and the
            // effect time are current before the shape, panel and section steps that follow.
            RefreshTime(isClipRefresh);
            Refresh3DProperty(false);
            RefreshShapes();
            RefreshToMaskBgEffect();
            RefreshPanelSource();
            UpdateSectionProperties();
            RefreshShapeParameter();
            OnPropertyChanged("SaveButtonContent");
            if (RefreshShapeEvent != null)
            {
                RefreshShapeEvent();
            }
            //删除片段，片段再粘贴进来时
            if (IsNeedReSelect && SelectIndex != -1)
            {
                // This runs after RefreshShapeEvent, so the shape list has been rebuilt before the
                // stored index is selected. An index of -1 skips the reselection but leaves the
                // flag set.
                SelectShape(SelectIndex);
                IsNeedReSelect = false;
            }

        }
        /// <summary>
        /// 刷新剪辑蒙版状态
        /// </summary>
        private void RefreshClipMaskProperty()
        {
            // Recomputed whenever the selection or settings are reset, so the create-clip-mask
            // button follows CanCreateClipMask.
            CreateClipMaskButtonEnable = CanCreateClipMask();
        }

        /// <summary>
        /// 刷新左侧树
        /// </summary>
        private void RefreshEditList()
		{
            // The track list is maintained only while no tab is open.
            if (CurMaskTab != CurMaskTabType.None)
            {
                return;
            }
            // An invalid document or sequence empties the list and notifies the view.
            if (_doc == null || !_doc.IsValid || !_seq.Valid)
            {
                _editList.Clear();
                OnPropertyChanged("DisplayEditList");
                return;
            }
            int selectedClipCount = 0;
            uint selectedIndex = 0;
            uint selectedTrackIndex = 0;
            // Scans every clip on every track and needs exactly one selected clip. A second
            // selection clears the list at once. With none, selectedTrackIndex stays 0, both later
            // loops are empty, and the trim below empties the list.
            for (uint i = 0, count = _seq.GetTrackCount(); i < count; i++)
            {
                ITrack tmp = _seq.GetTrack(i);
                for (uint j = 0, clipCount = tmp.GetClipCount(); j < clipCount; j++)
                {
                    if (tmp.IsSelected(j))
                    {
                        selectedTrackIndex = i;
                        selectedIndex = j;
                        selectedClipCount++;
                        if (selectedClipCount > 1)
                        {
                            _editList.Clear();
                            OnPropertyChanged("DisplayEditList");
                            return;
                        }
                    }
                }
            }
            int beginTrackIndex = 0;
            // Walks toward lower track indices to find the nearest Normal track above the selected
            // one. For example, with the selection on track 5 and track 2 Normal, tracks 3 and 4
            // are listed if they hold clips. If none is found, listing starts at track 1.
            for (int i = (int)selectedTrackIndex - 1; i >= 0; i--)
            {
                var track = _seq.GetTrack((uint)i) as ITrack;
                if (track.GetTrackType() == TrackType.Normal)
                {
                    beginTrackIndex = i;
                    break;
                }
            }

            int index = 0;
            for (int i = beginTrackIndex + 1; i < selectedTrackIndex; i++)
            {
                var track = _seq.GetTrack((uint)i) as ITrack;
                if (track.GetClipCount() == 0)
                {
                    continue;
                }
                // Existing entries are overwritten in place and new ones appended, so the list
                // object and its surviving items are reused rather than rebuilt.
                if (index >= _editList.Count)
                {
                    //新建
                    var model = new MaskEffectStruct();
                    model.Index = i;
                    model.Name = _seq.GetTrackName((uint)i);
                    _editList.Add(model);
                    index++;
                }
                else
                {
                    _editList[index].Index = i;
                    _editList[index].Name = _seq.GetTrackName((uint)i);
                    index++;
                }
            }

            // Entries beyond the number of tracks counted this time are removed from the end.
            while (_editList.Count > index)
            {
                _editList.RemoveAt(index);
            }
            OnPropertyChanged("DisplayEditList");
        }


		#region 增、删、改

		/// <summary>
		/// 刷新边框信息
		/// </summary>
		private void UpdateSectionProperties()
        {
            // Only raises notifications for the range properties and clears the edit-ID-changed
            // flag; no values are computed here.
            OnPropertyChanged("RecIn");
            OnPropertyChanged("RecOut");
            OnPropertyChanged("RangeEnd");
            OnPropertyChanged("Duration");
            if (_curEditIDChanged)
            {
                _curEditIDChanged = false;
            }
        }
        /// <summary>
        /// 刷新编辑面板时间范围相关信息
        /// </summary>
        /// <param name="isClipRefresh">是否是新选择了段</param>
        private void RefreshTime(bool isClipRefresh = false)
		{
            // Without a clip, the range covers the whole timeline, and the visible span is one
            // frame shorter than that range.
            if (_track == null || _source == null)
            {
                _recIn = TimelineModel.TimelineStart;
                _recOut = TimelineModel.TimelineEnd;
                _duration = _recOut - _recIn;
                VisibleStartTime = _recIn;
                VisibleTimespan = _recOut - _recIn - FrameLength;
            }
            else
            {
                // The range is the clip's record range widened by its overlaps. For example, recIn
                // 100, duration 50, overlapIn 10 and overlapOut 5 give 90 to 155, a duration of
                // 65, before both ends are aligned to FrameLength.
                MTime overlapIn = _track.GetOverlapIn(_clipIndex);
                MTime overlapOut = _track.GetOverlapOut(_clipIndex);
                MTime recIn = _track.GetRecIn(_clipIndex);
                MTime recOut = _track.GetRecIn(_clipIndex) + _track.GetDuration(_clipIndex);
                MTime sourceIn = recIn - overlapIn;
                MTime sourceOut = recOut + overlapOut;
                _effectDuration = _track.GetClipTime(_clipIndex, 1) - _track.GetClipTime(_clipIndex, 0);
                _effectPosition = _position - _track.GetClipTime(_clipIndex, 0);
                _recIn = sourceIn.Align(FrameLength);
                _recOut = sourceOut.Align(FrameLength);
                _duration = _recOut - _recIn;
                OnPropertyChanged("EffectTime");
            }
            OnPropertyChanged("RecIn");
            OnPropertyChanged("RecOut");
            OnPropertyChanged("RangeEnd");
            // The visible window is reset to the start of the range when a new clip is chosen, or
            // when the window reaches outside the range, is wider than it, or is empty. Otherwise
            // the user's zoom and scroll are kept.
            if (isClipRefresh || VisibleStartTime < _recIn || (VisibleStartTime + VisibleTimespan) > _recOut
                || VisibleTimespan > _duration || VisibleTimespan == 0)
            {
                VisibleStartTime = _recIn;
                VisibleTimespan = _recOut - _recIn - FrameLength;
            }
        }

		/// <summary>
		/// 刷新当前选中的Clip
		/// </summary>
		private void RefreshCurSelectClip(out bool isModify)
		{
			// isModify carries whatever EditSelectClip sets. It is passed on to InitMaskClipTime
			// and returned, and OnDocumentChangedUIThread uses it to force a clip refresh.
			isModify = false;
			if (_seq == null)
			{
				return;
			}
			// The list, mask, time and category refreshes run whatever the result. When
			// EditSelectClip returns false, the model's clip state is then cleared by
			// ResetSetting.
			bool isRefresh = EditSelectClip(ref isModify);

			RefreshEditList();
			RefreshClipMaskList();
			RefreshClipMaskProperty();
			InitMaskClipTime(isModify);
			SetMaxMinTime();
			RefreshCategoryVisible();

			if (isRefresh)
			{
				return;
			}
			ResetSetting();
		}

		/// <summary>
		/// 重置EditorModel中的数据状态，不更新UI
		/// </summary>
		private void ResetSetting()
        {
            if (DrawEnd != null)
            {
                // DrawEnd is raised before the clip fields are cleared.
                DrawEnd();
            }
            _curEditID = null;
            _source = null;
            _track = null;
            // uint.MaxValue marks that no track or clip is selected.
            _trackIndex = uint.MaxValue;
            _clipIndex = uint.MaxValue;
            _dbObj = null;
            // With _source now null, this always hides the mask.
            RefreshMaskEnable();
            OnPropertyChanged("IsShowPage");
            RefreshClipMaskProperty();
        }
        /// <summary>
        /// 重置滤镜蒙板参数设置
        /// </summary>
        private void ResetEffect()
        {
            // Clearing _effect makes the next GetMaskProperty call load _maskIop again from the
            // current source effect.
            _effect = null;
        }


        #endregion 增、删、改

        #region 刷新上方列表
        /// <summary>
        /// 刷新蒙版功能是否可用
        /// </summary>
        public void RefreshMaskEnable()
        {
            // The mask is shown only when there is a source and the open tab is one other than
            // None and MaskType; Create counts as such a tab.
            if (_source == null)
            {
                ExcuteShowMask(false);
                return;
            }
            if (_curMaskTab != CurMaskTabType.None && _curMaskTab != CurMaskTabType.MaskType)
            {
                ExcuteShowMask(true);
                return;
            }
            ExcuteShowMask(false);
        }
        #endregion



        #region 异步删除回调事件
        /// <summary>
        /// 异步删除对应横线，额外处理
        /// </summary>
        public event AsynRemoveHandleHandler AsynRemoveHandle;

        /// <summary>
        /// Raises AsynRemoveHandle when it has subscribers; it does nothing otherwise.
        /// </summary>
        public void DoAsynRemoveHandle()
        {
            if (AsynRemoveHandle != null)
            {
                AsynRemoveHandle();
            }
        }
        #endregion

        #region 子模型时间触发
        /// <summary>
        /// 各个面板的PropertyModel变更时调用
        /// </summary>
        protected void OnEffectEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // The sender is treated as an EffectModel, and the Position branch reads its
            // CurrentPos.
            EffectModel temp = sender as EffectModel;
            if (e.PropertyName == "Position")
            {
                // The editor offset is turned back into an absolute position; for example,
                // CurrentPos 50 with RecIn 100 gives 150. The other editors for the open tab are
                // then moved to the same offset. The sender is skipped.
                Position = temp.CurrentPos + RecIn;
                if (EffectEditor != temp && CurMaskTab == CurMaskTabType.Shape)
                {
                    EffectEditor.CurrentPos = temp.CurrentPos;
                }
                if (ToMaskFilterEditor != temp && CurMaskTab == CurMaskTabType.Effect)
                {
                    ToMaskFilterEditor.CurrentPos = temp.CurrentPos;
                }
                if (BgMaskFilterEditor != temp && CurMaskTab == CurMaskTabType.Effect)
                {
                    BgMaskFilterEditor.CurrentPos = temp.CurrentPos;
                }
            }
            else if (e.PropertyName == "SubPropSelectIndexChanged")
            {
                // A change of the selected sub-property rebuilds the shape display and the shape
                // parameters.
                if (RefreshShapeEvent != null)
                {
                    RefreshShapeEvent();
                }
                RefreshShapeParameter();
            }
            else if (e.PropertyName == "TheBag")//切换具体形状的时候，确保最外部的listBox也是展开的且选中的是第1个
            {
                // UpdateCurGroupPositionIsExpended is a one-shot request: it is cleared before
                // anything else, so later TheBag changes do nothing until it is set again.
                if (UpdateCurGroupPositionIsExpended == true)
                {
                    UpdateCurGroupPositionIsExpended = false;
                    OperatorPropertyBag theProp = GetCurGroupPropertyBag();

                    if (theProp != null && theProp.IsShapeGroupPositionDefault() == true)
                    {
                        List<OperatorPropertyBag> shapes = new List<OperatorPropertyBag>(); ;
                        if (theProp.TheSubProps.ContainsKey(OperatorIDs.MaskShapeGroupID_Shapes))
                        {
                            shapes = theProp.TheSubProps[OperatorIDs.MaskShapeGroupID_Shapes];
                        }

                        // Zero or two shapes expand the group position entry and one collapses it;
                        // any other count leaves it unchanged.
                        if (shapes.Count == 2 || shapes.Count == 0)
                        {
                            CurGroupPositionIsExpended = true;
                        }
                        else if (shapes.Count == 1)
                        {
                            CurGroupPositionIsExpended = false;
                        }
                    }

                }
            }
            else if (e.PropertyName == "IsModifyProperty")
            {
                OnPropertyChanged("IsModifyProperty");
            }
            else if (e.PropertyName == "IsReplaceProperty")
            {
                OnPropertyChanged("IsReplaceProperty");
				// A replaced property also redraws the canvas, so the drawn shapes match the new
				// values.
				DrawingCanvas.OnRefreshDrawing();
			}
			else if (e.PropertyName == "DeleteSubProp")
			{
				// Deleting a sub-property clears both the modify and replace states without
				// further refreshes.
				ResetModifyProperty(false);
				ResetReplaceProperty(false);
			}
        }
        #endregion

        #region 插手Drag & Drop


        public BitmapSource OnGetImportImage(Guid dbRecord, out double pixelAspect)
        {

            // Opens the given record read-only and looks up the object with the current sequence's
            // id in it. One frame at _position on _trackIndex is rendered into _ict.
            BitmapSource image = null;
            IDocumentManager documentSvc = PublicInterface.Get<IDocumentManager>();
            IDocument doc = documentSvc.OpenReadOnlyDocument(dbRecord);
            IObjectSnapshot document = doc.GetObject(_seq.ObjectId);
            var imageSource = document != null ? document.As<IImageSource>() : null;
            var res = document != null ? document.As<IResolution>() : null;
            if (imageSource == null || res == null)
            {
                // When the object cannot give an image or a resolution, the result is null with a
                // neutral pixel aspect of 1.0.
                pixelAspect = 1.0;
                return image;
            }
            VideoSourceInfo info;
            res.GetVideoSourceInfo(MTime.Zero, out info);
            pixelAspect = info.VideoFormat.PixelAspect.HasValue ? info.VideoFormat.PixelAspect.GetValueOrDefault() : 1.0;
            ImageParameters ip = new ImageParameters() { TrackIndex = _trackIndex, Position = _position, IgnoreTrackEffect = true };
            ICacheRequest cr = imageSource.GetImage(_ict, ip, ThumbnailRequestOptions.ApplyPostEffects | ThumbnailRequestOptions.GetImageFromTargetVideoFormat | ThumbnailRequestOptions.PasteItemMask, null); ;
            // Only a request that has already finished yields an image. Otherwise null is
            // returned, although the pixel aspect has been set.
            if (cr.State == CacheRequestState.Finished)
            {
                image = _ict.BitmapSource;
            }
            return image;

        }
		public void OnGetGetDropperImage(ref BitmapSource img)
		{

			// Without a document, img keeps the value the caller passed in.
			if (_doc == null)
			{
				return;
			}

			IDocumentManager documentSvc = PublicInterface.Get<IDocumentManager>();
			IDocument document = documentSvc.GetDocument(_doc.DocumentId);
			IObjectSnapshot obj = document.GetObject(_seq.ObjectId);
			var seq = obj != null ? obj.As<ISequence>() : null;
			var imageSource = obj != null ? obj.As<IImageSource>() : null;
			if (imageSource == null || seq == null)
			{
				return;
			}
			// Searches from the current track toward higher indices for the first Normal track and
			// uses it only if it holds clips. For example, with _trackIndex 2 and track 4 the
			// first Normal track, track 4 is sampled; if track 4 is empty, track 2 is sampled.
			uint track = _trackIndex;
			for (uint i = _trackIndex; i < seq.GetTrackCount(); i++)
			{
				ITrack trackButtom = seq.GetTrack(i);
				if (trackButtom.GetTrackType() == TrackType.Normal)
				{
					if (trackButtom.GetClipCount() <= 0)
					{
						break;
					}
					track = i;
					break;
				}
			}
			ImageParameters ip = new ImageParameters() { TrackIndex = track, Position = _position, IgnoreTrackEffect = true };
			ICacheRequest cr = imageSource.GetImage(_ict, ip, ThumbnailRequestOptions.ApplyPostEffects | ThumbnailRequestOptions.GetImageFromTargetVideoFormat | ThumbnailRequestOptions.PasteItemMask, null); ;
			if (cr.State == CacheRequestState.Finished)
			{
				// img is replaced only when the render has finished; otherwise the caller's image
				// stays.
				img = _ict.BitmapSource;
			}
		}


        #endregion

		/// <summary>
		/// Shape面板获取当前选中的组特效
		/// </summary>
		private void OnGetSelectedGroup(ref IOperatorProperty group)
        {
            // Passes the selected shape group back to the shape panel through the ref parameter;
            // it is null when nothing is selected.
            group = GetCurAreaProperty();
        }
        #region 对外提供实例数据

        /// <summary>
        /// 文档改变时通知MaskEditorModel更新
        /// </summary>
		private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
		{
			// Without a dispatcher, change events are ignored. Calls from other threads are queued
			// at Send priority so they run ahead of normal UI work.
			if (_uiDispatcher == null)
			{
				return;
			}
			if (_uiDispatcher.CheckAccess())
			{
				OnDocumentChangedUIThread(e);
			}
			else
			{
				_uiDispatcher.BeginInvoke(DispatcherPriority.Send, new Action<DocumentChangedEventArgs>(OnDocumentChangedUIThread), e);
			}
		}
        private void OnDocumentChangedUIThread(DocumentChangedEventArgs e)
        {
            // A null event is treated as None: only the document refresh and the effect reset
            // below happen.
            DocumentChangeType type = e != null ? e.ChangeType : DocumentChangeType.None;
            if (Document == null)
            {
                return;
            }
            if (!IsActive)
            {
                return;
            }
            // The document is refreshed and the cached effect dropped before any branch, so later
            // reads see the changed state.
            Document.Refresh();
            ResetEffect();
            switch (type)
            {
                case DocumentChangeType.ChangeTypeSequenceParent:
                    {
                        Refresh3DProperty(true);
                        if (RefreshShapeEvent != null)
                            RefreshShapeEvent();
                        break;
                    }
                case DocumentChangeType.Modified:
                case DocumentChangeType.ChangeTypeTracksChanged:
                case DocumentChangeType.UndoRedo:
                    {
                        if (type == DocumentChangeType.UndoRedo && UndoRedoRefreshShapeEvent != null)
                            UndoRedoRefreshShapeEvent();
                        bool temp = false;
                        // When the selected clip changed, TryUpdate runs with isClipRefresh, so
                        // RefreshTime also resets the visible window.
                        RefreshCurSelectClip(out temp);
						if (temp)
						{
							TryUpdate(temp);
						}
						// Any changed object that concerns the edited object, the clip effect, the
						// editor's effect or a mask function effect triggers TryUpdate, and so
						// does any Modified object. Only the first call refreshes, because
						// _isUpdated stays set until the end.
						foreach (ObjectChangedInfo changed in e.ChangedObjectIds)
						{
                            var obj = Document.GetObject(changed.ObjectId);

                            if (changed.ObjectId == _curEditID)
                            {
                                TryUpdate();
                            }
                            if (IsCurClipEffect(changed.ObjectId))
                            {
                                TryUpdate();
                            }
                            if (EffectEditor.TheEffect != null && changed.ObjectId == EffectEditor.TheEffect.ObjectId)
                            {
                                TryUpdate();
                            }
                            if (IsMaskFunctionEffect(changed.ObjectId))
                            {
                                TryUpdate();
                            }
                            ObjectChangeType cType = changed.ChangeType;
                            switch (cType)
                            {
                                case ObjectChangeType.Modified:
                                    {
                                        TryUpdate();
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            // Re-armed here, so the next document event can refresh the editor again.
            _isUpdated = false;

        }

        public virtual void SetDocumentAndSequence(IDocument document, ISequence sequence)
        {
            // Swapping the document first means RefreshAfterSetDocumentAndSequence works against
            // the new sequence.
            OnlySetDocumentAndSequence(document, sequence);
            RefreshAfterSetDocumentAndSequence();
        }
        public void OnlySetDocumentAndSequence(IDocument document, ISequence sequence)
        {
            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
            if (_doc != null)
            {
                // The handler is removed from the old document before _doc is replaced, so events
                // from only one document reach this model.
                _doc.Changed -= OnDocumentChanged;
            }
            // The document is resolved again through the manager by id, and the sequence is looked
            // up inside it by object id.
            _doc = document != null ? documentManager.GetDocument(document.DocumentId) : null;
            _seq = _doc != null ? _doc.GetObject(sequence.ObjectId).As<ISequence>() : null;
            if (_doc != null)
            {
                _doc.Changed += OnDocumentChanged;
            }
        }


		/// <summary>
		/// Position
		/// </summary>
		private void SetPosition(double value)
		{
			_isUpdate = true;
			// _isUpdate stays true while the position is applied and notified, and is cleared on
			// both paths.
			_position = value;
			//效率：刷新上方列表时，非拖动Position，可以刷新Editor中的Position（在拖动时已处理过，不再重复调用）
			if (CurMaskTab == CurMaskTabType.None)
			{
				OnPropertyChanged("Position");
				_isUpdate = false;
				return;
			}
            // Pushes the new position into the open editors before Position is announced.
            RefreshEditorPosition();
            OnPropertyChanged("Position");
            _isUpdate = false;
        }
        public void SetPositionWhilePlaying(double value, bool forceRefreshEditor)
        {
            // The value is snapped to the frame grid first, so several updates within one frame do
            // nothing after the first.
            value = new MTime(value).Align(FrameLength);
            if (_position == value)
            {
                return;
            }

            _isUpdate = true;
            _position = value;

            //效率：播放时，不要刷新上方列表，刷新Editor中的Position
            if (forceRefreshEditor)
            {
                // A forced refresh takes the full RefreshEditorPosition path, including the
                // keyframe-drag check.
                RefreshEditorPosition();
            }
            else if ((DateTime.Now - _time).TotalMilliseconds > 500)
            {
                // Otherwise the editors are updated at most once every 500 milliseconds; in
                // between, only the Position notification is raised.
                _time = DateTime.Now;
                // Effect masks update only the editor for the open tab.
                if (CurMaskTab == CurMaskTabType.Shape && CurMaskType == MaskType.Effect)
                {
                    EffectEditor.CurrentPos = _position - RecIn;
                }
                else if (CurMaskTab == CurMaskTabType.Effect && CurMaskType == MaskType.Effect)
                {
                    ToMaskFilterEditor.CurrentPos = _position - RecIn;
                    BgMaskFilterEditor.CurrentPos = _position - RecIn;
                }
                if (CurMaskTab == CurMaskTabType.Shape || CurMaskTab == CurMaskTabType.Content)
				{
					// Video masks on the Shape or Content tab repeat the work of
					// RefreshEditorPosition. Unlike there, operator values are reapplied even
					// during a keyframe drag.
					if (CurMaskType == MaskType.Video)
					{
						EffectEditor.CurrentPos = _position - RecIn;
						if (_operatorProperty != null)
						{
							_operatorProperty.CurrentPos = _position - RecIn;
						}
						if (_panelContentOperatorProperty != null)
						{
							_panelContentOperatorProperty.CurrentPos = _position - RecIn;
						}
						if (_shapeObjectOperatorProperty != null)
						{
							_shapeObjectOperatorProperty.CurrentPos = _position - RecIn;
						}
						if (_track != null && _track.Valid)
						{
							MTime position = _position - _track.GetClipTime(_clipIndex, 0);
							if (_effectPosition != position)
							{
								_effectDuration = _track.GetClipTime(_clipIndex, 1) - _track.GetClipTime(_clipIndex, 0);
								_effectPosition = position;
								SetActivePropertyValue(true);
                                SetOpPropertysValue(true);
								OnPropertyChanged("EffectTime");
							}
						}
					}
                }
            }
            // Position is announced on every accepted frame, whether or not the editors were
            // updated.
            OnPropertyChanged("Position");
            _isUpdate = false;
        }
        /// <summary>
        /// 获取蒙版的Prop
        /// </summary>
        public IOperatorProperty GetMaskProperty()
        {
            // Returns null while there is no valid document.
            if (_doc == null || !_doc.IsValid)
            {
                return null;
            }
            IEffect curEffect = CurSourceEffect;
            // The cached property bag is kept while the source effect keeps the same ObjectId. A
            // different or missing effect replaces both the cache and _maskIop.
            if (_effect == null || curEffect == null || curEffect.ObjectId != _effect.ObjectId)
            {
                _effect = curEffect;
                _maskIop = _effect == null ? null : _effect.GetProperty(_effect.Categories);
            }
            return _maskIop;
        }
        /// <summary>
        /// 获取当前的组PropertyBag
        /// </summary>
        public IOperatorProperty GetCurAreaProperty()
        {
            if (_doc == null || !_doc.IsValid)
            {
                return null;
            }

            // The group index comes from the shapes sub-property selected in EffectEditor; a
            // negative index means no group is selected.
            int index = EffectEditor.GetSubPropSelectIndex(OperatorIDs.MaskParameterID_Shapes);
            if (index < 0)
            {
                return null;
            }

            IOperatorProperty effect = GetMaskProperty();
            if (effect == null)
            {
                return null;
            }
            IParameter param = effect.GetParameter(OperatorIDs.MaskParameterID_Shapes);
            if (param == null)
                return null;
            // The shape groups are read from the parameter's value at argument 0, and that value
            // must be an IOperatorProperty array.
            TypedParameterValue<IOperatorProperty[]> value = param.InterpolatedValue(0) as TypedParameterValue<IOperatorProperty[]>;
            if (value == null)
            {
                return null;
            }

            // An index past the end of the array returns null rather than throwing.
            if (value.Value == null || index >= value.Value.Count())
            {
                return null;
            }
            return value.Value[index];
        }
		/// <summary>
		/// 取得所选特效绑定的所有形状
		/// </summary>
		public IOperatorProperty[] GetGroupPropertys()
		{
			// Returns every shape group of the mask effect, or null whenever the document, effect,
			// parameter or value is missing.
			if (_doc == null || !_doc.IsValid)
			{
				return null;
			}
			IOperatorProperty effect = GetMaskProperty();
			if (effect == null)
			{
				return null;
			}
			IParameter param = effect.GetParameter(OperatorIDs.MaskParameterID_Shapes);
			if (param == null)
			{
				return null;
			}
			TypedParameterValue<IOperatorProperty[]> value = param.InterpolatedValue(0) as TypedParameterValue<IOperatorProperty[]>;
			if (value == null || value.Value == null)
			{
				return null;
			}
			return value.Value;
		}
		public IOperatorProperty[] GetShapePropertys(IOperatorProperty groupProperty)
		{
			if (groupProperty == null)
			{
				return null;
			}
			// Reads the group's own shapes parameter, which is a different id from the
			// effect-level shapes list. A parameter that is not a SubProp returns null.
			IParameter param = groupProperty.GetParameter(OperatorIDs.MaskGroupID_Shapes);
			if (param == null)
			{
				return null;
			}
			if (param.ValueType != ParameterType.SubProp)
			{
				return null;
			}
			TypedParameterValue<IOperatorProperty[]> value = param.InterpolatedValue(0) as TypedParameterValue<IOperatorProperty[]>;
			if (value == null || value.Value == null)
			{
				return null;
			}
			return value.Value;
		}

		#endregion
	}
}
