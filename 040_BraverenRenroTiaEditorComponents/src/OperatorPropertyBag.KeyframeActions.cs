/*
 * Builds keyframe edit actions for an operator's property bag. It covers copying and pasting
 * keyframes through the clipboard as XML, toggling keyframes at the playhead, grouping and
 * ungrouping selected keyframes, setting the paste-stage flag and reporting sub-property parameter
 * IDs. Each public entry first asks FindRootSubProp whether the property sits under a sub-property
 * root. If so, it hands off to GetSubKeyframeAction or to the nested OperatorPropertyBag
 * registered in _subProps for that panel; otherwise a Normal method works directly against this
 * bag's _iEP parameters. Results come back as OperatorInterpolationAction arrays boxed in Object
 * out parameters, and only the sub-property toggle path passes actions to
 * IOperatorPropertyHelper.ModifyOperator itself.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using System.Windows.Controls;
using System.Linq;

using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class OperatorPropertyBag: IOperatorPropertyData
    {
        /// <summary>
        /// Decides whether a paste can land on a property nested in a sub-property panel, the panel
        /// being the parent of the sub-property root. When _Bag2SubFX maps the panel's ID, the
        /// nested bag built for that root answers through CanPasteNormalKeyframe. When the panel is
        /// not mapped, every nested bag in _subProps is asked recursively, so deeper nesting levels
        /// are searched too.
        /// </summary>
        private bool CanPasteSubKeyframe(ExtendedParameterValueProperty item)
        {
            ValuePropertyBag root = FindRootSubProp(item.ValueProperty);
            ValuePropertyBag panel = root != null ? root.Parent as ValuePropertyBag : null;
            // No root, or a root without a ValuePropertyBag parent, leaves nothing to paste into.
            if (panel == null) { return false; }
            if (!_Bag2SubFX.ContainsKey(panel.ID))
            {
                foreach (var kp in _subProps)
                {
                    foreach (OperatorPropertyBag sb in kp.Value)
                    {
                        // Each sub-bag is consulted in turn, and the first one that allows the
                        // paste wins.
                        if (sb.CanPasteSubKeyframe(item))
                        {
                            return true;
                        }
                    }
                }
                // Also reached when _subProps is empty or no nested bag accepts the paste.
                return false;
            }
            // The mapped value is the effect parameter ID under which _subProps keeps the nested
            // bags for this panel.
            int fxID = _Bag2SubFX[panel.ID];
            if (!_subProps.ContainsKey(fxID))
            { return false; }
            List<OperatorPropertyBag> sbs = _subProps[fxID];
            for (int i = 0; i < sbs.Count; i++)
            {
                // The nested bag is matched by reference to the exact root instance, not by ID.
                if (sbs[i]._bag == root)
                {
                    return sbs[i].CanPasteNormalKeyframe(item);
                }
            }
            return false;
        }

        /// <summary>
        /// Searches _BagProps in order and returns the first property whose GetPropertyIDs result
        /// contains the id. It returns null when _BagProps is null or nothing matches.
        /// </summary>
        private ValuePropertyBase FindPropertyByID(int id)
        {
            if (_BagProps == null) { return null; }
            foreach (ValuePropertyBase item in _BagProps)
            {
                int[] pids = GetPropertyIDs(item);
                List<int> ids = new List<int>(pids);
                if (ids.Contains(id))
                {
                    return item;
                }
            }
            return null;
        }

        #region 单属性单帧操作

        #region Grouping
        /// <summary>
        /// A parameter qualifies for grouping only when it exists, has keyframing enabled and has
        /// at least one keyframe whose first entry carries anchor points. Anything else makes
        /// GetGroupActionForExtendedValueProperty return an empty list.
        /// </summary>
        protected virtual bool IsParameterValid(IParameter parameter)
        {
            return parameter != null && parameter.Keyframes != null && parameter.Keyframes.Count > 0 && parameter.Keyframes[0].AnchorPoints != null && parameter.KeyframesEnabled;
        }

        /// <summary>
        /// Returns the first of the property's IDs that resolves in _iEP. For example, IDs {7, 9}
        /// where only 9 exists yield parameter 9; null when none resolve.
        /// </summary>
        protected IParameter GetVaildParameter(ExtendedParameterValueProperty property)
        {
            List<int> ids = new List<int>(GetPropertyIDs(property.ValueProperty));
            foreach (int id in ids)
            {
                IParameter p = _iEP.GetParameter(id);
                if (p != null)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Produces one ModifyKeyframe action per selected keyframe index, carrying that keyframe
        /// with its group ID set to groupId. The indices in SelectedSubItem are used directly as
        /// positions in par.Keyframes.
        /// </summary>
        protected virtual List<OperatorInterpolationAction> GetGroupActionForExtendedValueProperty(ExtendedParameterValueProperty item, int groupId)
        {
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            IParameter par = GetVaildParameter(item);
            if (!IsParameterValid(par))
            {
                return actions;
            }
            foreach(int selectedKeyframeIndex in item.SelectedSubItem)
            {
                OperatorInterpolationAction action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.ModifyKeyframe;
                action.ParameterID = par.ID;
                Keyframe modifiedKeyframe = par.Keyframes[selectedKeyframeIndex];
                modifiedKeyframe.SetGroupID(groupId);
                action.key = modifiedKeyframe;
                actions.Add(action);
            }
            return actions;
        }

        /// <summary>
        /// 获取解组或分组的Actions , groupId为-1时为解组
        /// </summary>
        private List<OperatorInterpolationAction> GetGroupActionForBag(ValuePropertyBag bag, int groupId)
        {
            // Walks the bag depth first, checking each child separately as a nested bag to recurse
            // into and as a property whose selected keyframes produce actions.
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            
            for (int i = 0; i < bag.Count; i++)
            {

                ValuePropertyBag innerBag = bag[i] as ValuePropertyBag;
                if (innerBag != null)
                {
                    actions.AddRange(GetGroupActionForBag(innerBag, groupId));
                }
                ExtendedParameterValueProperty pvp = bag[i] as ExtendedParameterValueProperty;
                if (pvp != null)
                {
                    actions.AddRange(GetGroupActionForExtendedValueProperty(pvp, groupId));
                }
            }
            return actions;
        }

        /// <summary>
        /// The new group ID is one above the highest found, e.g. a highest of 4 gives 5. With no
        /// keyframes anywhere the highest stays -1, so the first group is 0.
        /// </summary>
        private int GetNewGroupID(ValuePropertyBag bag)
        {
            return GetMaxGroupIDFromBag(bag) + 1;
        }

        /// <summary>
        /// Returns the highest GroupID among the keyframes reachable from the bag, or -1 when there
        /// are none.
        /// </summary>
        private int GetMaxGroupIDFromBag(ValuePropertyBag bag)
        {
            int value = -1;
            ExtendedParameterValueProperty pvp = bag as ExtendedParameterValueProperty;
            if (pvp != null)
            {
                if (pvp.Keyframes != null)
                {
                    foreach (Keyframe k in pvp.Keyframes)
                    {
                        value = Math.Max(value, k.key.GroupID);
                    }
                }
                // For a property, only its own keyframes count and its children are not visited.
                return value;
            }


            ValuePropertyBag subBag = bag as ValuePropertyBag;
            if (subBag != null)
            {
                // Only children that are bags are recursed into, and their results are folded into
                // the running maximum.
                for (int i = 0; i < subBag.Count; i++)
                {
                    ValuePropertyBag innerBag = subBag[i] as ValuePropertyBag;
                    if (innerBag != null)
                    {
                        int subBagMax = GetMaxGroupIDFromBag(innerBag);
                        value = Math.Max(subBagMax, value);
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Ungrouping reuses the grouping walk with group ID -1 over every property under the
        /// item's root bag. It always returns true, even when the action array is empty.
        /// </summary>
        public virtual bool UnGroup( ExtendedParameterValueProperty item, out Object actions)
        {
            ValuePropertyBag rootBag = ValuePropertyHelper.GetRootPropertyBag(item);
            var list = GetGroupActionForBag(rootBag, -1);
            actions = list == null ? null : list.ToArray();
            return true;
        }

        /// <summary>
        /// The new group ID is computed across the whole root bag, so it differs from every group
        /// already used under that root.
        /// </summary>
        public virtual bool Group(ExtendedParameterValueProperty item, out Object actions)
        {
            ValuePropertyBag rootBag = ValuePropertyHelper.GetRootPropertyBag(item);
            var list = GetGroupActionForBag(rootBag, GetNewGroupID(rootBag));
            actions = list == null ? null : list.ToArray();
            return true;
        }
        #endregion

        #region paste keyframe 
        /// <summary>
        /// paste keyframe值
        /// </summary>
        public void PasteKeyframe(ExtendedParameterValueProperty item, out Object actionList, bool isPanAndZoom = false)
        {
            Object pasteActionList;
            // Properties under a sub-property root are pasted through the nested-operator path;
            // all others go through PasteNormalKeyframe.
            bool isSubKey = (FindRootSubProp(item.ValueProperty) != null);
            if (isSubKey)
            {
                GetSubKeyframeAction(BagKeyframeOperator.PasteKeyframe, item, out actionList, out pasteActionList, true, isPanAndZoom, false);
            }
            else
            {
                PasteNormalKeyframe(item, out actionList, isPanAndZoom);
            }
        }

        /// <summary>
        /// paste keyframe值
        /// </summary>
        private void PasteNormalKeyframe(ExtendedParameterValueProperty item, out Object actionList, bool isPanAndZoom = false)
        {
            // actionList stays null on every early return: nothing usable on the clipboard, an
            // item with no IDs, or a copied ID the item does not own.
            actionList = null;
            int curPropID;
            IOperatorProperty prop;
            MTime copyTime;
            bool isCut;
            if (!GetPropFromClipboard(out prop, out copyTime, out curPropID, out isCut))
            {
                return;
            }

            int[] ids = GetPropertyIDs(item.ValueProperty);
            if (ids.Length == 0)
            {
                return;
            }
            // A paste is accepted only onto the property that owns the copied parameter ID.
            bool valid = false;
            foreach (int id in ids)
            {
                if (id == curPropID)
                {
                    valid = true;
                    break;
                }
            }
            if (!valid)
            {
                return;
            }

            ValuePropertyBase curProp = FindPropertyByID(curPropID);
            // copyProperty is the property in this bag that owns the copied ID; it is used below
            // to reach the properties linked to it.
            ExtendedParameterValueProperty copyProperty = prop == null || curProp == null ? null : curProp.Parent as ExtendedParameterValueProperty;
            // The clipboard operator takes this operator's duration before its values are sampled.
            prop.Duration = _iEP.Duration;

            // Paste time is the playhead minus the item's lock time shift, e.g. CurrentPos 10 and
            // shift 2 give 8.
            MTime curTime = CurrentPos - (MTime)item.GetLockTimeShift();

            List<OperatorInterpolationAction> retActionList = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction act = new OperatorInterpolationAction();
            // The copied parameter's own action goes in first, and the cut pan-and-zoom branch
            // below relies on finding it at index 0.
            if (GetPasteAction(prop, curPropID, (double)copyTime, (double)curTime, ref act, isPanAndZoom))
            {
                retActionList.Add(act);
            }
            if (copyProperty != null)
            {
                // When the source property is linked, each other linked property with exactly one
                // ID gets its own paste action. That action samples the clipboard operator's
                // parameter with that ID at the same copy time.
                if (copyProperty.PropertyLocking != null && copyProperty.PropertyLocking.LockedProperties != null && copyProperty.PropertyLocking.IsLocked)
                {
                    foreach (ExtendedParameterValueProperty lockedP in copyProperty.PropertyLocking.LockedProperties)
                    {
                        if (copyProperty == lockedP)
                        {
                            continue;
                        }
                        ids = GetPropertyIDs(lockedP.ValueProperty);
                        // Linked properties with zero or several IDs are skipped because the
                        // pasted value must map to one parameter.
                        if (ids.Length != 1)
                        {
                            continue;
                        }
                        act = new OperatorInterpolationAction();
                        if (GetPasteAction(prop, ids[0], (double)copyTime, (double)curTime, ref act, isPanAndZoom))
                        {
                            retActionList.Add(act);
                        }
                    }
                }
            }

            if (isCut)
            {
                // In pan-and-zoom mode a cut removes from the first action's new anchor list the
                // anchor whose shifted time equals the copy time. Only the first such anchor is
                // removed.
                if (isPanAndZoom)
                {
                    if (retActionList.Count > 0)
                    {
                        OperatorInterpolationAction newAct = retActionList[0];
                        List<ParameterPoint> anchors = new List<ParameterPoint>(newAct.ModifiedKey.AnchorPoints);
                        for (int i = 0; i < anchors.Count; i++)
                        {
                            // An anchor at 8 with lock shift 2 matches copyTime 10.
                            if (anchors[i].Time + (MTime)item.GetLockTimeShift() == copyTime)
                            {
                                anchors.RemoveAt(i);
                                newAct.ModifiedKey = new Keyframe(newAct.ModifiedKey.key, anchors.ToArray(), newAct.ModifiedKey.Interpolation, newAct.ModifiedKey.TimeInterpolation);
                                retActionList[0] = newAct;
                                break;
                            }
                        }

                    }
                }
                else
                {
                    // Outside pan-and-zoom, a cut adds a RemoveKeyframe action at the copy time
                    // minus the lock shift, valued from the clipboard operator.
                    OperatorInterpolationAction clearAct = new OperatorInterpolationAction();
                    clearAct.type = OperatorInterpolationActionType.RemoveKeyframe;
                    IParameter copyPar = prop.GetParameter(curPropID);
                    clearAct.ParameterID = curPropID;
                    clearAct.key = new Keyframe(new ParameterPoint(copyPar.InterpolatedValue(copyTime), copyTime - (MTime)item.GetLockTimeShift()) 
                    { ParameterPointTimeType = _parameterPointTimeType }, null, InterpolationTypes.hold, TimeInterpolation.linear);
                    retActionList.Add(clearAct);
                }
                // Clearing the clipboard after a cut means the same cut content cannot be pasted a
                // second time.
                ClipboardWrapper.SetText(string.Empty);
            }

            actionList = retActionList.ToArray();
        }

        /// <summary>
        /// Fills the action for one parameter from the clipboard operator and returns false when
        /// that operator lacks the parameter or, in pan-and-zoom mode, the keyframe layout does not
        /// fit.
        /// </summary>
        private bool GetPasteAction(IOperatorProperty prop, int parameterId, double copyTime, double pasteTime, ref OperatorInterpolationAction action, bool isPanAndZoom = false)
        {

            IParameter copyPro = prop.GetParameter(parameterId);
            if (copyPro == null)
            {
                return false;
            }
            if (!isPanAndZoom)
            {
                // Normal mode: a new linear keyframe at pasteTime, valued with the copied
                // parameter sampled at copyTime.
                action.type = OperatorInterpolationActionType.ModifyKeyframe;
                action.ParameterID = parameterId;
                ParameterValue v = copyPro.InterpolatedValue((MTime)copyTime);
                ParameterPoint p = new ParameterPoint(v, (MTime)pasteTime);
                p.ParameterPointTimeType = _parameterPointTimeType;
                action.key = new Keyframe(p, null, InterpolationTypes.linear, TimeInterpolation.linear);
                return true;
            }
            else
            {
                // Pan-and-zoom mode needs exactly two keyframes; the copied value becomes an extra
                // anchor point of the first one.
                if (copyPro.Keyframes == null || copyPro.Keyframes.Count != 2)
                {
                    return false;
                }
                Keyframe frame = copyPro.Keyframes[0];
                List<ParameterPoint> anchors = new List<ParameterPoint>();
                if (frame.AnchorPoints != null)
                {
                    anchors = new List<ParameterPoint>(frame.AnchorPoints);
                }
                // The anchor goes before the first anchor later than pasteTime, or at the end.
                // Anchors at 2, 5, 9 and a paste at 6 give index 2 and the order 2, 5, 6, 9; an
                // equal time goes after the existing anchor.
                int index = anchors.Count;
                for (int i = 0; i < anchors.Count; i++)
                {
                    if ((MTime)pasteTime < anchors[i].Time)
                    {
                        index = i;
                        break;
                    }
                }

                ParameterValue v = copyPro.InterpolatedValue((MTime)copyTime);
                anchors.Insert(index, new ParameterPoint(v, (MTime)pasteTime));
                Keyframe modifyFrame = new Keyframe(frame.key, anchors.ToArray(), frame.Interpolation, frame.TimeInterpolation);
                action.type = OperatorInterpolationActionType.ModifyKeyframe;
                action.ParameterID = parameterId;
                // key holds the original first keyframe and ModifiedKey the rebuilt one with the
                // inserted anchor.
                action.key = copyPro.Keyframes[0];
                action.ModifiedKey = modifyFrame;
                return true;
            }
        }
        #endregion

        #region copy keyframe
        public void CopyKeyframe(ExtendedParameterValueProperty item)
        {
            Object parentActList;
            Object actList;
            bool isSubKey = (FindRootSubProp(item.ValueProperty) != null);
            if (isSubKey)
            {
                // Both outputs of the sub-property copy are discarded, because copying only writes
                // the clipboard.
                GetSubKeyframeAction(BagKeyframeOperator.CopyKeyframe, item, out parentActList, out actList, true);
            }
            else
            {
                CopyNormalKeyframe(item);
            }
        }

        /// <summary>
        /// Copies only the first of the item's IDs that resolves to a parameter, then returns.
        /// Nothing is written when none resolve.
        /// </summary>
        private void CopyNormalKeyframe(ExtendedParameterValueProperty item)
        {
            int[] ids = GetPropertyIDs(item.ValueProperty);
            if (ids.Length == 0)
            {
                return;
            }

            foreach (int id in ids)
            {
                IParameter par = _iEP.GetParameter(id);
                if (par == null)
                {
                    continue;
                }

                XmlDocument xml = _iEP.XML;
                // The copy time is the raw item position without the lock shift.
                // PasteNormalKeyframe later gets a copy time, parameter ID and cut flag back from
                // GetPropFromClipboard.
                xml.DocumentElement.SetAttribute("CopyTime", ((MTime)item.Position).ToString());
                xml.DocumentElement.SetAttribute("ParameterId", id.ToString());
                xml.DocumentElement.SetAttribute("IsCut", item.IsCut.ToString());

                XmlDocument doc = _iEP.ID.XML;
                // ImportNode makes a deep copy of the ID's XML that belongs to the operator
                // document, so it can be appended there.
                XmlNode newNode = xml.ImportNode(doc.DocumentElement, true);

                xml.DocumentElement.AppendChild(newNode);

                ClipboardWrapper.SetText(xml.DocumentElement.OuterXml);
                return;
            }

            return;
        }
        #endregion

        #region Toggle KeyFrame
        /// <summary>
        /// Toggles keyframes on every property of a nested operator. When the panel is not mapped
        /// in _Bag2SubFX, it defers to the generic sub-property operator with an "isAdd" or
        /// "isRemove" argument. Otherwise it applies the nested bag's actions to that nested
        /// operator and returns one keyframe on the effect parameter holding all nested operators.
        /// </summary>
        private void GetAllToggleKeyframeAction_SubProp(ValuePropertyBag bagItem, out Object retAct, bool isAdd)
        {
            retAct = null;
            ValuePropertyBag root = FindRootSubProp(bagItem, true);
            ValuePropertyBag panel = root != null ? root.Parent as ValuePropertyBag : null;
            // Without a panel there is no nested operator to edit and retAct stays null.
            if (panel == null) { return; }
            if (!_Bag2SubFX.ContainsKey(panel.ID))
            {
                int subResult;
                GetActionsForSubPropOperator(bagItem, out retAct, SubPropOperator.AllToggleKeyframe, out subResult, isAdd ? "isAdd": "isRemove", null, false, BagKeyframeOperator.None, false);
                return;
            }
            int fxID = _Bag2SubFX[panel.ID];
            if (!_subProps.ContainsKey(fxID))
            { return; }
            IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
            List<OperatorPropertyBag> sbs = _subProps[fxID];
            List<IOperatorProperty> ieps = new List<IOperatorProperty>();
            bool done = false;
            // The matched nested bag's add or remove actions are applied to its operator at time
            // zero. ieps collects every nested operator in list order, changed or not, because the
            // resulting keyframe stores the whole array.
            for (int i = 0; i < sbs.Count; i++)
            {
                if (sbs[i]._bag == root)
                {
                    Object actObj;
                    sbs[i].GetAllToggleKeyframeAction_Normal(bagItem, out actObj, isAdd);
                    OperatorInterpolationAction[] acts = actObj as OperatorInterpolationAction[];
                    if (acts != null)
                    {
                        sbs[i]._iEP = helper.ModifyOperator(sbs[i]._iEP, acts, MTime.Zero);
                        done = true;
                    }
                }
                ieps.Add(sbs[i]._iEP);
            }
            // When no nested bag matches the root, retAct stays null.
            if (!done)
            {
                return;
            }
            //最终的ieps
            List<OperatorInterpolationAction> acts_newKeys = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction tmpAct = new OperatorInterpolationAction();
            tmpAct.type = OperatorInterpolationActionType.ModifyKeyframe;
            tmpAct.ParameterID = fxID;
            // A hold keyframe at CurrentPos whose value is the full nested operator array, written
            // to the effect parameter fxID.
            tmpAct.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, ieps.ToArray()), CurrentPos),null, InterpolationTypes.hold, TimeInterpolation.linear);
            acts_newKeys.Add(tmpAct);
            retAct = acts_newKeys.ToArray();
        }
   
        /// <summary>
        /// Runs the single-property toggle for the parent of each entry in _BagProps and keeps only
        /// AddKeyframe actions when adding or only RemoveKeyframe actions when removing. Properties
        /// already in the requested state contribute nothing.
        /// </summary>
        private void GetAllToggleKeyframeAction_Normal(ValuePropertyBag bag, out Object retAct, bool isAdd)
        {
            retAct = null;
            List<OperatorInterpolationAction> finalActs = new List<OperatorInterpolationAction>();
            foreach (var item in _BagProps)
            {
                ExtendedParameterValueProperty prop = item.Parent as ExtendedParameterValueProperty;
                if (prop != null)
                {
                    Object actObj, parObj;
                    // Linked properties are not followed here, since getLockActions is false.
                    GetToggleNormalKeyframeAction(prop, out actObj, out parObj, false);
                    var actions = actObj as OperatorInterpolationAction[];
                    if (actions != null)
                    {
                        foreach (OperatorInterpolationAction act in actions)
                        {
                            if (act.type == OperatorInterpolationActionType.AddKeyframe && isAdd)
                            {
                                finalActs.Add(act);
                            }
                            else if (act.type == OperatorInterpolationActionType.RemoveKeyframe && !isAdd)
                            {
                                finalActs.Add(act);
                            }
                        }
                    }
                }
            }
            retAct = finalActs.ToArray();
        }
   
        public void GetAllToggleKeyframeAction(ValuePropertyBag bag, out Object retAct, bool isAdd)
        {
            // The sub-property path is taken when the bag lies under a sub-property root or is
            // itself marked as a sub-property.
            bool isSubKey = (FindRootSubProp(bag) != null);
            if (bag != null && bag.IsSubProp)
            {
                isSubKey = true;
            }
            if (isSubKey)
            {
                GetAllToggleKeyframeAction_SubProp(bag, out retAct, isAdd);
            }
            else
            {
                GetAllToggleKeyframeAction_Normal(bag, out retAct, isAdd);
            }
        }
        /// <summary>
        /// Routes a single-property toggle. LockActionType only reaches the normal path, where it
        /// forces the action type for linked properties.
        /// </summary>
        public void GetToggleKeyframeAction(ExtendedParameterValueProperty item, out Object actions, out Object parameters, bool getLockActions = true, OperatorInterpolationActionType LockActionType = OperatorInterpolationActionType.none )
        {
            actions = parameters = null;
            bool isSubKey = (FindRootSubProp(item.ValueProperty) != null);
            if (isSubKey)
            {
                GetSubKeyframeAction(BagKeyframeOperator.ToggleKeyframe, item, out actions, out parameters, getLockActions);

            }
            else
            {
                GetToggleNormalKeyframeAction(item, out actions, out parameters, getLockActions, LockActionType);
            }
        }

        private void GetToggleNormalKeyframeAction(ExtendedParameterValueProperty item, out Object actions, out Object parameters, bool getLockActions = true, OperatorInterpolationActionType LockActionType = OperatorInterpolationActionType.none)
        {
            actions = parameters = null;
            int[] ids = GetPropertyIDs(item.ValueProperty);
            if (ids.Length == 0)
            {
                return;
            }
            OperatorInterpolationActionType actType;
            // Keyframes are added or looked up at the item position minus its lock time shift.
            MTime propCurTime = (MTime)(item.Position - item.GetLockTimeShift());
            // A forced type from the caller keeps linked properties doing the same as the property
            // that started the toggle. Otherwise no selected keyframe means add and a selected
            // keyframe means remove.
            if (LockActionType != OperatorInterpolationActionType.none)
            {
                actType = LockActionType;
            }
            else if (item.SelectedKeyframe == null)
            {
                actType = OperatorInterpolationActionType.AddKeyframe;
            }
            else
            {
                actType = OperatorInterpolationActionType.RemoveKeyframe;
            }

            List<OperatorInterpolationAction> retActionList = new List<OperatorInterpolationAction>();
            bool containsMaskID = false;
            // New keyframes use hold interpolation unless the mask check below switches to
            // point-cloud interpolation.
            InterpolationTypes pointEdited = InterpolationTypes.hold;
            foreach (int id in ids)
            {
                if (id == EffectGuidParameterIDs.MaskParameterID_PathID)
                {
                    containsMaskID = true;
                    break;
                }
            }
            IParameter pi = _iEP.GetParameter(EffectGuidParameterIDs.MaskParameterID_PathID);
            // The mask check runs when the mask path parameter has keyframes enabled or the item
            // owns the mask path ID. It then reads the mask graph type at the toggle time.
            if ((pi != null && pi.KeyframesEnabled) || containsMaskID)
            {
                pi = _iEP.GetParameter(OperatorIDs.MaskGraphCommonID_GraphType);

                if (pi != null)
                {
                    ParameterValue graphType = pi.InterpolatedValue(propCurTime);
                    if (graphType.ValueType == ParameterType.Enumeration)
                    {
                        int type = (int)Convert.ChangeType((graphType as TypedParameterValue<int>).Value, typeof(int));
                        // Only enumeration values 3 and 4 switch new keyframes to point-cloud
                        // interpolation.
                        if (type == 3 || type == 4)
                        {
                            pointEdited = InterpolationTypes.kInterpolationPointCloud;
                        }
                    }
                }
            }
            foreach (int id in ids)
            {
                pi = _iEP.GetParameter(id);
                if (pi == null)
                {
                    continue;
                }
                Keyframe modifiedFrame = new Keyframe();
                modifiedFrame.SetGroupID(-1);
                // Adding builds a fresh keyframe from the interpolated value at the toggle time.
                // Removing looks up the existing keyframe there and skips IDs that have none.
                if (item.SelectedKeyframe == null)
                {
                    modifiedFrame = new Keyframe(new ParameterPoint(pi.InterpolatedValue(propCurTime), propCurTime) { ParameterPointTimeType = _parameterPointTimeType }, null, pointEdited, TimeInterpolation.linear);
                }
                else
                {
                    if (!GetKeyframeAtTime(pi.Keyframes, propCurTime, ref modifiedFrame))
                    {
                        continue;
                    }
                }
                OperatorInterpolationAction act = new OperatorInterpolationAction();
                act.type = actType;
                act.key = modifiedFrame;
                act.ParameterID = id;
                retActionList.Add(act);
            }

            //是否需要一并处理链接
            if (getLockActions && item.PropertyLocking != null && item.PropertyLocking.LockedProperties != null && item.PropertyLocking.IsLocked)
            {
                List<int> IDs = new List<int>(ids);
                foreach (ExtendedParameterValueProperty lockP in item.PropertyLocking.LockedProperties)
                {
                    if (item != lockP)
                    {
                        Object retact, retID;
                        GetToggleKeyframeAction(lockP, out retact, out retID, false, actType);
                        // A linked result is used only when both the actions and the IDs come back
                        // as arrays.
                        if (retact is OperatorInterpolationAction[] && retID is int[])
                        {
                            foreach (OperatorInterpolationAction act in retact as OperatorInterpolationAction[])
                            {
                                retActionList.Add(act);
                            }
                            foreach (int iD in retID as int[])
                            {
                                IDs.Add(iD);
                            }
                        }
                    }
                }
                ids = IDs.ToArray();
            }

            actions = retActionList.ToArray();
            // parameters carries the int[] of affected IDs, including linked ones when they were
            // processed.
            parameters = ids;
        }

        #endregion
        #region Toggle keyframe IsPasteStage
        /// <summary>
        /// Emits a ModifyKeyframe only for keyframes whose paste-stage flag differs from
        /// isPasteStage. A property already fully in that state yields an empty array, and one with
        /// no IDs yields null.
        /// </summary>
        private void GetModifyNormalKeyframeIsPasteStageAction(ExtendedParameterValueProperty property, out Object actions, bool isPasteStage)
        {
            actions = null;
            int[] ids = GetPropertyIDs(property.ValueProperty);
            if (ids.Length == 0)
            {
                return;
            }
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            foreach (int selectID in ids)
            {
                IParameter parm = _iEP.GetParameter(selectID);
                // IDs that do not resolve to a parameter in this operator are skipped.
                if (parm == null)
                {
                    continue;
                }
                foreach (Keyframe frame in parm.Keyframes)
                {

                    if (frame.key.IsPasteStage != isPasteStage)
                    {
                            OperatorInterpolationAction act = new OperatorInterpolationAction();
                            act.type = OperatorInterpolationActionType.ModifyKeyframe;
                            ParameterPoint pp = frame.key;
                            // The replacement keyframe keeps the key point and both interpolations
                            // but no anchor points, and then receives the new flag.
                            act.key = new Keyframe(pp, null, frame.Interpolation, frame.TimeInterpolation);
                            act.key.SetIsPasteStage(isPasteStage);
                            act.ParameterID = parm.ID;
                            actionList.Add(act);
                        
                    }
                }
            }
            actions = actionList.ToArray();
        }

        /// <summary>
        /// Sub-property items go through GetSubKeyframeAction with the flag passed along; others
        /// are handled directly against _iEP.
        /// </summary>
        public void GetModifyKeyframeIsPasteStageAction(ExtendedParameterValueProperty property, out Object actions, bool isPasteStage)
        {
            bool isSubKey = (FindRootSubProp(property.ValueProperty) != null);
            if (isSubKey)
            {
                Object parameters;
                GetSubKeyframeAction(BagKeyframeOperator.ModifyIsPasteStage, property, out actions, out parameters, true, false, isPasteStage);
            }
            else
            {
                GetModifyNormalKeyframeIsPasteStageAction(property, out actions, isPasteStage);
            }
        }
        #endregion

        #region Enabled KeyFrame

        /// <summary>
        /// Only properties under a sub-property root produce enabled-state actions; for others
        /// actions stays null.
        /// </summary>
        public void GetSubKeyframeEnabledAction(ExtendedParameterValueProperty BagItem, out Object actions)
        {
            actions = null;

            bool isSubKey = (FindRootSubProp(BagItem.ValueProperty) != null);
            if (!isSubKey)
            {
                return;
            }
            Object retChanges;
            GetSubKeyframeAction(Braveren.RenroTia.EditorComponents.Util.BagKeyframeOperator.KeyfameEnabled, BagItem, out actions, out retChanges);
        }
        #endregion
        #region Get All ParameterID
        /// <summary>
        /// 获取组合效果VP的所有子参数ID
        /// </summary>
        public int[] GetSubPropertyParameterID(ExtendedParameterValueProperty BagItem)
        {
            // Uses the same panel lookup as CanPasteSubKeyframe and returns the matched nested
            // bag's GetLocksIDS result. It returns null at any step that fails: null item, no
            // root, no panel, unknown effect ID or no matching nested bag.
            if (BagItem == null)
            {
                return null;
            }
            ValuePropertyBag root = FindRootSubProp(BagItem.ValueProperty);
            if (root == null)
            {
                return null;
            }
            ValuePropertyBag panel = root.Parent as ValuePropertyBag;
            if (panel == null) 
            { return null; }
            if (!_Bag2SubFX.ContainsKey(panel.ID))
            {
                // An unmapped panel is searched for in every nested bag recursively, and the first
                // non-null answer is returned.
                foreach (var kp in _subProps)
                {
                    foreach (OperatorPropertyBag sb in kp.Value)
                    {
                        int[] retIds = sb.GetSubPropertyParameterID(BagItem);
                        if (retIds != null)
                        {
                            return retIds;
                        }
                    }
                }
                return null;
            }
            int fxID = _Bag2SubFX[panel.ID];
            if (!_subProps.ContainsKey(fxID))
            {
                return null;
            }
            List<OperatorPropertyBag> sbs = _subProps[fxID];
            for (int i = 0; i < sbs.Count; i++)
            {
                if (sbs[i]._bag == root)
                {
                    return sbs[i].GetLocksIDS(BagItem);
                }
            }
            return null;
        }
        #endregion
   
        /// <summary>
        /// Reports whether the control description for the id carries an IsKeyframesBannedForever
        /// attribute that parses as true. A missing description or an unparsable value gives false;
        /// bool.TryParse ignores case, so "True" and "true" both count.
        /// </summary>
        public bool IsKeyframesBannedForever(IList<IOperatorEditorElement> elements, int id)
        {
            var controlDescription = FindControlDescription(elements, id);
            if(controlDescription == null)
            {
                return false;
            }

            var attributeIsBanned = controlDescription.GetAttribute("IsKeyframesBannedForever");

            bool isBanned = false;
            return bool.TryParse(attributeIsBanned, out isBanned) && isBanned;
        }


        #endregion
    }
}
