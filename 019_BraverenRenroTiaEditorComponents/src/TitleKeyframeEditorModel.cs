/*
 * Edits the keyframes of one title operator's parameters. RefreshPropertyBag builds a property bag
 * from the operator's editor description and reloads its values whenever the frame-aligned
 * Position changes. OnBagChanged receives user commands raised by the bag, such as value edits,
 * toggle, delete, copy, paste, drag and group. It turns them into OperatorInterpolationAction
 * arrays that leave through the ParametersChanged delegate. Keyframe selection is shared state set
 * from outside (SelectKeyframeControls, SelectKeyframes, SelectedPropertys) and is read back from
 * the IsSelected flags of the timeline buttons. Most commands also ask a paired model through the
 * GetAnother... delegates and append its actions after this model's own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using DragRange = Braveren.RenroTia.EditorComponents.Util.DragRange;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// One object serves as the property-data source, keyframe content model and keyframe control
    /// model for the same operator. The public "Cur" and "Select" methods have signatures that
    /// match the GetAnother... delegate types, so two instances can be cross-wired to act as each
    /// other's paired model.
    /// </summary>
    public class TitleKeyframeEditorModel : IOperatorPropertyData, IMediaEditorKeyframeContentModel, INotifyPropertyChanged, IMediaEditorKeyframeControlModel, IMediaEditorKeyframeMunipulatorContorl, ITitleKeyframeEditorModel, IMediaEditorKeyframeGroupContentModel
    {
        /// <summary>
        /// Outputs NaN to mean "no usable range". A fresh KeyframeMunipulatorBase over the current
        /// operator and bag maps supplies item's own shift range, which is then intersected with
        /// the paired model's range. For example, an own range of [-0.4, 1.2] and a paired range of
        /// [-0.2, 2.0] give [-0.2, 1.2].
        /// </summary>
        public void GetDragRange(object item, double frameLength, out double min, out double max)
        {
            KeyframeMunipulatorBase munipulator = new KeyframeMunipulatorBase(this._iEP, this._Bag2FX, this._BagProps);
            min = double.NaN;
            max = double.NaN;

            if (munipulator == null)
            {
                return;
            }

            ExtendedParameterValueProperty ext = item as ExtendedParameterValueProperty;
            if (ext != null)
            {
                // The item's Duration is refreshed from the operator property before the range
                // query, so the query sees the operator's current length.
                ext.Duration = this._iEP.Duration;
                DragRange range = munipulator.GetDragRange(ext, frameLength);
                // If either bound is NaN, both outputs stay NaN and the paired model is not
                // consulted, so a half-valid range is never returned.
                if (double.IsNaN(range.MaxShiftTime) || double.IsNaN(range.MinShiftTime))
                {
                    return;
                }

                min = range.MinShiftTime;
                max = range.MaxShiftTime;
            }

            if (this.GetAnotherSelectPropertyDragRange != null)
            {
                double tempMin;
                double tempMax;
                this.GetAnotherSelectPropertyDragRange(frameLength, out tempMin, out tempMax);
                // A NaN from the paired model returns at once, so the outputs keep whatever this
                // model's own item produced.
                if (double.IsNaN(tempMin) || double.IsNaN(tempMax))
                {
                    return;
                }

                // Math.Max and Math.Min propagate NaN. If item was not an
                // ExtendedParameterValueProperty, min and max are still NaN here, and the result
                // stays NaN even when the paired range is valid.
                min = Math.Max(tempMin, min);
                max = Math.Min(tempMax, max);
            }
        }

        /// <summary>
        /// Intersects the selected-item drag ranges of every selected keyframe control. The NaN
        /// seeds make the first valid range be taken whole. For example, ranges [-0.2, 0.8] and
        /// [-0.5, 0.4] give [-0.2, 0.4]. Controls whose range has a NaN bound are skipped, and both
        /// outputs stay NaN when no control yields a valid range. SelectKeyframeControls must be
        /// non-null here.
        /// </summary>
        public void GetSelectPropertyDragRange(double frameLength, out double min, out double max)
        {
            KeyframeMunipulatorBase munipulator = new KeyframeMunipulatorBase(this._iEP, this._Bag2FX, this._BagProps);
            min = double.NaN;
            max = double.NaN;
            foreach (TimelineKeyframeControl control in this.SelectKeyframeControls)
            {
                ExtendedParameterValueProperty ext = control.DataContext as ExtendedParameterValueProperty;
                if (ext != null)
                {
                    ext.Duration = this._iEP.Duration;
                    DragRange range = munipulator.GetSelectedItemDragRange(ext, frameLength);
                    if (!double.IsNaN(range.MinShiftTime) && !double.IsNaN(range.MaxShiftTime))
                    {
                        // This seed check is needed because Math.Max(x, NaN) would return NaN and
                        // erase the first real bound.
                        if (double.IsNaN(min))
                        {
                            min = range.MinShiftTime;
                        }
                        else
                        {
                            min = Math.Max(range.MinShiftTime, min);
                        }

                        if (double.IsNaN(max))
                        {
                            max = range.MaxShiftTime;
                        }
                        else
                        {
                            max = Math.Min(range.MaxShiftTime, max);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty array for any argument.
        /// </summary>
        public TimelineMediaEditorKeyframeParameter[] GetKeyframes(object P)
        {
            List<TimelineMediaEditorKeyframeParameter> pList = new List<TimelineMediaEditorKeyframeParameter>();
            return pList.ToArray();
        }

        public object GetSelectProperties()
        {
            // Returns the live SelectedPropertys list itself, so callers that change the result
            // change this model's selection.
            return this.SelectedPropertys;
        }

        public object GetSelectPropertiesIncludeAnotherModel()
        {
            // Puts the paired model's selection first and this model's second. The paired delegate
            // must return a List<ExtendedParameterValueProperty>; any other result becomes null
            // through the as-cast, and AddRange then throws.
            List<ExtendedParameterValueProperty> list = new List<ExtendedParameterValueProperty>();
            if (this.GetAnotherSelectProperties != null)
            {
                list.AddRange(this.GetAnotherSelectProperties() as List<ExtendedParameterValueProperty>);
            }

            list.AddRange(this.SelectedPropertys);

            return list;
        }

        public void SyncDisplayKeyframe(double shift, object p, double lockTime)
        {
            // Updates this model's display first, then the paired model's.
            this.OnlySyncDisplayKeyframe(shift, p, lockTime);

            if (this.SyncAnotherDisplayKeyframe != null)
            {
                this.SyncAnotherDisplayKeyframe(shift, p, lockTime);
            }
        }

        /// <summary>
        /// Runs only this model's handler. It lets one side be updated without going through
        /// SyncAnotherDisplayKeyframe, and does nothing when no handler was set through
        /// SyncDisplayKeyframeEvent.
        /// </summary>
        public void OnlySyncDisplayKeyframe(double shift, object p, double lockTime)
        {
            if (this._syncDisplayKeyframeEventHandler != null)
            {
                this._syncDisplayKeyframeEventHandler(shift, p, lockTime);
            }
        }

        /// <summary>
        /// Returns null when the panel is null, when the index is past the last child, or when the
        /// child is not a TimelineItem whose Content is a TimelineKeyframeButton. The index is
        /// assumed to be non-negative.
        /// </summary>
        private TimelineKeyframeButton GetBtnFromTimelinePanel(TimelinePanel tp, int index)
        {
            if (tp == null || tp.Children.Count <= index)
            {
                return null;
            }

            TimelineItem item = tp.Children[index] as TimelineItem;
            if (item != null)
            {
                return item.Content as TimelineKeyframeButton;
            }

            return null;
        }

        /// <summary>
        /// Builds the drag descriptor for a drag that starts at startTime, relative to
        /// visibleStartTime. The allowed shift is the intersection of the limits of every selected
        /// button on every selected control. The limits are written only when one selected keyframe
        /// on the grabbed panel lines up with the drag start. Otherwise MinDragTime and MaxDragTime
        /// keep the defaults of DragKeyframeParameter.
        /// </summary>
        public object GetDragParameter(double startTime, double time, double visibleStartTime, object timelinePanel)
        {
            DragKeyframeParameter parameter = new DragKeyframeParameter();
            parameter.DragTime = startTime;
            parameter.SelectFromTime = time;
            parameter.SelectToTime = time;
            parameter.DragVisibleStartTime = visibleStartTime;

            if (this.SelectKeyframeControls == null || this.SelectKeyframeControls.Count == 0)
            {
                // With nothing selected there is nothing to move, so NaN marks the drag as
                // unbounded or invalid for the caller.
                parameter.MinDragTime = double.NaN;
                parameter.MaxDragTime = double.NaN;
                return parameter;
            }

            // Starts from an open range that each selected keyframe narrows. The names hold the
            // lowest and highest shift allowed.
            double maxShiftMinTime = double.MinValue;
            double maxShiftMaxTime = double.MaxValue;
            bool isOk = false;

            foreach (TimelineKeyframeControl kc in this.SelectKeyframeControls)
            {
                ExtendedParameterValueProperty exp = kc.DataContext as ExtendedParameterValueProperty;
                if (exp == null)
                {
                    continue;
                }
                // Child index i of the panel is assumed to be the same keyframe as
                // exp.Keyframes[i]. Every neighbour lookup below depends on that ordering.
                for (int i = 0; i < kc.TimelinePanel.Children.Count; i++)
                {
                    TimelineKeyframeButton kb = this.GetBtnFromTimelinePanel(kc.TimelinePanel, i);
                    if (kb != null && kb.IsSelected)
                    {
                        if (timelinePanel == kc.TimelinePanel)
                        {
                            // Finds the grabbed keyframe. Panel time is key time plus RecIn, and
                            // the drag start plus the visible start is also panel time. For
                            // example, key time 2.0, RecIn 10, startTime 0.5 and visibleStartTime
                            // 11.5 give 12.0 - 12.0 = 0, which is a match.
                            if (Math.Abs(exp.Keyframes[i].key.Time + this.RecIn - parameter.DragTime - parameter.DragVisibleStartTime) <= 0.000001)
                            {
                                isOk = true;
                            }
                        }

                        // A selected keyframe at time 0 caps the upper shift at 0. If it is also
                        // index 0, the lower bound is at least 0 as well, so the selection cannot
                        // move at all.
                        if (exp.Keyframes[i].key.Time == 0)
                        {
                            maxShiftMaxTime = 0;
                        }

                        // Only an unselected neighbour limits the range, because selected
                        // neighbours move by the same shift.
                        if (i > 0)
                        {
                            TimelineKeyframeButton preKb = this.GetBtnFromTimelinePanel(kc.TimelinePanel, i - 1);
                            if (preKb != null && !preKb.IsSelected)
                            {
                                // The keyframe may move left until it is one frame after its
                                // unselected predecessor. For example, a predecessor at 1.0, this
                                // keyframe at 1.5 and FrameLength 0.04 give a lowest shift of 1.04
                                // - 1.5 = -0.46.
                                maxShiftMinTime = Math.Max(exp.Keyframes[i - 1].key.Time + this.FrameLength - exp.Keyframes[i].key.Time, maxShiftMinTime);
                            }
                        }
                        else
                        {
                            // The first keyframe can never move earlier: its lowest shift is
                            // raised to at least 0.
                            maxShiftMinTime = Math.Max(0, maxShiftMinTime);
                        }

                        if (i + 1 < kc.TimelinePanel.Children.Count)
                        {
                            TimelineKeyframeButton nextKb = this.GetBtnFromTimelinePanel(kc.TimelinePanel, i + 1);
                            if (nextKb != null && !nextKb.IsSelected)
                            {
                                // The keyframe may move right until it is one frame before its
                                // unselected successor. For example, a successor at 2.0, this
                                // keyframe at 1.5 and FrameLength 0.04 give 0.46.
                                maxShiftMaxTime = Math.Min(exp.Keyframes[i + 1].key.Time - this.FrameLength - exp.Keyframes[i].key.Time, maxShiftMaxTime);
                            }
                        }
                        else
                        {
                            // The last keyframe may move up to Duration. For example, Duration 5
                            // and a key time of 4.2 give a highest shift of 0.8.
                            maxShiftMaxTime = Math.Min(this.Duration - exp.Keyframes[i].key.Time, maxShiftMaxTime);
                        }
                    }
                }
            }

            // Without a matching grabbed keyframe the computed limits are discarded. This keeps
            // limits from a selection that does not contain the drag start point out of the
            // result.
            if (isOk)
            {
                parameter.MinDragTime = maxShiftMinTime;
                parameter.MaxDragTime = maxShiftMaxTime;
            }

            return parameter;
        }

        /// <summary>
        /// Present for the interface only; dragging is handled through the bag's drag events in
        /// OnBagChanged.
        /// </summary>
        public void Thumb_DragDelta(object panel, double dtime, Point pt, ref double time)
        {
        }

        /// <summary>
        /// Clears the bag-side selection and the paste stage of each selected property. It turns
        /// off its selected buttons, redraws only the controls whose buttons actually changed,
        /// empties both selection lists and raises "RefreshKeyframeStatus". SelectedPropertys is
        /// left as it is.
        /// </summary>
        public void ClearKeyframeSelect()
        {
            if (this.SelectKeyframeControls == null)
            {
                return;
            }

            foreach (TimelineKeyframeControl control in this.SelectKeyframeControls)
            {
                ExtendedParameterValueProperty item = control.DataContext as ExtendedParameterValueProperty;
                if (item != null)
                {
                    item.UnSelectAll();
                    item.IsPasteStage = false;
                    bool isChanged = false;
                    // Button state lives on the timeline controls, apart from the property's own
                    // selection, so it has to be reset here separately.
                    for (int i = 0; i < control.TimelinePanel.Children.Count; i++)
                    {
                        TimelineKeyframeButton kf = this.GetBtnFromTimelinePanel(control.TimelinePanel, i);
                        if (kf != null && kf.IsSelected)
                        {
                            isChanged = true;
                            kf.IsSelected = false;
                        }
                    }
                    if (isChanged)
                    {
                        control.InvalidateVisual();
                    }
                }
            }

            // Done after the loop because the loop enumerates this same list.
            this.SelectKeyframeControls.Clear();
            this.SelectKeyframes.Clear();
            this.OnPropertyChanged("RefreshKeyframeStatus");
        }

        public void ClearAnotherKeyframeSelect()
        {
            // Does no clearing itself. It only raises a PropertyChanged notification with this
            // name, and whoever listens is left to clear the paired side.
            this.OnPropertyChanged("ClearAnotherKeyframeSelect");
        }

        public ValuePropertyBag GetAnotherRootBag()
        {
            // Returns null when no paired bag source is set.
            if (this.GetAnotherPropertyBag != null)
            {
                return this.GetAnotherPropertyBag();
            }

            return null;
        }

        /// <summary>
        /// Together with LastChangedPosition and NeedSelectChangedKeyframe, records which property
        /// changed and at which playhead time after a value edit or toggle. This class only writes
        /// these three values and exposes them for readers.
        /// </summary>
        private ValuePropertyBase _lastChangedValueProperty = null;
        public ValuePropertyBase LastChangedValueProperty
        {
            set
            {
                if (value != this._lastChangedValueProperty)
                {
                    this._lastChangedValueProperty = value;
                }
            }
            get
            {
                return this._lastChangedValueProperty;
            }
        }

        /// <summary>
        /// Stays -1 until SetNeedSelectChangedKeyframe first stores the playhead Position.
        /// </summary>
        private double _lastChangedPosition = -1;
        public double LastChangedPosition
        {
            set
            {
                if (value != this._lastChangedPosition)
                {
                    this._lastChangedPosition = value;
                }
            }
            get
            {
                return this._lastChangedPosition;
            }
        }

        /// <summary>
        /// Set true after each value edit or keyframe toggle. Nothing in this class sets it back to
        /// false.
        /// </summary>
        private bool _needSelectChangedKeyframe = false;
        public bool NeedSelectChangedKeyframe
        {
            set
            {
                if (value != this._needSelectChangedKeyframe)
                {
                    this._needSelectChangedKeyframe = value;
                }
            }
            get
            {
                return this._needSelectChangedKeyframe;
            }
        }

        public void SetNeedSelectChangedKeyframe(ValuePropertyBase sender)
        {
            // The position and sender are stored before the flag is raised, so a reader that sees
            // the flag finds both values already in place.
            this.LastChangedPosition = this.Position;
            this.LastChangedValueProperty = sender;
            this.NeedSelectChangedKeyframe = true;
        }

        public bool IsKeyFrameLocked()
        {
            // Keyframes of this model are never reported as locked.
            return false;
        }

        public void OnPropertySetted(object sender, PropertySettedArgs e)
        {
        }

        public void IParameterToSubProp(IParameter par, ValuePropertyBag parent)
        {
        }

        /// <summary>
        /// Exposes the live list. InitialPropertyBag replaces it with a new list, so a reference
        /// taken before a rebuild keeps pointing at the old properties; the same holds for Bag2FX
        /// and SubBags.
        /// </summary>
        public List<ValuePropertyBase> BagProp
        {
            get
            {
                return this._BagProps;
            }
        }

        public MultiMap<string, int> Bag2FX
        {
            get
            {
                return this._Bag2FX;
            }
        }

        public Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag> SubBags
        {
            get
            {
                return this._SubBags;
            }
        }

        public List<string> GroupUsageList
        {
            // Returns a new, empty list on every read.
            get
            {
                return new List<string>();
            }
        }

        public OperatorPropertyBag.GroupUsageActions GroupUsageAction
        {
            get
            {
                return OperatorPropertyBag.GroupUsageActions.None;
            }
        }

        public IConditionEnvironment Environment
        {
            get
            {
                // Each read creates a new ConditionEnvironment, so nothing set on one instance
                // carries over to the next read.
                return new ConditionEnvironment();
            }
        }

        public ISequence Sequence
        {
            get
            {
                return null;
            }
        }

        public void RefreshPropertyBag(IOperatorProperty iop)
        {
            // A null operator property clears _iEP and returns, leaving the bag and maps as they
            // were.
            this._iEP = iop;
            if (this._iEP == null)
            {
                return;
            }

            // The bag is rebuilt only when the operator identity changes. For the same operator,
            // only the values are reloaded.
            if (this._id != this._iEP.ID)
            {
                this.InitialPropertyBag(this._iEP.ID);
            }

            // The model's Duration is written onto the operator property, not read from it.
            _iEP.Duration = this.Duration;
            this.ResetBagValue();
        }

        /// <summary>
        /// Creates a new bag and fresh maps, then walks the top-level elements of the operator's
        /// editor description. OperatorPropertyBagHelper fills the bag, the flat property list,
        /// _Bag2FX (property name to one or more parameter IDs), the reverse map and the per-group
        /// sub-bags. index is passed by ref through every element, so the helpers keep one running
        /// position.
        /// </summary>
        private void InitialPropertyBag(OperatorId id)
        {
            IOperatorManager iom = PublicInterface.Get<IOperatorManager>();
            // Without an operator manager nothing changes, including _id, so the next
            // RefreshPropertyBag tries again.
            if (iom == null)
            {
                return;
            }

            // Stored before the build, so a later RefreshPropertyBag for the same ID skips
            // rebuilding even if IOperatorPropertyHelper was unavailable and the new bag stayed
            // empty.
            this._id = id;
            this._bag = new ValuePropertyBag();

            IOperatorPropertyHelper iph = PublicInterface.Get<IOperatorPropertyHelper>();
            int index = 0;
            int keyIndex = 0;
            if (iph != null)
            {
                // New collections are created rather than cleared, which is why references taken
                // earlier through BagProp, Bag2FX or SubBags keep the old contents.
                this._BagProps = new List<ValuePropertyBase>();
                this._Bag2FX = new MultiMap<string, int>();
                this._FX2Bag = new MultiMap<int, ValuePropertyBag>();
                this._SubBags = new Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag>();
                IOperatorProperty iProperty = iph.GetOperatorByID(id);
                IOperatorEditorDescription iEditorDescription = iom.GetEditorDescription(iProperty.ID);

                // build up the bag and the editor
                IList<IOperatorEditorElement> iElements = iEditorDescription.Elements;
                // When the description has no elements, the bag stays empty and "PropertyBag" is
                // not raised.
                if (iElements != null)
                {
                    // Trigger lists are shared across all groups by ref and are dropped when this
                    // method ends.
                    var triggers = new List<ToolPropertyTrigger>();
                    var triggerToBag = new Dictionary<ToolPropertyTrigger, ValuePropertyBag>();
                    foreach (IOperatorEditorElement iElement in iElements)
                    {
                        IOperatorEditorGroupDescription iGroup = iElement as IOperatorEditorGroupDescription;
                        IOperatorEditorControlDescription iControl = iElement as IOperatorEditorControlDescription;
                        if (iGroup != null)
                        {
                            OperatorPropertyBagHelper.DoInitGroup(iGroup,
                                                                  this._bag,
                                                                  ref index,
                                                                  true,
                                                                  null,
                                                                  0,
                                                                  keyIndex,
                                                                  iProperty,
                                                                  iEditorDescription,
                                                                  null,
                                                                  this,
                                                                  ref this._BagProps,
                                                                  ref this._Bag2FX,
                                                                  ref this._FX2Bag,
                                                                  true,
                                                                  0.0,
                                                                  false,
                                                                  ref this._SubBags,
                                                                  null, ref triggers, ref triggerToBag);
                        }
                        else if (iControl != null)
                        {
                            OperatorPropertyBagHelper.DoInitControl(iControl,
                                                                    this._bag,
                                                                    ref index,
                                                                    true,
                                                                    keyIndex,
                                                                    iProperty,
                                                                    iEditorDescription,
                                                                    null,
                                                                    this,
                                                                    ref this._BagProps,
                                                                    ref this._Bag2FX,
                                                                    ref this._FX2Bag,
                                                                    true,
                                                                    0.0,
                                                                    false);
                        }
                    }
                    // Raised once after all elements are built, so bindings re-read the finished
                    // bag in one step.
                    this.OnPropertyChanged("PropertyBag");
                }
            }
        }

        /// <summary>
        /// Reloads every bag value from the operator at Position. It walks the same editor
        /// description in the same order as InitialPropertyBag. It is skipped while IsDragKeyframe
        /// is set, so bag values stay as they are during a drag.
        /// </summary>
        private void ResetBagValue()
        {
            if (this._iEP == null || this.IsDragKeyframe)
            {
                return;
            }

            IOperatorManager insOM = PublicInterface.Get<IOperatorManager>();
            if (insOM == null)
            {
                return;
            }

            // Unsubscribing during the write-back stops values set by the helpers from coming back
            // through OnBagChanged as user edits, which would emit SetKeyframe actions. Both early
            // returns come before this line, so the handler is never left detached.
            this._bag.ChangeEvent -= OnBagChanged;

            IList<IOperatorEditorElement> iElements = insOM.GetEditorDescription(this._iEP.ID).Elements;
            // index restarts at 0 and is threaded through every element, mirroring the walk that
            // built the bag.
            var index = 0;
            // The helpers fill these flags by ref. This method does not read them after the loop.
            var isRebuildBag = false;
            var isChangedEnable = false;
            var isNeedSetConditionListener = false;
            //是否拖动导致的角色切换
            var isMovekeyframe = false;
            if (iElements != null)
            {
                foreach (IOperatorEditorElement iElement in iElements)
                {
                    IOperatorEditorGroupDescription iGroup = iElement as IOperatorEditorGroupDescription;
                    IOperatorEditorControlDescription iControl = iElement as IOperatorEditorControlDescription;
                    if (iGroup != null)
                    {
                        OperatorPropertyBagHelper.SetGroupValues(iGroup,
                                                                 ref index,
                                                                 this._iEP,
                                                                 this.Position,
                                                                 ref isChangedEnable,
                                                                 this.FrameLength,
                                                                 ref isNeedSetConditionListener,
                                                                 ref isMovekeyframe,
                                                                 this);
                    }
                    else if (iControl != null)
                    {
                        OperatorPropertyBagHelper.SetControlValues(iControl,
                                                                   ref index,
                                                                   this.Position,
                                                                   this._iEP,
                                                                   ref isChangedEnable,
                                                                   this.FrameLength,
                                                                   ref isRebuildBag,
                                                                   ref isNeedSetConditionListener,
                                                                   ref isMovekeyframe,
                                                                   this);
                    }
                }
            }
            // Resubscribing after -= keeps exactly one subscription, however many times values are
            // reloaded.
            this._bag.ChangeEvent += new ValuePropertyBase.ChangeEventHandler(OnBagChanged);
        }

        private ValuePropertyBase FindRoot(ValuePropertyBase vp)
        {
            // Follows Parent links to the top-most property. A null input returns null.
            ValuePropertyBase root = vp;
            while (root != null && root.Parent != null)
            {
                root = root.Parent;
            }

            return root;
        }

        public uint Priority
        {
            get
            {
                return this._priority;
            }

            set
            {
                this._priority = value;
            }
        }

        private double _position = 0;
        public double Position
        {
            get
            {
                return this._position;
            }

            set
            {
                // Re-entrancy guard: a Position set that arrives while an outer set is still
                // running is ignored entirely, including its value.
                if (this._isSetPosition)
                {
                    return;
                }

                this._isSetPosition = true;

                // The value is snapped to the FrameLength grid by MTime.Align. The comparison is
                // made on MTime values, so only a real frame change raises "Position" and reloads
                // the bag.
                MTime newValue = new MTime(value).Align(FrameLength);
                if (new MTime(_position) != newValue)
                {
                    _position = newValue;
                    this.OnPropertyChanged("Position");
                    this.ResetBagValue();
                }

                this._isSetPosition = false;
            }
        }

        /// <summary>
        /// Defaults to 0.04. It has no change notification, and changing it does not re-align the
        /// current Position. It sets the grid for Position, for keyframe time matching and for the
        /// one-frame gap in drag limits.
        /// </summary>
        public double FrameLength
        {
            get
            {
                return _frameLength;
            }

            set
            {
                if (_frameLength != value)
                {
                    _frameLength = value;
                }
            }
        }

        /// <summary>
        /// Defaults to 1 and has no change notification. RefreshPropertyBag writes it onto the
        /// operator, and it limits how far the last keyframe can be dragged.
        /// </summary>
        public double Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                }
            }
        }

        private double _recIn = 0;
        /// <summary>
        /// Offset between operator-local keyframe time and timeline panel time: panel time = key
        /// time + RecIn. Deletes subtract it from a button's StartTime to get back to key time.
        /// </summary>
        public double RecIn
        {
            get
            {
                return this._recIn;
            }
            set
            {
                if (this._recIn != value)
                {
                    this._recIn = value;
                    this.OnPropertyChanged("RecIn");
                }
            }
        }

        private double _visibleStartTime = 0;
        /// <summary>
        /// Used with RecIn to turn a drag start point into operator-local time when the grabbed
        /// keyframe is identified.
        /// </summary>
        public double VisibleStartTime
        {
            get
            {
                return this._visibleStartTime;
            }
            set
            {
                if (this._visibleStartTime != value)
                {
                    this._visibleStartTime = value;
                    this.OnPropertyChanged("VisibleStartTime");
                }
            }
        }

        private double _visibleTimespan;
        /// <summary>
        /// Only stored and announced here.
        /// </summary>
        public double VisibleTimespan
        {
            get
            {
                return this._visibleTimespan;
            }
            set
            {
                if (this._visibleTimespan != value)
                {
                    this._visibleTimespan = value;
                    this.OnPropertyChanged("VisibleTimespan");
                }
            }
        }

        /// <summary>
        /// Keeps the first keyframe from being deleted. With no keyframe at the current position
        /// the answer is false. When the current keyframe is selected, the whole selection is
        /// refused if it contains index 0. For example, selected indexes {2, 0} give false.
        /// Otherwise only the keyframe at the position is checked.
        /// </summary>
        public bool CanDelete(ExtendedParameterValueProperty item)
        {
            if (item.IsCurpositionHasKeyframe())
            {
                if (item.IsCurpositionKeyframeSelected())
                {
                    foreach (int index in item.SelectedSubItem)
                    {
                        if (index == 0)
                        {
                            return false;
                        }
                    }

                    return true;
                }

                int found = item.GetKeyframeIndex(item.Position);
                return found != 0;
            }

            return false;
        }

        private void OnBagChanged(ValuePropertyBase sender, string propertyName)
        {
            // FindRoot returns null only for a null sender, so this ignores null senders.
            ValuePropertyBase root = this.FindRoot(sender);
            if (root == null)
            {
                return;
            }

            if (propertyName == "KeyframesEnabled" && sender is ExtendedParameterValueProperty)
            {
                // Keyframe enabling is mapped from the property's name, through _Bag2FX, to its
                // parameter IDs. The name is filled by the helper's ref output; its return value
                // is not needed here.
                ExtendedParameterValueProperty ext = (ExtendedParameterValueProperty)sender;
                string name = null;
                MotionPropertyHelper.GetMotionParameterChanged(sender, ref name);
                if (!this._Bag2FX.Contains(name))
                {
                    return;
                }

                IList<int> ids = this._Bag2FX[name];
                if (ids == null || ids.Count == 0)
                {
                    return;
                }

                this.EnableKeyframe(ids, ext.KeyframesEnabled);
            }
            else if (propertyName == "Changing")
            {
                // "Changing" is handled only for plain value properties, not for extended keyframe
                // properties. It is also skipped during a drag and while the edit is still in
                // progress. So only the end of an edit, when Changing has gone false, becomes a
                // committed SetKeyframe.
                if (sender is ExtendedParameterValueProperty)
                {
                    return;
                }

                if (this.IsDragKeyframe)
                {
                    return;
                }

                if (sender.Changing)
                {
                    return;
                }

                this.OnParameterChanged(sender, this._layerID, !sender.Changing);
            }
            else if (propertyName == "Position" && sender is ExtendedParameterValueProperty)
            {
                // A playhead move in an extended property drives the model's Position, which
                // reloads every bag value at the new frame.
                ExtendedParameterValueProperty item = (ExtendedParameterValueProperty)sender;
                this.Position = item.Position;
            }
            else if (propertyName == "ToggleKeyframe" && sender is ExtendedParameterValueProperty)
            {
                // The toggle action is built before the selection is cleared because
                // GetToggleKeyframeAction reads the current selection (IsKeyframeSelect and
                // SelectKeyframeControls). Clearing it first would turn a delete of the selection
                // into a toggle at the playhead.
                object action;
                this.GetToggleKeyframeAction((ExtendedParameterValueProperty)sender, out action);
                this.ClearKeyframeSelect();
                this.ClearAnotherKeyframeSelect();
                this.SetNeedSelectChangedKeyframe(sender);

                OperatorInterpolationAction[] actions = action as OperatorInterpolationAction[];
                if (actions != null)
                {
                    this.OnParametersChanged(actions, !sender.Changing);
                }
            }
            else if (propertyName == "DeleteKeyframe" && sender is ExtendedParameterValueProperty)
            {
                // Same order as for toggle: the selected keyframes to delete are collected before
                // ClearKeyframeSelect empties the selection lists.
                object action;
                this.GetDeleteKeyframeAction((ExtendedParameterValueProperty)sender, out action);
                this.ClearKeyframeSelect();
                this.ClearAnotherKeyframeSelect();
                OperatorInterpolationAction[] actions = action as OperatorInterpolationAction[];
                if (actions != null)
                {
                    this.OnParametersChanged(actions, !sender.Changing);
                }
            }
            else if (propertyName == "CopyKeyframe" && sender is ExtendedParameterValueProperty)
            {
                // Copying only writes the clipboard; no actions are produced.
                this.CopyKeyframe((ExtendedParameterValueProperty)sender);
            }else if((propertyName == "PasteKeyframe" || propertyName == "PasteBlankKeyframe") && sender is ExtendedParameterValueProperty)
            {
                object action;
                // Paste reads its selection from the clipboard, not from the timeline. The live
                // selection can therefore be cleared afterwards without changing what is pasted.
                this.PasteKeyframe(sender as ExtendedParameterValueProperty, out action, propertyName == "PasteBlankKeyframe");
                this.ClearKeyframeSelect();
                this.ClearAnotherKeyframeSelect();
                OperatorInterpolationAction[] actions = action as OperatorInterpolationAction[];
                if (actions != null)
                {
                    this.OnParametersChanged(actions, !sender.Changing);
                }
            }
            else if (propertyName == "CanPasteKeyframe" && sender is ExtendedParameterValueProperty)
            {
                (sender as ExtendedParameterValueProperty).CanPasteKeyframe = this.CanPasteKeyframe(sender as ExtendedParameterValueProperty);
            }
            else if (propertyName == "StartDragKeyframe")
            {
                // Grabbing an unselected keyframe starts a fresh selection, while grabbing one
                // that is already selected keeps the whole selection so it moves together. The
                // sender is assumed to be an ExtendedParameterValueProperty.
                if (!(sender as ExtendedParameterValueProperty).IsCurpositionKeyframeSelected())
                {
                    this.ClearKeyframeSelect();
                    this.ClearAnotherKeyframeSelect();
                }
            }
            else if (propertyName == "CanDeleteKeyframe" && sender is ExtendedParameterValueProperty)
            {
                // The as-cast can't be null here because the branch condition already checked the
                // type.
                ExtendedParameterValueProperty item = sender as ExtendedParameterValueProperty;
                if (item != null)
                {
                    item.CanDeleteKeyframe = this.CanDelete(item);
                }
            }
            else if (propertyName == "CanCutKeyframe")
            {
            }
            else if (propertyName == "CanCopyKeyframe" && sender is ExtendedParameterValueProperty)
            {
                ExtendedParameterValueProperty item = sender as ExtendedParameterValueProperty;
                if (item != null)
                {
                    // Copy is always allowed for extended properties, even when nothing is
                    // selected.
                    item.CanCopyKeyframe = true;
                }
            }
            else if ((propertyName == "DragKeyframeDelta" || propertyName == "EndDragKeyframe") && sender is ExtendedParameterValueProperty)
            {
                // Delta events set IsDragKeyframe and return without actions, which also holds off
                // ResetBagValue and "Changing" commits during the drag. Only "EndDragKeyframe"
                // clears the flag and builds the actions, once, for the whole drag.
                if (propertyName == "EndDragKeyframe")
                {
                    this.IsDragKeyframe = false;
                }
                else
                {
                    this.IsDragKeyframe = true;
                }

                //用来标记拖拽中
                if (propertyName == "DragKeyframeDelta")
                {
                    return;
                }

                // keyframe commands
                object action;
                // At drag end the full keyframe lists of the dragged property, of the other
                // selected properties and of the paired model are rewritten with the accumulated
                // shift.
                this.DealDragKeyframe(propertyName, (ExtendedParameterValueProperty)sender, out action);
                OperatorInterpolationAction[] actions = action as OperatorInterpolationAction[];
                if (actions != null)
                {
                    this.OnParametersChanged(actions, !sender.Changing);
                }
            }
            else if (propertyName == "GroupSelectedKeyframes" ||
                     propertyName == "UnGroupSelectedKeyframes")
            {
                // The two names share one path; ungrouping writes group ID -1 instead of a new ID.
                object action;
                this.GroupOrUngroup(propertyName == "GroupSelectedKeyframes", out action);
                OperatorInterpolationAction[] actions = action as OperatorInterpolationAction[];
                if (actions != null)
                {
                    this.OnParametersChanged(actions, !sender.Changing);
                }
            }
            else if (propertyName == "Visible")
            {
            }
            else if (propertyName == "IsPasteStage")
            {
                // Only the change to false emits actions, clearing the paste-stage mark on every
                // keyframe of this property's parameters. Entering paste stage emits nothing here.
                var exProp = sender as ExtendedParameterValueProperty;
                if (!exProp.IsPasteStage)
                {
                    object action;
                    this.GetModifyKeyframeIsPasteStageAction(exProp, out action, false);
                    OperatorInterpolationAction[] actions = action as OperatorInterpolationAction[];
                    if (actions != null)
                    {
                        this.OnParametersChanged(actions, !sender.Changing);
                    }
                }
            }
            else if(propertyName == "Hint" || propertyName == "HintCaption")
            {

            }
            else
            {
                // Any name not handled above is treated as a value edit. "Value" also clears the
                // selection and records the sender for reselection. commit is !Changing, so
                // in-progress edits are sent with commit false.
                if (propertyName == "Value")
                {
                    this.ClearKeyframeSelect();
                    this.ClearAnotherKeyframeSelect();
                    this.SetNeedSelectChangedKeyframe(sender);
                }
                this.OnParameterChanged(sender, this._layerID, !sender.Changing);
            }
        }

        /// <summary>
        /// Builds the actions that paste one parameter's keyframe. An EnableKeyframe is added first
        /// if the target has keyframes disabled. Then comes a paste-stage SetKeyframe at pasteTime,
        /// and for a cut, a DeleteKeyframe at copyTime on the source. It returns false, leaving
        /// actions unchanged, when either parameter is missing or the source has no keyframe at
        /// copyTime.
        /// </summary>
        private bool GetPasteAction(IOperatorProperty prop, int parameterId, double copyTime, double pasteTime, bool isCut, bool isPasteBlank, ref OperatorInterpolationAction[] actions)
        {
            List<OperatorInterpolationAction> list = new List<OperatorInterpolationAction>();
            var copyPar = prop.GetParameter(parameterId);
            var pasteParameter = this._iEP.GetParameter(parameterId);
            if (copyPar == null || pasteParameter == null)
            {
                return false;
            }

            string parameterName = this.GetParamNameFromID(parameterId);
            if (pasteParameter.KeyframesEnabled == false)
            {
                OperatorInterpolationAction enableAction = new OperatorInterpolationAction();
                enableAction.type = OperatorInterpolationActionType.EnableKeyframe;
                enableAction.ParameterID = parameterId;
                enableAction.ParameterStringID = parameterName;
                list.Add(enableAction);
            }

            OperatorInterpolationAction setAction = new OperatorInterpolationAction();
            setAction.type = OperatorInterpolationActionType.SetKeyframe;
            setAction.ParameterID = parameterId;
            setAction.ParameterStringID = parameterName;
            // The value is the source parameter's interpolated value at copyTime. A blank paste
            // uses the parameter default when one exists and falls back to that value otherwise.
            ParameterValue value = copyPar.InterpolatedValue(copyTime);
            if (isPasteBlank)
            {
                value = copyPar.GetDefaultParameterValue() == null ? value : copyPar.GetDefaultParameterValue();
            }

            Keyframe copyKeyframe = new Keyframe();
            copyKeyframe.SetGroupID(-1);
            // The source keyframe is matched on frame-aligned time or on one of its anchor points.
            // It is needed here only for its group ID when cutting, but a miss aborts the whole
            // paste of this parameter.
            if (!this.GetKeyframeAtTime(copyPar.Keyframes, copyTime, ref copyKeyframe))
            {
                return false;
            }

            setAction.key = new Keyframe(new ParameterPoint(value, pasteTime)
            {
                ParameterPointTimeType = ParameterPointTimeTypes.Time
            }, null, InterpolationTypes.linear, TimeInterpolation.Ease);

            // A copied keyframe gets group -1 so it does not join the source's group. A cut keeps
            // the group because the source keyframe is deleted in the same batch.
            setAction.key.SetGroupID(isCut ? copyKeyframe.key.GroupID : -1);
            setAction.key.SetIsPasteStage(true);
            if (isPasteBlank)
            {
                setAction.key.SetIsBlank(true);
            }

            list.Add(setAction);
            if (isCut == true)
            {
                OperatorInterpolationAction deleteAction = new OperatorInterpolationAction();
                deleteAction.type = OperatorInterpolationActionType.DeleteKeyframe;
                IParameter copyParameter = prop.GetParameter(parameterId);
                deleteAction.ParameterID = parameterId;
                deleteAction.ParameterStringID = parameterName;
                // The delete is located by copyTime on the source parameter.
                deleteAction.key = new Keyframe(new ParameterPoint(copyParameter.InterpolatedValue(copyTime), copyTime)
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.Time
                }, null, InterpolationTypes.hold, TimeInterpolation.Ease);

                list.Add(deleteAction);
            }

            // actions is assigned only on success, so a false return leaves the caller's array as
            // it was.
            actions = list.ToArray();

            return true;
        }

        /// <summary>
        /// The whole bag is put in paste stage first, even if the clipboard check then fails. The
        /// paste needs the clipboard's operator ID to equal this operator's ID, and its parameter
        /// ID to be one mapped to item. Each mapped parameter then gets a single paste at the
        /// playhead or a multi-keyframe paste that keeps relative offsets. The paired model's
        /// actions are appended, and a cut empties the clipboard.
        /// </summary>
        private void PasteKeyframe(ExtendedParameterValueProperty item, out object actionList, bool isPasteBlank)
        {
            ValuePropertyHelper.ModifyPropertyIsPasteStage(this.PropertyBag, true);
            actionList = null;
            IOperatorProperty prop;
            MTime copytime;
            int parameterId;
            bool isCut;
            OperatorId id;
            List<List<bool>> selectList;
            if (!this.GetPropFromClipboard(out prop, out copytime, out parameterId, out isCut, out id, out selectList))
            {
                return;
            }

            if (this._iEP == null || id != this._iEP.ID)
            {
                return;
            }

            int[] ids = this.GetPropertyIDs(item.ValueProperty);
            if (ids.Length == 0)
            {
                return;
            }

            bool isOk = false;
            foreach (int idsItem in ids)
            {
                if (idsItem == parameterId)
                {
                    isOk = true;
                    break;
                }
            }

            if (!isOk)
            {
                return;
            }

            List<OperatorInterpolationAction> outerActionList = new List<OperatorInterpolationAction>();

            foreach (int subId in ids)
            {
                // startCopytime is reset for each parameter because the multi-paste branch below
                // overwrites it.
                MTime startCopytime = copytime;
                prop.Duration = this._iEP.Duration;
                // The paste target is the playhead minus the item's lock time shift.
                MTime pasteTime = this.Position - item.GetLockTimeShift();
                OperatorInterpolationAction[] actions = null;
                IParameter copyParameter = prop.GetParameter(subId);
                // Rows of selectList follow the child order of the clipboard XML element, so row
                // copyOrder is taken to describe this parameter.
                int copyOrder = prop.Parameters.IndexOf(copyParameter);
                // pasteOrder becomes the index of the keyframe within 0.0001 of the copy time, or
                // Count when there is none. Count fails the row-length test below and sends the
                // paste to the multi-keyframe branch.
                int pasteOrder = copyParameter.Keyframes.Count;
                for (int i = 0; i < copyParameter.Keyframes.Count; i++)
                {
                    Keyframe keyframe = copyParameter.Keyframes[i];
                    if (Math.Abs(keyframe.key.Time - startCopytime) < 0.0001)
                    {
                        pasteOrder = i;
                        break;
                    }
                }

                bool isSelected = false;
                if (selectList.Count > copyOrder && selectList[copyOrder].Count > pasteOrder)
                {
                    isSelected = selectList[copyOrder][pasteOrder];
                }

                // A single paste happens only when a keyframe exists at the copy time and it was
                // not marked selected. A selected keyframe at the copy time, or none at all, takes
                // the multi-keyframe branch.
                if (!isSelected && selectList[copyOrder].Count > pasteOrder)
                {
                    if (this.GetPasteAction(prop, subId, startCopytime, pasteTime, isCut, isPasteBlank, ref actions))
                    {
                        outerActionList.AddRange(actions);
                    }
                }
                else
                {
                    // Every selected keyframe is moved by the same step. For example, selections
                    // at 1.0 and 1.6 with copy time 1.0 and a paste time of 3.0 give a step of
                    // 2.0, and pastes at 3.0 and 3.6.
                    double step = (double)(pasteTime - startCopytime);
                    for (int i = 0; i < selectList.Count; i++)
                    {
                        for (int j = 0; j < selectList[i].Count; j++)
                        {
                            if (selectList[i][j] == false)
                            {
                                continue;
                            }

                            // Times come from the selected keyframes of parameter row i, but
                            // GetPasteAction still copies parameter subId. Each mapped parameter
                            // therefore receives keyframes at every selected time in the
                            // clipboard.
                            copyParameter = prop.Parameters[i];
                            startCopytime = copyParameter.Keyframes[j].key.Time;

                            if (this.GetPasteAction(prop, subId, startCopytime, startCopytime + step, isCut, isPasteBlank, ref actions))
                            {
                                outerActionList.AddRange(actions);
                            }
                        }
                    }
                }
            }

            // The paired model's paste actions follow this model's own.
            if (this.GetAnotherPasteActions != null)
            {
                List<OperatorInterpolationAction> another = null;
                this.GetAnotherPasteActions(item, isPasteBlank, ref another);
                if (another != null)
                {
                    outerActionList.AddRange(another);
                }
            }

            if (isCut)
            {
                // Emptying the clipboard makes a cut paste only once; the next
                // GetPropFromClipboard finds no text and fails.
                ClipboardWrapper.SetText(string.Empty);
            }

            actionList = outerActionList.ToArray();
        }

        /// <summary>
        /// Serves as the paired side of GetAnotherPasteActions. actionList is null when the
        /// clipboard can't be read or belongs to another operator; otherwise it is a list, possibly
        /// empty. Every bag property whose mapped IDs include the clipboard parameter is pasted,
        /// using the same single and multi-keyframe rules as PasteKeyframe. Here paste stage is set
        /// only after the clipboard checks pass.
        /// </summary>
        public void GetCurPropertyPasteKeyframe(ExtendedParameterValueProperty item, bool isPasteBlank, ref List<OperatorInterpolationAction> actionList)
        {
            actionList = null;
            IOperatorProperty prop;
            MTime copytime;
            int parameterId;
            bool isCut;
            OperatorId id;
            List<List<bool>> selectList;
            if (!this.GetPropFromClipboard(out prop, out copytime, out parameterId, out isCut, out id, out selectList))
            {
                return;
            }

            if (this._iEP == null || id != this._iEP.ID)
            {
                return;
            }

            actionList = new List<OperatorInterpolationAction>();

            ValuePropertyHelper.ModifyPropertyIsPasteStage(this.PropertyBag, true);

            // The target properties are found by matching the clipboard parameter, not taken from
            // item, because item belongs to the model that started the paste.
            foreach (var property in this._BagProps)
            {
                int[] ids = this.GetPropertyIDs(property);
                bool isOk = false;
                foreach (int idsItem in ids)
                {
                    if (idsItem == parameterId)
                    {
                        isOk = true;
                        break;
                    }
                }

                if (!isOk)
                {
                    continue;
                }

                foreach (int subId in ids)
                {
                    MTime startCopytime = copytime;
                    prop.Duration = this._iEP.Duration;
                    // The lock time shift is taken from the caller's item, so both models paste
                    // relative to the same playhead offset.
                    MTime pasteTime = this.Position - item.GetLockTimeShift();
                    OperatorInterpolationAction[] actions = null;
                    IParameter copyParameter = prop.GetParameter(subId);
                    int copyOrder = prop.Parameters.IndexOf(copyParameter);
                    int pasteOrder = copyParameter.Keyframes.Count;
                    for (int i = 0; i < copyParameter.Keyframes.Count; i++)
                    {
                        Keyframe keyframe = copyParameter.Keyframes[i];
                        if (Math.Abs(keyframe.key.Time - startCopytime) < 0.0001)
                        {
                            pasteOrder = i;
                            break;
                        }
                    }

                    bool isSelected = false;
                    if (selectList.Count > copyOrder && selectList[copyOrder].Count > pasteOrder)
                    {
                        isSelected = selectList[copyOrder][pasteOrder];
                    }

                    if (!isSelected && selectList[copyOrder].Count > pasteOrder)
                    {
                        if (this.GetPasteAction(prop, subId, startCopytime, pasteTime, isCut, isPasteBlank, ref actions))
                        {
                            actionList.AddRange(actions);
                        }
                    }
                    else
                    {
                        double step = (double)(pasteTime - startCopytime);
                        for (int i = 0; i < selectList.Count; i++)
                        {
                            for (int j = 0; j < selectList[i].Count; j++)
                            {
                                if (selectList[i][j] == false)
                                {
                                    continue;
                                }

                                copyParameter = prop.Parameters[i];
                                startCopytime = copyParameter.Keyframes[j].key.Time;

                                if (this.GetPasteAction(prop, subId, startCopytime, startCopytime + step, isCut, isPasteBlank, ref actions))
                                {
                                    actionList.AddRange(actions);
                                }
                            }
                        }
                    }
                }
            }
        }

        // currently we're not persisting the bag anywhere
        // so we go back to it for this info
        private ValuePropertyBase FindPropertyByID(int id)
        {
            if (_BagProps == null)
                return null;

            // The first property whose mapped IDs contain id wins. Each property's ID array is
            // rebuilt per call, so the lookup cost grows with both property and ID counts.
            foreach (ValuePropertyBase v in _BagProps)
            {
                List<int> l = new List<int>(GetPropertyIDs(v));
                if (l.Contains(id))
                    return v;
            }

            return null;
        }

        /// <summary>
        /// Copies to the clipboard an XML Root. Inside it sits the operator's own XML, annotated
        /// with CopyTime (the earliest selected keyframe time across all parameters), the item's
        /// first parameter ID, IsCut, the operator ID parts and ID element, and GroupID and
        /// IsSelect for each keyframe. The paired model's fragment is added as a second child of
        /// Root.
        /// </summary>
        private void CopyKeyframe(ExtendedParameterValueProperty item)
        {
            XmlDocument xd = new XmlDocument();

            XmlElement root = xd.CreateElement("Root");

            int[] ids = this.GetPropertyIDs(item.ValueProperty);
            if (ids.Length == 0)
            {
                return;
            }

            XmlDocument x = this._iEP.XML;

            // Seeded with +Infinity so Math.Min picks the earliest selected time; selections at
            // 2.4 and 1.2 give 1.2. With nothing selected the value stays +Infinity and is written
            // as such.
            MTime copytime = double.PositiveInfinity;
            for (int i = 0; i < this._iEP.Parameters.Count; i++)
            {
                ValuePropertyBase v = this.FindPropertyByID(this._iEP.Parameters[i].ID);
                // Keyframe selection is held by the ExtendedParameterValueProperty that is the
                // Parent of the bag property mapped to the parameter.
                ExtendedParameterValueProperty w = v == null ? null : v.Parent as ExtendedParameterValueProperty;
                if (w != null)
                {
                    foreach (int index in w.SelectedSubItem)
                    {
                        // Selected indexes outside the keyframe list are ignored.
                        if (index < 0 || index >= w.KeyframeCount)
                        {
                            continue;
                        }

                        copytime = Math.Min(copytime, w.Keyframes[index].key.Time);
                    }
                }
            }

            // These attribute names are the ones that CanGetPropFromXmlElement requires and
            // GetPropFromClipboard reads back.
            x.DocumentElement.SetAttribute("CopyTime", copytime.ToString());
            x.DocumentElement.SetAttribute("ParameterId", ids[0].ToString());
            x.DocumentElement.SetAttribute("IsCut", item.IsCut.ToString());
            x.DocumentElement.SetAttribute("UIID", this._iEP.ID.UI.ToString());
            x.DocumentElement.SetAttribute("EngineID", this._iEP.ID.Engine.ToString());
            x.DocumentElement.SetAttribute("OperatorID", this._iEP.ID.Operator.ToString());

            // The operator ID element is appended after the parameter children, so ChildNodes[i]
            // below still addresses parameter i. CanGetPropFromXmlElement finds it later by tag
            // name.
            XmlDocument t = this._iEP.ID.XML;
            XmlNode nodeT = x.ImportNode(t.DocumentElement, true);
            x.DocumentElement.AppendChild(nodeT);


            for (int i = 0; i < this._iEP.Parameters.Count; i++)
            {
                var parameter = this._iEP.Parameters[i];

                ValuePropertyBase v = this.FindPropertyByID(this._iEP.Parameters[i].ID);
                ExtendedParameterValueProperty w = v == null ? null : v.Parent as ExtendedParameterValueProperty;

                for (int j = 0; parameter.Keyframes != null && j < parameter.Keyframes.Count; j++)
                {
                    // Assumes the operator XML lists parameters in Parameters order, with each
                    // parameter's keyframes as its children in Keyframes order.
                    XmlElement element = x.DocumentElement.ChildNodes[i].ChildNodes[j] as XmlElement;
                    element.SetAttribute("GroupID", parameter.Keyframes[j].key.GroupID.ToString());
                    if (w != null)
                    {
                        // IsSelect records the timeline button state, so a paste can tell which
                        // keyframes were selected at copy time.
                        element.SetAttribute("IsSelect", this.IsKeyframeSelect(w, j).ToString());
                    }
                }
            }

            XmlNode nodeX = xd.ImportNode(x.DocumentElement, true);
            root.AppendChild(nodeX);

            if (this.GetAnotherCopyKeyframePropertyString != null)
            {
                // A malformed paired fragment is dropped without error, and the copy of this model
                // still goes to the clipboard.
                string anotheraddstring = this.GetAnotherCopyKeyframePropertyString(item, copytime);
                if (!string.IsNullOrEmpty(anotheraddstring))
                {
                    XmlDocument addxd = new XmlDocument();
                    try
                    {
                        addxd.LoadXml(anotheraddstring);
                    }
                    catch (XmlException) { }

                    if (addxd.DocumentElement != null)
                    {
                        XmlNode addnodeX = xd.ImportNode(addxd.DocumentElement, true);
                        root.AppendChild(addnodeX);
                    }
                }
            }

            // Root is attached only after all its children are in place.
            xd.AppendChild(root);

            ClipboardWrapper.SetText(xd.DocumentElement.OuterXml);
        }

        public string GetCurCopyKeyframePropertyString(ExtendedParameterValueProperty item, MTime time)
        {
            // Serves as the paired side of GetAnotherCopyKeyframePropertyString. It writes the
            // same annotations as CopyKeyframe, but with the caller's time as CopyTime. It returns
            // an empty string when this model has no selected keyframe, which makes the caller add
            // nothing.
            int[] ids = this.GetPropertyIDs(item.ValueProperty);
            if (ids.Length == 0)
            {
                return string.Empty;
            }

            XmlDocument x = this._iEP.XML;

            MTime copytime = time;

            bool hasValue = false;
            x.DocumentElement.SetAttribute("CopyTime", copytime.ToString());
            x.DocumentElement.SetAttribute("ParameterId", ids[0].ToString());
            x.DocumentElement.SetAttribute("IsCut", item.IsCut.ToString());
            x.DocumentElement.SetAttribute("UIID", this._iEP.ID.UI.ToString());
            x.DocumentElement.SetAttribute("EngineID", this._iEP.ID.Engine.ToString());
            x.DocumentElement.SetAttribute("OperatorID", this._iEP.ID.Operator.ToString());

            XmlDocument t = this._iEP.ID.XML;
            XmlNode nodeT = x.ImportNode(t.DocumentElement, true);
            x.DocumentElement.AppendChild(nodeT);

            for (int i = 0; i < this._iEP.Parameters.Count; i++)
            {
                var parameter = this._iEP.Parameters[i];

                ValuePropertyBase v = this.FindPropertyByID(this._iEP.Parameters[i].ID);
                ExtendedParameterValueProperty w = v == null ? null : v.Parent as ExtendedParameterValueProperty;

                for (int j = 0; parameter.Keyframes != null && j < parameter.Keyframes.Count; j++)
                {
                    XmlElement element = x.DocumentElement.ChildNodes[i].ChildNodes[j] as XmlElement;
                    element.SetAttribute("GroupID", parameter.Keyframes[j].key.GroupID.ToString());
                    if (w != null)
                    {
                        element.SetAttribute("IsSelect", this.IsKeyframeSelect(w, j).ToString());
                        if (this.IsKeyframeSelect(w, j))
                        {
                            hasValue = true;
                        }
                    }
                }
            }

            // Only keyframes of selected properties with selected buttons count; otherwise the
            // paired copy would carry no paste target.
            if (!hasValue)
            {
                return string.Empty;
            }

            return x.DocumentElement.OuterXml;
        }

        private bool GetPropFromClipboard(out IOperatorProperty prop, out MTime copytime, out int parameterId, out bool isCut, out OperatorId id, out List<List<bool>> selectList)
        {
            // Every out value is given a neutral default first, so callers get defined values on
            // each false return.
            id = new OperatorId();
            parameterId = -1;
            prop = null;
            copytime = MTime.Unassigned;
            isCut = false;
            selectList = new List<List<bool>>();
            if (this._iEP == null)
            {
                return false;
            }

            IOperatorManager iom = PublicInterface.Get<IOperatorManager>();
            if (iom == null)
            {
                return false;
            }

            string text = ClipboardWrapper.GetText();
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            XmlDocument xd = new XmlDocument();
            // A null resolver keeps XmlDocument from resolving any external resources referenced
            // by clipboard text.
            xd.XmlResolver = null;
            try
            {
                // Parse errors are swallowed; the DocumentElement check below turns them into a
                // false return.
                xd.LoadXml(text);
            }
            catch (XmlException) { }
            if (xd.DocumentElement == null)
            {
                return false;
            }

            // Every child element of Root must pass CanGetPropFromXmlElement, or the whole
            // clipboard is rejected. Elements accepted by the paired check are skipped here. If
            // only paired elements are present, the method returns true with prop null and a
            // default id, which callers reject by comparing id.
            foreach (XmlElement parameterElement in xd.DocumentElement.OfType<XmlElement>())
            {
                bool hasCheckAnother = false;
                if (this.CanGetPropFromXmlElement(parameterElement, true, out hasCheckAnother))
                {
                    if (!hasCheckAnother)
                    {
                        copytime = new MTime(double.Parse(parameterElement.GetAttribute("CopyTime")));
                        parameterId = Convert.ToInt32(parameterElement.GetAttribute("ParameterId"));
                        isCut = bool.Parse(parameterElement.GetAttribute("IsCut"));

                        // The ID is set only when all three parts are present; otherwise it stays
                        // default, and the ID comparison in the callers rejects the paste.
                        if (parameterElement.HasAttribute("EngineID") && parameterElement.HasAttribute("OperatorID") && parameterElement.HasAttribute("UIID"))
                        {
                            id = new OperatorId(Guid.Parse(parameterElement.GetAttribute("EngineID")), Guid.Parse(parameterElement.GetAttribute("OperatorID")), Guid.Parse(parameterElement.GetAttribute("UIID")));
                        }

                        XmlDocument xmldoc = new XmlDocument();
                        xmldoc.AppendChild(xmldoc.ImportNode(parameterElement, true));

                        // The operator properties are rebuilt from this element alone, wrapped in
                        // its own document.
                        prop = iom.GetOperatorProperties(xmldoc, false);

                        if (prop == null)
                        {
                            return false;
                        }

                        // One selection row is made per child node, including the trailing
                        // operator ID element. Row i therefore lines up with parameter i.
                        for (int i = 0; i < parameterElement.ChildNodes.Count; i++)
                        {
                            List<bool> isselect = new List<bool>();
                            XmlNode parameterNode = parameterElement.ChildNodes[i];
                            for (int j = 0; j < parameterNode.ChildNodes.Count; j++)
                            {
                                bool isSelect = false;
                                XmlElement keyframeElement = parameterNode.ChildNodes[j] as XmlElement;
                                if (keyframeElement != null)
                                {
                                    // IsSelect is read only when the rebuilt operator really has
                                    // that parameter and keyframe; otherwise the entry is false.
                                    if (prop.Parameters.Count > i && prop.Parameters[i].Keyframes.Count > j && keyframeElement.HasAttribute("IsSelect"))
                                    {
                                        isSelect = bool.Parse(keyframeElement.GetAttribute("IsSelect"));
                                    }
                                }

                                isselect.Add(isSelect);
                            }

                            selectList.Add(isselect);
                        }
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A clipboard element is usable when it has the three copy attributes and an operator ID
        /// element. For a different operator, the answer comes from the paired check when
        /// checkAnother allows it, and hasCheckAnother is set. For this operator, it is usable only
        /// if the operator manager can rebuild properties from it.
        /// </summary>
        public bool CanGetPropFromXmlElement(XmlElement parameterElement, bool checkAnother, out bool hasCheckAnother)
        {
            hasCheckAnother = false;
            IOperatorManager iom = PublicInterface.Get<IOperatorManager>();
            if (iom == null)
            {
                return false;
            }
            if (!parameterElement.HasAttribute("CopyTime"))
            {
                return false;
            }
            if (!parameterElement.HasAttribute("ParameterId"))
            {
                return false;
            }
            if (!parameterElement.HasAttribute("IsCut"))
            {
                return false;
            }

            var idEles = parameterElement.GetElementsByTagName(OperatorIdXMLTags.ID_NodeName);
            if (idEles == null || idEles.Count == 0)
            {
                return false;
            }

            var id = new OperatorId(idEles[0] as XmlElement);
            if (id != this._iEP.ID)
            {
                if (checkAnother && this.CanGetAnotherPropFromXmlElement != null)
                {
                    hasCheckAnother = true;
                    return this.CanGetAnotherPropFromXmlElement(parameterElement);
                }

                return false;
            }

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.AppendChild(xmldoc.ImportNode(parameterElement, true));
            // Parses the element fully once as a test, so a corrupt element is rejected before any
            // paste is attempted.
            if (iom.GetOperatorProperties(xmldoc, false) == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Repeats PasteKeyframe's checks without building actions. It is true only when the
        /// clipboard holds this operator and its parameter ID is mapped to item.
        /// </summary>
        private bool CanPasteKeyframe(ExtendedParameterValueProperty item)
        {
            int parameterId;
            OperatorId id;
            int[] ids;
            IOperatorProperty prop;
            MTime copytime;
            bool isCut;
            List<List<bool>> selectList;
            if (!this.GetPropFromClipboard(out prop, out copytime, out parameterId, out isCut, out id, out selectList))
            {
                return false;
            }

            if (this._iEP == null || id != this._iEP.ID)
            {
                return false;
            }

            ids = this.GetPropertyIDs(item.ValueProperty);
            if (ids.Length == 0)
            {
                return false;
            }

            foreach (int idsItem in ids)
            {
                if (idsItem == parameterId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For each parameter mapped to curItem, emits DeleteAllKeyframes followed by a SetKeyframe
        /// for every keyframe. Selected keyframes, and the grabbed keyframe when curItem is the
        /// dragged item, are shifted by DragParameter.ShiftTime. The selection record for curItem's
        /// control is updated to the new times.
        /// </summary>
        private void GetDealDragKeyframeActions(ExtendedParameterValueProperty item, ExtendedParameterValueProperty curItem, ref List<OperatorInterpolationAction> actionList, IOperatorProperty curProp = null)
        {
            int[] ids = this.GetPropertyIDs(curItem.ValueProperty);
            if (ids.Length == 0)
            {
                return;
            }

            int targetId = -1;
            foreach (var id in ids)
            {
                var parameter = this._iEP.GetParameter(id);
                if (parameter == null)
                {
                    continue;
                }

                targetId = id;
                double shiftTime = item.DragParameter.ShiftTime;

                string parameterName = this.GetParamNameFromID(targetId);

                OperatorInterpolationAction action = new OperatorInterpolationAction();
                // The whole list is cleared and re-added, so moved and unmoved keyframes arrive as
                // one consistent set.
                action.type = OperatorInterpolationActionType.DeleteAllKeyframes;
                action.ParameterID = targetId;
                action.ParameterStringID = parameterName;
                actionList.Add(action);

                var timelineKeyframeControl = this.GetSelectKeyframeControl(curItem);
                SelectKeyframeItem p = this.SelectKeyframes.FirstOrDefault(it => it.KeyframeControl == timelineKeyframeControl);
                Dictionary<int, double> selectivePairs = new Dictionary<int, double>();
                foreach (var keyframe in parameter.Keyframes)
                {
                    action = new OperatorInterpolationAction();
                    action.type = OperatorInterpolationActionType.SetKeyframe;
                    action.ParameterID = targetId;
                    action.ParameterStringID = parameterName;

                    MTime time = 0;
                    var order = parameter.Keyframes.IndexOf(keyframe);
                    bool isSelected = false;
                    bool isBase = false;
                    // Button order on the panel is taken to match keyframe order; a missing button
                    // counts as unselected.
                    if (timelineKeyframeControl != null && timelineKeyframeControl.TimelinePanel.Children.Count > order)
                    {
                        TimelineItem timelineItem = timelineKeyframeControl.TimelinePanel.Children[order] as TimelineItem;
                        TimelineKeyframeButton keyframeButton = timelineItem == null ? null : timelineItem.Content as TimelineKeyframeButton;
                        if (keyframeButton == null)
                        {
                            isSelected = false;
                        }
                        else
                        {
                            isSelected = keyframeButton.IsSelected;
                        }
                    }

                    if (curItem == item)
                    {
                        // The grabbed keyframe is found by turning the drag start into
                        // operator-local time: DragTime + VisibleStartTime - RecIn. For example,
                        // 0.5 + 11.5 - 10 = 2.0 matches a key at 2.0 within 0.0001.
                        if (Math.Abs(keyframe.key.Time - (item.DragParameter.DragTime + this.VisibleStartTime - this.RecIn)) < 0.0001)
                        {
                            isBase = true;
                        }
                    }

                    if ((isSelected || isBase) == true)
                    {
                        time = keyframe.key.Time + shiftTime;
                    }
                    else
                    {
                        time = keyframe.key.Time;
                    }

                    if (isSelected && p != null)
                    {
                        // Selection slots are looked up by the old time, and the new times are
                        // applied only after the loop. That way later lookups in the same loop
                        // still see unshifted times.
                        int selectindex = p.GetSelectTimeIndex(keyframe.key.Time, this.FrameLength);
                        if (selectindex != -1)
                        {
                            selectivePairs[selectindex] = time;
                        }
                    }

                    // Value, group ID, anchor points and both interpolations are carried over;
                    // only the time changes.
                    action.key = new Keyframe(new ParameterPoint(keyframe.key.Value, time, keyframe.key.GroupID)
                    {
                        ParameterPointTimeType = ParameterPointTimeTypes.Time
                    }, keyframe.AnchorPoints, keyframe.Interpolation, keyframe.TimeInterpolation);

                    actionList.Add(action);
                }

                if (p != null)
                {
                    foreach (var pair in selectivePairs)
                    {
                        p.SelectTimes[pair.Key] = pair.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Serves as the paired side of GetAnotherDealDragKeyframeActions. It shifts every other
        /// property listed in DragParameter.SelectProperty by the same drag, skipping the dragged
        /// property and any property with no selected control in this model. It always returns a
        /// new list, and SelectProperty must be non-null.
        /// </summary>
        public void GetDealDragSelectPropertyKeyframeActions(string type, ExtendedParameterValueProperty item, ref List<OperatorInterpolationAction> actionList)
        {
            actionList = null;
            actionList = new List<OperatorInterpolationAction>();
            foreach (var prop in item.DragParameter.SelectProperty)
            {
                if (prop == item || this.GetSelectKeyframeControl(prop) == null)
                {
                    continue;
                }
                object outerActions = null;

                this.DealDragKeyframe_Internel(type, item, prop, out outerActions, true);
                if (outerActions is OperatorInterpolationAction[])
                {
                    actionList.AddRange(outerActions as OperatorInterpolationAction[]);
                }
            }
        }

        private void DealDragKeyframe_Internel(string type, ExtendedParameterValueProperty item, ExtendedParameterValueProperty curItem, out object actions, bool getLockActions = true, IOperatorProperty curProp = null)
        {
            actions = null;
            // Properties without a parameter mapping produce null actions.
            if (!this._Bag2FX.ContainsKey(curItem.ValueProperty.ID))
            {
                return;
            }

            // we need to create a batch of the underlying parameter actions
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            this.GetDealDragKeyframeActions(item, curItem, ref actionList, curProp);
            if (actionList.Count > 0)
            {
                actions = actionList.ToArray();
            }
        }

        private void GroupOrUngroup(bool isGroup, out object actions)
        {
            actions = null;
            int newGroupID = -1;
            if (isGroup)
            {
                // A new group ID is one above the highest group ID in either model's bag. For
                // example, maxima 3 and 5 give 6, and with no grouped keyframes at all, -1 gives
                // 0. Ungrouping keeps -1.
                newGroupID = this.GetCurMaxGroupIDFromBag();
                if (this.GetAnotherMaxGroupIDFromBag != null)
                {
                    newGroupID = Math.Max(newGroupID, this.GetAnotherMaxGroupIDFromBag());
                }
                newGroupID++;
            }

            List<OperatorInterpolationAction> outerActionList = new List<OperatorInterpolationAction>();

            List<OperatorInterpolationAction> innerActionList = null;
            List<OperatorInterpolationAction> anotherActionList = null;
            this.GetGroupOrUngroupActions(newGroupID, ref innerActionList);
            if (innerActionList != null)
            {
                outerActionList.AddRange(innerActionList);
            }

            if (this.GetAnotherGroupOrUngroupActions != null)
            {
                this.GetAnotherGroupOrUngroupActions(newGroupID, ref anotherActionList);
                if (anotherActionList != null)
                {
                    outerActionList.AddRange(anotherActionList);
                }
            }

            actions = outerActionList.ToArray();
        }

        /// <summary>
        /// For every selected property, rewrites the keyframes whose exact time appears in that
        /// control's SelectTimes with newGroupId. actionList is created only when a selected
        /// property has mapped IDs, so it can stay null, which the callers check for.
        /// </summary>
        public void GetGroupOrUngroupActions(int newGroupId, ref List<OperatorInterpolationAction> actionList)
        {
            foreach (ExtendedParameterValueProperty item in this.SelectedPropertys)
            {
                var timelineKeyframeControl = this.GetSelectKeyframeControl(item);
                SelectKeyframeItem p = this.SelectKeyframes.FirstOrDefault(it => it.KeyframeControl == timelineKeyframeControl);
                int[] ids = this.GetPropertyIDs(item.ValueProperty);
                if (ids.Length == 0)
                {
                    continue;
                }

                if (actionList == null)
                {
                    actionList = new List<OperatorInterpolationAction>();
                }
                foreach (int id in ids)
                {
                    var parameter = this._iEP.GetParameter(id);
                    string parameterName = this.GetParamNameFromID(id);
                    foreach (var keyframe in parameter.Keyframes)
                    {
                        if (p.SelectTimes.Contains(keyframe.key.Time))
                        {
                            OperatorInterpolationAction action = new OperatorInterpolationAction();
                            action.type = OperatorInterpolationActionType.SetKeyframe;
                            action.ParameterStringID = parameterName;
                            action.ParameterID = id;
                            ParameterPoint newParameterPoint = keyframe.key;

                            // Grouped keyframes are rewritten with linear interpolation, Ease
                            // timing and no anchor points.
                            action.key = new Keyframe(newParameterPoint, null, InterpolationTypes.linear, TimeInterpolation.Ease);
                            action.key.SetGroupID(newGroupId);
                            actionList.Add(action);
                        }
                    }
                }
            }
        }

        public int GetCurMaxGroupIDFromBag()
        {
            return GetMaxGroupIDFromBag(this.PropertyBag);
        }

        /// <summary>
        /// Recurses into nested bags but not into keyframe properties. It returns -1 when the bag
        /// holds no keyframes.
        /// </summary>
        private int GetMaxGroupIDFromBag(ValuePropertyBag bag)
        {
            int maxGroupId = -1;
            foreach (ValuePropertyBase vp in bag.ValuePropertyList)
            {
                if (vp is ExtendedParameterValueProperty)
                {
                    ExtendedParameterValueProperty evp = (ExtendedParameterValueProperty)vp;
                    if (evp.Keyframes != null)
                    {
                        foreach (Keyframe datum in evp.Keyframes)
                        {
                            maxGroupId = Math.Max(maxGroupId, datum.key.GroupID);
                        }
                    }
                    continue;
                }
                if (vp is ValuePropertyBag)
                {
                    maxGroupId = Math.Max(this.GetMaxGroupIDFromBag(vp as ValuePropertyBag), maxGroupId);
                }
            }

            return maxGroupId;
        }

        /// <summary>
        /// On drag end, builds actions for the dragged property and then for the other model.
        /// GetDealDragSelectPropertyKeyframeActions is called here, and its list is added to the
        /// returned actions.
        /// </summary>
        private void DealDragKeyframe(string type, ExtendedParameterValueProperty item, out object actions, bool getLockActions = true)
        {
            actions = null;
            List<OperatorInterpolationAction> outerActionList = new List<OperatorInterpolationAction>();
            object innerAction;
            this.DealDragKeyframe_Internel(type, item, item, out innerAction, getLockActions);
            if (innerAction is OperatorInterpolationAction[])
            {
                outerActionList.AddRange(innerAction as OperatorInterpolationAction[]);
            }

            // Without a SelectProperty list only the dragged property's actions are returned, and
            // the paired model is not asked.
            if (item.DragParameter.SelectProperty == null)
            {
                actions = outerActionList.ToArray();
                return;
            }

            List<OperatorInterpolationAction> anotherActionList = null;

            this.GetDealDragSelectPropertyKeyframeActions(type, item, ref anotherActionList);
            if (anotherActionList != null)
            {
                outerActionList.AddRange(anotherActionList);
            }

            if (this.GetAnotherDealDragKeyframeActions != null)
            {
                List<OperatorInterpolationAction> outerAnotherActionList = null;
                this.GetAnotherDealDragKeyframeActions(type, item, ref outerAnotherActionList);
                if (outerAnotherActionList != null)
                {
                    outerActionList.AddRange(outerAnotherActionList);
                }
            }

            actions = outerActionList.ToArray();
        }

        /// <summary>
        /// Rewrites every keyframe of the property's parameters with the given paste-stage flag.
        /// The point, including its time and value, is reused, while interpolation is reset to
        /// linear with Ease and anchor points are dropped.
        /// </summary>
        private void GetModifyKeyframeIsPasteStageAction(ExtendedParameterValueProperty property, out object actions, bool isPasteStage)
        {
            actions = null;
            int[] ids = this.GetPropertyIDs(property.ValueProperty);
            if (ids.Length == 0)
            {
                return;
            }

            List<OperatorInterpolationAction> outerActionList = new List<OperatorInterpolationAction>();

            foreach (int id in ids)
            {
                var parameter = this._iEP.GetParameter(id);
                string parameterName = this.GetParamNameFromID(id);

                foreach (var keyframe in parameter.Keyframes)
                {
                    OperatorInterpolationAction action = new OperatorInterpolationAction();
                    action.type = OperatorInterpolationActionType.SetKeyframe;
                    action.ParameterStringID = parameterName;
                    action.ParameterID = id;
                    ParameterPoint newParameterPoint = keyframe.key;

                    action.key = new Keyframe(newParameterPoint, null, InterpolationTypes.linear, TimeInterpolation.Ease);

                    action.key.SetIsPasteStage(isPasteStage);

                    outerActionList.Add(action);
                }
            }

            actions = outerActionList.ToArray();
        }

        /// <summary>
        /// Returns a new array, empty when the property has no mapping. Callers treat an empty
        /// array as "nothing to edit".
        /// </summary>
        private int[] GetPropertyIDs(ValuePropertyBase property)
        {
            if (!this._Bag2FX.ContainsKey(property.ID))
            {
                return new int[0];
            }

            List<int> ids = new List<int>();
            foreach (int id in this._Bag2FX[property.ID])
            {
                ids.Add(id);
            }

            return ids.ToArray();
        }

        /// <summary>
        /// Matches by DataContext reference; the first matching control wins, and null is returned
        /// when the list is null or none match.
        /// </summary>
        private TimelineKeyframeControl GetSelectKeyframeControl(ExtendedParameterValueProperty epv)
        {
            if (this.SelectKeyframeControls == null)
            {
                return null;
            }

            foreach (TimelineKeyframeControl control in this.SelectKeyframeControls)
            {
                if (control.DataContext as ExtendedParameterValueProperty == epv)
                {
                    return control;
                }
            }

            return null;
        }

        /// <summary>
        /// A keyframe counts as selected only when its property is in SelectedPropertys, the index
        /// is inside Keyframes, a selected control exists for it, and that control's button at the
        /// same index is selected.
        /// </summary>
        private bool IsKeyframeSelect(ExtendedParameterValueProperty item, int index)
        {
            bool isSelected = false;
            if (item != null && this.SelectedPropertys != null && this.SelectedPropertys.Contains(item))
            {
                if (item.Keyframes != null && item.Keyframes.Count > index)
                {
                    TimelineKeyframeControl control = this.GetSelectKeyframeControl(item);
                    if (control != null && control.TimelinePanel.Children.Count > index)
                    {
                        TimelineItem timelineItem = control.TimelinePanel.Children[index] as TimelineItem;
                        TimelineKeyframeButton keyframeButton = timelineItem == null ? null : timelineItem.Content as TimelineKeyframeButton;
                        isSelected = keyframeButton != null && keyframeButton.IsSelected;
                    }
                }
            }

            return isSelected;
        }

        private bool IsKeyframeSelect(ExtendedParameterValueProperty item)
        {
            bool isSelected = false;
            if (item != null && this.SelectedPropertys != null && this.SelectedPropertys.Contains(item))
            {
                // Anything other than a Keyframe in SelectedKeyframe counts as not selected.
                if (item.SelectedKeyframe is Keyframe)
                {
                    int index = item.Keyframes.IndexOf((Keyframe)item.SelectedKeyframe);
                    return this.IsKeyframeSelect(item, index);
                }
            }

            return isSelected;
        }

        private void GetDeleteKeyframeAction(ExtendedParameterValueProperty item, out object actions)
        {
            // With no selected keyframe on the item and none marked selected, the keyframe under
            // the playhead, minus the lock shift, is removed instead.
            if (item.SelectedKeyframe == null && !item.IsHasKeyframeSelected())
            {
                MTime time = item.Position - item.GetLockTimeShift();
                this.RemoveKeyframe_Internel(item, time, out actions);
                return;
            }


            List<OperatorInterpolationAction> outerActionList = null;

            this.GetDeleteSelectKeyframeAction(ref outerActionList);

            if (this.GetAnotherDeleteKeyframeActions != null)
            {
                List<OperatorInterpolationAction> anotherActionList = null;
                this.GetAnotherDeleteKeyframeActions(ref anotherActionList);

                if (anotherActionList != null)
                {
                    outerActionList.AddRange(anotherActionList);
                }
            }

            actions = outerActionList.ToArray();
        }

        /// <summary>
        /// Serves as the paired side of GetAnotherDeleteKeyframeActions. It deletes every selected
        /// sub-item of each selected control. SelectedSubItem indexes are used as panel child
        /// indexes, and each button's StartTime minus RecIn gives key time; for example, 12.0 - 10
        /// = 2.0.
        /// </summary>
        public void GetDeleteSelectKeyframeAction(ref List<OperatorInterpolationAction> actionList)
        {
            actionList = new List<OperatorInterpolationAction>();
            foreach (TimelineKeyframeControl control in this.SelectKeyframeControls)
            {
                ExtendedParameterValueProperty item = control.DataContext as ExtendedParameterValueProperty;
                foreach (int index in item.SelectedSubItem)
                {
                    MTime time = (double)(((TimelineItem)control.TimelinePanel.Children[index]).GetValue(TimelinePanel.StartTimeProperty)) - this.RecIn;
                    object action;
                    this.RemoveKeyframe_Internel(item, time, out action);
                    actionList.AddRange(action as OperatorInterpolationAction[]);
                }
            }
        }

        /// <summary>
        /// Has three cases. With no selected keyframe on the item, it adds a hold keyframe at the
        /// playhead with the current interpolated value for each parameter. If the item's selected
        /// keyframe is among the selected buttons, every selected keyframe is deleted. Otherwise,
        /// the keyframe at the playhead is deleted.
        /// </summary>
        private void GetToggleKeyframeAction(ExtendedParameterValueProperty item, out object actions)
        {
            actions = null;
            int[] ids = this.GetPropertyIDs(item.ValueProperty);
            if (ids.Length == 0)
            {
                return;
            }

            MTime time = item.Position - item.GetLockTimeShift();
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();

            if (item.SelectedKeyframe == null)
            {
                foreach (int id in ids)
                {
                    var parameter = this._iEP.GetParameter(id);
                    if (parameter == null)
                    {
                        continue;
                    }

                    string parameterName = this.InternelGetParamNameFromID(id);

                    Keyframe keyframe = new Keyframe(new ParameterPoint(parameter.InterpolatedValue(time), time)
                    {
                        ParameterPointTimeType = ParameterPointTimeTypes.Time
                    }, null, InterpolationTypes.hold, TimeInterpolation.Ease);

                    var action = new OperatorInterpolationAction()
                    {
                        type = OperatorInterpolationActionType.AddKeyframe,
                        key = keyframe,
                        ParameterID = id,
                        ParameterStringID = parameterName
                    };
                    actionList.Add(action);
                }

                actions = actionList.ToArray();
            }
            else if (this.IsKeyframeSelect(item))
            {
                foreach (TimelineKeyframeControl control in this.SelectKeyframeControls)
                {
                    ExtendedParameterValueProperty ext = control.DataContext as ExtendedParameterValueProperty;
                    foreach (object child in control.TimelinePanel.Children)
                    {
                        TimelineItem tml = child as TimelineItem;
                        TimelineKeyframeButton keyframeButton = tml == null ? null : tml.Content as TimelineKeyframeButton;
                        if (keyframeButton != null && keyframeButton.IsSelected)
                        {
                            // Each deletion uses the button's own panel time, converted back by
                            // subtracting RecIn, not the playhead.
                            time = (double)(tml.GetValue(TimelinePanel.StartTimeProperty)) - this.RecIn;
                            object action;
                            this.RemoveKeyframe_Internel(ext, time, out action);
                            OperatorInterpolationAction[] actionsp = action as OperatorInterpolationAction[];
                            if (actionsp != null)
                            {
                                actionList.AddRange(actionsp);
                            }
                        }
                    }
                }
                actions = actionList.ToArray();
            }
            else
            {
                this.RemoveKeyframe_Internel(item, time, out actions);
            }
        }

        /// <summary>
        /// Emits one DeleteKeyframe per mapped parameter that has a keyframe at time. Parameters
        /// without one are skipped, so the array can be empty. actions is null only when the
        /// property has no mapping.
        /// </summary>
        private void RemoveKeyframe_Internel(ExtendedParameterValueProperty item, MTime time, out object actions)
        {

            actions = null;
            int[] ids = this.GetPropertyIDs(item.ValueProperty);
            if (ids.Length == 0)
            {
                return;
            }

            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            foreach (int id in ids)
            {
                var parameter = this._iEP.GetParameter(id);
                if (parameter == null)
                {
                    continue;
                }

                string parameterName = this.InternelGetParamNameFromID(id);

                Keyframe keyframe = new Keyframe();
                keyframe.SetGroupID(-1);
                if (this.GetKeyframeAtTime(parameter.Keyframes, time, ref keyframe))
                {
                    OperatorInterpolationAction action = new OperatorInterpolationAction()
                    {
                        type = OperatorInterpolationActionType.DeleteKeyframe,
                        key = keyframe,
                        ParameterStringID = parameterName,
                        ParameterID = id
                    };

                    actionList.Add(action);
                }
            }
            actions = actionList.ToArray();
        }

        private bool GetKeyframeAtTime(IList<Keyframe> list, MTime time, ref Keyframe key)
        {
            // Both sides are frame-aligned before comparing, so times that snap to the same frame
            // match despite small floating-point differences.
            MTime compareTime = new MTime((double)time).Align(this.FrameLength);
            foreach (Keyframe datum in list)
            {
                ParameterPoint point = datum.key;
                if (new MTime((double)point.Time).Align(this.FrameLength) == compareTime)
                {
                    key = datum;
                    return true;
                }

                // Anchor point times also count as a hit, and the owning keyframe is returned for
                // them.
                ParameterPoint[] points = datum.AnchorPoints;
                if (points != null && points.Length != 0)
                {
                    foreach (ParameterPoint point2 in points)
                    {
                        if (new MTime((double)point2.Time).Align(this.FrameLength) == compareTime)
                        {
                            key = datum;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Turns a finished value edit into a SetKeyframe at Position for each mapped parameter ID.
        /// Doubles map directly, Int64 values are narrowed to Int32 (Convert.ToInt32 throws
        /// OverflowException outside that range), and colors are split by ID order: first ID R,
        /// second G, third B. Other value types are skipped.
        /// </summary>
        private void OnParameterChanged(ValuePropertyBase sender, int id, bool commit)
        {
            string name = null;
            TitlerValue eepxData = MotionPropertyHelper.GetMotionParameterChanged(sender, ref name);
            if (eepxData == null)
            {
                return;
            }

            if (!this._Bag2FX.Contains(name))
            {
                return;
            }

            IList<int> ids = this._Bag2FX[name];
            if (ids == null || ids.Count == 0)
            {
                return;
            }

            double curpositionTime = this.Position;

            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();

            foreach (int i in ids)
            {
                string parameterName = this.InternelGetParamNameFromID(i);
                OperatorInterpolationAction action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.SetKeyframe;
                action.ParameterStringID = parameterName;
                action.ParameterID = i;

                ParameterPoint parameterPoint = new ParameterPoint();

                if (eepxData.ValueType == TitlerValueType.Double)
                {
                    parameterPoint = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, (double)eepxData.Value), curpositionTime);
                }
                else if (eepxData.ValueType == TitlerValueType.Int64)
                {
                    parameterPoint = new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32((long)eepxData.Value)), curpositionTime);
                }
                else if (eepxData.ValueType == TitlerValueType.Color)
                {
                    var order = ids.IndexOf(i);
                    TitlerColor color = eepxData.Value as TitlerColor;
                    if (order == 0)
                    {
                        parameterPoint = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, Convert.ToDouble(color.ColorR)), curpositionTime);
                    }

                    if (order == 1)
                    {
                        parameterPoint = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, Convert.ToDouble(color.ColorG)), curpositionTime);
                    }

                    if (order == 2)
                    {
                        parameterPoint = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, Convert.ToDouble(color.ColorB)), curpositionTime);
                    }
                }
                else
                {
                    continue;
                }

                action.key = new Keyframe(parameterPoint, null, InterpolationTypes.linear, TimeInterpolation.Ease);
                actionList.Add(action);
            }

            this.OnParametersChanged(actionList.ToArray(), commit);
        }

        /// <summary>
        /// Emits EnableKeyframe or DisableKeyframe for each ID; these carry only the parameter's
        /// name. When Position is above 0, it also adds a hold keyframe there with the current
        /// interpolated value, so the value at the playhead is kept. At position 0 no extra
        /// keyframe is added. The batch is always committed.
        /// </summary>
        private void EnableKeyframe(IList<int> ids, bool keyframeEnable)
        {
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            foreach (int i in ids)
            {
                string parameterName = this.InternelGetParamNameFromID(i);
                OperatorInterpolationAction action = new OperatorInterpolationAction();
                action.type = keyframeEnable ? OperatorInterpolationActionType.EnableKeyframe : OperatorInterpolationActionType.DisableKeyframe;
                action.ParameterStringID = parameterName;
                actionList.Add(action);

                if (this.Position > 0)
                {
                    IParameter parameter = this._iEP.GetParameter(i);
                    Keyframe keyframe = new Keyframe(new ParameterPoint(parameter.InterpolatedValue(this.Position), this.Position)
                    {
                        ParameterPointTimeType = ParameterPointTimeTypes.Time
                    }, null, InterpolationTypes.hold, TimeInterpolation.Ease);
                    action = new OperatorInterpolationAction();
                    action.type = OperatorInterpolationActionType.AddKeyframe;
                    action.key = keyframe;
                    action.ParameterID = i;
                    action.ParameterStringID = parameterName;
                    actionList.Add(action);
                }
            }

            this.OnParametersChanged(actionList.ToArray(), true);
        }

        private void OnParametersChanged(OperatorInterpolationAction[] actions, bool commit)
        {
            // Without a subscriber, every generated action batch is dropped.
            if (this.ParametersChanged != null)
            {
                this.ParametersChanged(actions, commit);
            }
        }

        private string InternelGetParamNameFromID(int id)
        {
            // Falls back to an empty string when no name lookup is set.
            if (this.GetParamNameFromID != null)
            {
                return this.GetParamNameFromID(id);
            }

            return string.Empty;
        }

        /// <summary>
        /// Sink for every action batch this model produces. commit is false for in-progress edits.
        /// </summary>
        public delegate void ParametersChangedHandler(OperatorInterpolationAction[] actions, bool commit);
        public ParametersChangedHandler ParametersChanged;

        public delegate string GetParamNameFromIDHandler(int id);
        /// <summary>
        /// Several methods call this delegate directly (paste, drag, group and paste-stage
        /// actions), so it must be assigned before those run. Only the Internel wrapper tolerates
        /// it being unset.
        /// </summary>
        public GetParamNameFromIDHandler GetParamNameFromID;

        /// <summary>
        /// This and the GetAnother... fields below link this model to a paired model. Each one is
        /// optional and checked for null before use, and its results are appended after this
        /// model's own.
        /// </summary>
        public SyncDisplayKeyframeEventHandler SyncAnotherDisplayKeyframe;

        public delegate void GetSelectPropertyDragRangeHandler(double frameLength, out double min, out double max);
        public GetSelectPropertyDragRangeHandler GetAnotherSelectPropertyDragRange;

        public delegate object GetAnotherSelectPropertiesHandler();
        public GetAnotherSelectPropertiesHandler GetAnotherSelectProperties;

        public delegate void GetDealDragKeyframeActionsHandler(string type, ExtendedParameterValueProperty item, ref List<OperatorInterpolationAction> actionList);
        public GetDealDragKeyframeActionsHandler GetAnotherDealDragKeyframeActions;

        public delegate string GetCopyKeyframePropertyStringHandler(ExtendedParameterValueProperty item, MTime time);
        public GetCopyKeyframePropertyStringHandler GetAnotherCopyKeyframePropertyString;

        public delegate bool CanGetPropFromXmlElementHandler(XmlElement parameterElement);
        public CanGetPropFromXmlElementHandler CanGetAnotherPropFromXmlElement;

        public delegate void GetPasteActionsHandler(ExtendedParameterValueProperty item, bool isPasteBlank, ref List<OperatorInterpolationAction> actionList);
        public GetPasteActionsHandler GetAnotherPasteActions;

        public delegate void GetDeleteKeyframeActionHandler(ref List<OperatorInterpolationAction> actionList);
        public GetDeleteKeyframeActionHandler GetAnotherDeleteKeyframeActions;

        public delegate int GetMaxGroupIDFromBagHandler();
        public GetMaxGroupIDFromBagHandler GetAnotherMaxGroupIDFromBag;

        public delegate void GetGroupOrUngroupActionsHandler(int newGroupID, ref List<OperatorInterpolationAction> actionList);
        public GetGroupOrUngroupActionsHandler GetAnotherGroupOrUngroupActions;

        public delegate ValuePropertyBag GetPropertyBagHandler();
        public GetPropertyBagHandler GetAnotherPropertyBag;

        /// <summary>
        /// One entry per control, holding the selected keyframe times. Drags rewrite these times,
        /// and group and ungroup match them exactly.
        /// </summary>
        public List<SelectKeyframeItem> SelectKeyframes = new List<SelectKeyframeItem>();
        public List<ExtendedParameterValueProperty> SelectedPropertys = new List<ExtendedParameterValueProperty>();
        private SyncDisplayKeyframeEventHandler _syncDisplayKeyframeEventHandler;
        private GetTimelineKeyframeControlsHandler _getTimelineKeyframeControls;
        /// <summary>
        /// Not created by this class and may be null. Some readers guard against null, while others
        /// assume a list has been set.
        /// </summary>
        public List<TimelineKeyframeControl> SelectKeyframeControls;

        /// <summary>
        /// Write-only: the handler can be replaced but not read back.
        /// </summary>
        public SyncDisplayKeyframeEventHandler SyncDisplayKeyframeEvent
        {
            set
            {
                this._syncDisplayKeyframeEventHandler = value;
            }
        }

        public GetTimelineKeyframeControlsHandler GetTimelineKeyframeControls
        {
            set
            {
                this._getTimelineKeyframeControls = value;
            }
        }

        private uint _priority = 0;
        private bool _isSetPosition = false;
        private OperatorId _id = OperatorId.Empty;
        private double _frameLength = 0.04;
        private double _duration = 1;
        /// <summary>
        /// Passed to OnParameterChanged with each value edit.
        /// </summary>
        private int _layerID = -1;
        private bool _isDragKeyframe = false;

        private List<ValuePropertyBase> _BagProps = new List<ValuePropertyBase>();
        /// <summary>
        /// Maps a bag property's ID or name to one or more operator parameter IDs; a color property
        /// maps to three. Every keyframe command resolves its targets through this map.
        /// </summary>
        private MultiMap<string, int> _Bag2FX = new MultiMap<string, int>();
        private MultiMap<int, ValuePropertyBag> _FX2Bag = new MultiMap<int, ValuePropertyBag>();
        private Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag> _SubBags = new Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag>();

        /// <summary>
        /// The operator property being edited. It is null until RefreshPropertyBag receives a
        /// non-null value.
        /// </summary>
        private IOperatorProperty _iEP;
        /// <summary>
        /// Null until the first successful InitialPropertyBag.
        /// </summary>
        private ValuePropertyBag _bag;

        public ValuePropertyBag PropertyBag
        {
            get
            {
                return this._bag;
            }
        }

        /// <summary>
        /// Set during keyframe drags; while it is true, ResetBagValue and "Changing" commits are
        /// suppressed. Changes raise "IsDragKeyframe".
        /// </summary>
        public bool IsDragKeyframe
        {
            set
            {
                if (value != this._isDragKeyframe)
                {
                    this._isDragKeyframe = value;
                    this.OnPropertyChanged("IsDragKeyframe");
                }
            }
            get
            {
                return this._isDragKeyframe;
            }
        }

        private bool _canGroup = true;
        /// <summary>
        /// Stored and announced only; GroupOrUngroup does not consult it.
        /// </summary>
        public bool CanGroup
        {
            set
            {
                if (this._canGroup != value)
                {
                    this._canGroup = value;
                    this.OnPropertyChanged("CanGroup");
                }
            }
            get
            {
                return this._canGroup;
            }
        }

        private bool _canUngroup = true;
        /// <summary>
        /// Stored and announced only, like CanGroup.
        /// </summary>
        public bool CanUngroup
        {
            set
            {
                if (this._canUngroup != value)
                {
                    this._canUngroup = value;
                    this.OnPropertyChanged("CanUngroup");
                }
            }
            get
            {
                return this._canUngroup;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
