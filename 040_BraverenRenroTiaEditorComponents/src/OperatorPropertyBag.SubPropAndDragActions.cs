/*
 * Builds lists of OperatorInterpolationAction for deleting keyframes, deleting or renaming nested
 * sub-prop entries, resetting selective-color parameters and dragging keyframes, and checks
 * whether clipboard keyframes can be pasted. Items owned directly by this bag get actions aimed at
 * _iEP's parameter IDs. Items owned by nested bags are handled by walking _subProps: each child
 * bag builds its own actions, IOperatorPropertyHelper.ModifyOperator applies them to the child
 * operator, and the full child array is written back as one SetKey on the sub-prop parameter at
 * CurrentPos. Results come through object out parameters that are null when nothing applies, so
 * the callers here test for OperatorInterpolationAction[] rather than for null.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class OperatorPropertyBag : IOperatorPropertyData
    {
        #region Common
        /// <summary>
        /// Builds Delete actions for every parameter ID of the item that exists on _iEP. With no
        /// keyframe selected, it deletes a key built at the current position. Otherwise it deletes
        /// the keyframes at every index in SelectedSubItem, for each ID. actions stays null when
        /// the item has no IDs, and becomes a possibly empty array otherwise.
        /// </summary>
        private void GetDeleteNormalKeyframeAction(ExtendedParameterValueProperty item, out object actions)
        {
            actions = null;
            int[] IDs = GetPropertyIDs(item.ValueProperty);

            if (IDs.Length == 0)
            {
                return;
            }

            OperatorInterpolationActionType Action = OperatorInterpolationActionType.Delete;
            // Converts the item's position into operator time by removing the lock shift; for
            // example, Position 5 with a shift of 2 gives pos 3.
            MTime pos = item.Position - item.GetLockTimeShift();
            List<OperatorInterpolationAction> actionsList = new List<OperatorInterpolationAction>();

            // Linear is the default; it becomes Constant only in the mask path case below, when
            // the graph type at pos is 3 or 4.
            InterpolationTypes type = InterpolationTypes.Linear;
            bool bMaskPathIDBinaryParam = false;
            // Detects whether the item itself is the mask path ID parameter, which forces the
            // graph type check even when the operator's own path ID parameter has no keyframes.
            foreach (int id in IDs)
            {
                if (id == EffectGuidParameterIDs.MaskParameterID_PathID)
                {
                    bMaskPathIDBinaryParam = true;
                    break;
                }
            }

            IParameter pathID = _iEP.GetParameter(EffectGuidParameterIDs.MaskParameterID_PathID);
            if ((pathID != null && pathID.KeyframesEnabled) || bMaskPathIDBinaryParam)
            {
                IParameter graphType = _iEP.GetParameter(OperatorIDs.MaskGraphCommonID_GraphType);
                if (graphType != null)
                {
                    ParameterValue value = graphType.InterpolatedValue(pos);
                    // The graph type is read as an int at pos, the same time the deleted key uses.
                    int maskType = (int)Convert.ChangeType((value as TypedParameterValue<int>).Value, typeof(int));
                    if (maskType == 3 || maskType == 4)
                    {
                        type = InterpolationTypes.Constant;
                    }
                }
            }

            foreach (int id in IDs)
            {
                IParameter param = _iEP.GetParameter(id);
                if (param != null)
                {

                    // A synthetic key is used only when there is neither a SelectedKeyframe nor
                    // any selected sub item.
                    if (item.SelectedKeyframe == null && (!item.IsHasKeyframeSelected()))
                    {
                        // The key holds the value interpolated at pos, the bag's time type and the
                        // interpolation chosen above.
                        Keyframe key = new Keyframe(new ParameterPoint(param.InterpolatedValue(pos), pos)
                        {
                            ParameterPointTimeType = _parameterPointTimeType
                        }, null, type, TimeInterpolation.Linear);
                        OperatorInterpolationAction action = new OperatorInterpolationAction() { type = Action, key = key, ParameterID = id };
                        actionsList.Add(action);
                    }
                    else
                    {
                        var keysSelected = item.SelectedSubItem;
                        // SelectedSubItem holds indexes into item.Keyframes, and the same keyframe
                        // objects are reused for each parameter ID.
                        foreach (int keyId in keysSelected)
                        {
                            OperatorInterpolationAction action = new OperatorInterpolationAction() { type = Action, key = item.Keyframes[keyId], ParameterID = id };
                            actionsList.Add(action);
                        }
                    }
                }
            }

            actions = actionsList.ToArray();
        }

        /// <summary>
        /// When BagItem's parent bag is a direct sub-prop of this bag, the method rebuilds that
        /// sub-prop's operator array without the matching child and keys it at CurrentPos.
        /// Otherwise it searches deeper through GetActionsForSubPropOperator. deleteImportShapeId
        /// is the zero-based rank of the deleted child among import-shape children (graph type 9),
        /// or -1. Example: types [9, 2, 9, 9], deleting the third child: ImportCount is 2 there, so
        /// the id is 1.
        /// </summary>
        public void GetActionsForDeleteSubProp(ValuePropertyBase BagItem, out object actions, out int deleteImportShapeId)
        {
            deleteImportShapeId = -1;
            actions = null;
            ValuePropertyBag bag = BagItem.Parent as ValuePropertyBag;
            if (bag == null)
            {
                return;
            }

            // The parent bag belongs to a nested level, so the request is passed down to every
            // child bag.
            if (!_Bag2SubFX.ContainsKey(bag.ID))
            {
                int TmpDeleteImportShapeId;
                GetActionsForSubPropOperator(BagItem, out actions, SubPropOperator.DeleteSubProp, out TmpDeleteImportShapeId);
                deleteImportShapeId = TmpDeleteImportShapeId;
                return;
            }
            int subID = _Bag2SubFX[bag.ID];
            if (!_subProps.ContainsKey(subID))
            {
                return;
            }

            int ImportCount = 0;
            List<OperatorPropertyBag> subBags = _subProps[subID];
            List<IOperatorProperty> opList = new List<IOperatorProperty>();
            for (int i = 0; i < subBags.Count; i++)
            {
                IOperatorProperty prop = subBags[i]._iEP;
                // The graph type is read at time zero, so the count does not depend on the
                // playhead.
                int maskGraphType = (int)Convert.ChangeType((prop.GetParameter(OperatorIDs.MaskGraphCommonID_Type).InterpolatedValue(new MTime(0)) as TypedParameterValue<int>).Value, typeof(int));
                bool IsImportShape = (maskGraphType == 9) ? true : false;
                ImportCount = ImportCount + (IsImportShape ? 1 : 0);
                // Bags are matched by reference. The matching child is left out of opList, which
                // is how it gets removed from the new value.
                if (subBags[i]._bag == BagItem)
                {
                    if (IsImportShape)
                    {
                        deleteImportShapeId = ImportCount - 1;
                    }
                }
                else
                {
                    opList.Add(subBags[i]._iEP);
                }
            }

            // One SetKey replaces the whole sub-prop array at once, so the other children must be
            // kept in order in opList.
            OperatorInterpolationAction subAction = new OperatorInterpolationAction();
            subAction.type = OperatorInterpolationActionType.SetKey;
            subAction.ParameterID = subID;
            subAction.key = new Keyframe(new ParameterPoint(
                new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, opList.ToArray()), CurrentPos),
                null, InterpolationTypes.Linear, TimeInterpolation.Linear);
            List<OperatorInterpolationAction> _actions = new List<OperatorInterpolationAction>() { subAction };
            actions = _actions.ToArray();
        }


        /// <summary>
        /// Sends subOp to every child bag of every _subProps entry; each child either handles
        /// BagItem directly or recurses further. When any child returns an action array, its
        /// operator is replaced by the modified copy, and the entry's full child list is keyed on
        /// the sub-prop ID. type matters only for AllToggleKeyframe ("isAdd" means adding) and
        /// newName only for renaming. op, getLockActions and isPanAndZoom matter only for
        /// SubKeyFrameAction. actions stays null when no entry changed.
        /// </summary>
        private void GetActionsForSubPropOperator(ValuePropertyBase BagItem, out object actions, SubPropOperator subOp, out int deleteImportShapeId, string type = null, string newName = null, bool getLockActions = true, BagKeyframeOperator op = BagKeyframeOperator.None, bool isPanAndZoom = false)
        {
            deleteImportShapeId = -1;
            actions = null;
            List<OperatorInterpolationAction> _actions = new List<OperatorInterpolationAction>();
            foreach (KeyValuePair<int, List<OperatorPropertyBag>> subProp in _subProps)
            {

                List<IOperatorProperty> opList = new List<IOperatorProperty>();
                bool hasAction = false;
                foreach (OperatorPropertyBag bag in subProp.Value)
                {
                    IOperatorProperty prop = bag._iEP;
                    object bagActions = null;
                    object bagParameters = null;
                    switch (subOp)
                    {
                        case SubPropOperator.DeleteSubProp:
                            // deleteImportShapeId is set only by the bag that found the deleted
                            // import shape.
                            int bagImportShapeId;
                            bag.GetActionsForDeleteSubProp(BagItem, out bagActions, out bagImportShapeId);
                            if (bagImportShapeId != -1)
                            {
                                deleteImportShapeId = bagImportShapeId;
                            }
                            break;
                        case SubPropOperator.SubKeyFrameAction:
                            bag.GetSubKeyframeAction(op, BagItem as ExtendedParameterValueProperty, out bagActions, out bagParameters, getLockActions, isPanAndZoom);
                            break;
                        case SubPropOperator.ChangeSubPropName:
                            bag.GetActionsForModifySubPropName(BagItem, newName, out bagActions);
                            break;
                        case SubPropOperator.SubBagKeyframeAction:
                            bag.GetSubBagKeyframesEnabledActions(BagItem as ValuePropertyBag, out bagActions);
                            break;
                        case SubPropOperator.AllToggleKeyframe:
                            bag.GetAllToggleKeyframeAction(BagItem as ValuePropertyBag, out bagActions, type == "isAdd");
                            break;
                    }

                    // Children that returned nothing keep their current operator but are still
                    // added, so array positions stay aligned with the bags.
                    if ((bagActions) is OperatorInterpolationAction[])
                    {
                        OperatorInterpolationAction[] tmpActions = bagActions as OperatorInterpolationAction[];
                        // ModifyOperator's result goes only into opList; bag._iEP itself is not
                        // reassigned on this path.
                        IOperatorPropertyHelper helper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
                        prop = helper.ModifyOperator(bag._iEP, tmpActions);
                        hasAction = true;
                    }

                    opList.Add(prop);
                }
                // Entries with no changed child emit no action, so untouched sub-props are not
                // rewritten.
                if (hasAction)
                {
                    OperatorInterpolationAction subAction = new OperatorInterpolationAction();
                    subAction.type = OperatorInterpolationActionType.SetKey;
                    subAction.ParameterID = subProp.Key;
                    subAction.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, opList.ToArray()), CurrentPos),
                        null, InterpolationTypes.Linear, TimeInterpolation.Linear);
                    _actions.Add(subAction);
                }
            }

            if (_actions.Count > 0)
            {
                actions = _actions.ToArray();
            }
        }

        /// <summary>
        /// Renames the child whose _bag is BagItem when the parent bag is a direct sub-prop here,
        /// and otherwise recurses through GetActionsForSubPropOperator with ChangeSubPropName. The
        /// name is keyed with Step interpolation on the child. The updated child list is then keyed
        /// on the sub-prop ID.
        /// </summary>
        public void GetActionsForModifySubPropName(ValuePropertyBase BagItem, string newName, out object actions)
        {
            actions = null;
            ValuePropertyBag bag = BagItem.Parent as ValuePropertyBag;
            if (bag == null)
            {
                return;
            }

            if (!_Bag2SubFX.ContainsKey(bag.ID))
            {
                int deleteImportShapeId;
                GetActionsForSubPropOperator(BagItem, out actions, SubPropOperator.ChangeSubPropName, out deleteImportShapeId, null, newName);
                return;
            }
            int subID = _Bag2SubFX[bag.ID];
            if (!_subProps.ContainsKey(subID))
            {
                return;
            }

            List<OperatorPropertyBag> subBags = _subProps[subID];


            List<IOperatorProperty> opList = new List<IOperatorProperty>();
            for (int i = 0; i < subBags.Count; i++)
            {
                if (subBags[i]._bag == BagItem)
                {
                    List<OperatorInterpolationAction> tmpActions = new List<OperatorInterpolationAction>();
                    OperatorInterpolationAction action = new OperatorInterpolationAction();
                    action.type = OperatorInterpolationActionType.SetKey;
                    action.ParameterID = EffectGuidParameterIDs.MaskParameterID_NameID;
                    action.key = new Keyframe(new ParameterPoint(
                        new TypedParameterValue<string>(ParameterType.String, newName), new MTime((double)CurrentPos)), null, InterpolationTypes.Step, TimeInterpolation.Linear);
                    tmpActions.Add(action);

                    IOperatorPropertyHelper helper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
                    // The child's _iEP is replaced right away, so this bag already holds the
                    // renamed operator before the returned action is applied.
                    subBags[i]._iEP = helper.ModifyOperator(subBags[i]._iEP, tmpActions.ToArray());
                }

                opList.Add(subBags[i]._iEP);
            }

            OperatorInterpolationAction subAction = new OperatorInterpolationAction();
            subAction.type = OperatorInterpolationActionType.SetKey;
            subAction.ParameterID = subID;
            subAction.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, opList.ToArray()), CurrentPos),
                null, InterpolationTypes.Linear, TimeInterpolation.Linear);
            List<OperatorInterpolationAction> _actions = new List<OperatorInterpolationAction>() { subAction };
            actions = _actions.ToArray();
        }

        #endregion
        /// <summary>
        /// Linear search that returns the first parameter with a matching ID, or null when there is
        /// none or the list is empty.
        /// </summary>
        private IParameter GetParameter(IList<IParameter> parameterList, int id)
        {
            for (int i = 0; i < parameterList.Count; i++)
            {
                if (parameterList[i].ID == id)
                {
                    return parameterList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Works from the item's parameter ID prefix; for example, prefix 100 gives kBlendMode 109,
        /// kOpacity 103 and kAmount 105. It keys kOpacity to 100 and kAmount to 0 at pos, and also
        /// keys kBlendMode to 0 when hideCur is set. It then replaces the item's binary value with
        /// a serialized empty SelectiveColorItem list and adds kOpacity and kAmount to disableal.
        /// Nothing happens when the prefix is -1.
        /// </summary>
        private void ResetColorToDefault(ValuePropertyBase BagItem, List<OperatorInterpolationAction> _actions, ArrayList enableal, ArrayList disableal, bool hideCur = true)
        {
            int prefixID = GetParameterIDForValueProperty(BagItem);
            if (prefixID != -1)
            {
                int kBlendMode = prefixID + 9;
                if (hideCur)
                {
                    OperatorInterpolationAction blendAction = new OperatorInterpolationAction();
                    blendAction.type = OperatorInterpolationActionType.SetKey;
                    ParameterPoint blendPoint = new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int32, 0), pos);
                    blendAction.key = new Keyframe(blendPoint, null, InterpolationTypes.Linear, TimeInterpolation.Linear);
                    blendAction.ParameterID = kBlendMode;

                    _actions.Add(blendAction);
                }

                int kOpacity = prefixID + 3;
                OperatorInterpolationAction opacityAction = new OperatorInterpolationAction();
                opacityAction.type = OperatorInterpolationActionType.SetKey;
                ParameterPoint opacityPoint = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Float, 100), pos);
                opacityAction.key = new Keyframe(opacityPoint, null, InterpolationTypes.Linear, TimeInterpolation.Linear);
                opacityAction.ParameterID = kOpacity;
                _actions.Add(opacityAction);

                int kAmount = prefixID + 5;
                OperatorInterpolationAction amountAction = new OperatorInterpolationAction();
                amountAction.type = OperatorInterpolationActionType.SetKey;
                ParameterPoint amountPoint = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Float, 0), pos);
                amountAction.key = new Keyframe(amountPoint, null, InterpolationTypes.Linear, TimeInterpolation.Linear);
                amountAction.ParameterID = kAmount;
                _actions.Add(amountAction);

                // The binary property is reached either through the extended wrapper or directly,
                // and both forms get the same empty list.
                if ((BagItem) is ExtendedParameterValueProperty)
                {
                    ValuePropertyBinary pro = (BagItem as ExtendedParameterValueProperty).ValueProperty as ValuePropertyBinary;
                    pro.Value = SelectiveColorHelper.SelectiveColorItemListToByteArray(new ObservableCollection<SelectiveColorItem>());
                }
                else if (BagItem is ValuePropertyBinary)
                {
                    ValuePropertyBinary pro = BagItem as ValuePropertyBinary;
                    pro.Value = SelectiveColorHelper.SelectiveColorItemListToByteArray(new ObservableCollection<SelectiveColorItem>());
                }
                disableal.Add(kOpacity);
                disableal.Add(kAmount);
            }
        }
        /// <summary>
        /// First builds the moves for the dragged item itself. Then, for each other property in
        /// DragParameter.SelectProperty, it applies all actions gathered so far to _iEP and passes
        /// the result as curProp. Each later property therefore reads keyframe times from an
        /// operator that already contains the earlier moves. The result is always an array,
        /// possibly empty.
        /// </summary>
        public void DealDragKeyframe(string type, ExtendedParameterValueProperty item, out object actions, bool getLockActions = true)
        {
            actions = null;

            List<OperatorInterpolationAction> _actions = new List<OperatorInterpolationAction>();

            object itemActions;

            DealDragKeyframe_Internel(type, item, item, out itemActions, getLockActions);

            if (itemActions is OperatorInterpolationAction[])
            {
                _actions.AddRange(itemActions as OperatorInterpolationAction[]);
            }

            // With no multi-selection, only the item's own actions are returned.
            if (item.DragParameter.SelectProperty == null)
            {
                actions = _actions.ToArray();
                return;
            }

            IOperatorPropertyHelper helper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
            foreach (var p in item.DragParameter.SelectProperty)
            {
                var other = p as ExtendedParameterValueProperty;
                // The dragged item is skipped here because its actions were built before the loop.
                if (other != item)
                {
                    itemActions = null;
                    IOperatorProperty prop = helper.ModifyOperator(_iEP, _actions.ToArray());
                    DealDragKeyframe_Internel(type, item, other, out itemActions, getLockActions, prop);
                    if (itemActions is OperatorInterpolationAction[])
                    {
                        _actions.AddRange(itemActions as OperatorInterpolationAction[]);
                    }
                }
            }

            actions = _actions.ToArray();
        }

        /// <summary>
        /// Handles a curItem that is owned by a nested bag. For each sub-prop entry, the entry's
        /// value in curProp at time 0 gives the already-modified child operators. These are matched
        /// to the child bags by index, and only when the counts agree. Each child gets its matching
        /// operator as curProp, changed children are replaced, and the entry is rewritten with a
        /// SetKey at CurrentPos.
        /// </summary>
        private void DealDragKeyframe_Internel_SubProp(string type, ExtendedParameterValueProperty item, ExtendedParameterValueProperty curItem, out object actions, bool getLockActions, IOperatorProperty curProp)
        {
            actions = null;
            List<OperatorInterpolationAction> _actions = new List<OperatorInterpolationAction>();
            foreach (KeyValuePair<int, List<OperatorPropertyBag>> subProp in _subProps)
            {
                List<IOperatorProperty> opList = new List<IOperatorProperty>();
                bool hasAction = false;

                IParameter slpParam = curProp == null ? null : curProp.GetParameter(subProp.Key);
                IOperatorProperty[] sopsList = null;
                if (slpParam != null && slpParam.ValueType == ParameterType.SubProp)
                {
                    var subPropsValue = slpParam.InterpolatedValue(0) as TypedParameterValue<IOperatorProperty[]>;
                    sopsList = subPropsValue == null ? null : subPropsValue.Value;
                }

                foreach (OperatorPropertyBag bag in subProp.Value)
                {
                    IOperatorProperty prop = null;
                    object bagActions = null;

                    IOperatorProperty sop = null;
                    // When the counts differ, or curProp lacks the entry, sop stays null, so the
                    // child starts from its own _iEP with no preview operator.
                    if (sopsList != null && sopsList.Length == subProp.Value.Count)
                    {
                        // Relies on the preview array and the bag list sharing the same order.
                        sop = sopsList[subProp.Value.IndexOf(bag)];
                    }
                    prop = sop == null ? bag._iEP : sop;

                    bag.DealDragKeyframe_Internel(type, item, curItem, out bagActions, getLockActions, sop);

                    if ((bagActions) is OperatorInterpolationAction[])
                    {
                        OperatorInterpolationAction[] tmpActions = bagActions as OperatorInterpolationAction[];
                        IOperatorPropertyHelper helper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
                        prop = helper.ModifyOperator(sop == null ? bag._iEP : sop, tmpActions);
                        hasAction = true;
                    }
                    opList.Add(prop);
                }


                if (hasAction)
                {
                    OperatorInterpolationAction subAction = new OperatorInterpolationAction();
                    subAction.type = OperatorInterpolationActionType.SetKey;
                    subAction.ParameterID = subProp.Key;
                    subAction.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, opList.ToArray()), CurrentPos),
                        null, InterpolationTypes.Linear, TimeInterpolation.Linear);
                    _actions.Add(subAction);
                }
            }

            if (_actions.Count > 0)
            {
                actions = _actions.ToArray();
            }
        }

        /// <summary>
        /// Routes by whether curItem's property ID is in _Bag2FX. Direct parameters get their moves
        /// built here, and all others go through the sub-prop walk. actions stays null when no move
        /// was produced.
        /// </summary>
        public void DealDragKeyframe_Internel(string type, ExtendedParameterValueProperty item, ExtendedParameterValueProperty curItem, out object actions, bool getLockActions = true, IOperatorProperty curProp = null)
        {
            actions = null;
            if (!_Bag2FX.ContainsKey(curItem.ValueProperty.ID))
            {
                DealDragKeyframe_Internel_SubProp(type, item, curItem, out actions, getLockActions, curProp);

                return;
            }
            List<OperatorInterpolationAction> _actions = new List<OperatorInterpolationAction>();

            GetDealDragKeyframeActions(item, curItem, ref _actions, curProp);

            if (_actions.Count != 0)
            {
                actions = _actions.ToArray();
            }
        }

        /// <summary>
        /// Targets the first of curItem's property IDs that exists on _iEP. Selected keyframes are
        /// moved by ShiftTime. Unselected keyframes that have anchor points get only the anchors
        /// inside the drag selection window moved. ShiftTime is taken from item, the dragged
        /// property, so every selected property moves by the same amount.
        /// </summary>
        private void GetDealDragKeyframeActions(ExtendedParameterValueProperty item, ExtendedParameterValueProperty curItem, ref List<OperatorInterpolationAction> actionList, IOperatorProperty curProp = null)
        {
            int[] IDs = GetPropertyIDs(curItem.ValueProperty);

            if (IDs.Length == 0)
            {
                return;
            }

            int ParameterID = -1;

            foreach (int id in IDs)
            {
                if (_iEP.GetParameter(id) != null)
                {
                    ParameterID = id;
                    break;
                }
            }
            if (ParameterID == -1)
            {
                return;
            }
            double ShiftTime = item.DragParameter.ShiftTime;

            // curProp is modified in place before its keyframes are read.
            if (curProp != null)
            {
                curProp.Duration = curItem.Duration;
            }
            IParameter curParam = curProp == null ? null : curProp.GetParameter(ParameterID);
            int index = 0;
            foreach (var key in curItem.Keyframes)
            {
                // Selection is tested by the index found from the key's time, not by list
                // position.
                if (curItem.IsKeyframeSelected(curItem.GetKeyframeIndex(key.key.Time)))
                {
                    OperatorInterpolationAction action = new OperatorInterpolationAction();
                    action.type = OperatorInterpolationActionType.ModifyKeyframe;
                    action.ParameterID = ParameterID;
                    action.key = key;
                    MTime timeTmp = key.key.Time + ShiftTime;
                    // When the preview operator has the same keyframe count, the base time comes
                    // from its key at the same index. For example, with a key at 2.0 already at
                    // 2.5 in curParam and ShiftTime 0.5, the new time is 3.0 rather than 2.5.
                    if (curParam != null && curParam.KeyframesEnabled && curParam.Keyframes != null && curParam.Keyframes.Count == curItem.Keyframes.Count)
                    {
                        timeTmp = curParam.Keyframes[curItem.Keyframes.IndexOf(key)].key.Time + ShiftTime;
                    }
                    // Only the time changes; value, anchors and interpolation are carried over.
                    Keyframe newKey = new Keyframe(new ParameterPoint(key.key.Value, timeTmp) { ParameterPointTimeType = _parameterPointTimeType }, key.AnchorPoints, key.Interpolation, key.TimeInterpolation);
                    action.ModifiedKey = newKey;

                    actionList.Add(action);

                    // Other selected keyframes are moved by the same ShiftTime as well. index
                    // counts keyframes in list order, so it is compared with SelectedSubItem to
                    // skip the key handled just above; keys the outer loop moves itself are
                    // skipped too, so each key is moved once.
                    foreach (int selKeyID in curItem.SelectedSubItem)
                    {
                        if (index == selKeyID || curItem.IsKeyframeSelected(curItem.GetKeyframeIndex(curItem.Keyframes[selKeyID].key.Time)))
                        {
                            continue;
                        }
                        Keyframe lockItem = curItem.Keyframes[selKeyID];

                        OperatorInterpolationAction action_l = new OperatorInterpolationAction();
                        action_l.type = OperatorInterpolationActionType.ModifyKeyframe;
                        action_l.ParameterID = ParameterID;
                        action_l.key = lockItem;
                        MTime lockTime = lockItem.key.Time + ShiftTime;
                        Keyframe newLockKey = new Keyframe(new ParameterPoint(lockItem.key.Value, lockTime) { ParameterPointTimeType = _parameterPointTimeType }, lockItem.AnchorPoints, lockItem.Interpolation, lockItem.TimeInterpolation);
                        action_l.ModifiedKey = newLockKey;

                        actionList.Add(action_l);
                    }
                }
                else
                {
                    // Keys that are not selected can still have anchor points inside the dragged
                    // range.
                    if (key.AnchorPoints != null)
                    {
                        OperatorInterpolationAction action = new OperatorInterpolationAction();
                        action.type = OperatorInterpolationActionType.ModifyKeyframe;
                        action.ParameterID = ParameterID;
                        action.key = key;

                        List<ParameterPoint> anchorpoints = new List<ParameterPoint>();
                        // A copied array is passed so the edits below do not write into
                        // key.AnchorPoints.
                        anchorpoints.AddRange(key.AnchorPoints);
                        action.ModifiedKey = new Keyframe(key.key, anchorpoints.ToArray(), key.Interpolation, key.TimeInterpolation);
                        bool needAction = false;
                        for (int i = 0; i < key.AnchorPoints.Length; i++)
                        {
                            ParameterPoint point = key.AnchorPoints[i];
                            // Anchor time plus lock shift puts the test on the item's timeline,
                            // and both bounds are inclusive. For example, anchor 1.0 with shift
                            // 2.0 is 3.0, which is inside [2.5, 3.5], so that anchor moves by
                            // ShiftTime.
                            if (point.Time + item.GetLockTimeShift() >= item.DragParameter.SelectFromTime && point.Time + item.GetLockTimeShift() <= item.DragParameter.SelectToTime)
                            {
                                needAction = true;
                                action.ModifiedKey.AnchorPoints[i] = new ParameterPoint(point.Value, action.ModifiedKey.AnchorPoints[i].Time + ShiftTime);
                            }
                        }
                        // A key is emitted only if at least one of its anchors fell inside the
                        // window.
                        if (needAction)
                        {
                            actionList.Add(action);
                        }
                    }
                }
                // index advances for every key, selected or not, so it matches the indexes held in
                // SelectedSubItem.
                index++;
            }
        }

        /// <summary>
        /// Accepts the clipboard only when its text is XML whose root has CopyTime and ParameterId
        /// attributes and whose first ID element equals _iEP.ID. It then returns the copy time,
        /// parameter ID, IsCut flag and the operator that IOperatorManager builds from the
        /// document. Early failures leave the out values at -1, null, Unassigned and false. A null
        /// operator at the end returns false with those three values already filled.
        /// </summary>
        private bool GetPropFromClipboard(out IOperatorProperty prop, out MTime copytime, out int parameterId, out bool isCut)
        {
            parameterId = -1;
            prop = null;
            copytime = MTime.Unassigned;
            isCut = false;
            if (_iEP == null)
            {
                return false;
            }

            IOperatorManager operatorManager = PublicInterface.Get<IOperatorManager>();
            if (operatorManager == null)
            {
                return false;
            }

            string str = ClipboardWrapper.GetText();
            if (String.IsNullOrEmpty(str))
            {
                return false;
            }

            // Verify that this is actually a valid Operator
            var doc = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not loaded.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(str);
            }
            // Clipboard text that is not well-formed xml can raise several
            // different errors; it is simply not an operator then.
            catch (XmlException) { }

            // A failed parse or empty text leaves DocumentElement null, which ends the check here.
            if (doc.DocumentElement == null)
            {
                return false;
            }

            if (!doc.DocumentElement.HasAttribute("CopyTime"))
            {
                return false;
            }

            if (!doc.DocumentElement.HasAttribute("ParameterId"))
            {
                return false;
            }

            XmlNodeList nodes = doc.DocumentElement.GetElementsByTagName(OperatorIdXMLTags.ID_NodeName);
            if (nodes == null || nodes.Count == 0)
            {
                return false;
            }

            // Only the first ID element is compared with this operator's ID.
            OperatorId opId = new OperatorId(nodes[0] as XmlElement);

            if (opId != _iEP.ID)
            {
                return false;
            }

            copytime = new MTime(double.Parse(doc.DocumentElement.GetAttribute("CopyTime")));

            parameterId = System.Convert.ToInt32(doc.DocumentElement.GetAttribute("ParameterId"));

            isCut = bool.Parse(doc.DocumentElement.GetAttribute("IsCut"));
            prop = operatorManager.GetOperatorProperties(doc);

            if (prop == null)
                return false;

            return true;
        }

        /// <summary>
        /// Items under a root sub-prop use the sub-prop check; all others use the normal check.
        /// </summary>
        public bool CanPasteKeyframe(ExtendedParameterValueProperty item)
        {
            bool bIsSubFX = FindRootSubProp(item.ValueProperty) != null;
            if (bIsSubFX)
            {
                return CanPasteSubKeyframe(item);
            }

            return CanPasteNormalKeyframe(item);
        }

        /// <summary>
        /// True only when the clipboard holds a copy of this same operator and its ParameterId is
        /// one of the item's IDs; for example, IDs [12, 13] with a ParameterId of 13 gives true.
        /// </summary>
        private bool CanPasteNormalKeyframe(ExtendedParameterValueProperty item)
        {
            int id;
            IOperatorProperty prop;
            MTime copytime;
            bool isCut = false;
            if (!GetPropFromClipboard(out prop, out copytime, out id, out isCut))
            {
                return false;
            }

            int[] IDs = GetPropertyIDs(item.ValueProperty);
            if (IDs.Length == 0)
            {
                return false;
            }

            // The copied parameter ID must be one of this item's parameter IDs
            foreach (int key in IDs)
            {
                if (key == id)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
