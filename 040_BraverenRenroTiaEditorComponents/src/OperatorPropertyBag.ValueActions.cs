/*
 * Turns edits made to value properties in this bag into arrays of OperatorInterpolationAction that
 * change parameters of the operator held in _iEP. _Bag2FX maps a bag item ID to the parameter IDs
 * it drives. _Bag2SubFX and _subProps cover nested sub-property bags, whose own operators are
 * rebuilt and packed into a SubProp parameter value. GetActionsForModifiedValueProperty sends each
 * edit down the normal or the sub-property path. When properties are locked together, the normal
 * path also clamps the edited value and adds actions for the partner properties, writing values
 * back into bag items between SetSuppressNotify(true) and SetSuppressNotify(false).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Braveren.AppFramework;
using System.Windows;
using System.Xml.Serialization;
using Braveren.TaltaNia;
using System.Globalization;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class OperatorPropertyBag : IOperatorPropertyData
    {
        #region 属性 与参数 同步

		/// <summary>
		/// Gets the IDs of the attached parameters to this bagItem and the locked parameters
		/// </summary>
		/// <param name="bagItem"></param>
		/// <returns>An array with the parameter IDs</returns>
		public int[] GetLocksIDS(ExtendedParameterValueProperty bagItem)
		{
			// The result lists parameter IDs in first-seen order with no duplicates: first those
			// of the item's own inner property, then those of each locked partner. Example: own
			// IDs [3,5] and a partner with [5,7] give [3,5,7].
			ValuePropertyBase insideBagItem = bagItem.ValueProperty;
			List<int> IDs = new List<int>();

			//If this bagItem have no attached parameters... return empty
			if (_Bag2FX.ContainsKey(insideBagItem.ID) == false)
				return IDs.ToArray();

			//Add all the IDs of attached parameters to this bagItem
			IList<int> ParameterIDs = _Bag2FX[insideBagItem.ID];
			foreach (int id in ParameterIDs)
			{
				// List.Contains is what keeps each ID only once across the own and partner lists.
				if (!IDs.Contains(id))
					IDs.Add(id);
			}


			//Add all the IDs of attached parameters to this bagItem, and to the locked IDs of this bagItem
			if (bagItem.PropertyLocking != null && bagItem.PropertyLocking.IsLocked)
			{
				for (int i = 0; i < bagItem.PropertyLocking.LockedProperties.Length; i++)
				{
					// The item itself is skipped. Partners that are not
					// ExtendedParameterValueProperty, or whose inner property has no _Bag2FX
					// entry, add nothing.
					if (bagItem.PropertyLocking.LockedProperties[i] != bagItem)
					{
						if (bagItem.PropertyLocking.LockedProperties[i] is ExtendedParameterValueProperty)
						{
							ValuePropertyBase newPropertyBag = (bagItem.PropertyLocking.LockedProperties[i] as ExtendedParameterValueProperty).ValueProperty;

							if (_Bag2FX.ContainsKey(newPropertyBag.ID))
							{
								ParameterIDs = _Bag2FX[newPropertyBag.ID];
								foreach (int id in ParameterIDs)
								{
									if (!IDs.Contains(id))
										IDs.Add(id);
								}
							}
						}
					}
				}
			}

			return IDs.ToArray();
		}

        /// <summary>
        /// Returns LockTime minus CurTime, or 0 when there is no operator or either time is NaN.
        /// Example: LockTime 2.0 and CurTime 5.0 give -3.0, so the normal path writes keys at
        /// CurrentPos + 3.0.
        /// </summary>
        public double GetLockTimeShift()
		{
			double shiftTime = 0.0;

            if (_iEP != null && !double.IsNaN(_iEP.LockTime) && !double.IsNaN(_iEP.CurTime))
            {
				shiftTime = _iEP.LockTime - _iEP.CurTime;
			}

			return shiftTime;
		}

		/// <summary>
		/// 实际改变 _iEP成员
		/// </summary>
		/// <param name="bagItem"></param>
		/// <returns></returns>
        private bool AsynToProperty(ValuePropertyBase bagItem)
        {
            // Applies an edit straight to _iEP using only the normal (non-sub) path.
            // ModifyOperator is called with MTime.Zero and its result replaces _iEP. Returns false
            // when no action array was produced, for example when the item has no _Bag2FX entry.
            object actions;

            GetActionsForModifiedValueNormalProperty(bagItem, out actions);
            if (actions is OperatorInterpolationAction[])
            {
                OperatorInterpolationAction[] acts = actions as OperatorInterpolationAction[];
                _iEP = PublicInterface.Get<IOperatorPropertyHelper>().ModifyOperator(_iEP, acts, MTime.Zero);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles two cases. If the parent of the nearest sub-property bag is not registered in
        /// _Bag2SubFX, the edit is passed down recursively to every child bag in _subProps, and
        /// changed children are repacked. Otherwise the child bag that owns that sub-property bag
        /// applies the edit to its own operator, and one SubProp Change is built from all sibling
        /// operators.
        /// </summary>
        private void GetActionsForModifiedValueSubProperty(ValuePropertyBase bagItem, out object actions)
        {
            actions = null;
            ValuePropertyBag subRoot = FindRootSubProp(bagItem);
            ValuePropertyBag parentBag = subRoot?.Parent as ValuePropertyBag;

            // Without an enclosing sub-property bag whose parent is a ValuePropertyBag, actions
            // stay null.
            if (parentBag == null)
                return;
            if (_Bag2SubFX.ContainsKey(parentBag.ID) == false)
            {
                actions = null;
                var propActions = new List<OperatorInterpolationAction>();
                foreach (var pair in _subProps)
                {
                    var iProps = new List<IOperatorProperty>();
                    bool bChanged = false;
                    foreach (var prop in pair.Value)
                    {
                        IOperatorProperty op = prop._iEP;
                        // Each child returns null unless the edit lies in its own subtree, so
                        // usually only one child per list changes.
                        prop.GetActionsForModifiedValueSubProperty(bagItem, out var act);
                        if (act is OperatorInterpolationAction[])
                        {
                            var propAct = act as OperatorInterpolationAction[];
                            op = PublicInterface.Get<IOperatorPropertyHelper>().ModifyOperator(prop._iEP, propAct, MTime.Zero);
                            bChanged = true;
                        }
                        // Unchanged child operators are added as well, so the SubProp value always
                        // holds the full child list in its original order.
                        iProps.Add(op);
                    }
                    if (bChanged)
                    {
                        var act = new OperatorInterpolationAction
                        {
                            type = OperatorInterpolationActionType.Change,
                            ParameterID = pair.Key,
                            key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iProps.ToArray()),
                            CurrentPos))
                        };
                        propActions.Add(act);
                    }
                }
                if (propActions.Count > 0)
                    actions = propActions.ToArray();
                return;
            }
            var propId = _Bag2SubFX[parentBag.ID];
            if (_subProps.ContainsKey(propId) == false)
                return;
            var props = _subProps[propId];
            var myIProps = new List<IOperatorProperty>();
            var bFind = false;
            for (var i = 0; i < props.Count; ++i)
            {
                // The match is by reference against the sub-property bag found above. If
                // AsynToProperty fails, the method returns with actions still null.
                if (props[i]._bag == subRoot)
                {
                    if (!props[i].AsynToProperty(bagItem))
                        return;
                    bFind = true;
                }
                // The operator is read after AsynToProperty, so the list holds the modified
                // operator for the matched child.
                myIProps.Add(props[i]._iEP);
            }

            if (!bFind)
                return;

            var actList = new List<OperatorInterpolationAction>();
            // For the mask shape group operator, a Change that sets IsDisplayEffect to 1 is placed
            // ahead of the SubProp change.
            bool isMask = _iEP.ID == OperatorIDs.MaskShapeGroupID;
            if (ElromexTools.JalreVia.IsMaskShapeOperator(_iEP) && isMask)
            {
                var act = new OperatorInterpolationAction
                {
                    type = OperatorInterpolationActionType.Change,
                    ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect,
                    key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, 1), new MTime(CurrentPos)))
                };
                actList.Add(act);
            }

            var act2 = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.Change,
                ParameterID = propId,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, myIProps.ToArray()), CurrentPos))
            };
            actList.Add(act2);
            actions = actList.ToArray();
        }

        /// <summary>
        /// Sets _bSuppressNotify on this bag and on every ancestor reached through _parentProp.
        /// Callers set it to true around TextToValue writes and back to false afterwards.
        /// </summary>
        void SetSuppressNotify(bool value)
        {
            var p = this;
            while (p != null)
            {
                p._bSuppressNotify = value;
                p = p._parentProp;
            }
        }

        /// <summary>
        /// Builds Change actions at pos = CurrentPos minus the lock time shift, one for each mapped
        /// parameter. It then adds actions for locked partners, an optional SelectWhenChange
        /// parameter and mask display flags. The result is null only when the item has no _Bag2FX
        /// entry.
        /// </summary>
        private void GetActionsForModifiedValueNormalProperty(ValuePropertyBase BagItem, out object actions)
        {
            actions = null;
            if (_Bag2FX.ContainsKey(BagItem.ID) == false)
            {
                return;
            }

            IList<int> paramIDs = _Bag2FX[BagItem.ID];
            IList<ParameterValue> values;
            // Per-parameter actions are built only when GetIParametersAndValues returns one value
            // per ID. Otherwise acts may stay empty, and the lock helpers then change no actions.
            GetIParametersAndValues(BagItem, paramIDs, out values);

            List<OperatorInterpolationAction> acts = new List<OperatorInterpolationAction>();

            MTime pos = CurrentPos - GetLockTimeShift();

            bool containMask = false;
            var isRectangleMask = false;
            // Only when the mask path parameter is mapped is the graph type read at pos. Graph
            // type values 3 and 4 set isRectangleMask, which gives the path key Step interpolation
            // with linear time interpolation.
            foreach (int id in paramIDs)
            {
                if (id == EffectGuidParameterIDs.MaskParameterID_PathID)
                {
                    containMask = true;
                    break;
                }
            }
            if (containMask == true)
            {
                
                IParameter Param = _iEP.GetParameter(EffectGuidParameterIDs.MaskParameterID_PathID);
                if (Param != null)
                {
                    Param = _iEP.GetParameter(OperatorIDs.MaskGraphCommonID_GraphType);
                    if (Param != null)
                    {
                        ParameterValue mgType = Param.InterpolatedValue(pos);
                        var vpbMGtype = mgType as TypedParameterValue<int>;
                        if(vpbMGtype != null)
                        {
                            int nType = (int)Convert.ChangeType(vpbMGtype.Value, typeof(int));
                            if (nType == 3 || nType == 4)
                            {
                                isRectangleMask = true;
                            }
                            
                        }
                    }
                    
                }
            }
            if (paramIDs.Count == values.Count)
            {
                for (int i = 0; i < paramIDs.Count; i++)
                {
                    OperatorInterpolationAction act = new OperatorInterpolationAction();
                    // The type is first set to Set and later to Change, so every action added here
                    // ends up as Change.
                    act.type = OperatorInterpolationActionType.Set;
                    ParameterPoint point = new ParameterPoint(values[i], pos);
                    point.ParameterPointTimeType = _parameterPointTimeType;
                    if (paramIDs[i] == EffectGuidParameterIDs.MaskParameterID_PathID && isRectangleMask)
                    {
                        act.key = new Keyframe(point, null, InterpolationTypes.Step, TimeInterpolation.linear);
                    }
                    else
                    {
                        act.key = new Keyframe(point);
                    }

                    IParameter param = _iEP.GetParameter(paramIDs[i]);
                    // The key starts with GroupID -1 and is filled by GetKeyframeAtTime. Its
                    // IsBlank and GroupID are copied onto the new key, so a change at an existing
                    // keyframe keeps that keyframe's blank flag and group.
                    Keyframe key = new Keyframe();
                    key.SetGroupID(-1);
                    GetKeyframeAtTime(param.Keyframes, pos, ref key);

                    act.key.SetIsBlank(key.key.IsBlank);
                    act.key.SetGroupID(key.key.GroupID);

                    act.ParameterID = paramIDs[i];

                    act.type = OperatorInterpolationActionType.Change;
                    acts.Add(act);
                }
            }

            // Lock data is read from the wrapping ExtendedParameterValueProperty when the edited
            // item sits inside one.
            if (BagItem.Parent is ExtendedParameterValueProperty)
            {
                BagItem = BagItem.Parent;
            }

            // Example: lockRatio 2.0 stays 2.0 when the first locked property is edited and
            // becomes 0.5 when another one is edited.
            if (BagItem.PropertyLocking != null && BagItem.PropertyLocking.IsLocked)
            {
                // The ratio shouldn't be recalculated everytime a slider value changes, it could create deviation/drift.
                double ratio = BagItem.PropertyLocking.lockRatio;

                // Adpat the ratio depending on the bag which triggered the slider move.
                if (BagItem.PropertyLocking.LockedProperties[0] != BagItem)
                {
                    ratio = 1.0 / ratio;
                }

                // Clamping runs first, because it can rewrite the leading actions that the partner
                // actions copy their type, time and blank flag from.
                CheckLockedValueRange(BagItem, ratio, acts);

                for (int i = 0; i < BagItem.PropertyLocking.LockedProperties.Length; i++)
                {
                    if (BagItem.PropertyLocking.LockedProperties[i] != BagItem)
                    {
                        GetActionsForLockedValueProperty(BagItem, BagItem.PropertyLocking.LockedProperties[i], acts, ratio);
                    }
                }
            }

            // The control description found for the first mapped parameter can name another
            // parameter in its SelectWhenChange attribute. That parameter gets a Change to int 1
            // at pos. An attribute that does not parse as an int adds nothing.
            var eleDesc = FindControlDescription(_iEED.Elements, paramIDs[0]);
            if (eleDesc != null) {
                var attr = eleDesc.GetAttribute("SelectWhenChange");
                int selectParameterId;
                if (int.TryParse(attr, out selectParameterId)) {
                    OperatorInterpolationAction act = new OperatorInterpolationAction();
                    act.type = OperatorInterpolationActionType.Change;
                    ParameterPoint point = new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, 1), pos);
                    act.key = new Keyframe(point);

                    IParameter param = _iEP.GetParameter(selectParameterId);
                    Keyframe key = new Keyframe();
                    key.SetGroupID(-1);
                    GetKeyframeAtTime(param.Keyframes, pos, ref key);

                    act.key.SetIsBlank(key.key.IsBlank);
                    act.key.SetGroupID(key.key.GroupID);

                    act.ParameterID = selectParameterId;

                    acts.Add(act);
                }
            }
            // For mask shape operators, IsDisplayEffect is set to 1 at CurrentPos, while its blank
            // flag is looked up at the shifted pos. For the mask group operator, the same action
            // is also applied to every shape child, and the rebuilt list is sent as a
            // MaskGroupID_Shapes SubProp change.
            if (ElromexTools.JalreVia.IsMaskShapeOperator(_iEP))
            {
                var isMask = _iEP.ID == OperatorIDs.MaskShapeGroupID;
                OperatorInterpolationAction displayAct = new OperatorInterpolationAction();
                displayAct.type = OperatorInterpolationActionType.Change;
                displayAct.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
                displayAct.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, 1), new MTime(CurrentPos)));

                IParameter displayParam = _iEP.GetParameter(displayAct.ParameterID);
                Keyframe displayKey = new Keyframe();
                displayKey.SetGroupID(-1);
                GetKeyframeAtTime(displayParam.Keyframes, pos, ref displayKey);
                displayAct.key.SetIsBlank(displayKey.key.IsBlank);

                // actions1 wraps only the display action, so each child operator gets just that
                // flag change.
                OperatorInterpolationAction[] actions1 = new OperatorInterpolationAction[] { displayAct };
                acts.Add(displayAct);
                
                if (isMask && _subProps.ContainsKey(OperatorIDs.MaskGroupID_Shapes))
                {
                    List<OperatorPropertyBag> props = _subProps[OperatorIDs.MaskGroupID_Shapes];
                    List<IOperatorProperty> iProps = new List<IOperatorProperty>();
                    var helper = PublicInterface.Get<IOperatorPropertyHelper>();
                    OperatorInterpolationAction act;
                    for (int i = 0; i < props.Count; i++)
                    {
                        iProps.Add(helper.ModifyOperator(props[i]._iEP, actions1, (MTime)0.0));
                    }
                    act = new OperatorInterpolationAction();
                    act.type = OperatorInterpolationActionType.Change;
                    act.ParameterID = OperatorIDs.MaskGroupID_Shapes;
                    act.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iProps.ToArray()),
                        CurrentPos));
                    acts.Add(act);
                }
            }
            actions = acts.ToArray();
        }

        /// <summary>
        /// Any IsSubProp ancestor bag sends the edit down the sub-property path. All other edits
        /// take the normal path.
        /// </summary>
        private void GetActionsForModifiedValueProperty(ValuePropertyBase BagItem, out object actions)
        {
            actions = null;
            var isSub = FindRootSubProp(BagItem) != null;
            if (isSub)
                GetActionsForModifiedValueSubProperty(BagItem, out actions);
            else
                GetActionsForModifiedValueNormalProperty(BagItem, out actions);
        }

        /// <summary>
        /// Walks up from the parent, or from the bag itself when includeSelf is true, and returns
        /// the first ValuePropertyBag with IsSubProp set. That is the nearest such bag. Returns
        /// null when none is found.
        /// </summary>
        public ValuePropertyBag FindRootSubProp(ValuePropertyBase bag, bool includeSelf = false)
        {
            ValuePropertyBase pbag = bag.Parent;
            if (includeSelf)
                pbag = bag;
            while (pbag != null)
            {
                if (pbag is ValuePropertyBag && (pbag as ValuePropertyBag).IsSubProp)
                    return pbag as ValuePropertyBag;
                pbag = pbag.Parent;
            }
            return null;
        }

        /// <summary>
        /// Depth-first search through nested group descriptions. It returns the first control
        /// description whose ParameterIDs contains id, or null when elements is null or nothing
        /// matches.
        /// </summary>
        public IOperatorEditorControlDescription FindControlDescription(IList<IOperatorEditorElement> elements, int id)
        {
            IOperatorEditorControlDescription desc = null;
            if(elements != null) {
                foreach (var ele in elements)
                {
                    if (ele is IOperatorEditorGroupDescription)
                    {
                        IOperatorEditorGroupDescription groupEditorDesc = (IOperatorEditorGroupDescription)ele;
                        desc = FindControlDescription(groupEditorDesc.Elements, id);
                        if (desc != null)
                            break;
                    }
                    else if (ele is IOperatorEditorControlDescription)
                    {
                        var d = (IOperatorEditorControlDescription)ele;
                        if (d.ParameterIDs.Contains(id))
                        {
                            desc = d;
                            break;
                        }
                    }
                }
            }
            return desc;
        }

        /// <summary>
        /// Returns Activate or Deactivate from IsActive, together with an int[] of the mapped IDs
        /// that exist on _iEP, which may be empty. Both outputs are null for an unmapped item.
        /// </summary>
        public void GetActionsForVisibleProperty(ValuePropertyBase BagItem, out object actions, out object parameters)
        {
            actions = null;
            parameters = null;

            if (_Bag2FX.ContainsKey(BagItem.ID) == false)
            {
                return;
            }
            IList<int> paramIDs = _Bag2FX[BagItem.ID];
            System.Collections.ArrayList validParams = new System.Collections.ArrayList();
            for (int i = 0; i < paramIDs.Count; i++)
            {
                IParameter param = _iEP.GetParameter(paramIDs[i]);
                if (param != null)
                {
                    validParams.Add(paramIDs[i]);
                }
            }
            actions = BagItem.IsActive ? OperatorParameterAction.Activate : OperatorParameterAction.Deactivate;
            parameters = validParams.ToArray(typeof(int));
        }
        #endregion 属性 与参数 同步

        #region
        /// <summary>
        /// Narrows the edited value's own range with each locked partner of the same type, using
        /// partner min + 0.1 × ratio and partner max × ratio + partner min × (1 − ratio). Example:
        /// own range [0,100], partner [0,50], ratio 2 give the bounds [0.2,100], so a value of 0.1
        /// is raised to 0.2.
        /// </summary>
        private bool CheckLockedValueRange(ValuePropertyBase BagItem, double lockRatio, List<OperatorInterpolationAction> _actions)
        {
            //check user selected one of the locked params:
            bool modified = false;
            var BagItemObject = BagItem;
            if (BagItem is ExtendedParameterValueProperty)
                BagItemObject = (BagItem as ExtendedParameterValueProperty).ValueProperty;

            if (BagItemObject == null)
                return false;

            //the value of the valus user changed
            double CurrentValue = (BagItemObject as ValuePropertyDouble).Value;
            double lowerBound = (BagItemObject as ValuePropertyDouble).MinRange;
            double upperBound = (BagItemObject as ValuePropertyDouble).MaxRange;
            double min0 = 0.0;
            double max0 = 0.0;

            //find max min range
            for (int i = 0; i < BagItem.PropertyLocking.LockedProperties.Length; i++)
            {
                var prop = BagItem.PropertyLocking.LockedProperties[i];
                if (prop is ExtendedParameterValueProperty)
                    prop = (prop as ExtendedParameterValueProperty).ValueProperty;

                if (prop == null || prop == BagItemObject || BagItemObject.GetType() != prop.GetType())
                    continue;

                min0 = (prop as ValuePropertyDouble).MinRange;
                max0 = (prop as ValuePropertyDouble).MaxRange;

                var lowerCandidate = min0 + 0.1 * lockRatio;
                if (lowerCandidate > lowerBound)
                    lowerBound = lowerCandidate;

                var upperCandidate = max0 * lockRatio + min0 * (1 - lockRatio);
                if (upperCandidate < upperBound)
                    upperBound = upperCandidate;
            }
            //In case the min range of the current property is below the locked ones 
            lowerBound = Math.Max(lowerBound, min0 + 0.1);

            if (CurrentValue < lowerBound)
            {
                CurrentValue = lowerBound;
                modified = true;
            }

            else if (CurrentValue > upperBound)
            {
                CurrentValue = upperBound;
                modified = true;
            }

            // With no actions there is nothing to rewrite, so only the flag is returned.
            if (_actions.Count < 1)
            {
                return modified;
            }

            if (modified)
            {
                // For each mapped ID, one action is removed from the front and a Change carrying
                // the clamped value is appended. Type and time come from the first action before
                // removal, and the normal path puts the mapped actions first in the list.
                IList<int> ids = _Bag2FX[BagItemObject.ID];
                ParameterType type = (_actions[0].key.key.Value as TypedParameterValue<double>).ValueType;
                TypedParameterValue<double> vaule = new TypedParameterValue<double>(type, CurrentValue);
                ParameterPoint point = new ParameterPoint(vaule, _actions[0].key.key.Time);
                point.ParameterPointTimeType = _parameterPointTimeType;

                for (int i = 0; i < ids.Count; i++)
                {
                    OperatorInterpolationAction act = new OperatorInterpolationAction();
                    act.type = OperatorInterpolationActionType.Set;
                    act.key = new Keyframe(point);
                    act.ParameterID = ids[i];

                    act.type = OperatorInterpolationActionType.Change;
                    _actions.RemoveAt(0);
                    _actions.Add(act);
                }

                SetSuppressNotify(true);
                // The clamped value is written back into the bag item as invariant-culture text
                // while notification is suppressed.
                BagItemObject.TextToValue(((_actions[0].key.key.Value as TypedParameterValue<double>)).Value.ToString(CultureInfo.InvariantCulture));
                SetSuppressNotify(false);
            }
            return modified;
        }

        /// <summary>
        /// Derives the partner's value from the master as (master value − master MinRange) / ratio
        /// + MinRange. Example: master 10, MinRange 0, ratio 2 give 5. It appends a Change for each
        /// partner parameter and then writes the text into the partner property.
        /// </summary>
        private void GetActionsForLockedValueProperty(ValuePropertyBase master, ValuePropertyBase slave, List<OperatorInterpolationAction> _actions, double lockRatio)
        {
            if (slave is ExtendedParameterValueProperty)
            {
                slave = (slave as ExtendedParameterValueProperty).ValueProperty;
            }
            if (master is ExtendedParameterValueProperty)
            {
                master = (master as ExtendedParameterValueProperty).ValueProperty;
            }
            // Masters and partners of different concrete types are not linked.
            if (master == null || slave == null || master.GetType() != slave.GetType())
            {
                return;
            }

            //确认 该属性是否有 实际的参数可改变
            if (_Bag2FX.ContainsKey(slave.ID) == false)
            {
                return;
            }
            if (_actions.Count < 1)
            {
                return;
            }

            string str = master.ValueToText();
            double newVaule = 0.0;
            double minRange = 0.0;
            if (master is ValuePropertyDouble && slave is ValuePropertyDouble)
            {
                minRange = (master as ValuePropertyDouble).MinRange;
                double masterShiftedValue = (master as ValuePropertyDouble).Value - minRange;
                newVaule = (masterShiftedValue / lockRatio) + minRange;
                //we need to use the invariant culture here, otherwise text like "3,845" will be created for 3.845
                str = newVaule.ToString(CultureInfo.InvariantCulture);
            }

            IList<int> ids = _Bag2FX[slave.ID];

            // Only double properties produce actions. Each one copies the value type, time and
            // IsBlank from the first action in the list.
            if (master is ValuePropertyDouble)
            {
                ParameterType type = (_actions[0].key.key.Value as TypedParameterValue<double>).ValueType;
                TypedParameterValue<double> vaule = new TypedParameterValue<double>(type, newVaule);
                var point = new ParameterPoint(vaule, _actions[0].key.key.Time)
                {
                    IsBlank = _actions[0].key.key.IsBlank,
                    ParameterPointTimeType = _parameterPointTimeType
                };
                for (int i = 0; i < ids.Count; i++)
                {
                    ParameterPoint point1 = point;
                    if (!(master is ValuePropertyDouble) || !(slave is ValuePropertyDouble))
                    {
                        point1 = _actions[i].key.key;
                    }
                    OperatorInterpolationAction act = new OperatorInterpolationAction();
                    act.type = OperatorInterpolationActionType.Set;
                    act.key = new Keyframe(point1);
                    act.ParameterID = ids[i];

                    act.type = OperatorInterpolationActionType.Change;
                    _actions.Add(act);
                }
            }

            SetSuppressNotify(true);
            // For non-double properties of the same type, this write carries the master's own
            // ValueToText text unchanged.
            slave.TextToValue(str);
            SetSuppressNotify(false);
        }
        #endregion
    }
}
