/*
 * Keeps a parent operator's sub-properties in step with a list of child OperatorPropertyBag
 * instances, each wrapping its own IOperatorProperty (_iEP). The children are held in _subProps
 * under the parent parameter's ID, and _Bag2SubFX maps the container ValuePropertyBag's ID to that
 * parameter ID. A keyframe command on a child first edits that child's operator through
 * IOperatorPropertyHelper.ModifyOperator. Then every child's operator, in list order, is packed
 * into one SubProp-typed InsertKeyFrame action on the parent parameter at CurrentPos.
 * IParameterToSubProp builds or refreshes the children from a parameter value. SetValues copies
 * operator values into the bag's controls, and GetIParametersAndValues turns a control's value
 * back into typed parameter values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class OperatorPropertyBag : IOperatorPropertyData
    {
        /// <summary>
        /// Turns a child bag's SubPropKeyframesEnabled flag into interpolation actions. actions
        /// stays null when subBag is null, when its Parent is not a ValuePropertyBag, or when the
        /// mapped parameter ID has no child list in _subProps.
        /// </summary>
        public void GetSubBagKeyframesEnabledActions(ValuePropertyBag subBag, out Object actions)
        {
            actions = null;
            // The parent is the container bag whose ID keys _Bag2SubFX, not the child itself.
            ValuePropertyBag prop = (subBag == null) ? null : subBag.Parent as ValuePropertyBag;
            if((null == prop))
				return;
            int parentBagID;

            // A container that IParameterToSubProp never registered is handed to
            // GetActionsForSubPropOperator; the id it returns is not used here.
            if (!_Bag2SubFX.ContainsKey(prop.ID))
			{
                int id;
                GetActionsForSubPropOperator(subBag, out actions, SubPropOperator.SubBagKeyframeAction, out id, null);
				return;
			}

            // This is the ID of the SubProp parameter that holds the child array; the final
            // InsertKeyFrame action targets it.
            parentBagID = _Bag2SubFX[prop.ID];
            if (!_subProps.ContainsKey(parentBagID))
                return;
            List<OperatorPropertyBag> list = _subProps[parentBagID];
            List<IOperatorProperty> valueList = new List<IOperatorProperty>();

            IOperatorPropertyHelper opPropHelper = PublicInterface.Get<IOperatorPropertyHelper>();

            // Every child's operator goes into valueList in order, changed or not, because the
            // keyframe value must carry the whole array. Only the child whose _bag is subBag gets
            // modified.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i]._bag == subBag)
                {
                    // The direction follows the flag already set on the bag: true enables
                    // keyframes, false disables them.
                    OperatorParameterAction op = subBag.SubPropKeyframesEnabled ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;

                    List<ValuePropertyBase> paras = new List<ValuePropertyBase>();
                    GetBagPropertyList(subBag, paras);

                    for(int j = 0; j < paras.Count; j++)
                    {
					    // GetLocksIDS gives the parameter IDs behind one property; element 0 is
					    // the main ID tested below. When CurrentPos is unassigned, time zero is
					    // used.
					    int[] paramIDList = list[i].GetLocksIDS(paras[j] as ExtendedParameterValueProperty);
						if (!IsKeyframesBannedForever(list[i]._iEED.Elements, paramIDList[0]))  //only check the main parameter ID of paramIDList
							list[i]._iEP = opPropHelper.ModifyOperator(list[i]._iEP, op, paramIDList, CurrentPos == MTime.Unassigned ? MTime.Zero : CurrentPos, _parameterPointTimeType);
					}
                }
                valueList.Add(list[i]._iEP);
            }

            // One action whose keyframe value is the SubProp array of all child operators, placed
            // at CurrentPos.
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = parentBagID;
            action.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, valueList.ToArray()), CurrentPos));

            List<OperatorInterpolationAction> alist = new List<OperatorInterpolationAction>() { action };
            // Returned boxed as a one-element OperatorInterpolationAction[].
            actions = alist.ToArray();
        }

		/// <summary>
		/// Recursively collects the visible extended parameter properties under bag. Items that are
		/// not ValuePropertyBag are skipped, and nested sub-prop bags are never entered. A hidden
		/// extended item is descended into instead of added, so its visible descendants can still
		/// be collected.
		/// </summary>
		private void GetBagPropertyList(ValuePropertyBag bag, List<ValuePropertyBase> proList)
		{
			foreach (ValuePropertyBase item in bag.ValuePropertyList)
			{
                ValuePropertyBag subBag = item as ValuePropertyBag;
				if (null != subBag && !subBag.IsSubProp)
				{
					if (item is ExtendedParameterValueProperty  && subBag.Visible)
                    {
						proList.Add(item);
                    }
					else
						GetBagPropertyList(subBag, proList);
				}
			}
        }

        /// <summary>
        /// Applies a BagKeyframeOperator to one extended property inside a sub-prop child and
        /// returns the rebuilt parent keyframe as actions. In this path parameters stays null, and
        /// operators not named in the switch leave every child unchanged but still produce the
        /// action.
        /// </summary>
        private void GetSubKeyframeAction(BagKeyframeOperator op, ExtendedParameterValueProperty item, out Object actions, out Object parameters,
            bool getLockActions = true, bool isPanAndZoom = false, bool isPasteStage = false)
        {
            actions = parameters = null;


            // prop is the child bag that holds the item; it is compared against each child's _bag
            // below, and its parent is the container.
            ValuePropertyBag prop = FindRootSubProp(item.ValueProperty, false);
            ValuePropertyBag parentProp = (prop == null) ? null : prop.Parent as ValuePropertyBag;
            if ((null == parentProp))
                return;
            int parentBagID;

            if (!_Bag2SubFX.ContainsKey(parentProp.ID))
            {

                int id;
                // For an unregistered container, the operator and flags are forwarded and no
                // parent InsertKeyFrame is built here.
                GetActionsForSubPropOperator(item, out actions, SubPropOperator.SubKeyFrameAction, out id, null, null, getLockActions, op, isPanAndZoom);
                return;
            }

            parentBagID = _Bag2SubFX[parentProp.ID];
            if (!_subProps.ContainsKey(parentBagID))
                return;
            List<OperatorPropertyBag> list = _subProps[parentBagID];
            List<IOperatorProperty> valueList = new List<IOperatorProperty>();

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i]._bag == prop)
                {
                    switch (op)
                    {
                        // Copy only records the keyframe on the matching child and returns before
                        // any action is built, so actions stays null.
                        case BagKeyframeOperator.CopyKeyframe:
                            list[i].CopyNormalKeyframe(item);
                            return;
                        case BagKeyframeOperator.KeyfameEnabled:
                        case BagKeyframeOperator.PasteKeyframe:
                        case BagKeyframeOperator.ToggleKeyframe:
                        case BagKeyframeOperator.ModifyIsPasteStage:
                            {
                                list[i].AsynToKeyframe(op, item, getLockActions, isPanAndZoom, isPasteStage);
                                break;
                            }
                    }
                }
                // As in GetSubBagKeyframesEnabledActions, the whole child array is gathered so the
                // parent keyframe stays complete.
                valueList.Add(list[i]._iEP);
            }

            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = parentBagID;
            action.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, valueList.ToArray()), CurrentPos));

            List<OperatorInterpolationAction> alist = new List<OperatorInterpolationAction>() { action };
            actions = alist.ToArray();
        }

        /// <summary>
        /// Applies op to this child's own _iEP. KeyfameEnabled modifies it directly and returns.
        /// The other three operators build an OperatorInterpolationAction[] through the
        /// normal-keyframe methods, which is then applied with ModifyOperator; the parameters
        /// produced by toggling are dropped.
        /// </summary>
        private void AsynToKeyframe(BagKeyframeOperator op, ExtendedParameterValueProperty bagItem, bool getLockActions, bool isPanAndZoom, bool isPasteStage)
        {
            object actions = null;
            object parameters = null;

            IOperatorPropertyHelper opPropHelper = PublicInterface.Get<IOperatorPropertyHelper>();

            switch (op)
            {
                case BagKeyframeOperator.KeyfameEnabled:
                    {
                        // The direction comes from the item's current KeyframesEnabled value.
                        OperatorParameterAction action = bagItem.KeyframesEnabled ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;
                        int[] paramIDList = GetLocksIDS(bagItem);

                        IList<int> idList = new List<int>(paramIDList);
                        // Attributes on the main parameter's control description can widen the set
                        // of IDs being switched.
                        IOperatorEditorControlDescription eDCripion = FindControlDescription(_iEED.Elements, paramIDList[0]);
                        if (eDCripion != null)
                        {
                            int relatedId;
                            // DisableRelatedKeyFrames names one more parameter ID, added only when
                            // disabling. Example: IDs {10,11} with attribute "12" send {10,11,12}
                            // on disable; on enable the attribute is ignored.
                            string strVal = eDCripion.GetAttribute("DisableRelatedKeyFrames");
                            if (int.TryParse(strVal, out relatedId) && action == OperatorParameterAction.DisableKeyframes)
                            {
                                if (idList.Contains(relatedId) == false)
                                    idList.Add(relatedId);

                                paramIDList = idList.ToArray();
                            }
                            // When EnableRelatedKeyFrames is "true" (any case), enabling also
                            // switches on every other parameter group whose main control names
                            // this main ID in its own DisableRelatedKeyFrames; only that group's
                            // first ID is added.
                            strVal = eDCripion.GetAttribute("EnableRelatedKeyFrames");
                            if (!string.IsNullOrEmpty(strVal) && strVal.ToLower() == "true")
                            {
                                foreach (IList<int> parIDList in _Bag2FX.Values)
                                {
                                    int parID = parIDList[0];
                                    IOperatorEditorControlDescription EDCp = FindControlDescription(_iEED.Elements, parID);
                                    if (EDCp != null)
                                    {
                                        strVal = EDCp.GetAttribute("DisableRelatedKeyFrames");
                                        if (!string.IsNullOrEmpty(strVal))
                                        {
                                            // paramIDList[0] is still the main ID here, because
                                            // new IDs are only ever appended to the end of idList.
                                            if (int.TryParse(strVal, out relatedId) && relatedId == paramIDList[0] && action == OperatorParameterAction.EnableKeyframes)
                                            {
                                                if (idList.Contains(parID) == false)
                                                    idList.Add(parID);

                                                paramIDList = idList.ToArray();
                                            }
                                        }
                                    }
                                }

                            }
                        }
						// An unassigned CurrentPos falls back to time zero.
						_iEP = opPropHelper.ModifyOperator(_iEP, action, paramIDList, CurrentPos == MTime.Unassigned ? MTime.Zero : CurrentPos, _parameterPointTimeType);
                    }
                    return;
                case BagKeyframeOperator.PasteKeyframe:
                    PasteNormalKeyframe(bagItem, out actions, isPanAndZoom);
                    break;
                case BagKeyframeOperator.ToggleKeyframe:
                    GetToggleNormalKeyframeAction(bagItem, out actions, out parameters, getLockActions);
                    break;
                case BagKeyframeOperator.ModifyIsPasteStage:
                    GetModifyNormalKeyframeIsPasteStageAction(bagItem, out actions, isPasteStage);
                    break;
            }

            // Any result that is not an OperatorInterpolationAction[], including null, leaves _iEP
            // unchanged.
            if (actions is OperatorInterpolationAction[])
            {
                OperatorInterpolationAction[] opActions = actions as OperatorInterpolationAction[];
                _iEP = opPropHelper.ModifyOperator(_iEP, opActions, MTime.Zero);
            }
        }

        /// <summary>
        /// Linear search for the first keyframe whose own time, or any of whose anchor points,
        /// equals time. On a match it is written to key and true is returned; otherwise key is left
        /// as passed in.
        /// </summary>
        private bool GetKeyframeAtTime(IList<Keyframe> list, MTime time, ref Keyframe key)
        {
            foreach (Keyframe k in list)
            {
                if (k.key.Time == time)
                {
                    key = k;
                    return true;
                }
                ParameterPoint[] anchors = k.AnchorPoints;
                if (anchors != null && anchors.Length > 0)
                {
                    foreach (ParameterPoint pp in anchors)
                    {
                        if (pp.Time == time)
                        {
                            key = k;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds typed parameter values from a control's current value. PropertyQueried handlers
        /// get the first chance: if one sets Handled, its ValuesList is returned as is. Otherwise
        /// an empty list comes back when there is no operator or no IDs.
        /// </summary>
        protected void GetIParametersAndValues(ValuePropertyBase BagItem, IList<int> paramIDList, out IList<ParameterValue> valueList)
        {
            valueList = new List<ParameterValue>();
            if (PropertyQueried != null)
            {
                PropertyQueriedArgs propertyQueriedArgs = new PropertyQueriedArgs(BagItem, valueList);
                PropertyQueried(this, propertyQueriedArgs);
                if (propertyQueriedArgs.Handled)
                {
                    valueList = propertyQueriedArgs.ValuesList;
                    return;
                }
            }


            if (_iEP == null || paramIDList == null || paramIDList.Count == 0)
				return;

            // Colour needs at least three IDs, filled in r, g, b order; a goes to a fourth ID only
            // when exactly four are given.
            if (BagItem is ValuePropertyColor)
            {
                ValuePropertyColor co = BagItem as ValuePropertyColor;
                double a, r, g, b;
                ColorToParameters(co.Value, co.ColorSpaceHint, out a, out r, out g, out b);
                IParameter par = _iEP.GetParameter(paramIDList[0]);
                valueList.Add(ParmeterValueFromIParameter(par, r));
                par = _iEP.GetParameter(paramIDList[1]);
                valueList.Add(ParmeterValueFromIParameter(par, g));
                par = _iEP.GetParameter(paramIDList[2]);
                valueList.Add(ParmeterValueFromIParameter(par, b));
                if (paramIDList.Count == 4)
                {
                    par = _iEP.GetParameter(paramIDList[3]);
                    valueList.Add(ParmeterValueFromIParameter(par, a));
                }
            }
            else if (BagItem is ValuePropertyMaskColor)
            {
                ValuePropertyMaskColor bag = BagItem as ValuePropertyMaskColor;
                // Mask colour maps three IDs to min, max and invert, with invert as 1 or 0.
                double min = bag.Value.Min;
                double max = bag.Value.Max;
                double invert = bag.Value.Invert ? 1 : 0;
                IParameter par = _iEP.GetParameter(paramIDList[0]);
                valueList.Add(ParmeterValueFromIParameter(par, min));
                par = _iEP.GetParameter(paramIDList[1]);
                valueList.Add(ParmeterValueFromIParameter(par, max));
                par = _iEP.GetParameter(paramIDList[2]);
                valueList.Add(ParmeterValueFromIParameter(par, invert));

            }
			else if (BagItem is ValuePropertyTextAndFont)
			{
				// The helper replaces valueList with a list of its own.
				GetTextAndFontParametersAndValues(BagItem as ValuePropertyTextAndFont, paramIDList, out valueList);
			}
            else
            {
                // Each ID gets the same control value, shaped by that parameter's ValueType. IDs
                // with no parameter, and values the converter rejects (null), are skipped.
                // Example: a ValuePropertyInt of 3 over an Int and a Bool parameter yields Int 3
                // and Bool true. String values ignore the parameter type.
                for (int i = 0; i < paramIDList.Count; i++)
                {
                    int ID = paramIDList[i];
                    IParameter par = _iEP.GetParameter(ID);
                    if (par == null)
                        continue;
                    ParameterValue newPV = null;
                    if (BagItem is ValuePropertyDouble)
                        newPV = ParmeterValueFromIParameter(par, (BagItem as ValuePropertyDouble).Value);
                    else if (BagItem is ValuePropertyInt)
                        newPV = ParmeterValueFromIParameter(par, (double)(BagItem as ValuePropertyInt).Value);
                    else if (BagItem is ValuePropertyBool)
                        newPV = ParmeterValueFromIParameter(par, (BagItem as ValuePropertyBool).Value ? 1 : 0);
                    else if (BagItem is ValuePropertyMappedItemList)
                        newPV = ParmeterValueFromIParameter(par, (double)(BagItem as ValuePropertyMappedItemList).MappedSelectedItem);
                    else if (BagItem is ValuePropertyString)
                        newPV = new TypedParameterValue<string>(ParameterType.String, (BagItem as ValuePropertyString).Value);
                    else if (BagItem is ValuePropertyBinary)
                        newPV = ParmeterValueFromIParameter(par, (BagItem as ValuePropertyBinary).Value);
                    if (newPV != null)
                        valueList.Add(newPV);
                }
            }
		}

        /// <summary>
        /// Returns the live dictionary field, so changes made by callers affect this bag.
        /// </summary>
        public Dictionary<int, List<OperatorPropertyBag>> TheSubProps
        {
            get { return _subProps; }
        }

        /// <summary>
        /// Write-only switch; while it is true, SetValues returns false without touching the
        /// controls.
        /// </summary>
        public bool IgnoreSetValue
        {
            set { _ignoreSetValues = value; }
        }

        /// <summary>
        /// Copies _iEP's values into the bag's controls. It returns false when the operator or
        /// description is missing or writes are ignored, and true at once for an empty description.
        /// After the loop it refreshes the sub-prop name, visibility and motion-track flag, then
        /// the display-effect state, all read at time zero.
        /// </summary>
        private bool SetValues()
        {
            if (_iEP == null || _iEED == null || _ignoreSetValues)
                return false;
            if(_iEED.IsEmpty)
                return true;

			// Notifications stay off while every control is written and are switched back on after
			// the loop.
			SetSuppressNotify(true);
			// BaseCount is passed by ref to every helper call, so the count carries across the
			// elements in their listed order.
			int BaseCount = 0;
			IList<IOperatorEditorElement> childElems = _iEED.Elements;

			bool bDurationChanged = false;
            bool oldChangeRadiusFlag = false;
			foreach (IOperatorEditorElement defElem in childElems)
			{
				if (defElem is IOperatorEditorGroupDescription)
				{
					bool bParentHasKeyOrReset = false;
					bool bChildHasKeyOrReset = false;
					OperatorPropertyBagHelper.SetGroupValues(defElem as IOperatorEditorGroupDescription, ref BaseCount, _iEP, pos, ref bDurationChanged, Double.NaN, ref bParentHasKeyOrReset, ref bChildHasKeyOrReset, this);
				}
				else if (defElem is IOperatorEditorControlDescription)
				{
                    bool parentHasKeyOrReset = false;
                    bool childrenHasKeyOrReset = false;
                    // Control defaults are applied before the control values.
                    OperatorPropertyBagHelper.SetControlDefault(defElem as IOperatorEditorControlDescription, ref BaseCount, (double)pos, _iEP, this);
                    OperatorPropertyBagHelper.SetControlValues(defElem as IOperatorEditorControlDescription, ref BaseCount, (double)pos, _iEP, 
                        ref bDurationChanged, Double.NaN, ref oldChangeRadiusFlag, ref parentHasKeyOrReset, ref childrenHasKeyOrReset, this);
				}
			}
			SetSuppressNotify(false);

			if (IsSubProp)
			{
				UpdateSubPropName();

				// For mask shape operators, the motion-track parameter at time zero sets
				// IsMotionTrackEnable; any nonzero int means true.
				if (JalreVia.IsMaskShapeOperator(_iEP))
				{
					IParameter iIsMotionTrack = _iEP.GetParameter(OperatorIDs.MaskGraphCommonID_IsMotionTrackEnable);
					if (iIsMotionTrack != null)
					{
						ParameterValue val = iIsMotionTrack.InterpolatedValue(new MTime(0));
						_bag.IsMotionTrackEnable = Convert.ToBoolean((val as TypedParameterValue<int>).Value);
					}
				}
			}

            //Update Display Effect State for Control's button's state
            IParameter par = _iEP.GetParameter(OperatorIDs.MaskGraphCommonID_IsDisplayEffect);
            // A missing parameter, or a value that is not an Int32, leaves the display state
            // unchanged.
            if(null != par)
            {
                ParameterValue val = par.InterpolatedValue(new MTime(0));
                if(null != val && val is TypedParameterValue<Int32>)
                {
                    int isDisplayEff = (val as TypedParameterValue<Int32>).Value;
                    _bag.UpdateDisplayEffectState(isDisplayEff != 0);
                }
            }
            return true;
        }

        /// <summary>
        /// Only for mask shape operators: the name comes from the name parameter at time zero, and
        /// Visible is set true only when the complete parameter is nonzero. If that parameter is
        /// missing, Visible is left as it was.
        /// </summary>
        private void UpdateSubPropName()
        {
            if (JalreVia.IsMaskShapeOperator(_iEP))
            {
                ParameterValue val = _iEP.GetParameter(EffectGuidParameterIDs.MaskParameterID_NameID).InterpolatedValue(new MTime(0));
                _bag.SubPropName = (val as TypedParameterValue<string>).Value;

                IParameter mascCompleteState = _iEP.GetParameter(EffectGuidParameterIDs.MaskParameterID_CompleteID);
                if (null != mascCompleteState)
                {
                    val = mascCompleteState.InterpolatedValue(new MTime(0));
                    if (null != val && val is TypedParameterValue<Int32>)
                    {
                        int isComplete = (val as TypedParameterValue<Int32>).Value;
                        _bag.Visible = isComplete != 0;
                    }
                }
            }
        }

        /// <summary>
        /// Builds or refreshes the child bags from par's value at time zero; only SubProp array
        /// values are handled. Existing children are reused when the array length, parent's item
        /// count and child list count all match and the IDs agree position by position. Otherwise
        /// every child is rebuilt.
        /// </summary>
        public void IParameterToSubProp(IParameter par, ValuePropertyBag parent)
        {
            if (null == par)
                return;
            ParameterValue val = par.InterpolatedValue(new MTime(0));
            if (null == val)
                return;
            if (val is TypedParameterValue<IOperatorProperty[]>)
            {
                List<OperatorPropertyBag> list = new List<OperatorPropertyBag>();
                if (_subProps.ContainsKey(par.ID))
                    list = _subProps[par.ID];

                // The mapping is recorded before either path, so the keyframe methods can find
                // this child list.
                _Bag2SubFX[parent.ID] = par.ID;

                bool needsCreate = false;
                // Example: three operators, three parent items and three bags with matching IDs in
                // order take the reuse path; after a deletion leaves two operators, everything is
                // rebuilt.
                if (((val as TypedParameterValue<IOperatorProperty[]>).Value.Length == parent.ValuePropertyList.Count) && (parent.ValuePropertyList.Count == list.Count))
                {
                    for (int i = 0; i < parent.ValuePropertyList.Count; i++)
                    {
                        IOperatorProperty iop = (val as TypedParameterValue<IOperatorProperty[]>).Value[i];
                        if (list[i]._iEP.ID != iop.ID)
                        {
                            needsCreate = true;
                            break;
                        }
                    }
                    if (!needsCreate)
                    {
                        for (int i = 0; i < parent.ValuePropertyList.Count; i++)
                        {
                            IOperatorProperty iop = (val as TypedParameterValue<IOperatorProperty[]>).Value[i];
                            // Children take the parent operator's duration.
                            iop.Duration = _iEP.Duration;
                            list[i]._iEP = iop;
                            list[i].SetSuppressNotify(true);
                            // Keyframe flags are resynced with notifications off, then SetValues
                            // refreshes the child's controls.
                            AsyncSubPropKeyframes(list[i]);
                            list[i].SetSuppressNotify(false);
                            list[i].SetValues();
                        }
                        return;
                    }
                }
                // The list is cleared in place, and it may be the instance already stored in
                // _subProps. Child numbering restarts at this bag's _controlCount.
                list.Clear();
                parent.ValuePropertyList.Clear();
                _nextBaseCount = _controlCount;
                foreach (IOperatorProperty iop in (val as TypedParameterValue<IOperatorProperty[]>).Value)
                {
                    iop.Duration = _iEP.Duration;
                    OperatorPropertyBag OPB = new OperatorPropertyBag();
                    // Each child's numbering starts at _nextBaseCount; the next child starts at
                    // the larger of this child's _controlCount and _nextBaseCount, so each begins
                    // where the previous one ended.
                    OPB._controlCount = _nextBaseCount;
                    OPB.IsSubProp = true;
                    OPB.Environment = Environment;
                    // Children use editor description 0 and inherit the parent's expand and
                    // keyframing flags.
                    OPB.Init(iop, 0, _IsExpanded, _EnableKeyframing);
                    OPB._bag.IsSubProp = true;
                    OPB._parentProp = this;
                    // The commands are bound to this parent's handlers, not the child's.
                    OPB._bag.DeleteSubPropCommand = new Braveren.AppFramework.WPF.ModelCommand(DeleteSubPropCommandExecute, null);
                    OPB._bag.MotionTrackBackwardCommand = new Braveren.AppFramework.WPF.ModelCommand(MotionTrackBackwardCommandExecute, null);
					OPB._bag.MotionTrackBackwardStepCommand = new Braveren.AppFramework.WPF.ModelCommand(MotionTrackBackwardStepCommandExecute, null);
					OPB._bag.MotionTrackBothCommand = new Braveren.AppFramework.WPF.ModelCommand(MotionTrackBothCommandExecute, null);
					OPB._bag.MotionTrackForwardStepCommand = new Braveren.AppFramework.WPF.ModelCommand(MotionTrackForwardStepCommandExecute, null);
					OPB._bag.MotionTrackForwardCommand = new Braveren.AppFramework.WPF.ModelCommand(MotionTrackForwardCommandExecute, null);
                    AsyncSubPropKeyframes(OPB);
                    OPB.pos = CurrentPos;
                    OPB.ParameterPointTimeType = _parameterPointTimeType;
                    list.Add(OPB);
                    parent.AddProperty(OPB._bag);

                    _nextBaseCount = Math.Max(OPB._controlCount, OPB._nextBaseCount);
                }
                // Clamps the selection to the last child, or to 0 when there are none. Example:
                // three children and index 5 give 2.
                if(parent.SubPropSelectIndex >= parent.Count)
                {
                    int newSelIdx = parent.Count - 1 >= 0? parent.Count - 1 : 0;
                    parent.SubPropSelectIndex = newSelIdx;
                }

                // Stored under the parameter ID that _Bag2SubFX now points to.
                _subProps[par.ID] = list;
            }
        }

        /// <summary>
        /// Syncs a child's keyframe flags with its operator. keyframesEnabled is true only if some
        /// keyframe-enabled parameter actually has keyframes. hasKeyframe is true if such a
        /// keyframe sits exactly at this bag's CurrentPos. The scan stops once both are found, and
        /// each flag is written only when it differs.
        /// </summary>
        private void AsyncSubPropKeyframes(OperatorPropertyBag bag)
        {
            bool keyframesEnabled = false;
            bool hasKeyframe = false;
            foreach (IParameter par in bag._iEP.Parameters)
            {
                if (par.KeyframesEnabled)
                {
                    var keys = par.Keyframes;
                    if (null != keys && keys.Count > 0)
                    {
                        // Once a keyframe at CurrentPos is found, later parameters are not
                        // searched again.
                        if (hasKeyframe == false)
                        {
                            foreach (Keyframe key in keys)
                            {
                                if (key.key.Time == CurrentPos)
                                {
                                    hasKeyframe = true;
                                    break;
                                }
                            }
                        }
                        keyframesEnabled = true;
                        if (hasKeyframe && keyframesEnabled)
                            break;
                    }
                }
            }
            if (bag._bag.SubPropKeyframesEnabled != keyframesEnabled)
            {
                bag._bag.SubPropKeyframesEnabled = keyframesEnabled;
            }
            if (bag._bag.SubPropHasKeyframe != hasKeyframe)
            {
                bag._bag.SubPropHasKeyframe = hasKeyframe;
            }

        }

        /// <summary>
        /// Sets up this bag as a standalone child: numbering starts at 0, and IsSubProp is set
        /// before Init. The commands are wired to this bag's own handlers only when Init produced a
        /// _bag.
        /// </summary>
        public void InitBySubProp(IOperatorProperty iop, int editorDescriptionID, bool ExtendedParameters, bool EnableKeyframing)
        {
            _controlCount = 0;
            IsSubProp = true;
            Init(iop, editorDescriptionID, ExtendedParameters, EnableKeyframing);
			if (null != _bag)
			{
                _bag.DeleteSubPropCommand = new Braveren.AppFramework.WPF.ModelCommand(DeleteSubPropCommandExecute, null);
				_bag.MotionTrackBackwardCommand = new Braveren.AppFramework.WPF.ModelCommand(MotionTrackBackwardCommandExecute, null);
				_bag.MotionTrackBackwardStepCommand = new Braveren.AppFramework.WPF.ModelCommand(MotionTrackBackwardStepCommandExecute, null);
				_bag.MotionTrackBothCommand = new Braveren.AppFramework.WPF.ModelCommand(MotionTrackBothCommandExecute, null);
				_bag.MotionTrackForwardStepCommand = new Braveren.AppFramework.WPF.ModelCommand(MotionTrackForwardStepCommandExecute, null);
				_bag.MotionTrackForwardCommand = new Braveren.AppFramework.WPF.ModelCommand(MotionTrackForwardCommandExecute, null);
            }
        }

        /// <summary>
        /// Reads par at Position as a double: ints are widened, bools become 1.0 or 0.0, and a null
        /// parameter or any other type gives 0.0.
        /// </summary>
        private static double IParamererToDouble(IParameter par, MTime Position)
        {
            if (null == par)
                return 0.0;
            ParameterValue pv = par.InterpolatedValue(Position);
            if (pv is TypedParameterValue<double>)
                return (pv as TypedParameterValue<double>).Value;
            if (pv is TypedParameterValue<int>)
                return (pv as TypedParameterValue<int>).Value;
            if (pv is TypedParameterValue<bool>)
                return (pv as TypedParameterValue<bool>).Value ? 1.0 : 0.0;
            return 0.0;
        }

     



        /// <summary>
        /// Shapes a double to par's type. Int and Enumeration truncate toward zero (2.7 becomes 2,
        /// -2.7 becomes -2), and Bool is false only for exactly 0.0. Any other type returns null,
        /// which callers skip.
        /// </summary>
        private ParameterValue ParmeterValueFromIParameter(IParameter par, double val)
        {
            if (null == par)
                return null;
            if (par.ValueType == ParameterType.Double)
                return new TypedParameterValue<double>(ParameterType.Double, val);
            if (par.ValueType == ParameterType.Int)
                return new TypedParameterValue<int>(ParameterType.Int, (int)val);
            if (par.ValueType == ParameterType.Bool)
                return new TypedParameterValue<bool>(ParameterType.Bool, val == 0.0 ? false : true);
            if (par.ValueType == ParameterType.Enumeration)
                return new TypedParameterValue<int>(ParameterType.Enumeration, (int)val);
            return null;
        }

        /// <summary>
        /// Wraps a byte array only for Binary parameters; any other type, or a null parameter,
        /// returns null.
        /// </summary>
        private ParameterValue ParmeterValueFromIParameter(IParameter par, byte[] val)
        {
            if (null == par)
                return null;
            if (par.ValueType == ParameterType.Binary)
                return new TypedParameterValue<byte[]>(ParameterType.Binary, val);
            return null;
        }

    }

}
