/*
 * Drives the motion attributes panel of a title editor. It builds a ValuePropertyBag tree from the
 * titler motion operator's editor description and keeps it filled from the selected text layer's
 * motion property. It turns bag change events, keyframe drags, group range edits, copy/paste and
 * grouping into title commands run through CommandSequence. _Bag2FX is the shared link between bag
 * property IDs and operator parameter IDs. SelectKeyframeControls, SelectedPropertys and
 * SelectKeyframes hold the keyframe selection taken from the timeline controls. InitializeModel
 * builds the tree once; after that, activation and title or document changes call
 * RefreshTextAndSelectTypeAndIndex and then RefreshBag, which loads the motion property and writes
 * its values at the current Position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.TaltaNia;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Implements IOperatorPropertyData as well as the motion model, so the same instance is passed
    /// as `this` to OperatorPropertyBagHelper. The helper both builds the bag from it and later
    /// writes parameter values back through it.
    /// </summary>
    public class MotionAttributesModel : BaseTitleEditorModel, IMotionAttributesModel, IOperatorPropertyData
    {
        /// <summary>
        /// Set together with _lastChangedPosition and _needSelectChangedKeyframe by
        /// SetNeedSelectChangedKeyframe. The view reads them to decide which keyframe to select
        /// after a value edit or a toggle.
        /// </summary>
        private AppFramework.ValuePropertyBase _lastChangedValueProperty;
        private double _lastChangedPosition = -1;
        private bool _needSelectChangedKeyframe = false;
        /// <summary>
        /// Callback supplied through the write-only GetTimelineKeyframeControls property.
        /// RemoveAllKeyframes is its only user; it calls it to reach every timeline keyframe
        /// control.
        /// </summary>
        private GetTimelineKeyframeControlsHandler _getTimelineKeyframeControls;
        private SyncDisplayKeyframeEventHandler _syncDisplayKeyframeEventHandler;
        /// <summary>
        /// Timeline controls whose keyframe buttons are currently selected. Each one is matched to
        /// its property by reference comparison of DataContext. Null until assigned from outside,
        /// and emptied by ClearKeyframeSelect.
        /// </summary>
        public List<TimelineKeyframeControl> SelectKeyframeControls;
        /// <summary>
        /// Properties taking part in a group drag or scale. IsKeyframeSelect reports a keyframe as
        /// selected only when its property is in this list.
        /// </summary>
        public List<ExtendedParameterValueProperty> SelectedPropertys = new List<ExtendedParameterValueProperty>();
        public List<int> SelectKeyframeGroups = new List<int>();
        /// <summary>
        /// Per-control lists of selected keyframe times. Moving keyframes rewrites their
        /// SelectTimes in place so the selection follows them to their new positions.
        /// </summary>
        public List<SelectKeyframeItem> SelectKeyframes = new List<SelectKeyframeItem>();

        /// <summary>
        /// Group range edges are stored in timeline coordinates, meaning RecIn is already added.
        /// _SelectGroupShift is added only when the public getters read them.
        /// </summary>
        private double _SelectGroupFromTime = 0;
        private double _SelectGroupEndTime = 0;
        private double _SelectGroupShift = 0;
        private bool _isGroupRangeDisplay = false;

        /// <summary>
        /// The default frame length is 1/25 s (0.04). Every time alignment uses this value until
        /// FrameLength is assigned.
        /// </summary>
        private double _frameLength = 1.0 / 25;
        /// <summary>
        /// Divisor that turns the aligned position into the normalized time sent by EnableKeyframe
        /// and SetMotionParameter. It must not be zero.
        /// </summary>
        private double _duration = 1f;
        /// <summary>
        /// Flat index of the current motion property across all _iOPs lists, set by GetCurIndex.
        /// GetKeyframes leaves out the entry at this index.
        /// </summary>
        private UInt32 _priority = 0;
        private bool _isActive = false;
        /// <summary>
        /// Re-entrancy guard for the Position setter. It matters because the FrameLength setter
        /// assigns Position to itself.
        /// </summary>
        private bool _isSetPosition = false;
        /// <summary>
        /// True from a DragKeyframeDelta notification until EndDragKeyframe. While it is set,
        /// ResetBagValue and "Changing" notifications are skipped, so values are not reloaded or
        /// sent in the middle of a drag.
        /// </summary>
        private bool _isDragKeyframe = false;
        private double _visibleTimespan;
        private double _visibleStartTime;
        private double _position;
        private double _recIn;
        private Motion3DSelectType _motionSelectType = Motion3DSelectType.None;
        private string _text;
        private List<int> _selectIndexs;
        private int _layerID = -1;
        private int _motionId = -1;
        /// <summary>
        /// Filled by reference by DoInitGroup/DoInitControl. _BagProps lists the created
        /// properties, _Bag2FX maps a bag property ID to its operator parameter IDs, and _FX2Bag
        /// maps the other way.
        /// </summary>
        private List<ValuePropertyBase> _BagProps = new List<ValuePropertyBase>();
        private MultiMap<string, int> _Bag2FX = new MultiMap<string, int>();
        private MultiMap<int, ValuePropertyBag> _FX2Bag = new MultiMap<int, ValuePropertyBag>();
        private Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag> _SubBags = new Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag>();
        private bool _isInitial = false;
        private IOperatorEditorDescription _iOED;
        /// <summary>
        /// Motion property of the selected text layer. It is set to null when no text layer is
        /// selected, and every keyframe action reads parameters from it.
        /// </summary>
        private IOperatorProperty _iEP;
        private ValuePropertyBag _motionBag;
        /// <summary>
        /// Motion properties of the layer, grouped by select type. GetCurIndex and GetKeyframes
        /// walk them in the same key order, so the flat indices they produce agree.
        /// </summary>
        private Dictionary<Motion3DSelectType, List<IOperatorProperty>> _iOPs;
        private ObservableCollection<DivisionItem> _divisions = new ObservableCollection<DivisionItem>();
        private bool _canGroup = false;
        private bool _canUngroup = false;
        /// <summary>
        /// Raised only while OnMotionLockParameterChanged writes a clamped value back into the
        /// master property. It makes OnBagChanged ignore the change event that this write raises.
        /// </summary>
        private bool _bSuppressNotify = false;

        public MotionAttributesModel()
        {
            _motionBag = new ValuePropertyBag();
            // Creates the Clip, Line, Word and Character division items. RefreshDivisions later
            // trims the list to Clip alone, or restores the other three, depending on whether a
            // text layer is selected.
            InitDivisions();
        }

        public override string Description => "MotionAttributesModel";

        /// <summary>
        /// The first call builds the bag tree from the operator editor description. Each later call
        /// only expands every nested bag and refreshes the text, the selection and the values.
        /// </summary>
        public override void InitializeModel()
        {
            if (_isInitial)
            {
                SetExpandedState(_motionBag, true);
                RefreshTextAndSelectTypeAndIndex();
                RefreshBag();
                return;
            }
            // The flag is set before the helper is checked. If the helper is missing on the first
            // call, the bag stays empty, and every later call takes the refresh path.
            _isInitial = true;
            var om = PublicInterface.Get<IOperatorManager>();
            var helper = PublicInterface.Get<IOperatorPropertyHelper>();
            // start is a running element index that the helpers advance by reference.
            // ResetBagValue walks the elements again from zero in the same order, so each value
            // lands on the property created for it here.
            int start = 0;
            int maxGroupID = 0;
            if (helper != null)
            {
                IOperatorProperty iep = helper.GetOperatorByID(OperatorIDs.TitlerMotionID);
                // The description is cached. ResetBagValue depends on this same element list to
                // write values back.
                if (_iOED == null)
                    _iOED = om.GetEditorDescription(iep.ID);
                var elements = _iOED.Elements;
                List<ToolPropertyTrigger> uiTriggers = new List<ToolPropertyTrigger>();
                var subBagMapper = new Dictionary<ToolPropertyTrigger, ValuePropertyBag>();
                // Groups and controls are built with the current position converted to MTime.
                // Elements of any other description type are skipped.
                if (elements != null)
                    foreach (var element in elements)
                        if (element is IOperatorEditorGroupDescription)
                            OperatorPropertyBagHelper.DoInitGroup(element as IOperatorEditorGroupDescription, _motionBag,
                                ref start, true, null, 0, maxGroupID,  iep, _iOED, null, this,
                                ref _BagProps, ref _Bag2FX, ref _FX2Bag, true, (MTime)_position,false,
                                ref _SubBags, null, ref uiTriggers, ref subBagMapper);
                        else if (element is IOperatorEditorControlDescription)
                            OperatorPropertyBagHelper.DoInitControl(element as IOperatorEditorControlDescription, _motionBag,
                                    ref start, false, maxGroupID, iep, _iOED, null, this,
                                    ref _BagProps, ref _Bag2FX, ref _FX2Bag, true, (MTime)_position,false);
            }
        }

        public override void OnDocumentSet()
        {
        }

        public override void ResetModel()
        {
        }

        protected override void ForceDocumentUpdate()
        {
        }

        /// <summary>
        /// Title changes can change the selected layer, its text and its motion selection. So the
        /// selection is re-read first, and the bag is reloaded against it.
        /// </summary>
        public override void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs)
        {
            RefreshTextAndSelectTypeAndIndex();
            RefreshBag();
        }

        public override void OnDocumentChangedUIThread(IDocument SenderDocument, DocumentChangedEventArgs changedArgs)
        {
            // The base handler always runs. Keyframe additions and removals then return without
            // reloading the bag.
            base.OnDocumentChangedUIThread(SenderDocument, changedArgs);
            switch (changedArgs.ChangeType)
            {
                case DocumentChangeType.ParameterKeyframeAdded:
                case DocumentChangeType.ParameterKeyframeRemoved:
                    return;
                default:
                    break;
            }
            RefreshTextAndSelectTypeAndIndex();
            RefreshBag();
            // Added and Removed have already returned above, so in practice only
            // ParameterKeyframeTimeModified skips the RefreshKeyframeStatus notification.
            if ((changedArgs.ChangeType != DocumentChangeType.ParameterKeyframeAdded)
                &&(changedArgs.ChangeType != DocumentChangeType.ParameterKeyframeRemoved)
                &&(changedArgs.ChangeType != DocumentChangeType.ParameterKeyframeTimeModified))
                OnPropertyChanged("RefreshKeyframeStatus");
        }

        /// <summary>
        /// Sets IsExpanded on the bag and on every nested plain bag. It does not descend into
        /// ExtendedParameterValuePropertyBase entries, so their own expansion state is left as it
        /// is. A null bag is ignored.
        /// </summary>
        private void SetExpandedState(ValuePropertyBag bag, bool state)
        {
            if (bag == null)
                return;
            bag.IsExpanded = state;
            foreach (ValuePropertyBase ele in bag.ValuePropertyList)
            {
                if (ele is ValuePropertyBag eleb && !(ele is ExtendedParameterValuePropertyBase))
                    SetExpandedState(eleb, state);
            }
        }

        /// <summary>
        /// Computes the allowed delta for dragging the start edge or the end edge of the selected
        /// group range, in seconds. Start drags scale the keyframes around the range end; end drags
        /// scale them around the range start. The frame-length gaps match the scaling done in
        /// ModifyKeyframesGroupTime.
        /// </summary>
        public void GetKeyframesGroupTimeDragMaxValue(ref double minValue, ref double maxValue, bool isDragStart)
        {
            // Converts the range start to clip time by removing RecIn. All keyframe times below
            // are in clip time.
            double startTime = SelectGroupFromTime - RecIn;
            double duration = SelectGroupDuration;
            double frameLength = FrameLength;
            minValue = double.MinValue;
            maxValue = double.MaxValue;
            // The start edge may move left only while it stays at least one frame from time 0, and
            // the lower bound is never above 0. It may move right until it is one frame before the
            // end edge.
            if (isDragStart)
            {
                minValue = Math.Max(minValue,frameLength - startTime);
                minValue = Math.Min(0, minValue);
                maxValue = Math.Min(maxValue, duration - frameLength);
            }
            else
            {
                // The end edge may shrink the range to one frame, and it may grow only until it
                // reaches the clip Duration.
                minValue = Math.Max(minValue, frameLength - duration);
                maxValue = Math.Min(maxValue, Duration - startTime - duration);
            }
            foreach (ExtendedParameterValueProperty propItem in SelectedPropertys)
            {
                if (propItem.Keyframes == null || propItem.Keyframes.Count == 0)
                    continue;
                for (int i = 0; i < propItem.Keyframes.Count; i++)
                {
                    if(!IsKeyframeSelect(propItem,i))
                        continue;
                    if (isDragStart)
                    {
                        double dragFrom, dragTo, fromTime, toTime;
                        dragTo = -duration;
                        // Offset of this keyframe from the range end. It is zero or negative for
                        // keyframes inside the range, and a keyframe exactly at the end does not
                        // move when the start is dragged.
                        dragFrom = (double)(propItem.Keyframes[i].key.Time - (MTime)(startTime + duration));
                        if (i == 0)
                            minValue = Math.Max(minValue, (double)(-propItem.Keyframes[i].key.Time));
                        else if (!IsKeyframeSelect(propItem, i - 1))
                        {
                            // Example: range 2..4 (duration 2), keyframe at 3 (dragFrom -1),
                            // unselected previous keyframe at 2.5, frame 0.04. Then fromTime =
                            // -1.46 and tmpDelta = -2/-1*-1.46+2 = -0.92. Moving the start left by
                            // 0.92 scales the keyframe to 2.54, one frame after its neighbour.
                            fromTime = (double)(propItem.Keyframes[i - 1].key.Time - (MTime)(startTime + duration) + (MTime)frameLength);
                            // A keyframe sitting at the anchor edge does not move under scaling.
                            // The check also avoids dividing by zero.
                            if (Math.Abs(dragFrom) > 0.0001)
                            {
                                double tmpDelta = dragTo / dragFrom * fromTime - dragTo;
                                minValue = Math.Max(minValue, tmpDelta);
                            }
                        }

                        if (i + 1 < propItem.Keyframes.Count)
                        {
                            toTime = (double)(propItem.Keyframes[i + 1].key.Time - (MTime)(startTime + duration));
                            if (IsKeyframeSelect(propItem, i + 1))
                            {
                                // When the next keyframe is also selected, both scale together.
                                // Their gap shrinks by the ratio of new to old length, so the
                                // delta is capped to keep that gap at one frame or more.
                                double tmpDelta = FrameLength / (toTime - dragFrom) * dragTo - dragTo;
                                maxValue = Math.Min(maxValue, tmpDelta);
                            }
                            else if (Math.Abs(dragFrom) > 0.0001)
                            {
                                // An unselected next keyframe stays where it is, so the scaled
                                // keyframe must stop one frame before it.
                                double tmpDelta = dragTo / dragFrom * (toTime - frameLength) - dragTo;
                                maxValue = Math.Min(maxValue, tmpDelta);
                            }
                        }
                    }
                    else
                    {
                        double dragFrom, dragTo, fromTime, toTime;
                        // For an end drag, offsets are measured from the range start. It is the
                        // fixed anchor in this case.
                        dragFrom = (double)(propItem.Keyframes[i].key.Time - (MTime)startTime);
                        dragTo = duration;
                        // The last keyframe may not be pushed past the clip Duration.
                        if (i + 1 == propItem.Keyframes.Count)
                            maxValue = Math.Min(maxValue, (double)((MTime)Duration - propItem.Keyframes[i].key.Time));
                        else if (!IsKeyframeSelect(propItem, i + 1))
                        {
                            toTime = (double)(propItem.Keyframes[i + 1].key.Time - (MTime)startTime - (MTime)frameLength);
                            if (Math.Abs(dragFrom) > 0.0001)
                            {
                                double tmpDelta = dragTo / dragFrom * toTime - dragTo;
                                maxValue = Math.Min(maxValue, tmpDelta);
                            }
                        }
                        if (i - 1 >= 0)
                        {
                            fromTime = (double)(propItem.Keyframes[i - 1].key.Time - (MTime)startTime);
                            if (IsKeyframeSelect(propItem, i - 1))
                            {
                                // Same one-frame spacing rule as the start-drag case, applied to a
                                // selected previous neighbour while the range stretches from its
                                // start.
                                double tmpDelta = FrameLength / (dragFrom - fromTime) * dragTo - dragTo;
                                minValue = Math.Max(minValue, tmpDelta);
                            }
                            else if (Math.Abs(dragFrom) > 0.0001)
                            {
                                double tmpDelta = dragTo / dragFrom * (fromTime + frameLength) - dragTo;
                                minValue = Math.Max(minValue, tmpDelta);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rescales every selected keyframe from the original range to the new one. isDragStart is
        /// inferred from whether the start changed. In simulate mode only the timeline items move;
        /// otherwise a Remove/Add action pair is queued per keyframe and sent as one committed
        /// command.
        /// </summary>
        public void ModifyKeyframesGroupTime(double start, double duration, double origionStart, double origionDuration, bool simulate)
        {
            bool isDragStart = origionStart != start;
            double origionDT, newDT, inter;
            List<OperatorInterpolationAction> aList = new List<OperatorInterpolationAction>();
            foreach (ExtendedParameterValueProperty propItem in SelectedPropertys)
            {
                TimelineKeyframeControl tkc = GetSelectKeyframeControl(propItem);
                // The code assumes timeline child i shows keyframe i. Properties whose control is
                // missing, or whose child count differs from the keyframe count, are skipped.
                if(tkc == null || propItem.Keyframes == null || tkc.TimelinePanel.Children.Count != propItem.Keyframes.Count)
                    continue;
                // Only the first mapped parameter ID is used. If nothing is mapped, id stays -1
                // and no actions are queued.
                var ids = GetPropertyIDs(propItem.ValueProperty);
                int id = -1;
                if (ids.Length > 0)
                    id = ids[0];
                var sitem = SelectKeyframes.FirstOrDefault(si => si.KeyframeControl == tkc);
                Dictionary<int,double> tmpDict = new Dictionary<int, double>();
                for (int i = 0; i < propItem.Keyframes.Count; i++)
                {
                    TimelineItem item = tkc.TimelinePanel.Children[i] as TimelineItem;
                    var btn = item?.Content as TimelineKeyframeButton;
                    if (btn == null || !btn.IsSelected)
                        continue;
                    double time = (double)propItem.Keyframes[i].key.Time;
                    // Example of an end drag: original start 1, duration 2, new duration 3,
                    // keyframe at 2. Then tmpKeyTime = 1 and inter = 1/2*3+1 = 2.5, which is then
                    // snapped to the frame grid.
                    if (isDragStart)
                    {
                        origionDT = -origionDuration;
                        double tmpKeyTime = time - (origionStart + origionDuration);
                        newDT = -duration;
                        inter = tmpKeyTime / origionDT * newDT + origionStart + origionDuration;
                    }
                    else
                    {
                        origionDT = origionDuration;
                        double tmpKeyTime = time - origionStart;
                        newDT = duration;
                        inter = tmpKeyTime / origionDT * newDT + origionStart;
                    }
                    inter = (double)new MTime(inter).Align(FrameLength);
                    if (simulate)
                        item.SetValue(TimelinePanel.StartTimeProperty, inter + RecIn);
                    else if(id != -1)
                    {
                        if (!simulate)
                        {
                            // The selection time is looked up by exact keyframe time. New values
                            // are collected in tmpDict and applied after the loop, so later
                            // lookups still match the original times.
                            int index = sitem.SelectTimes.IndexOf((double)propItem.Keyframes[i].key.Time);
                            if (index >= 0 && index < sitem.SelectTimes.Count)
                            {
                                tmpDict[index] = inter;
                            }
                        }
                        //delete
                        OperatorInterpolationAction deleteAction = new OperatorInterpolationAction();
                        deleteAction.type = OperatorInterpolationActionType.Remove;
                        deleteAction.key = propItem.Keyframes[i];
                        deleteAction.ParameterID = id;
                        aList.Add(deleteAction);
                        //add
                        OperatorInterpolationAction addAction = new OperatorInterpolationAction();
                        addAction.ParameterID = id;
                        addAction.type = OperatorInterpolationActionType.Add;
                        // The replacement keeps the value and GroupID but uses Step interpolation
                        // and an absolute time. Anchor points are not carried over.
                        addAction.key = new Keyframe(new ParameterPoint(propItem.Keyframes[i].key.Value,
                            (MTime)inter){GroupID = propItem.Keyframes[i].key.GroupID, ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE},
                            null, InterpolationTypes.Step);
                        aList.Add(addAction);
                    }
                }

                if (!simulate)
                {
                    foreach (var item in tmpDict)
                    {
                        sitem.SelectTimes[item.Key] = item.Value;
                    }
                }

            }
            // Stores the new range with RecIn added, matching SetSelectKeyframeTime, and notifies
            // all three derived properties.
            _SelectGroupFromTime = start + RecIn;
            _SelectGroupEndTime = start + duration + RecIn;
            OnPropertyChanged("SelectGroupFromTime");
            OnPropertyChanged("SelectGroupEndTime");
            OnPropertyChanged("SelectGroupDuration");
            // Actions are queued only in non-simulate mode. A simulated call therefore sends no
            // command, and a real call commits synchronously.
            if (aList.Count > 0)
                OnMotionParametersChanged(aList.ToArray(), true);
        }

        /// <summary>
        /// Reads the selected layer's text, motion select type and select indices from the titler.
        /// The type and indices are written to the fields directly, not through their setters, so
        /// reading them does not send select commands back.
        /// </summary>
        private void RefreshTextAndSelectTypeAndIndex()
        {
            if (!_isActive)
                return;
            if (Adapter == null || Adapter.Titler == null)
                return;
            _layerID = SequenceHelper.GetSelectTextLayer(Adapter);
            Text = Adapter.Titler.TextLayer_GetWordWrapText();
            _motionSelectType = Adapter.Titler.GetMotion3DSelectType(_layerID);
            _selectIndexs = Adapter.Titler.GetMotion3DSelectIndex(_layerID);
            OnPropertyChanged("SelectIndexs");
            OnPropertyChanged("MotionSelectType");
        }

        /// <summary>
        /// Reloads the motion property of the selected text layer. It pushes the current Duration
        /// into that property, refills bag values at Position, and updates the division items. It
        /// does nothing while the model is inactive or has no titler.
        /// </summary>
        private void RefreshBag()
        {
            if (!_isActive)
                return;
            if (Adapter == null || Adapter.Titler == null)
                return;

            int layerID = SequenceHelper.GetSelectTextLayer(Adapter);
            // -1 means no text layer is selected. Timeline keyframes are cleared, the motion
            // property is dropped and the bag is disabled.
            if (layerID == -1)
            {
                RemoveAllKeyframes();
                _iEP = null;
                _motionBag.Enabled = false;
                return;
            }
            _motionBag.Enabled = true;
            _motionId = Adapter.Titler.GetMotionId(layerID);
            // With no motion on the layer, the method returns after re-enabling the bag and leaves
            // the previous motion property in place.
            if (_motionId == -1)
                return;
            _iEP = Adapter.Titler.GetMotionProperty(layerID);
            if (_iEP == null)
                return;
            _iOPs = Adapter.Titler.GetAllMotionProperty(layerID);
            // Must run after _iOPs is loaded, because GetCurIndex walks those lists.
            _priority = GetCurIndex();
            _iEP.Duration = (MTime)Duration;
            ResetBagValue();
            RefreshDivisions();
        }

        private void RemoveAllKeyframes()
        {
            if (_getTimelineKeyframeControls == null)
                return;
            var controls = _getTimelineKeyframeControls();
            if (controls != null)
            {
                foreach (TimelineKeyframeControl control in controls)
                {
                    // Assumes each control's DataContext is an extended parameter property. A null
                    // DataContext is tolerated by ResetExtendedPropertyKeyframe.
                    ResetExtendedPropertyKeyframe((ExtendedParameterValueProperty)control.DataContext);
                    control.TimelinePanel.Children.Clear();
                }
            }
        }

        private void ResetExtendedPropertyKeyframe(ExtendedParameterValueProperty property)
        {
            if (property == null)
                return;
            // Turns keyframing off for the property and for its parent bag, so the panel no longer
            // shows it as animated.
            var bag = (ValuePropertyBag)property.Parent;
            if (bag != null)
                bag.IsBagKeyframeEnabled = false;
            property.KeyframesEnabled = false;
        }

        /// <summary>
        /// Writes the motion property's values at the current Position into the bag. It is skipped
        /// during a keyframe drag and when no property or description is loaded.
        /// </summary>
        private void ResetBagValue()
        {
            if (_iEP == null || _isDragKeyframe)
                return;
            if (_iOED == null)
                return;
            // The bag handler is detached while values are written, so the writes do not come back
            // through OnBagChanged as parameter commands. It is attached again at the end.
            _motionBag.ChangeEvent -= OnBagChanged;
            var elements = _iOED.Elements;
            int start = 0;
            bool bKeyframeMode = false;
            // These flags are only filled in by the helpers through ref; nothing else in this
            // method reads them afterwards.
            bool floatKeyframeMode = false;
            bool enableAllKeyframesForAnimatedParams = false;
            bool changeKeyframeGroupID = false;
            if (elements != null)
                foreach (var element in elements)
                    if (element is IOperatorEditorGroupDescription)
                        OperatorPropertyBagHelper.SetGroupValues(element as IOperatorEditorGroupDescription,
                            ref start, _iEP, (MTime)_position, ref bKeyframeMode, FrameLength,
                            ref enableAllKeyframesForAnimatedParams, ref changeKeyframeGroupID, this);
                    else if (element is IOperatorEditorControlDescription)
                        OperatorPropertyBagHelper.SetControlValues(element as IOperatorEditorControlDescription,
                            ref start, _position, _iEP, ref bKeyframeMode, FrameLength, ref floatKeyframeMode,
                            ref enableAllKeyframesForAnimatedParams, ref changeKeyframeGroupID, this);
            _motionBag.ChangeEvent += OnBagChanged;
        }

        /// <summary>
        /// Walks Parent links up to the top node. It returns null only when vp itself is null.
        /// </summary>
        private ValuePropertyBase FindRoot(ValuePropertyBase vp)
        {
            ValuePropertyBase node = vp;
            while (node != null && node.Parent != null)
                node = node.Parent;
            return node;
        }

        /// <summary>
        /// For each parameter mapped to the property, it builds an Add action for every keyframe
        /// whose IsPasteStage flag differs from the requested value. Each action re-adds the same
        /// point and interpolations with the flag set, so the operator replaces the keyframe with a
        /// restamped copy.
        /// </summary>
        private void GetModifyKeyframeIsPasteStageAction(ExtendedParameterValueProperty property, out object actions,
            bool isPasteStage)
        {
            actions = null;
            var ids = GetPropertyIDs(property.ValueProperty);
            if (ids.Length == 0)
                return;
            List<OperatorInterpolationAction> fakeActions = new List<OperatorInterpolationAction>();
            foreach (int id in ids)
            {
                var par = _iEP.GetParameter(id);
                foreach (var keyframe in par.Keyframes)
                    if(keyframe.key.IsPasteStage != isPasteStage)
                    {
                        OperatorInterpolationAction removeAction = new OperatorInterpolationAction();
                        removeAction.type = OperatorInterpolationActionType.Add;
                        ParameterPoint point = keyframe.key;
                        removeAction.key = new Keyframe(point, null, keyframe.Interpolation,keyframe.TimeInterpolation);
                        removeAction.key.SetIsPasteStage(isPasteStage);
                        removeAction.ParameterID = par.ID;
                        fakeActions.Add(removeAction);
                    }
            }
            actions = fakeActions.ToArray();
        }

        /// <summary>
        /// Central dispatcher for bag notifications. It branches on the property name and sender
        /// type, and turns each recognised change into titler commands or selection updates.
        /// Nothing happens while the model is inactive or while a locked write is being echoed.
        /// </summary>
        private void OnBagChanged(ValuePropertyBase sender, string propertyName)
        {
            if (!_isActive || _bSuppressNotify)
                return;
            if (FindRoot(sender) == null)
                return;
            if (propertyName.Equals("KeyframesEnabled") && sender is ExtendedParameterValueProperty extended)
            {
                if (extended.PropertyLocking != null && extended.PropertyLocking.IsLocked)
                {
                    // A locked property toggles keyframing on the parameters of every property in
                    // its lock group, not just its own.
                    List<int> ids = GetLocksIDS(extended);
                    if(ids == null || ids.Count == 0)
                        return;
                    EnableKeyframe(ids, extended.KeyframesEnabled);
                }
                else
                {
                    string ID = null;
                    // The helper is called here only to get the string parameter ID used as the
                    // _Bag2FX key.
                    MotionPropertyHelper.GetMotionParameterChanged(sender, ref ID);
                    if (!_Bag2FX.Contains(ID))
                        return;
                    var ids = _Bag2FX[ID];
                    if (ids == null || ids.Count == 0)
                        return;
                    EnableKeyframe(ids, extended.KeyframesEnabled);
                }
            }
            else if (propertyName.Equals("IsBagKeyframeEnabled") && sender is ValuePropertyBag bag)
                EnableKeyframe(GetBagKeyframeEnableParameterIDs(bag), bag.IsBagKeyframeEnabled);
            else if (propertyName.Equals("Changing"))
            {
                // Only the end of an edit is committed: extended properties, active drags and
                // edits still in progress are ignored. So the commit flag passed below is always
                // true.
                if (sender is ExtendedParameterValueProperty)
                    return;
                if (_isDragKeyframe)
                    return;
                if (sender.Changing)
                    return;
                OnMotionParameterChanged(sender, _motionId, !sender.Changing);
            }
            else if (propertyName.Equals("SelectedItem") && sender is ValuePropertyMappedItemList)
                OnMotionParameterChanged(sender, _motionId, !sender.Changing);
            else if (propertyName.Equals("Position") && sender is ExtendedParameterValueProperty epv)
                Position = epv.Position;
            else if (propertyName.Equals("ToggleKeyframe") && sender is ExtendedParameterValueProperty e)
            {
                // The selection is cleared before the changed keyframe is recorded. That way the
                // view can select the toggled keyframe alone once the command has run.
                GetToggleKeyframeAction(e, out object actions);

                ClearKeyframeSelect();
                SetNeedSelectChangedKeyframe(sender);

                if (actions is OperatorInterpolationAction[])
                    OnMotionParametersChanged(actions as OperatorInterpolationAction[], !sender.Changing);
            }
            else if (propertyName.Equals("DeleteKeyframe") && sender is ExtendedParameterValueProperty d)
            {
                GetDeleteKeyframeAction(d, out object actions);
                ClearKeyframeSelect();
                if (actions is OperatorInterpolationAction[])
                    OnMotionParametersChanged(actions as OperatorInterpolationAction[], !sender.Changing);
            }
            else if (propertyName.Equals("CopyKeyframe") && sender is ExtendedParameterValueProperty copyItem)
                CopyKeyframe(copyItem);
            else if ((propertyName.Equals("PasteKeyframe") || propertyName.Equals("PasteBlankKeyframe")) &&
                     sender is ExtendedParameterValueProperty)
            {
                ClearKeyframeSelect();
                PasteKeyframe(sender as ExtendedParameterValueProperty, out object actions, propertyName.Equals("PasteBlankKeyframe"));
                if (actions is OperatorInterpolationAction[])
                    OnMotionParametersChanged(actions as OperatorInterpolationAction[], !sender.Changing);
            }
            else if (propertyName.Equals("IsPasteStage"))
            {
                var pasteItem = sender as ExtendedParameterValueProperty;
                // Paste-stage keyframes are committed when the property leaves paste stage. This
                // re-adds them with the flag cleared.
                if (!pasteItem.IsPasteStage)
                {
                    GetModifyKeyframeIsPasteStageAction(pasteItem, out object actions,false);
                    if (actions is OperatorInterpolationAction[])
                        OnMotionParametersChanged(actions as OperatorInterpolationAction[], true);
                }
            }
            else if (propertyName.Equals("CanPasteKeyframe") && sender is ExtendedParameterValueProperty cpItem)
                (sender as ExtendedParameterValueProperty).CanPasteKeyframe = CanPasteKeyframe(sender as ExtendedParameterValueProperty);
            else if (propertyName.Equals("CanDeleteKeyframe") && sender is ExtendedParameterValueProperty cdItem)
                (sender as ExtendedParameterValueProperty).CanDeleteKeyframe = CanDeleteKeyframe(sender as ExtendedParameterValueProperty);
            else if (propertyName.Equals("GroupSelectedKeyframes") || propertyName.Equals("UnGroupSelectedKeyframes"))
                GroupOrUngroup(propertyName.Equals("GroupSelectedKeyframes"));
            else if ((propertyName.Equals("DragKeyframeDelta") || propertyName.Equals("EndDragKeyframe")) &&
                     sender is ExtendedParameterValueProperty)
            {
                // Delta notifications only mark the drag as active. The keyframe rebuild is
                // computed once, on EndDragKeyframe.
                if (propertyName.Equals("EndDragKeyframe"))
                    _isDragKeyframe = false;
                else
                    _isDragKeyframe = true;
                if (propertyName.Equals("DragKeyframeDelta"))
                    return;
                DealDragKeyframe(propertyName, sender as ExtendedParameterValueProperty, out object actions);
                if (actions is OperatorInterpolationAction[])
                    OnMotionParametersChanged(actions as OperatorInterpolationAction[], !sender.Changing);
            }
            else if (propertyName.Equals("Hint") || propertyName.Equals("HintCaption"))
                return;
            else
            {
                // Any other property name is treated as a value edit. Value edits also reset the
                // selection so the edited keyframe can be selected afterwards.
                if (propertyName.Equals("Value"))
                {
                    ClearKeyframeSelect();
                    SetNeedSelectChangedKeyframe(sender);
                }
                // Edits to a child of a locked extended property are sent through the lock path,
                // which also updates the partner properties by the lock ratio.
                if (sender.Parent is ExtendedParameterValueProperty parent &&
                    parent.PropertyLocking != null && parent.PropertyLocking.IsLocked)
                    OnMotionLockParameterChanged(sender, _motionId, !sender.Changing);
                else
                    OnMotionParameterChanged(sender, _motionId, !sender.Changing);
            }
        }

        /// <summary>
        /// Returns the parameter IDs of this property followed by those of its other locked
        /// partners, with duplicates removed. The result is empty when the property itself is
        /// unmapped.
        /// </summary>
        private List<int> GetLocksIDS(ExtendedParameterValueProperty bagItem)
        {
            var sender = bagItem.ValueProperty;
            List<int> ret = new List<int>();
            if (!_Bag2FX.ContainsKey(sender.ID))
                return ret;
            foreach (var t in _Bag2FX[sender.ID])
                if (!ret.Contains(t))
                    ret.Add(t);

            if (bagItem.PropertyLocking != null && bagItem.PropertyLocking.IsLocked)
                for (int i = 0; i < bagItem.PropertyLocking.LockedProperties.Length; i++)
                    if (bagItem.PropertyLocking.LockedProperties[i] != bagItem &&
                        bagItem.PropertyLocking.LockedProperties[i] is ExtendedParameterValueProperty)
                    {
                        var p = (bagItem.PropertyLocking.LockedProperties[i] as ExtendedParameterValueProperty)
                            .ValueProperty;
                        if (_Bag2FX.ContainsKey(p.ID))
                            foreach (var t in _Bag2FX[p.ID])
                                if (!ret.Contains(t))
                                    ret.Add(t);
                    }
            return ret;
        }

        /// <summary>
        /// Builds the group command input. For each selected property mapped to exactly one
        /// parameter, it lists the indices of keyframes whose time matches a selected time within a
        /// frame tolerance. Properties without a matching SelectKeyframes entry, or with no hits,
        /// are left out.
        /// </summary>
        private List<TitleSetGroupIDParameter> GetSelectedKeyframes()
        {
            var ret = new List<TitleSetGroupIDParameter>();
            foreach (ExtendedParameterValueProperty prop in SelectedPropertys)
            {
                if (prop.Keyframes != null && _Bag2FX.ContainsKey(prop.ValueProperty.ID))
                {
                    var ids = _Bag2FX[prop.ValueProperty.ID];
                    if (ids != null && ids.Count == 1)
                    {
                        var sitem = SelectKeyframes.FirstOrDefault(it =>
                            (it.KeyframeControl.DataContext as ExtendedParameterValueProperty) == prop);
                        if (sitem == null)
                            continue;
                        TitleSetGroupIDParameter parameter = new TitleSetGroupIDParameter();
                        List<int> keyframeindexs = new List<int>();
                        foreach (Keyframe keyframe in prop.Keyframes)
                            if (sitem.IsSelectTime((double)keyframe.key.Time, FrameLength))
                            {
                                // IndexOf returns the first equal keyframe. The index is also what
                                // the titler command uses to identify the keyframe.
                                keyframeindexs.Add(prop.Keyframes.IndexOf(keyframe));
                            }

                            if (keyframeindexs.Count > 0)
                            {
                                parameter.KeyframeIndexs = keyframeindexs.ToArray();
                                parameter.ParameterID = ids[0];
                                ret.Add(parameter);
                            }
                        
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Largest keyframe GroupID found anywhere in the bag tree, or -1 when there are none.
        /// GetNewGroupID therefore starts numbering at 0.
        /// </summary>
        private int GetMaxGroupIDFromBag(ValuePropertyBag bag)
        {
            int maxId = -1;
            foreach (ValuePropertyBase vpb in bag.ValuePropertyList)
                if (vpb is ExtendedParameterValueProperty epv)
                {
                    if (epv.Keyframes != null)
                        foreach (Keyframe key in epv.Keyframes)
                            maxId = Math.Max(maxId, key.key.GroupID);
                }
                else if (vpb is ValuePropertyBag)
                    maxId = Math.Max(GetMaxGroupIDFromBag(vpb as ValuePropertyBag), maxId);
            return maxId;
        }

        private int GetNewGroupID()
        {
            return GetMaxGroupIDFromBag(_motionBag)+1;
        }

        /// <summary>
        /// Grouping gives the selected keyframes a fresh ID, and ungrouping sets their ID to -1.
        /// Afterwards the group selection and the Group/Ungroup availability are switched to match
        /// the new state.
        /// </summary>
        private void GroupOrUngroup(bool isGroup)
        {
            var cmd = CreateTitleCommand<ITitleSetKeyframeGroupIDCommand>();
            if (cmd == null)
                return;
            int newgid = GetNewGroupID();
            cmd.IMGObjectID = _motionId;
            cmd.GroupID = isGroup?newgid:-1;
            cmd.Keyframes = GetSelectedKeyframes().ToArray();
            cmd.Simulate = false;
            CommandSequence.Execute(cmd);

            if (isGroup)
                SelectKeyframeGroups = new List<int>() {newgid};
            else
                SelectKeyframeGroups = new List<int>();
            CanUngroup = isGroup;
            CanGroup = !isGroup;
        }

        private List<int> GetBagKeyframeEnableParameterIDs(ValuePropertyBag bag)
        {
            List<int> ids = new List<int>();
            foreach (var prop in bag.ValuePropertyList)
                if (prop is ExtendedParameterValueProperty eleEPV)
                {
                    if (eleEPV.IsKeyframesEnabled)
                    {
                        var tmps = GetPropertyIDs(eleEPV.ValueProperty);
                        if (tmps != null)
                            ids.AddRange(tmps);
                    }
                }
                else if (prop is ValuePropertyBag)
                {
                    var tmps = GetBagKeyframeEnableParameterIDs(prop as ValuePropertyBag);
                    ids.AddRange(tmps);
                }
            return ids;
        }

        /// <summary>
        /// Sends the keyframe-enable state for the given parameters at the normalized time.
        /// Example: an aligned position of 2.0 with Duration 4 gives Time 0.5.
        /// </summary>
        private void EnableKeyframe(IList<int> ids, bool keyframeEnable)
        {
            var cmd = CreateTitleCommand<ISetObjectMotionParameterKeyframeEnableCommand>();
            if (cmd == null)
                return;
            cmd.ParameterID = ids;
            cmd.KeyframeEnable = keyframeEnable;
            cmd.IMGObjectID = _motionId;
            cmd.Time = (double)(new MTime(_position).Align(FrameLength) / (MTime)_duration);
            CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// Returns the first selected control whose DataContext is the same instance as epv, or
        /// null.
        /// </summary>
        private TimelineKeyframeControl GetSelectKeyframeControl(ExtendedParameterValueProperty epv)
        {
            if (SelectKeyframeControls == null)
                return null;
            foreach (TimelineKeyframeControl control in SelectKeyframeControls)
                if (control.DataContext as ExtendedParameterValueProperty == epv)
                    return control;
            return null;
        }

        /// <summary>
        /// Rebuilds one parameter completely. It queues a RemoveAllKeyframe action and then an Add
        /// for every keyframe, shifting the selected ones by the drag's ShiftTime. Only the first
        /// mapped ID that exists in the motion property is used.
        /// </summary>
        private void GetDealDragKeyframeActions(ExtendedParameterValueProperty item,
            ExtendedParameterValueProperty curItem, ref List<OperatorInterpolationAction> actionList,
            IOperatorProperty curProp = null)
        {
            var idsCur = GetPropertyIDs(curItem.ValueProperty);
            if (idsCur.Length == 0)
                return;
            int pid = -1;
            foreach (int tmpID in idsCur)
            {
                if (_iEP.GetParameter(tmpID) != null)
                {
                    pid = tmpID;
                    break;
                }
            }

            if (pid == -1)
                return;
            // The shift comes from the dragged property's DragParameter, so every property in the
            // same drag moves by the same amount.
            double olddt = item.DragParameter.ShiftTime;
            OperatorInterpolationAction raAction = new OperatorInterpolationAction();
            raAction.type = OperatorInterpolationActionType.RemoveAllKeyframe;
            raAction.ParameterID = pid;
            actionList.Add(raAction);
            var control = GetSelectKeyframeControl(curItem);
            var sitem = SelectKeyframes.FirstOrDefault(it => it.KeyframeControl == control);
            Dictionary<int,double> tmpDict = new Dictionary<int,double>();
            foreach (Keyframe keyframe in curItem.Keyframes)
            {
                OperatorInterpolationAction action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.Add;
                action.ParameterID = pid;
                MTime newdt = (MTime)0;
                int index = curItem.Keyframes.IndexOf(keyframe);
                bool selected = false;
                bool curTime = false;
                if (control != null && control.TimelinePanel.Children.Count>index)
                {
                    TimelineItem timelineItem = control.TimelinePanel.Children[index] as TimelineItem;
                    TimelineKeyframeButton button = timelineItem?.Content as TimelineKeyframeButton;
                    selected = button != null && button.IsSelected;
                }

                if (curItem == item)
                {
                    // In the property being dragged, the keyframe under the pointer also moves
                    // even if it is not selected. Example: DragTime 0.5, VisibleStartTime 2, RecIn
                    // 1 gives clip time 1.5.
                    if (Math.Abs((double)(keyframe.key.Time 
                        - (MTime)(item.DragParameter.DragTime + VisibleStartTime - RecIn))) < 0.0001)
                        curTime = true;
                }
                
                if (selected || curTime)
                {
                    newdt = keyframe.key.Time + (MTime)olddt;
                }
                else
                {
                    newdt = keyframe.key.Time;
                }

                if (selected)
                {
                    if (sitem != null)
                    {
                        // The selection time is found with a frame tolerance. The update is
                        // applied after the loop so later lookups still see the old times.
                        int sindex = sitem.GetSelectTimeIndex((double)keyframe.key.Time, FrameLength);
                        if (sindex != -1)
                            tmpDict[sindex] = (double) newdt;
                    }
                }
                
                ParameterPoint point = keyframe.key;
                point.Time = newdt;
                point.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE;
                action.key = new Keyframe(point, keyframe.AnchorPoints, keyframe.Interpolation, keyframe.TimeInterpolation);
                actionList.Add(action);
            }

            if (sitem != null)
            {
                foreach (var entry in tmpDict)
                {
                    sitem.SelectTimes[entry.Key] = entry.Value;
                }
            }

        }
        /// <summary>
        /// Returns null actions for properties that have no parameter mapping, or when nothing was
        /// queued.
        /// </summary>
        private void DealDragKeyframe_Internel(string type,ExtendedParameterValueProperty item,
            ExtendedParameterValueProperty curItem,out object actions, bool getLockActions=true, IOperatorProperty curProp = null)
        {
            actions = null;
            if (!_Bag2FX.ContainsKey(curItem.ValueProperty.ID))
                return;
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            GetDealDragKeyframeActions(item, curItem, ref actionList, curProp);

            if (actionList.Count != 0)
                actions = actionList.ToArray();
        }

        /// <summary>
        /// Rebuilds the dragged property first, then every other property listed in its
        /// DragParameter.SelectProperty. All actions are combined into one array for a single
        /// command.
        /// </summary>
        private void DealDragKeyframe(string type, ExtendedParameterValueProperty item, out object actions, bool getLockActions = true)
        {
            actions = null;
            List<OperatorInterpolationAction> finalList = new List<OperatorInterpolationAction>();

            DealDragKeyframe_Internel(type,item,item,out object retActions, getLockActions, null);
            if (retActions is OperatorInterpolationAction[])
                finalList.AddRange(retActions as OperatorInterpolationAction[]);

            if (item.DragParameter.SelectProperty == null)
            {
                actions = finalList.ToArray();
                return;
            }
            foreach (ExtendedParameterValueProperty curItem in item.DragParameter.SelectProperty)
            {
                if (curItem != item)
                {
                    retActions = null;
                    DealDragKeyframe_Internel(type, item, curItem, out retActions, getLockActions, null);
                    if (retActions is OperatorInterpolationAction[])
                        finalList.AddRange(retActions as OperatorInterpolationAction[]);
                }
            }

            actions = finalList.ToArray();
        }

        /// <summary>
        /// The first keyframe (index 0) can never be deleted. If the keyframe at the current
        /// position is selected, any selected index 0 blocks deletion; otherwise only the keyframe
        /// at the position is checked.
        /// </summary>
        private bool CanDeleteKeyframe(ExtendedParameterValueProperty item)
        {
            if (item.IsCurpositionHasKeyframe())
            {
                if (item.IsCurpositionKeyframeSelected())
                {
                    foreach (int index in item.SelectedSubItem)
                    {
                        if (index == 0)
                            return false;
                    }
                    return true;
                }
                else
                    return item.GetKeyframeIndex((MTime)item.Position) != 0;
            }
            return false;
        }

        /// <summary>
        /// Pasting is allowed only when the clipboard holds a titler motion copy whose parameter ID
        /// maps to this property.
        /// </summary>
        private bool CanPasteKeyframe(ExtendedParameterValueProperty item)
        {
            if (GetPropFromClipboard(out IOperatorProperty prop, out MTime copytime, out int parameterId,out bool isCut
                , out List<List<bool>> selectList, out OperatorId id) == false)
                return false;
            if (id != OperatorIDs.TitlerMotionID)
                return false;
            var selfids = GetPropertyIDs(item.ValueProperty);
            if (selfids.Length == 0)
                return false;
            foreach (int sid in selfids)
            {
                if (sid == parameterId)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Parses the XML written by CopyKeyframe. It returns false on empty or unparsable text, on
        /// missing CopyTime/ParameterId/IsCut attributes, or when the embedded operator ID differs
        /// from the current motion property. It also rebuilds per-parameter selection flags and
        /// group IDs.
        /// </summary>
        private bool GetPropFromClipboard(out IOperatorProperty prop, out MTime copytime,
            out int parameterId,out bool isCut, out List<List<bool>> selectList, out OperatorId id)
        {
            int index = -1;
            Motion3DSelectType selectType = Motion3DSelectType.None;
            id = default(OperatorId);
            parameterId = -1;
            prop = null;
            copytime = MTime.Unassigned;
            isCut = false;
            selectList = new List<List<bool>>();
            if (_iEP == null)
                return false;
            IOperatorManager om = Braveren.AppFramework.PublicInterface.Get<IOperatorManager>();
            if (om == null)
                return false;
            string strXML = ClipboardWrapper.GetText();
            if (string.IsNullOrEmpty(strXML))
            {
                return false;
            }
            XmlDocument cpDoc = new XmlDocument();
            try
            {
                // An XmlException is swallowed here. The null DocumentElement check below then
                // handles the failure.
                cpDoc.LoadXml(strXML);
            }
            catch (XmlException)
            {
            }
            if (cpDoc.DocumentElement == null)
            {
                return false;
            }
            if (!(cpDoc.DocumentElement.HasAttribute("CopyTime")) || !(cpDoc.DocumentElement.HasAttribute("ParameterId"))
                || !cpDoc.DocumentElement.HasAttribute("IsCut"))
            {
                return false;
            }
            var idList = cpDoc.DocumentElement.GetElementsByTagName(OperatorIdXMLTags.ID_NodeName);
            if(idList == null || idList.Count == 0)
                return false;
            if (new OperatorId(idList[0] as XmlElement) != _iEP.ID)
            {
                return false;
            }
            // These parse calls are not wrapped, so a malformed attribute value throws rather than
            // returning false.
            copytime =new MTime(Double.Parse(cpDoc.DocumentElement.GetAttribute("CopyTime")));
            parameterId = Convert.ToInt32(cpDoc.DocumentElement.GetAttribute("ParameterId"));
            isCut = Boolean.Parse(cpDoc.DocumentElement.GetAttribute("IsCut"));
            // id stays at its default unless all three GUID attributes are present. In that case
            // callers reject the paste because the ID is not the titler motion ID.
            if (cpDoc.DocumentElement.HasAttribute("EngineID") && cpDoc.DocumentElement.HasAttribute("OperatorID") &&
                    cpDoc.DocumentElement.HasAttribute("UIID"))
            {
                id = new OperatorId(Guid.Parse(cpDoc.DocumentElement.GetAttribute("EngineID")),
                    Guid.Parse(cpDoc.DocumentElement.GetAttribute("OperatorID")),
                    Guid.Parse(cpDoc.DocumentElement.GetAttribute("UIID")));
            }

            if (cpDoc.DocumentElement.HasAttribute("Index"))
                index = int.Parse(cpDoc.DocumentElement.GetAttribute("Index"));
            if (cpDoc.DocumentElement.HasAttribute("SelectType"))
                selectType = (Motion3DSelectType)Enum.Parse(typeof(Motion3DSelectType),
                    cpDoc.DocumentElement.GetAttribute("SelectType"));

            // A cut is honoured only when pasting onto the same last selected element and select
            // type it was copied from. Otherwise it becomes a plain copy.
            if (isCut && SelectIndexs.Count >0)
            {
                if(index != SelectIndexs[SelectIndexs.Count-1] ||  selectType != MotionSelectType)
                    isCut = false;
            }

            prop = om.GetOperatorProperties(cpDoc, false);
            if (prop == null)
                return false;

            // Child node i is taken to be parameter i and its children to be that parameter's
            // keyframes. Nodes beyond the parameter count, such as the appended operator ID node,
            // give all-false flag lists.
            for (var paramNodesIt = 0; paramNodesIt < cpDoc.DocumentElement.ChildNodes.Count; paramNodesIt++)
            {
                List<bool> keyframeSelects = new List<bool>();
                XmlNode node = cpDoc.DocumentElement.ChildNodes[paramNodesIt];
                List<GroupParameter> groupParameters = new List<GroupParameter>();
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    bool isSelect = false;
                    var keyframeNode = node.ChildNodes[i] as XmlElement;
                    if (keyframeNode != null && prop.Parameters.Count > paramNodesIt 
                                 && prop.Parameters[paramNodesIt].Keyframes.Count > i)
                    {
                        if (keyframeNode.HasAttribute("GroupID"))
                        {
                            int gid = Int32.Parse(keyframeNode.GetAttribute("GroupID"));
                            groupParameters.Add(new GroupParameter(){GroupID = gid});
                        }

                        if (keyframeNode.HasAttribute("IsSelect"))
                        {
                            isSelect = Boolean.Parse(keyframeNode.GetAttribute("IsSelect"));
                        }
                    }
                    keyframeSelects.Add(isSelect);
                }

                selectList.Add(keyframeSelects);
                if (groupParameters.Count != 0)
                    prop.Parameters[paramNodesIt].GroupParameter = groupParameters.ToArray();
            }
            return true;
        }

        /// <summary>
        /// Linear search for the first bag property whose mapped IDs include id. Returns null when
        /// none does.
        /// </summary>
        private ValuePropertyBase FindPropertyByID(int id)
        {
            if (_BagProps == null)
                return null;
            foreach (ValuePropertyBase vp in _BagProps)
            {
                List<int> ids = new List<int>(GetPropertyIDs(vp));
                if (ids.Contains(id))
                    return vp;
            }

            return null;
        }

        /// <summary>
        /// Queues a paste for one parameter. If the target is not animated, an EnableKeyframe
        /// action comes first. Then comes an Add of the copied value at the paste time, flagged as
        /// paste stage. Returns false, leaving actions untouched, when either parameter is missing.
        /// </summary>
        private bool GetPasteAction(IOperatorProperty prop, int parameterId, double copyTime, double pasteTime,
            bool isCut, ref OperatorInterpolationAction[] actions, bool isPasteBlank)
        {
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            IParameter cpyPar = prop.GetParameter(parameterId);
            IParameter par = _iEP.GetParameter(parameterId);
            if (cpyPar == null || par == null)
                return false;
            if (!par.KeyframesEnabled)
            {
                OperatorInterpolationAction enableAction = new OperatorInterpolationAction();
                enableAction.type = OperatorInterpolationActionType.EnableKeyframe;
                enableAction.ParameterID = parameterId;
                actionList.Add(enableAction);
            }
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.Add;
            action.ParameterID = parameterId;
            // The value is interpolated at the copy time, so pasting works even if the copy time
            // falls between keyframes. A blank paste uses the parameter default when one exists.
            ParameterValue parameterValue = cpyPar.InterpolatedValue((MTime)copyTime);
            if (isPasteBlank)
            {
                parameterValue = cpyPar.GetDefaultParameterValue()??parameterValue;
            }
            action.key = new Keyframe(
                new ParameterPoint(parameterValue, (MTime)pasteTime)
                { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null,
                InterpolationTypes.Step);
            action.key.SetIsPasteStage(true);
            if (isPasteBlank)
            {
                action.key.SetIsBlank(true);
            }
            actionList.Add(action);
            // A cut also removes the source keyframe at the copy time.
            if (isCut)
            {
                action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.Remove;
                IParameter cutPar = prop.GetParameter(parameterId);
                action.ParameterID = parameterId;
                action.key = new Keyframe(
                    new ParameterPoint(cutPar.InterpolatedValue((MTime)copyTime), (MTime)copyTime)
                    { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null,
                    InterpolationTypes.hold);
                actionList.Add(action);
            }

            actions = actionList.ToArray();
            return true;
        }

        /// <summary>
        /// Applies the same paste to each other property locked with the pasted one. Partners
        /// mapped to anything other than exactly one parameter are skipped.
        /// </summary>
        private List<OperatorInterpolationAction> GetLockedPropertyPasteActions(IOperatorProperty prop, int parameterId, 
            MTime copyTime, MTime pasteTime, bool isPasteBlank, bool isCut)
        {
            List<OperatorInterpolationAction> resultActions = new List<OperatorInterpolationAction>();
            var p = FindPropertyByID(parameterId);
            var item = p?.Parent as ExtendedParameterValueProperty;
            if (item != null && item.PropertyLocking != null && item.PropertyLocking.LockedProperties != null
                && item.PropertyLocking.IsLocked)
            {
                foreach (ExtendedParameterValueProperty property in item.PropertyLocking.LockedProperties)
                {
                    if (item == property)
                        continue;
                    var ids = GetPropertyIDs(property.ValueProperty);
                    if (ids.Length != 1)
                        continue;
                    OperatorInterpolationAction[] actions = null;
                    GetPasteAction(prop, ids[0], (double)copyTime, (double)pasteTime, isCut,ref actions,isPasteBlank);
                    resultActions.AddRange(actions.ToList());
                }
            }
            return resultActions;
        }

        private void PasteKeyframe(ExtendedParameterValueProperty item, out object actionList, bool isPasteBlank)
        {
            // The whole bag tree is put into paste stage before any check. This happens even when
            // the paste is then rejected.
            ValuePropertyHelper.ModifyPropertyIsPasteStage(FindRoot(item) as ValuePropertyBag, true);
            actionList = null;
            if (GetPropFromClipboard(out IOperatorProperty prop, out MTime copytime, out int parameterId,out bool isCut
                , out List<List<bool>> selectList, out OperatorId id) == false)
                return;
            if (id != OperatorIDs.TitlerMotionID)
                return;
            var selfids = GetPropertyIDs(item.ValueProperty);
            if (selfids.Length == 0)
                return;
            bool found = false;
            foreach (int sid in selfids)
            {
                if (sid == parameterId)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
                return;
            prop.Duration = _iEP.Duration;
            // The paste lands at the current position minus the property's lock time shift.
            MTime pastetime = (MTime)(Position - item.GetLockTimeShift());
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction[] pasteActions = null;
            IParameter fparameter = prop.GetParameter(parameterId);
            int propIndex = prop.Parameters.IndexOf(fparameter);
            int tindex = 0;
            // Finds the clipboard keyframe at the copy time. tindex stays 0 when none matches.
            for (int i = 0; i < fparameter.Keyframes.Count; i++)
            {
                var tmpkey = fparameter.Keyframes[i];
                if (Math.Abs((double)(tmpkey.key.Time - copytime)) < 0.0001)
                {
                    tindex = i;
                    break;
                }
            }

            bool bIsPasteAll = false;
            if (selectList.Count > propIndex && selectList[propIndex].Count > tindex)
                bIsPasteAll = selectList[propIndex][tindex];

            // If that keyframe was not flagged as selected, only the single value is pasted.
            // Otherwise every selected keyframe of every parameter is pasted, keeping their
            // spacing.
            if (!bIsPasteAll)
            {
                if (GetPasteAction(prop, parameterId, (double)copytime, (double)pastetime, isCut,ref pasteActions, isPasteBlank))
                {
                    actions.AddRange(pasteActions);
                    actions.AddRange(GetLockedPropertyPasteActions(prop,parameterId,copytime,pastetime,isPasteBlank,isCut));
                }
            }
            else
            {
                // Example: copy time 1.0 and paste time 3.0 give dif 2. Selected keyframes at 1.0
                // and 1.5 are pasted at 3.0 and 3.5.
                double dif = (double)(pastetime - copytime);
                for (int index = 0; index < selectList.Count; index++)
                {
                    for (int j = 0; j < selectList[index].Count; j++)
                    {
                        if (selectList[index][j])
                        {
                            fparameter = prop.Parameters[index];
                            parameterId = fparameter.ID;
                            copytime = fparameter.Keyframes[j].key.Time;
                            if (GetPasteAction(prop, parameterId, (double)copytime, (double)(copytime + (MTime)dif), isCut,ref pasteActions, isPasteBlank))
                            {
                                actions.AddRange(pasteActions);
                                actions.AddRange(GetLockedPropertyPasteActions(prop, parameterId, copytime,
                                    copytime + (MTime)dif, isPasteBlank,isCut));
                            }
                        }
                    }
                }
            }
            if (isCut)
            {
                // Clearing the clipboard after a cut stops a second paste from cutting again.
                ClipboardWrapper.SetText(String.Empty);
            }

            actionList = actions.ToArray();
        }

        /// <summary>
        /// Serializes the motion property's XML to the clipboard along with the copy attributes. It
        /// copies only when the property maps to exactly one parameter.
        /// </summary>
        private void CopyKeyframe(ExtendedParameterValueProperty item)
        {
            var ids = GetPropertyIDs(item.ValueProperty);
            if (ids.Length != 1)
                return;
            XmlDocument newDoc = _iEP.XML;
            // CopyTime becomes the earliest selected keyframe time across all parameters. It stays
            // positive infinity if nothing is selected.
            MTime copyTime = (MTime)double.PositiveInfinity;
            for (int i = 0; i < _iEP.Parameters.Count; i++)
            {
                var prop = FindPropertyByID(_iEP.Parameters[i].ID);
                var epv = prop?.Parent as ExtendedParameterValueProperty;
                if (epv != null)
                {
                    foreach (int index in epv.SelectedSubItem)
                    {
                        copyTime = (MTime)Math.Min((double)copyTime, (double)epv.Keyframes[index].key.Time);
                    }
                }
            }
            newDoc.DocumentElement.SetAttribute("CopyTime", copyTime.ToString());
            newDoc.DocumentElement.SetAttribute("ParameterId", ids[0].ToString());
            newDoc.DocumentElement.SetAttribute("IsCut", item.IsCut.ToString());
            newDoc.DocumentElement.SetAttribute("UIID", _iEP.ID.UI.ToString());
            newDoc.DocumentElement.SetAttribute("EngineID", this._iEP.ID.Engine.ToString());
            newDoc.DocumentElement.SetAttribute("OperatorID", this._iEP.ID.Operator.ToString());
            // The last selected element index and the select type are stored so that a paste can
            // tell whether a cut still applies.
            newDoc.DocumentElement.SetAttribute("Index", (SelectIndexs.Count>0? SelectIndexs[SelectIndexs.Count - 1]:-1).ToString());
            newDoc.DocumentElement.SetAttribute("SelectType", MotionSelectType.ToString());
            var tmpnode = _iEP.ID.XML;
            var node = newDoc.ImportNode(tmpnode.DocumentElement, true);
            newDoc.DocumentElement.AppendChild(node);
            // Marks every keyframe node with its GroupID and, where the property is known, its
            // selection state. Node j of child i is assumed to be keyframe j of parameter i.
            for (var i = 0; i < _iEP.Parameters.Count; i++)
            {
                var prop = FindPropertyByID(_iEP.Parameters[i].ID);
                var epv = prop?.Parent as ExtendedParameterValueProperty;
                for (int j = 0; _iEP.Parameters[i].Keyframes != null && j < _iEP.Parameters[i].Keyframes.Count; j++)
                {
                    var keyNode = newDoc.DocumentElement.ChildNodes[i].ChildNodes[j] as XmlElement;
                    keyNode.SetAttribute("GroupID", _iEP.Parameters[i].Keyframes[j].key.GroupID.ToString());
                    if (epv != null)
                        keyNode.SetAttribute("IsSelect",
                            IsKeyframeSelect(epv, j).ToString());
                }
            }

            ClipboardWrapper.SetText(newDoc.DocumentElement.OuterXml);
        }

        /// <summary>
        /// A commit runs synchronously, while a preview runs as a simulated asynchronous command.
        /// </summary>
        private void OnMotionParametersChanged(OperatorInterpolationAction[] actions, bool commit)
        {
            var cmd = CreateTitleCommand<ITitlerMotionOperatorCommand>();
            if (cmd == null)
                return;
            cmd.Duration = Duration;
            cmd.Actions = actions;
            cmd.IMGObjectID = _motionId;
            cmd.Simulate = !commit;
            if (commit)
                CommandSequence.Execute(cmd);
            else
                CommandSequence.ExecuteAsync(cmd, null, null);
        }

        /// <summary>
        /// Returns a copy of the mapped parameter IDs. An unmapped property gives an empty array,
        /// never null.
        /// </summary>
        private int[] GetPropertyIDs(ValuePropertyBase property)
        {
            if (!_Bag2FX.ContainsKey(property.ID))
                return new int[0];
            List<int> ids = new List<int>();
            foreach (int id in _Bag2FX[property.ID])
                ids.Add(id);
            return ids.ToArray();
        }

        /// <summary>
        /// Matches keyframes and their anchor points by frame-aligned time and returns the first
        /// hit. key is left unchanged when nothing matches.
        /// </summary>
        private bool GetKeyframeAtTime(IList<Keyframe> list, MTime time, ref Keyframe key)
        {
            MTime alignedTime = new MTime((double)time).Align(FrameLength);
            foreach (Keyframe keyframe in list)
            {
                ParameterPoint point = keyframe.key;
                if (new MTime((double)point.Time).Align(FrameLength) == alignedTime)
                {
                    key = keyframe;
                    return true;
                }
                ParameterPoint[] anchors = keyframe.AnchorPoints;
                if (anchors != null && anchors.Length != 0)
                {
                    foreach (ParameterPoint anchor in anchors)
                    {
                        if (new MTime((double)anchor.Time).Align(FrameLength) == alignedTime)
                        {
                            key = keyframe;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Queues a Remove for the keyframe at the given time in each parameter of the property, or
        /// in each parameter of its whole lock group when it is locked. Parameters without a
        /// keyframe there are skipped.
        /// </summary>
        private void RemoveKeyframe_Internel(ExtendedParameterValueProperty item, double time, out object actions)
        {
            actions = null;
            int[] ids;
            if (item.PropertyLocking != null && item.PropertyLocking.IsLocked)
                ids = GetLocksIDS(item).ToArray();
            else
                ids = GetPropertyIDs(item.ValueProperty);
            if (ids == null || ids.Length == 0)
                return;
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            foreach (int id in ids)
            {
                IParameter par = _iEP.GetParameter(id);
                if (par == null)
                    continue;
                Keyframe keyframe = default(Keyframe);
                // The placeholder gets GroupID -1 before the search, so it carries no group if it
                // is never replaced.
                keyframe.SetGroupID(-1);
                if (GetKeyframeAtTime(par.Keyframes, (MTime)time, ref keyframe))
                {
                    OperatorInterpolationAction removeAction = new OperatorInterpolationAction();
                    removeAction.type = OperatorInterpolationActionType.Remove;
                    removeAction.key = keyframe;
                    removeAction.ParameterID = id;
                    actionList.Add(removeAction);
                }
            }
            actions = actionList.ToArray();
        }

        /// <summary>
        /// Selection is read from the UI: the keyframe counts as selected only if the button at the
        /// same child index is selected.
        /// </summary>
        private bool IsKeyframeSelect(ExtendedParameterValueProperty item, int index)
        {
            bool selected = false;
            if (item != null && SelectedPropertys != null && SelectedPropertys.Contains(item) &&
                item.Keyframes != null && item.Keyframes.Count > index)
            {
                TimelineKeyframeControl control = GetSelectKeyframeControl(item);
                if (control != null && control.TimelinePanel.Children.Count > index)
                {
                    var timelineItem = control.TimelinePanel.Children[index] as TimelineItem;
                    var button = timelineItem?.Content as TimelineKeyframeButton;
                    selected = button != null && button.IsSelected;
                }
            }
            return selected;
        }

        private bool IsKeyframeSelect(ExtendedParameterValueProperty item)
        {
            if (item != null && SelectedPropertys != null && SelectedPropertys.Contains(item) &&
                item.SelectedKeyframe is Keyframe)
            {
                int index = item.Keyframes.IndexOf((Keyframe)item.SelectedKeyframe);
                return IsKeyframeSelect(item, index);
            }
            return false;
        }

        /// <summary>
        /// The item's IDs act only as a gate. Removal then covers every selected button in every
        /// selected control, with the button's start time converted to clip time by subtracting
        /// RecIn.
        /// </summary>
        private void GetDeleteKeyframeAction(ExtendedParameterValueProperty item, out object actions)
        {
            actions = null;
            int[] ids;
            if (item.PropertyLocking != null && item.PropertyLocking.IsLocked)
                ids = GetLocksIDS(item).ToArray();
            else
                ids = GetPropertyIDs(item.ValueProperty);
            if (ids == null || ids.Length == 0)
                return;
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            foreach (TimelineKeyframeControl control in SelectKeyframeControls)
            {
                var epv = control.DataContext as ExtendedParameterValueProperty;
                foreach (object child in control.TimelinePanel.Children)
                {
                    var timelineItem = child as TimelineItem;
                    var button = timelineItem?.Content as TimelineKeyframeButton;
                    if (button != null && button.IsSelected)
                    {
                        MTime time = (MTime)((double)timelineItem.GetValue(TimelinePanel.StartTimeProperty) - RecIn);
                        RemoveKeyframe_Internel(epv, (double)time, out object removeActions);
                        if (removeActions is OperatorInterpolationAction[])
                            actionList.AddRange(removeActions as OperatorInterpolationAction[]);
                    }
                }
            }
            actions = actionList.ToArray();
        }

        /// <summary>
        /// Handles three cases. With no keyframe at the position, a Toggle action adds one per
        /// parameter using the interpolated value. With the position's keyframe selected, every
        /// selected keyframe is removed. Otherwise only the keyframes at the position are removed.
        /// </summary>
        private void GetToggleKeyframeAction(ExtendedParameterValueProperty item, out object actions)
        {
            actions = null;
            int[] ids;
            if (item.PropertyLocking != null && item.PropertyLocking.IsLocked)
                ids = GetLocksIDS(item).ToArray();
            else
                ids = GetPropertyIDs(item.ValueProperty);
            if (ids == null || ids.Length == 0)
                return;
            MTime time = (MTime)(item.Position - item.GetLockTimeShift());
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            if (item.SelectedKeyframe == null)
            {
                foreach (int id in ids)
                {
                    IParameter par = _iEP.GetParameter(id);
                    if (par == null)
                        continue;
                    Keyframe keyframe = new Keyframe(
                        new ParameterPoint(par.InterpolatedValue(time), time)
                        { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null,
                        InterpolationTypes.hold);
                    OperatorInterpolationAction toggleAction = new OperatorInterpolationAction();
                    toggleAction.type = OperatorInterpolationActionType.Toggle;
                    toggleAction.key = keyframe;
                    toggleAction.ParameterID = id;
                    actionList.Add(toggleAction);
                }
                actions = actionList.ToArray();
                return;
            }
            if (IsKeyframeSelect(item))
            {
                foreach (TimelineKeyframeControl control in SelectKeyframeControls)
                {
                    var epv = control.DataContext as ExtendedParameterValueProperty;
                    foreach (object child in control.TimelinePanel.Children)
                    {
                        var timelineItem = child as TimelineItem;
                        var button = timelineItem?.Content as TimelineKeyframeButton;
                        if (button != null && button.IsSelected)
                        {
                            time = (MTime)((double)timelineItem.GetValue(TimelinePanel.StartTimeProperty) - RecIn);
                            RemoveKeyframe_Internel(epv, (double)time, out object removeActions);
                            if (removeActions is OperatorInterpolationAction[])
                                actionList.AddRange(removeActions as OperatorInterpolationAction[]);
                        }
                    }
                }
                actions = actionList.ToArray();
                return;
            }
            RemoveKeyframe_Internel(item, (double)time, out actions);
        }

        /// <summary>
        /// Applies a value edit to a locked group. Partners get the master value scaled by the lock
        /// ratio, and all commands except the last one are marked as sub-commands.
        /// </summary>
        private void OnMotionLockParameterChanged(ValuePropertyBase sender, int id, bool commit)
        {
            sender = sender.Parent;
            double lockRatio = sender.PropertyLocking.lockRatio;
            // The ratio is stored relative to the first locked property, so it is inverted when
            // the edit comes from any other member.
            if (sender.PropertyLocking.LockedProperties[0] != sender)
                lockRatio = 1 / lockRatio;
            int count = sender.PropertyLocking.LockedProperties.Length;
            bool isSubCommand = true;
            double masterValue = -1;
            bool outOfRange = CheckLockedValueRange(sender, lockRatio, id, commit, ref masterValue);
            for (int i = 0; i < count; i++)
            {
                if (i == count - 1)
                    isSubCommand = false;
                if (sender.PropertyLocking.LockedProperties[i] != sender)
                {
                    ValuePropertyBase source = sender;
                    ValuePropertyBase target = sender.PropertyLocking.LockedProperties[i];
                    if (target is ExtendedParameterValueProperty targetExtended)
                        target = targetExtended.ValueProperty;
                    if (source is ExtendedParameterValueProperty sourceExtended)
                        source = sourceExtended.ValueProperty;
                    // A partner whose value type differs from the master ends the whole method, so
                    // any later partners are not updated.
                    if (source == null || target == null || source.GetType() != target.GetType())
                        return;
                    if (!_Bag2FX.ContainsKey(target.ID))
                        return;
                    source.ValueToText();
                    double value = 0;
                    double minRange = 0;
                    if (source is ValuePropertyDouble sourceDouble && target is ValuePropertyDouble)
                    {
                        minRange = sourceDouble.MinRange;
                        // Example: ratio 2, edited first member, MinRange 0, value 10. The partner
                        // receives (10-0)/2+0 = 5.
                        value = ((outOfRange ? masterValue : sourceDouble.Value) - minRange) / lockRatio + minRange;
                    }
                    string parameterID = null;
                    TitlerValue titlerValue = MotionPropertyHelper.GetMotionParameterChanged(target, ref parameterID);
                    if (titlerValue == null)
                        return;
                    titlerValue.Value = value;
                    SetMotionParameter(parameterID, titlerValue, id, commit, isSubCommand);
                }
                else
                {
                    if (outOfRange)
                    {
                        ValuePropertyBase master = sender;
                        if (master is ExtendedParameterValueProperty masterExtended)
                            master = masterExtended.ValueProperty;
                        // The clamped master value is written with notifications suppressed, so
                        // the write does not start another locked update.
                        _bSuppressNotify = true;
                        master.TextToValue(masterValue.ToString());
                        _bSuppressNotify = false;
                    }
                    string parameterID = null;
                    TitlerValue titlerValue = MotionPropertyHelper.GetMotionParameterChanged(sender, ref parameterID);
                    if (titlerValue == null)
                        return;
                    SetMotionParameter(parameterID, titlerValue, id, commit, isSubCommand);
                }
            }
        }

        /// <summary>
        /// Narrows the master range so that every double partner stays inside its own range after
        /// applying the ratio. It clamps the master value into that range and returns whether
        /// clamping happened.
        /// </summary>
        private bool CheckLockedValueRange(ValuePropertyBase sender, double lockRatio, int id, bool commit, ref double masterValue)
        {
            bool changed = false;
            ValuePropertyBase master = sender;
            if (master is ExtendedParameterValueProperty masterExtended)
                master = masterExtended.ValueProperty;
            if (master == null || master.GetType() != typeof(ValuePropertyDouble))
                return false;
            double otherMin = 0;
            double value = (master as ValuePropertyDouble).Value;
            double minValue = (master as ValuePropertyDouble).MinRange;
            double maxValue = (master as ValuePropertyDouble).MaxRange;
            for (int i = 0; i < sender.PropertyLocking.LockedProperties.Length; i++)
            {
                ValuePropertyBase other = sender.PropertyLocking.LockedProperties[i];
                if (other is ExtendedParameterValueProperty otherExtended)
                    other = otherExtended.ValueProperty;
                if (other == null || other == master || master.GetType() != other.GetType() ||
                    other.GetType() != typeof(ValuePropertyDouble))
                    continue;
                otherMin = (other as ValuePropertyDouble).MinRange;
                double otherMax = (other as ValuePropertyDouble).MaxRange;
                // Example: partner range 0..50 and ratio 2 give lowLimit 0.2 and highLimit
                // 50*2+0*(1-2) = 100. A master value of 120 is clamped to 100.
                double lowLimit = otherMin + 0.1 * lockRatio;
                if (lowLimit > minValue)
                    minValue = lowLimit;
                double highLimit = otherMax * lockRatio + otherMin * (1 - lockRatio);
                if (highLimit < maxValue)
                    maxValue = highLimit;
            }
            // otherMin here is the last partner's minimum, or 0 when no partner qualified.
            minValue = Math.Max(minValue, otherMin + 0.1);
            if (value < minValue)
            {
                value = minValue;
                changed = true;
            }
            else if (value > maxValue)
            {
                value = maxValue;
                changed = true;
            }
            masterValue = value;
            return changed;
        }

        private void OnMotionParameterChanged(ValuePropertyBase sender, int id, bool commit)
        {
            string parameterID = null;
            TitlerValue value = MotionPropertyHelper.GetMotionParameterChanged(sender, ref parameterID);
            if (value == null)
                return;
            SetMotionParameter(parameterID, value, id, commit, false);
        }

        /// <summary>
        /// Sends a single parameter value at the normalized aligned position. The command uses the
        /// first parameter ID mapped to the string ID.
        /// </summary>
        private void SetMotionParameter(string ID, TitlerValue value, int IMGObjectID, bool commit, bool isSubCom = false)
        {
            var cmd = CreateTitleCommand<ISetObjectMotionParametersCommand>();
            if (cmd == null)
                return;
            if (!_Bag2FX.Contains(ID))
                return;
            var ids = _Bag2FX[ID];
            if (ids == null || ids.Count == 0)
                return;
            cmd.ParameterID = (TitlerMotion3DParameterID)ids[0];
            cmd.Time = (double)(new MTime(_position).Align(FrameLength) / (MTime)_duration);
            cmd.TValue = value;
            cmd.IMGObjectID = IMGObjectID;
            cmd.Simulate = !commit;
            cmd.IsSubCommand = isSubCom;
            if (commit)
                CommandSequence.Execute(cmd);
            else
                CommandSequence.ExecuteAsync(cmd, null, null);
        }

        /// <summary>
        /// Pushes the selected element indices of the text layer to the titler. The command is
        /// skipped while the model is inactive.
        /// </summary>
        private void UpdateSelectIndex()
        {
            if (!_isActive)
                return;
            var cmd = CreateTitleCommand<IMotion3DIndexSelectCommand>();
            if (cmd == null)
                return;
            cmd.IMGObjectID = _layerID;
            cmd.Index = SelectIndexs.ToArray();
            CommandSequence.Execute(cmd);
        }

        private void UpdateSelectType()
        {
            if (!_isActive)
                return;
            var cmd = CreateTitleCommand<IMotion3DIndexSelectTypeCommand>();
            if (cmd == null)
                return;
            cmd.IMGObjectID = _layerID;
            cmd.SelectType = MotionSelectType;
            CommandSequence.Execute(cmd);
        }

        private void InitDivisions()
        {
            AddDivisionItem(Motion3DSelectType.Clip);
            AddDivisionItem(Motion3DSelectType.Line);
            AddDivisionItem(Motion3DSelectType.Word);
            AddDivisionItem(Motion3DSelectType.Character);
        }

        private void AddDivisionItem(Motion3DSelectType type)
        {
            DivisionItem item = new DivisionItem();
            item.Type = type;
            item.PropertyChanged += Item_PropertyChanged;
            _divisions.Add(item);
        }

        /// <summary>
        /// Returns right after removing the item, so the enumeration never continues over the
        /// changed collection.
        /// </summary>
        private void RemoveDivisionItem(Motion3DSelectType type)
        {
            foreach (DivisionItem item in _divisions)
            {
                if (item.Type == type)
                {
                    _divisions.Remove(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Only IsFlat changes are sent, as a flat command for that division's select type.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFlat")
            {
                DivisionItem item = sender as DivisionItem;
                if (item == null)
                    return;
                var cmd = CreateTitleCommand<ITitlerSetFlatCommand>();
                if (cmd == null)
                    return;
                cmd.IMGObjectID = _motionId;
                cmd.Type = item.Type;
                cmd.IsFlat = item.IsFlat;
                CommandSequence.Execute(cmd);
            }
        }

        private ValuePropertyBase FindValueProperty(int parameterId)
        {
            foreach (ValuePropertyBase vp in _BagProps)
            {
                int[] ids = GetPropertyIDs(vp);
                if (ids != null && ids.Contains(parameterId))
                    return vp;
            }
            return null;
        }

        /// <summary>
        /// A division shows a keyframe marker when any parameter of any motion property of its type
        /// has keyframes enabled. Its flat state is read back from the titler.
        /// </summary>
        private void RefreshDivision(Motion3DSelectType type, int layerId)
        {
            if (!_isActive)
                return;
            if (Adapter == null || Adapter.Titler == null)
                return;
            if (_iOPs == null || !_iOPs.ContainsKey(type))
                return;
            DivisionItem division = Divisions.FirstOrDefault(item => item.Type == type);
            if (division == null)
                return;
            int count = _iOPs[type].Count;
            bool hasKeyframe = false;
            for (int i = 0; i < count; i++)
            {
                foreach (IParameter par in _iOPs[type][i].Parameters)
                {
                    if (par.KeyframesEnabled)
                    {
                        hasKeyframe = true;
                        break;
                    }
                }
                if (hasKeyframe)
                    break;
            }
            division.HasKeyframe = hasKeyframe;
            division.IsFlat = Adapter.Titler.GetIsFlat(layerId, type);
        }

        /// <summary>
        /// Without a text layer or text, only the Clip division is kept and the select type falls
        /// back to Clip. With text, the Line, Word and Character items are restored. The count
        /// checks assume the list is either full (4) or Clip only (1).
        /// </summary>
        private void RefreshDivisions()
        {
            if (!_isActive)
                return;
            if (Adapter == null || Adapter.Titler == null)
                return;
            int layerID = SequenceHelper.GetSelectTextLayer(Adapter);
            if (layerID == -1 || Text == null)
            {
                if (Divisions.Count == 4)
                {
                    RemoveDivisionItem(Motion3DSelectType.Line);
                    RemoveDivisionItem(Motion3DSelectType.Word);
                    RemoveDivisionItem(Motion3DSelectType.Character);
                }
                MotionSelectType = Motion3DSelectType.Clip;
                return;
            }
            if (Divisions.Count == 1)
            {
                AddDivisionItem(Motion3DSelectType.Line);
                AddDivisionItem(Motion3DSelectType.Word);
                AddDivisionItem(Motion3DSelectType.Character);
            }
            RefreshDivision(Motion3DSelectType.Clip, layerID);
            RefreshDivision(Motion3DSelectType.Line, layerID);
            RefreshDivision(Motion3DSelectType.Word, layerID);
            RefreshDivision(Motion3DSelectType.Character, layerID);
        }

        /// <summary>
        /// Flat index across _iOPs in key order. Example: Clip has 1 property, Line has 3, the type
        /// is Line and the last selected index is 2, giving 1+2 = 3. Without a match, the total
        /// count is returned.
        /// </summary>
        private uint GetCurIndex()
        {
            uint index = 0;
            if (_iOPs == null || SelectIndexs == null || SelectIndexs.Count == 0)
                return index;
            foreach (Motion3DSelectType type in _iOPs.Keys)
            {
                List<IOperatorProperty> props = _iOPs[type];
                foreach (IOperatorProperty prop in props)
                {
                    if (type == MotionSelectType && props.IndexOf(prop) == SelectIndexs[SelectIndexs.Count - 1])
                        return index;
                    index++;
                }
            }
            return index;
        }

        /// <summary>
        /// Provides the other motion properties of the layer as background keyframe layers for the
        /// timeline, skipping the current one by priority. All of them share the first parameter ID
        /// of the requested property.
        /// </summary>
        public Braveren.RenroTia.Api.TimelineMediaEditorKeyframeParameter[] GetKeyframes(object P)
        {
            var ext = P as ExtendedParameterValueProperty;
            List<TimelineMediaEditorKeyframeParameter> ret = new List<TimelineMediaEditorKeyframeParameter>();
            if (ext == null || _iOPs == null)
                return ret.ToArray();
            var ids = GetPropertyIDs(ext.ValueProperty);
            if (ids == null || ids.Length == 0)
                return ret.ToArray();
            uint index = 0;
            foreach (Motion3DSelectType st in _iOPs.Keys)
                foreach (IOperatorProperty it in _iOPs[st])
                {
                    if (index == _priority)
                    {
                        index++;
                        continue;
                    }

                    it.Duration = (MTime)Duration;
                    ret.Add(new TimelineMediaEditorKeyframeParameter() {
                        IEP = it,RecIn = (MTime)RecIn,Priority = index,PID = ids[0],KeyframeControlType = KeyframeControlType.Layer, KeyframeToolTip = GetEmptyKeyframeTooltip(st)
                    });
                    index++;
                }

            return ret.ToArray();
        }
        private string GetEmptyKeyframeTooltip(Motion3DSelectType type)
        {
            switch (type)
            {
                case Motion3DSelectType.Clip:
                    return Application.Current.FindResource("MotionKeyframe.ToolTip.Layer") as string;
                case Motion3DSelectType.Word:
                    return Application.Current.FindResource("MotionKeyframe.ToolTip.Word") as string;
                case Motion3DSelectType.Character:
                    return Application.Current.FindResource("MotionKeyframe.ToolTip.Letter") as string;
                case Motion3DSelectType.Line:
                    return Application.Current.FindResource("MotionKeyframe.ToolTip.Line") as string;
                default:
                    return string.Empty;
            }
        }
        public object GetSelectProperties()
        {
            return SelectedPropertys;
        }
        /// <summary>
        /// Forwards to the handler set through SyncDisplayKeyframeEvent, if any.
        /// </summary>
        public void SyncDisplayKeyframe(double shift, object p, double lockTime)
        {
            if (_syncDisplayKeyframeEventHandler != null)
                _syncDisplayKeyframeEventHandler(shift, p, lockTime);
        }

        private Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineKeyframeButton GetBtFromTimelinePanel(
            TimelinePanel tp, int index)
        {
            if (tp == null || tp.Children.Count <= index)
                return null;
            var item = tp.Children[index] as TimelineItem;
            if (item != null)
                return item.Content as Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineKeyframeButton;
            return null;
        }

        /// <summary>
        /// Computes the shift range for dragging the selected keyframes. Each one must stay a frame
        /// away from unselected neighbours and before Duration minus one frame. The first keyframe
        /// cannot move left, and a keyframe at time 0 blocks any move to the right.
        /// </summary>
        public object GetDragParameter(double startTime, double time, double visibleStartTime, object timelinePanel)
        {
            var ret = new DragKeyframeParameter()
            {
                DragTime = startTime,SelectFromTime = time,SelectToTime = time,DragVisibleStartTime = visibleStartTime
            };
            // With no selection, both bounds are NaN.
            if (SelectKeyframeControls == null || SelectKeyframeControls.Count == 0)
            {
                ret.MinDragTime = double.NaN;
                ret.MaxDragTime = double.NaN;
                return ret;
            }

            double minDragTime = double.MinValue;
            double maxDragTime = double.MaxValue;
            bool selcted = false;
            foreach (TimelineKeyframeControl control in SelectKeyframeControls)
            {
                ExtendedParameterValueProperty epv = control.DataContext as ExtendedParameterValueProperty;
                if (epv == null)
                    continue;
                for (int i = 0; i < control.TimelinePanel.Children.Count; i++)
                {
                    var internalItem = GetBtFromTimelinePanel(control.TimelinePanel, i);
                    if (internalItem == null || !internalItem.IsSelected)
                        continue;
                    if (timelinePanel == control.TimelinePanel)
                    {
                        // The range is returned only when the drag starts on a selected keyframe
                        // in the given panel, at the time under the pointer.
                        if (Math.Abs((double)(epv.Keyframes[i].key.Time + (MTime)RecIn
                                     - (MTime)ret.DragTime - (MTime)ret.DragVisibleStartTime)) <= 0.000001)
                        {
                            selcted = true;
                        }
                    }
                    if(epv.Keyframes[i].key.Time.Equals((MTime)0))
                        maxDragTime = 0;
                    if (i > 0)
                    {
                        var it = GetBtFromTimelinePanel(control.TimelinePanel, i - 1);
                        // Example: selected keyframe at 2.0 with unselected neighbours at 1.0 and
                        // 3.0, frame 0.04. The result is a min of 1.04-2 = -0.96 and a max of
                        // 3-0.04-2 = 0.96.
                        if (it != null && !it.IsSelected)
                            minDragTime = Math.Max(
                                (double)(epv.Keyframes[i - 1].key.Time + (MTime)FrameLength -
                                         epv.Keyframes[i].key.Time), minDragTime);
                    }
                    else
                        minDragTime = Math.Max(0, minDragTime);
                    if (i + 1 < control.TimelinePanel.Children.Count)
                    {
                        var it = GetBtFromTimelinePanel(control.TimelinePanel, i + 1);
                        if (it != null && !it.IsSelected)
                            maxDragTime = Math.Min(
                                (double)(epv.Keyframes[i + 1].key.Time - (MTime)FrameLength -
                                         epv.Keyframes[i].key.Time), maxDragTime);
                    }
                    else
                    {
                        maxDragTime = Math.Min(
                            (double) ((MTime) Duration - epv.Keyframes[i].key.Time - (MTime) FrameLength),
                            maxDragTime);
                    }
                }
            }

            if (selcted)
            {
                ret.MinDragTime = minDragTime;
                ret.MaxDragTime = maxDragTime;
            }
            return ret;
        }
        public void Thumb_DragDelta(object panel, double dtime, Point pt, ref double time)
        {

        }
        /// <summary>
        /// Same lookup as GetBtFromTimelinePanel: it returns the keyframe button at the child
        /// index, or null.
        /// </summary>
        private TimelineKeyframeButton GetBtnFromTimelinePanel(TimelinePanel tp, int index)
        {
            if (tp == null || tp.Children.Count <= index)
                return null;
            var item = tp.Children[index] as TimelineItem;
            if (item != null)
                return item.Content as TimelineKeyframeButton;
            return null;
        }

        /// <summary>
        /// Unselects keyframes in every selected property, ends paste stage, deselects the buttons
        /// and redraws only the controls that changed. Then it empties the control and time lists;
        /// SelectedPropertys is kept.
        /// </summary>
        public void ClearKeyframeSelect()
        {
            if (SelectKeyframeControls == null)
                return;
            foreach (TimelineKeyframeControl control in SelectKeyframeControls)
            {
                ExtendedParameterValueProperty epv = control.DataContext as ExtendedParameterValueProperty;
                if (epv != null)
                {
                    epv.UnSelectAll();
                    epv.IsPasteStage = false;
                    bool changed = false;
                    for (int i = 0; i < control.TimelinePanel.Children.Count; i++)
                    {
                        var internalItem = GetBtnFromTimelinePanel(control.TimelinePanel, i);
                        if (internalItem != null && internalItem.IsSelected)
                        {
                            changed = true;
                            internalItem.IsSelected = false;
                        }
                    }

                    if (changed)
                        control.InvalidateVisual();
                }
            }
            SelectKeyframeControls.Clear();
            SelectKeyframes.Clear();
        }

        public void SetNeedSelectChangedKeyframe(AppFramework.ValuePropertyBase sender)
        {
            LastChangedPosition = Position;
            LastChangedValueProperty = sender;
            NeedSelectChangedKeyframe = true;
        }

        /// <summary>
        /// Receives the range in clip time and stores it with RecIn added. Any pending shift is
        /// reset.
        /// </summary>
        public void SetSelectKeyframeTime(double groupStart, double groupEnd, bool isGroupRangeDisplay)
        {
            _SelectGroupShift = 0;
            _SelectGroupFromTime = groupStart + RecIn;
            _SelectGroupEndTime  = groupEnd + RecIn;
            _isGroupRangeDisplay = isGroupRangeDisplay;
            OnPropertyChanged("SelectGroupFromTime");
            OnPropertyChanged("SelectGroupEndTime");
            OnPropertyChanged("SelectGroupDuration");
            OnPropertyChanged("IsGroupRangeDisplay");
        }
        public bool IsKeyFrameLocked()
        {
            return false;
        }

        public uint Priority => _priority;
        public double RecIn
        {
            get => _recIn;
            set => _recIn = value;
        }
        /// <summary>
        /// Reassigning Position snaps it to the new frame grid and reloads bag values when that
        /// moves it.
        /// </summary>
        public double FrameLength
        {
            get => _frameLength;
            set
            {
                if (_frameLength != value)
                {
                    _frameLength = value;
                    OnPropertyChanged("FrameLength");
                    Position = Position;
                }
            }
        }
        public double VisibleStartTime
        {
            get => _visibleStartTime;
            set
            {
                if (_visibleStartTime != value)
                {
                    _visibleStartTime = value;
                    OnPropertyChanged("VisibleStartTime");
                }
            }
        }
        public double VisibleTimespan
        {
            get => _visibleTimespan;
            set
            {
                if (_visibleTimespan != value)
                {
                    _visibleTimespan = value;
                    OnPropertyChanged("VisibleTimespan");
                }
            }
        }

        /// <summary>
        /// Builds a keyframe manipulator from the current motion property and mappings, then uses
        /// the motion property's duration as the limit.
        /// </summary>
        public void GetDragRange(object item, double frameLength, out double min, out double max)
        {
            KeyframeMunipulatorBase munipulator = new KeyframeMunipulatorBase(_iEP,_Bag2FX,_BagProps);
            GetDragRange(item, frameLength, (double)_iEP.Duration, munipulator,out min, out max);
        }

        /// <summary>
        /// IOperatorPropertyData members read by OperatorPropertyBagHelper. Group usage is always
        /// empty with no action.
        /// </summary>
        public List<ValuePropertyBase> BagProp => _BagProps;
        public MultiMap<string, int> Bag2FX => _Bag2FX;
        public Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag> SubBags => _SubBags;
        public List<string> GroupUsageList => new List<string>();
        public OperatorPropertyBag.GroupUsageActions GroupUsageAction =>
            OperatorPropertyBag.GroupUsageActions.None;
        public IConditionEnvironment Environment => new ConditionEnvironment();
        public void IParameterToSubProp(IParameter par, ValuePropertyBag parent)
        {
        }

        public void OnPropertySetted(object sender, PropertySettedArgs e)
        {
        }
        /// <summary>
        /// Compared by reference, so assigning a new list with the same contents still sends the
        /// select command.
        /// </summary>
        public List<int> SelectIndexs
        {
            get => _selectIndexs;
            set
            {
                if (_selectIndexs != value)
                {
                    _selectIndexs = value;
                    OnPropertyChanged("SelectIndexs");
                    UpdateSelectIndex();
                }
            }
        }

        /// <summary>
        /// Every real change sends the select-type command. That includes the fallback to Clip made
        /// by RefreshDivisions.
        /// </summary>
        public Motion3DSelectType MotionSelectType
        {
            get => _motionSelectType;
            set
            {
                if (_motionSelectType != value)
                {
                    _motionSelectType = value;
                    OnPropertyChanged("MotionSelectType");
                    UpdateSelectType();
                }
            }
        }
        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged("Text");
                }
            }
        }
        public ValuePropertyBag MotionBag => _motionBag;
        /// <summary>
        /// Snaps the value to the frame grid and, when it changes, reloads bag values at the new
        /// time. Calls made while the setter is already running are ignored.
        /// </summary>
        public double Position
        {
            get => _position;
            set
            {
                if(_isSetPosition)
                    return;
                _isSetPosition = true;
                MTime newPosition = new MTime(value).Align(FrameLength);
                if(_position != (double)newPosition)
                {
                    _position = (double) newPosition;
                    OnPropertyChanged("Position");
                    ResetBagValue();
                }

                _isSetPosition = false;
            }
        }
        /// <summary>
        /// Also raises VisibleTimespan, although that property's field is not changed here.
        /// </summary>
        public double Duration
        {
            get => _duration;
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged("Duration");
                    OnPropertyChanged("VisibleTimespan");
                }
            }
        }
        /// <summary>
        /// Setting true immediately re-reads the selection and reloads the bag. Setting false makes
        /// the refresh and command paths return early.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                if (_isActive)
                {
                    RefreshTextAndSelectTypeAndIndex();
                    RefreshBag();
                }
            }
        }
        public ObservableCollection<DivisionItem> Divisions => _divisions;
        public bool CanGroup
        {
            get => _canGroup;
            set
            {
                if (_canGroup != value)
                {
                    _canGroup = value;
                    OnPropertyChanged("CanGroup");
                }
            }
        }
        public bool CanUngroup
        {
            get => _canUngroup;
            set
            {
                if (_canUngroup != value)
                {
                    _canUngroup = value;
                    OnPropertyChanged("CanUngroup");
                }
            }
        }

        /// <summary>
        /// Both range edges include the shift, so SelectGroupDuration is unaffected by it.
        /// </summary>
        public double SelectGroupFromTime =>  _SelectGroupFromTime + _SelectGroupShift;
        public double SelectGroupEndTime => _SelectGroupEndTime + _SelectGroupShift;
        /// <summary>
        /// Only SelectGroupFromTime is notified, although the end edge moves by the same shift.
        /// </summary>
        public double SelectGroupShift
        {
            get => _SelectGroupShift;
            set
            {
                if (_SelectGroupShift != value)
                {
                    _SelectGroupShift = value;
                    OnPropertyChanged("SelectGroupFromTime");
                }
            }
        }
        public double SelectGroupDuration => SelectGroupEndTime-SelectGroupFromTime;
        /// <summary>
        /// The range is shown only when display was requested and the range is longer than zero.
        /// </summary>
        public bool IsGroupRangeDisplay => SelectGroupDuration > 0 && _isGroupRangeDisplay;

        public AppFramework.ValuePropertyBase LastChangedValueProperty
        {
            get => _lastChangedValueProperty;
            set
            {
                if (value != _lastChangedValueProperty)
                {
                    _lastChangedValueProperty = value;
                }
            }
        }

        public double LastChangedPosition
        {
            get => _lastChangedPosition;
            set
            {
                if (value != _lastChangedPosition)
                {
                    _lastChangedPosition = value;
                }
            }
        }
        public bool NeedSelectChangedKeyframe
        {
            get => _needSelectChangedKeyframe;
            set
            {
                if (value != _needSelectChangedKeyframe)
                {
                    _needSelectChangedKeyframe = value;
                }
            }
        }
        /// <summary>
        /// Write-only, because the model only calls the controls provider and never hands it back
        /// out.
        /// </summary>
        public GetTimelineKeyframeControlsHandler GetTimelineKeyframeControls
        {
            set => _getTimelineKeyframeControls = value;
        }

        public SyncDisplayKeyframeEventHandler SyncDisplayKeyframeEvent
        {
            set => _syncDisplayKeyframeEventHandler = value;
        }
    }
}
