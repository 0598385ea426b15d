/*
 * Manages mask editing for the selected timeline clip. It finds the first selected clip and its
 * mask, keeps the current edit target, clip times and visible window up to date, and raises change
 * notifications for the bound view. Mask trims and moves go through timeline edit actions or
 * sequence commands. Shape state is read by walking nested OperatorPropertyBag trees: a group is
 * chosen by the effect editor's selection index and a shape within it by the group's own index.
 * The Reset* helpers write to a shape's flags only when the drawing canvas and the property bag
 * point at the same shape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class MaskEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        #region Properties

        /// <summary>
        /// Detaches every handler this model added to the document, the effect editors, the source
        /// preview and the effects library, then drops those references. Handlers are removed
        /// before the fields are nulled because a null field can no longer be unsubscribed. The
        /// method returns true after the base call, whatever that call returns.
        /// </summary>
        public override bool Shutdown()
        {
            base.Shutdown();

            if (_doc != null)
            {
                _doc.Changed -= OnDocumentChanged;
            }

            if (EffectEditor != null)
            {
                EffectEditor.PropertyChanged -= OnEffectEditorPropertyChanged;
            }
            if (_toMaskFilterEditor != null)
            {
                _toMaskFilterEditor.PropertyChanged -= OnEffectEditorPropertyChanged;
                _toMaskFilterEditor.MaskColorSelectStraw -= EffectEditor_MaskColorSelectStraw;
            }
            
            if (_bgMaskFilterEditor != null)
            {
                _bgMaskFilterEditor.PropertyChanged -= OnEffectEditorPropertyChanged;
                _bgMaskFilterEditor.MaskColorSelectStraw -= EffectEditor_MaskColorSelectStraw;
            }
            
            if (_sourcePreviewModel != null)
            {
                ((INotifyPropertyChanged)_sourcePreviewModel).PropertyChanged -= OnSourcePreviewPropertyChanged;
            }
            
            if(M_EffectLib != null)
            {
                M_EffectLib.BrowserItemTapped -= EffectsLibrary_BrowserItemTapped;
                ((INotifyPropertyChanged)M_EffectLib).PropertyChanged -= EffectsLibrary_PropertyChanged;
                M_EffectLib.BrowserItemExecute -= EffectsLibrary_BrowserItemExecute;
                if (M_EffectLib.SelectionModel != null)
                {
                    M_EffectLib_SelectionModel.PropertyChanged -= EffectLibrary_SelectionModel_PropertyChanged;
                }
            }
            // These fields are cleared after the unsubscribe block, so a second Shutdown skips all
            // the detach steps.
            M_EffectLib = null;
            _sourcePreviewModel = null;
            EffectEditor = null;
            _toMaskFilterEditor = null;
            _bgMaskFilterEditor = null;
            _doc = null;
            return true;
        }

        /// <summary>
        /// Checks whether an effect ID belongs to the clip currently being edited. It searches the
        /// clip's regular effects first, then its mask-background effects. It returns false when no
        /// sequence or source is set.
        /// </summary>
        private bool IsCurClipEffect(ID id)
        {
            
            if ((_seq == null) || (_source == null))
                return false;
            
            // The shared _effects helper is pointed at the current sequence, track, source, clip
            // and command sequence before its collections are read. This also overwrites _track
            // with the track at _trackIndex.
            _effects._ParentSequence = _seq;
            _effects._ParentTrack=_track = _seq.GetTrack(_trackIndex);
            _effects._Source = _source;
            _effects._iClip = _track.GetClip(_clipIndex);
            _effects._CommandSequence = _timelineModel.CommandSequence;
            
            IEffectCollection effectCollection = _effects.Effects;
            if (effectCollection != null)
            {
                foreach (IEffect effect in effectCollection)
                {
                    if (id == effect.ObjectId)
                    {
                        return true;
                    }
                }

            }

            // The mask-background effects are searched only when no regular effect matched the ID.
            effectCollection = _effects.MaskBackgroundEffects;
            if (effectCollection != null)
            {
                foreach (IEffect effect in effectCollection)
                {
                    if (id == effect.ObjectId)
                    {
                        return true;
                    }
                }

            }
            return false;
           
        }

        
        /// <summary>
        /// Matches the ID only against the mask function effect of the current source. The regular
        /// effects checked by IsCurClipEffect are not looked at here.
        /// </summary>
        private bool IsMaskFunctionEffect(ID id)
        {
            if ((_seq == null) || (_source == null))
                return false;
            
            var effectSource = _source?.As<IEffectSource>();
            
            IEffect effect = effectSource?.GetMaskFunction();
            if (effect != null && id == effect.ObjectId)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Turns the eyedropper colour-pick events into a hold keyframe on the mask's Active
        /// parameter at the current position. The keyframe is then run as an interpolation command
        /// on the effect shown in EffectEditor.
        /// </summary>
        private void EffectEditor_MaskColorSelectStraw(object sender, MaskColorSelectStrawEventArgs e)
        {
			OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.ParameterID = OperatorIDs.MaskParameterID_Active;
            // When the colour pick starts, the Active value is set to 0, and hold interpolation
            // keeps it there until a later key.
            if (e.PropertyName == "ColorSelectStraw")
            {
                action.key = new Keyframe(
                        new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, Convert.ToInt32(0)), new MTime(_position)),
                        null, InterpolationTypes.hold);
            }
            else if(e.PropertyName == "CompleteColorSelectStraw")
            {
                // When the colour pick completes, the Active value is set back to 1 at the same
                // position.
                action.key = new Keyframe(
                        new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, Convert.ToInt32(1)), new MTime(_position)),
                        null, InterpolationTypes.hold);
            }

            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>
                {
                    action
                };
            var commandRegistry = PublicInterface.Get<ICommandRegistry>();
            var command = commandRegistry.CreateCommand<IEffectInterpolationCommand>();
            command.EffectId = EffectEditor.TheEffect.ObjectId;
            command.SetActions(actions.ToArray());
            command.Simulate = false;
            command.EffectDuration = EffectEditor.Duration;
            // The keyframe snap tolerance is one frame of the timeline's video format.
            command.KeySnapTolerance = TimelineModel.VideoFormat.FrameLength;
            TimelineModel.CommandSequence.Execute(command);
        }

        #endregion Properties

        #region Overrides

        /// <summary>
        /// Returns the mask source of a selected clip, or null if the clip isn't selected or has no
        /// mask. A track mask wins over a selected clip mask. IsTrackMaskEditing is set to true up
        /// front and becomes false only when a clip mask is returned, so it stays true for a null
        /// result.
        /// </summary>
        private ISource GetSelectedMask(uint uTrackIndex, uint uClipIndex)
        {
            ITrack track = (ITrack) _seq.GetTrack(uTrackIndex);
            IsTrackMaskEditing = true;
            if (track.IsSelected(uClipIndex))
            {
                var trackMask = track.GetMaskClip(uClipIndex) as IEffectSource;
                IEffectSource clipMask = null;
                IClipMaskCollection ClipMaskColl = track.GetClipMaskEffects(uClipIndex);
                if(ClipMaskColl != null)
                    clipMask = ClipMaskColl.GetSelectedClipMask();
                // The clip mask collection is queried even when a track mask exists, but its
                // result is used only when there is no track mask.
                if (trackMask != null)
                {
                    return trackMask.As<ISource> ();
                }
                if (clipMask != null)
                {
                    IsTrackMaskEditing = false;
                    return clipMask.As<ISource>();
                }
            }
            return null;
        }
        /// <summary>
        /// Makes the first selected clip the edit target, scanning track by track and then clip by
        /// clip. For example, if clips are selected on track 0 and track 2, only the one on track 0
        /// is used. isModify receives whether the target ID changed. It returns false and clears
        /// the edit state when nothing is selected.
        /// </summary>
        private bool EditSelectClip(ref bool isModify)
        {
            uint trackCount = _seq.GetTrackCount();
            for (uint uTrackIndex = 0; uTrackIndex < trackCount; uTrackIndex++)
            {
                ITrack track = (ITrack) _seq.GetTrack(uTrackIndex);

                uint clipCount = track.GetClipCount();
               // 单clip编辑
                for (uint uClipIndex = 0; uClipIndex < clipCount; uClipIndex++)
                {
                    if (track.IsSelected(uClipIndex))
                    {
                        var clip = track.GetClip(uClipIndex);
                        IDbObject Clip = SequenceHelper.GetClipDbObject(clip);
                        ISource source = GetSelectedMask(uTrackIndex, uClipIndex);
                        // The target ID is the mask source's ID when a mask exists, otherwise the
                        // clip's own ID. This ID is what SetAndRefreshEditObject compares against
                        // _curEditID.
                        isModify = SetAndRefreshEditObject(uTrackIndex, uClipIndex, track, source, Clip, (source == null? ((IObjectSnapshot)clip).ObjectId : ((IObjectSnapshot)source).ObjectId));
                        
                        _track = track;
                        
                        return true;
                    }
                }
            }
            //没有可编辑的对象
            if (DrawEnd != null)
            {
                // No selected clip exists anywhere, so any drawing in progress is ended before the
                // clip, track and database object references are cleared.
                DrawEnd();
            }
            IsEditClip = false;
            _source = null;
            _track = null;
            _dbObj = null;
            return false;
        }

        /// <summary>
        /// Stores the new edit target and refreshes the mask-enable state. It returns true and
        /// raises CurEditID and IsShowPage only when objId differs from _curEditID, so selecting
        /// the same object again changes the stored indices without notifying.
        /// </summary>
        private bool SetAndRefreshEditObject(uint trackIndex, uint clipIndex, ITrack track, ISource source,
            IDbObject dbObject, ID objId)
        {
            bool isModify = false;
            IsEditClip = true;
            _trackIndex = trackIndex;
            _clipIndex = clipIndex;
            _source = source;
            _dbObj = dbObject;
            // DrawEnd fires before _curEditID is replaced, so any drawing in progress is ended
            // while the old target is still current.
            if (objId!=_curEditID && DrawEnd != null)
            { 
                DrawEnd();
            }
            RefreshMaskEnable();
            
            // _curEditIDChanged stays set after this call; nothing in this method clears it.
            if (objId!=_curEditID)
            {
                isModify = true;
                _curEditID = objId;
                _curEditIDChanged = true;
                this.OnPropertyChanged("CurEditID");
                this.OnPropertyChanged("IsShowPage");
            }
            
            return isModify;
        }
        #endregion Overrides
        /// <summary>
        /// Removes the upper limit on the start time and sets the shortest end time to one frame.
        /// Notifications are raised for MaxEndTime and MaxDurTime.
        /// </summary>
        public void SetMaxMinTime()
        {
           
            MaxStartTime = MTime.PInfinity;
            MinEndTime = TimelineModel.VideoFormat.FrameLength;
            OnPropertyChanged("MaxEndTime");
            OnPropertyChanged("MaxDurTime");
        }
        /// <summary>
        /// 设置ClipMask起始时间
        /// </summary>
        /// <param name="position"></param>
        /// <param name="shift"></param>
        /// <param name="isSetStart"></param>
        private void SetMaskClipTime(MTime position, MTime shift, bool isSetStart)
        {
            // Moving the start to or past the clip's out point turns the trim into a whole-clip
            // move from position to shift+position on the same track.
            if (isSetStart && shift + position >= (MTime)_recOut)
            {
                TimelineModel.DoEditAction(EditActions.M_ACT_EDIT_CLIPMOVE, EditActionType.M_ACT_TYPE_KEY, new EditActionParameterClipMove(_trackIndex, _trackIndex, (double)position, (double)(shift + position), false, false, false){ForceZeroMagneticFrame = true});
                return;
            }
            else if(!isSetStart && shift + position <= (MTime)_recIn)
            {
                // Moving the end to or before the in point moves the clip so it starts at
                // recIn+shift, clamped at 0. For example, recIn 2 with shift -5 gives start 0.
                double start = (double)(shift + (MTime)_recIn);
                start = start >= 0 ? start : 0;
                TimelineModel.DoEditAction(EditActions.M_ACT_EDIT_CLIPMOVE, EditActionType.M_ACT_TYPE_KEY, new EditActionParameterClipMove(_trackIndex, _trackIndex, _recIn, start, false, false, false){ForceZeroMagneticFrame = true});
                return;
            }
          
            double pos = (double)(isSetStart ? position + (MTime)0.01 : position - (MTime)0.01); //这样设置可以使得改变起始位置的同时能保持尾帧不变
            var commandRegistry = PublicInterface.Get<ICommandRegistry>();
            var command = commandRegistry.CreateCommand<ISequenceAdjustCommand>();
            command.Position = new MTime(pos); //this is the end of the edit
            // The shift is aligned to the frame length, so the trim always lands on whole frames.
            command.Shift = shift.Align((double)TimelineModel.VideoFormat.FrameLength);
            command.TrackIndex = TrackIndex;
            command.SetEditMode(TimelineModel.EditMode);
            command.SetSequence(TimelineModel.Sequence.ObjectId);
            // Setting the visible span to 0 makes the next InitMaskClipTime reset the visible
            // window to the clip's new range.
            VisibleTimespan = 0;
            command.SnapFrames = 0;
            command.TrimBoth = false;
            TimelineModel.CommandSequence.Execute(command);
        }

        /// <summary>
        /// 设置ClipMask时长
        /// </summary>
        /// <param name="duration"></param>
        private void SetMaskClipDuration(double duration)
        {
            // Sends the new duration as a key-type move-duration edit action. The visible span is
            // zeroed so the window is rebuilt afterwards.
            VisibleTimespan = 0;
            TimelineModel.DoEditAction(EditActions.M_ACT_EDIT_CLIPMOVEDURATION, EditActionType.M_ACT_TYPE_KEY,
                new EditActionParameterTime(duration));

        }

        /// <summary>
        /// 切换maskTab
        /// </summary>
        /// <param name="type"></param>
        public void SwitchToTagOnly(CurMaskTabType type)
        {
            // Only the backing field is written and CurMaskTab is raised; nothing else is changed
            // here.
            _curMaskTab = type;
            OnPropertyChanged("CurMaskTab");
        }

        /// <summary>
        /// Reads the in point (index 0) and out point (index 1) of the clip at ClipIndex on _track,
        /// then derives the duration. It does nothing when there is no current track.
        /// </summary>
        public void InitMaskClipTime(bool isClipRefresh = false)
        {
            if (_track != null)
            {
                
                _recIn = _track.GetClipTime(ClipIndex, 0);
                _recOut = _track.GetClipTime(ClipIndex, 1);
                _duration = _recOut - _recIn;
                this.OnPropertyChanged("RecIn");
                this.OnPropertyChanged("RecOut");
                this.OnPropertyChanged("RangeEnd");
                this.OnPropertyChanged("Duration");
                this.OnPropertyChanged("FrameRate");

                // The visible window is reset when a refresh is requested, when it starts before
                // recIn, when it ends after recOut, when it is longer than the clip, or when it is
                // zero.
                if (isClipRefresh || VisibleStartTime < _recIn || (VisibleStartTime + VisibleTimespan) > _recOut || VisibleTimespan > _duration || VisibleTimespan == 0)
                {
                    VisibleStartTime = _recIn;
                    // The window covers the clip minus one frame. For example, recIn 10, recOut 20
                    // and FrameLength 0.04 give start 10 and span 9.96.
                    VisibleTimespan = (_recOut - _recIn) -FrameLength;
                }
            }
        }

        /// <summary>
        /// Calls the subscribed DrawEnd callback between two debug log lines. Like MaskDiscard,
        /// MaskCancel and MaskRasterisation, it does nothing when no callback is subscribed.
        /// </summary>
        public void MaskDrawDone()
        {
            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "MaskDrawDone begin\r\n");
            if (DrawEnd != null)
            {
                DrawEnd();
            }
            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "MaskDrawDone end\r\n");
        }

        public void MaskDiscard()
        {
            if (DiscardEnd != null)
            {
                DiscardEnd();
            }
        }

        public void MaskCancel()
        {
            if (CancelEnd != null)
            {
                CancelEnd();
            }
        }

        public void MaskRasterisation()
        {
            if (DoRasterisation != null)
            {
                DoRasterisation();
            }
        }

        /// <summary>
        /// Gets one shape operator property from a group property's shapes parameter. It returns
        /// null when the parameter is missing, is not of type SubProp, or shapeIndex is at or past
        /// the array length.
        /// </summary>
        public IOperatorProperty GetShapeProperty(IOperatorProperty groupProperty, int shapeIndex)
        {
            if (groupProperty == null)
            {
                return null;
            }
            var shapeParam = groupProperty.GetParameter(OperatorIDs.MaskGroupID_Shapes);
            if (shapeParam == null)
            {
                return null;
            }

            if (shapeParam.ValueType != ParameterType.SubProp)
            {
                return null;
            }
            // The shapes array is read as interpolated at time 0, not at the current position.
            TypedParameterValue<IOperatorProperty[]> pvShape =
                shapeParam.InterpolatedValue(0) as TypedParameterValue<IOperatorProperty[]>;
            if (pvShape == null || pvShape.Value == null || shapeIndex >= pvShape.Value.Count())
            {
                return null;
            }
            return pvShape.Value[shapeIndex];
        }

        /// <summary>
        /// Reads a parameter value interpolated at _position and converts it to T. INT and DOUBLE
        /// values go through Convert.ChangeType. Other value types, a missing property or
        /// parameter, or a null value all return defaultV.
        /// </summary>
        protected T GetValue<T>(int pID, IOperatorProperty property, T defaultV=default(T))
        {
            IOperatorProperty property1 = property;
            if (property1 == null)
            {
                return defaultV;
            }
            IParameter parameter = property1.GetParameter(pID);
            if (parameter == null)
            {
                return defaultV;
            }

            var value = parameter.InterpolatedValue(_position);
            if (value == null)
            {
                return defaultV;
            }

            switch (value.ValueType)
            {
                case ParameterType.INT:
                    return (T)Convert.ChangeType(((TypedParameterValue<int>)value).Value, typeof(T));
                case ParameterType.DOUBLE:
                    return (T)Convert.ChangeType(((TypedParameterValue<double>)value).Value, typeof(T));
                // A byte array does not implement IConvertible, so Convert.ChangeType accepts this
                // case only when T is byte[] itself.
                case ParameterType.Binary:
                    return (T)Convert.ChangeType(((TypedParameterValue<byte[]>)value).Value, typeof(T));
                default:
                    return defaultV;
            }
        }

        

        #region 某些属性更新
        /// <summary>
        /// Resolves the shape bag two levels down. First the selected group is found under
        /// MaskParameterID_Shapes, then the group's selected shape under MaskShapeGroupID_Shapes.
        /// For example, group index 1 and shape index 2 give TheSubProps[Shapes][1], then
        /// TheSubProps[ShapeGroup Shapes][2] of that bag.
        /// </summary>
        public OperatorPropertyBag GetCurShapePropertyBag()
        {
            var groupBag = GetCurGroupPropertyBag();
            if (groupBag == null)
            {
                return null;
            }

            int shapeIndex = GetCurShapeIndex();
            // A shape index of -1 from GetCurShapeIndex falls outside the range check in
            // GetSubProp, so null is returned.
            var shapeBag = GetSubProp(groupBag, OperatorIDs.MaskShapeGroupID_Shapes, shapeIndex);
            return shapeBag;
        }

        /// <summary>
        /// Picks the group bag at the effect editor's selected index for the shapes parameter. It
        /// returns null when there is no editor or the index is out of range.
        /// </summary>
        public OperatorPropertyBag GetCurGroupPropertyBag()
        {
            if (EffectEditor == null)
            {
                return null;
            }
            int rootIndex =
                EffectEditor.GetSubPropSelectIndex(OperatorIDs.MaskParameterID_Shapes);

            var propertyBag = GetSubProp(EffectEditor.EffectPropertyBag, OperatorIDs.MaskParameterID_Shapes,
                rootIndex);
            return propertyBag;
        }
        
        /// <summary>
        /// Returns null when there is no effect editor, but an empty list when the shapes parameter
        /// has no sub-bags.
        /// </summary>
        public List<OperatorPropertyBag> GetAllCurGroupPropertyBag()
        {
            if (EffectEditor == null)
            {
                return null;
            }
            var propertyBag = GetAllSubProp(EffectEditor.EffectPropertyBag, OperatorIDs.MaskParameterID_Shapes);
            return propertyBag;
        }

        /// <summary>
        /// Reads the auto-advance flag from the operator property of the canvas's selected graph,
        /// evaluated at the current position. Only dropper and multi-polygon graphs are checked;
        /// any nonzero integer counts as true, and any other graph type gives false.
        /// </summary>
        public bool GetMaskIsAutoAdvanceProperty()
        {
            if (DrawingCanvas == null)
            {
                return false;
            }
            GraphBase graph = DrawingCanvas.GetSelectGraph();
            MaskGraphDropper dropper = graph as MaskGraphDropper;
            MaskGraphMultiPolygon mPolygon = graph as MaskGraphMultiPolygon;

            bool isAutoAdvance = false;
            if (dropper != null)
            {
                isAutoAdvance =
                    Convert.ToBoolean(GetValue<int>(
                        OperatorIDs.MaskGraphCommonID_IsInAutoAdvanceMode,
                        dropper.IOP));
            }
            if (mPolygon != null)
            {
                isAutoAdvance =
                    Convert.ToBoolean(GetValue<int>(
                        OperatorIDs.MaskGraphCommonID_IsInAutoAdvanceMode,
                        mPolygon.IOP));
            }
            return isAutoAdvance;
        }
        
        /// <summary>
        /// Reads the same flag from the UI property bag of the current shape instead of from the
        /// operator. It is false when no visible bool property is found.
        /// </summary>
        public bool GetIsAutoAdvanceProperty()
        {
            var baseProperty = GetAutoAdvanceProperty();
            if (baseProperty == null)
            {
                return false;
            }
            ValuePropertyBool boolProperty = baseProperty as ValuePropertyBool;
            if (boolProperty == null)
            {
                return false;
            }
            return boolProperty.Value;
        }

        /// <summary>
        /// Reads the modify flag of the current shape's visible path property, or false when there
        /// is none. GetIsReplaceProperty reads the replace flag the same way.
        /// </summary>
        public bool GetIsModifyProperty()
        {
            var baseProperty = GetPathProperty();
            if (baseProperty == null)
            {
                return false;
            }
            return baseProperty.IsModifyProperty;
            
        }
        
        public bool GetIsReplaceProperty()
        {
            var baseProperty = GetPathProperty();
            if (baseProperty == null)
            {
                return false;
            }
            return baseProperty.IsReplaceProperty;
        }

        /// <summary>
        /// Writes the modify flag only when the canvas's selected graph index equals the bag's
        /// current shape index. When they differ, or no path property exists, nothing changes.
        /// </summary>
        public void ResetModifyProperty(bool value=false)
        {
            if (DrawingCanvas == null)
            {
                return;
            }

            // This comparison ties the write to the shape the canvas shows. A bag pointing at
            // another shape leaves every flag as it is.
            int selectIndex = DrawingCanvas.GetSelectGraphIndex();
            if (selectIndex != GetCurShapeIndex())
            {
                return;
            }
            var baseProperty = GetPathProperty();
            if (baseProperty == null)
            {
                return;
            }

            baseProperty.IsModifyProperty = value;

        }
        
        public void ResetReplaceProperty(bool value = false)
        {
            if (DrawingCanvas == null)
            {
                return;
            }
            int selectIndex = DrawingCanvas.GetSelectGraphIndex();
            if (selectIndex != GetCurShapeIndex())
            {
                return;
            }
            var baseProperty = GetPathProperty();
            if (baseProperty == null)
            {
                return;
            }
            baseProperty.IsReplaceProperty = value;
        }

        /// <summary>
        /// Same guard as the other Reset methods, applied to the auto-advance bool of the current
        /// shape's bag.
        /// </summary>
        public void ResetAutoAdvanceProperty(bool value=false)
        {
            if (DrawingCanvas == null)
            {
                return;
            }
            int selectIndex = DrawingCanvas.GetSelectGraphIndex();
            if (selectIndex != GetCurShapeIndex())
            {
                return;
            }
            var baseProperty = GetAutoAdvanceProperty();
            if (baseProperty == null)
            {
                return;
            }
            ValuePropertyBool bP = baseProperty as ValuePropertyBool ;
            bP.Value = value;
        }

        /// <summary>
        /// Turns the path parameter ID into the list of bag value IDs. It then returns the first
        /// visible property in the shape bag that matches any of them.
        /// </summary>
        private ValuePropertyBase GetPathProperty()
        {
            var bag = GetCurShapePropertyBag();
            if (bag == null || bag.TheBag == null)
            {
                return null;
            }
            List<string> idList = bag.GetBagValueIDList(OperatorIDs.MaskGraphCommonID_Path);
            return GetBagProperty(bag.TheBag, idList);
        }

        private ValuePropertyBase GetAutoAdvanceProperty()
        {
            var bag = GetCurShapePropertyBag();
            if (bag == null || bag.TheBag == null)
            {
                return null;
            }
            List<string> idList = bag.GetBagValueIDList(OperatorIDs.MaskGraphCommonID_IsInAutoAdvanceMode);
            return GetBagProperty(bag.TheBag, idList);
        }

        /// <summary>
        /// Tries the IDs in list order and returns a match for the earliest ID that has one. Nested
        /// bags are searched depth first with the single-ID overload; a bag entry is never returned
        /// itself.
        /// </summary>
        private ValuePropertyBase GetBagProperty(ValuePropertyBag bag, List<string> idList)
        {
            foreach (var id in idList)
            {
                foreach (var property in bag.ValuePropertyList)
                {
                    ValuePropertyBag subBag = property as ValuePropertyBag;
                    if (subBag != null)
                    {
                        var subProperty = GetBagProperty(subBag, id);
                        if (subProperty == null)
                        {
                            continue;
                        }

                        return subProperty;
                    }
                    else
                    {
                        // Properties that are not Visible are skipped even when their ID matches.
                        if (property.Visible && property.ID == id)
                        {
                            return property;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search for a visible property with this ID. A sub-bag without a match lets
        /// the scan continue with its siblings.
        /// </summary>
        private ValuePropertyBase GetBagProperty(ValuePropertyBag bag, string id)
        {
            foreach (var property in bag.ValuePropertyList)
            {
                ValuePropertyBag subBag = property as ValuePropertyBag;
                if (subBag != null)
                {
                    var subProperty = GetBagProperty(subBag, id);
                    if (subProperty == null)
                    {
                        continue;
                    }

                    return subProperty;
                }
                else
                {
                    if (property.Visible && property.ID == id)
                    {
                        return property;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Always takes group index 0 of MaskEffectEditor's bag, whichever group is selected. It
        /// returns null when that group does not exist.
        /// </summary>
        public ValuePropertyBag PanelGroupBag
        {
            get
            {
                var groupBag = GetSubProp(MaskEffectEditor.EffectPropertyBag, OperatorIDs.MaskParameterID_Shapes, 0);
                if (groupBag != null)
                {
                    return groupBag.TheBag;
                }
                return null;
            }
        }

        /// <summary>
        /// Reports whether the first group's bag is set to display the effect. It is false when
        /// that bag is missing.
        /// </summary>
        public bool IsPanelGroupBagEnable
        {
            get
            {
                if (PanelGroupBag == null)
                {
                    return false;
                }

                return PanelGroupBag.DisplayEffect;
            }
        }

        public bool IsPanelMask => CurMaskType == MaskType.Panel;


        /// <summary>
        /// The selected shape index inside the current group, or -1 when there is no current group.
        /// The Reset methods compare this value with the canvas selection.
        /// </summary>
        public int GetCurShapeIndex()
        {
            var propertyBag = GetCurGroupPropertyBag();
            if (propertyBag == null)
            {
                return -1;
            }

            return propertyBag.GetSubPropSelectIndex(OperatorIDs.MaskShapeGroupID_Shapes);
        }

        /// <summary>
        /// Changes which shape is selected by setting the index on the parent bag that holds all
        /// the shapes. It needs a current shape bag to already exist, and an idx of -1 is ignored.
        /// </summary>
        public void SelectShape(int idx)
        {
            var bag = GetCurShapePropertyBag();
            if (bag == null)
            {
                return;
            }
            // The parent of the current shape's bag is the container whose SubPropSelectIndex
            // controls shape selection.
            var curSelectBag = bag.TheBag.Parent as ValuePropertyBag;
            if (curSelectBag != null)
            {
                if (idx != -1)
                {
                    curSelectBag.SubPropSelectIndex = idx;
                }
            }
        }

        /// <summary>
        /// Returns the sub-bag at index under parameterId. It returns null for a null bag, a
        /// missing key, or an index outside 0..Count-1, including -1.
        /// </summary>
        public OperatorPropertyBag GetSubProp(OperatorPropertyBag bag, int parameterId, int index)
        {
            OperatorPropertyBag subBag = null;
            if (bag == null)
            {
                return subBag;
            }
            List<OperatorPropertyBag> subBags = new List<OperatorPropertyBag>();

            if (bag.TheSubProps.ContainsKey(parameterId))
            {
                subBags = bag.TheSubProps[parameterId];
            }

            if (index >= 0 && index < subBags.Count)
            {
                subBag = subBags[index];
            }
            return subBag;
        }

        /// <summary>
        /// Returns the list stored for parameterId, or a new empty list when the bag is null or has
        /// no such key.
        /// </summary>
        public List<OperatorPropertyBag> GetAllSubProp(OperatorPropertyBag bag, int parameterId)
        {
            List<OperatorPropertyBag> subBags = new List<OperatorPropertyBag>();
            if (bag == null)
            {
                return subBags;
            }

            if (bag.TheSubProps.ContainsKey(parameterId))
            {
                subBags = bag.TheSubProps[parameterId];
            }
            return subBags;
        }
        #endregion

        /// <summary>
        /// Builds, but does not run, a keyframe action that replaces the selected group in the
        /// mask's shapes array with areaProp. It returns false and leaves action unchanged when
        /// there is no selection, no mask property, or the index is out of range.
        /// </summary>
        public bool GetModifySelectAreaAction(IOperatorProperty areaProp, ref OperatorInterpolationAction action)
        {
            int selectIndex =
                EffectEditor.GetSubPropSelectIndex(OperatorIDs.MaskParameterID_Shapes);
            if (selectIndex < 0)
            {
                return false;
            }

            IOperatorProperty groupProperty = GetMaskProperty();
            if (groupProperty == null)
            {
                return false;
            }

            IParameter shapeParm = groupProperty.GetParameter(OperatorIDs.MaskParameterID_Shapes);
            if (shapeParm == null)
            {
                return false;
            }
            TypedParameterValue<IOperatorProperty[]> pvShapes =
                shapeParm.InterpolatedValue(0) as TypedParameterValue<IOperatorProperty[]>;

            if (pvShapes == null || pvShapes.Value == null || selectIndex >= pvShapes.Value.Count())
            {
                return false;
            }

            List<IOperatorProperty> curShapes = new List<IOperatorProperty>();

            // Group order is kept. For example, with three groups and index 1 selected, the result
            // is [g0, areaProp, g2].
            for (int i = 0; i < pvShapes.Value.Count(); i++)
            {
                if (i != selectIndex)
                {
                    curShapes.Add(pvShapes.Value[i]);
                }
                else
                {
                    curShapes.Add(areaProp);
                }
            }

            // The new array is keyed at time 0 with linear interpolation, the same time at which
            // the shapes array was read.
            action = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskParameterID_Shapes,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, curShapes.ToArray()), 0), null, InterpolationTypes.LINEAR)
            };
            return true;
        }

    }
}
