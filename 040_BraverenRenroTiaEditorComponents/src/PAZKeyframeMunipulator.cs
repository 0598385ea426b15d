/*
 * Builds edit actions for parameters that have exactly two keyframes, where the first keyframe
 * carries a list of anchor points between the two. Each operation works on a copy of
 * Keyframes[0].AnchorPoints and returns ModifyKeyframe actions that replace that keyframe's anchor
 * array. Sub-item index 0 is the first keyframe, the last index is the second keyframe, and index
 * i in between maps to AnchorPoints[i - 1]. Copy writes CopyKeyframe XML elements holding a time,
 * a parameter Id and an offset from the earliest selected keyframe. Paste and cut read those
 * elements back, place each point at the current position plus its offset, and merge the results
 * per parameter into one action each.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using System.Xml;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class PAZKeyframeMunipulator : KeyframeMunipulatorBase
    {

        /// <summary>
        /// Times of the points inserted during the current paste or cut; cleared at the start of
        /// each one and shared across all parameter IDs, so a point at a listed time in any
        /// parameter is flagged as paste stage when its list is rebuilt.
        /// </summary>
        private List<MTime> _pasteTimeList = new List<MTime>();
        public PAZKeyframeMunipulator(IOperatorProperty IEP, MultiMap<string, int> Bag2Fx, List<ValuePropertyBase> bagProp) :
            base(IEP, Bag2Fx, bagProp) { }

        public override bool CanCopy(ExtendedParameterValueProperty item)
        {
            return true;
        }

        /// <summary>
        /// Only anchor points can be deleted; the first and last keyframes bound the anchor range
        /// and are refused.
        /// </summary>
        public override bool CanDelete(ExtendedParameterValueProperty item)
        {
            if (item.IsCurpositionHasKeyframe())
            {
                if (item.IsCurpositionKeyframeSelected())
                {
                    foreach (var i in item.SelectedSubItem)
                    {
                        if (!item.IsAnchorPoint(i))
                        {
                            return false;
                        }
                    }

                    return true;
                }
                else
                {
                    // The keyframe index is looked up at the position minus the lock time shift;
                    // -1 means no keyframe there.
                    int index = item.GetKeyframeIndex(item.Position - item.GetLockTimeShift());
                    return index != -1 && item.IsAnchorPoint(index);
                }
            }

            return false;
        }

        /// <summary>
        /// With a selection, every property in the parent bag that has two keyframes and anchors
        /// yields an action, including properties with nothing selected, whose points come back
        /// unchanged. Without a selection only the keyframe at the current position is removed. If
        /// neither branch applies, an empty array is returned.
        /// </summary>
        public override void Delete(ExtendedParameterValueProperty item, out object actionList)
        {
            List<OperatorInterpolationAction> list = new List<OperatorInterpolationAction>();
            if (item.IsCurpositionKeyframeSelected())
            {
                list = GetDeleteSelectedKeyframeActions(item);
            }
            else if (CanProcessKeyframe(item))
            {
                OperatorInterpolationAction action = GetDeleteCurSingleKeyframeAction(item);
                list.Add(action);
            }
            actionList = list.ToArray();
        }

        /// <summary>
        /// Returns an empty list when the parent is not a ValuePropertyBag.
        /// </summary>
        private List<OperatorInterpolationAction> GetDeleteSelectedKeyframeActions(ExtendedParameterValueProperty item)
        {
            ValuePropertyBag bag = item.Parent as ValuePropertyBag;
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            if (bag != null)
            {
                foreach (ExtendedParameterValueProperty prop in bag)
                {
                    if (CanProcessKeyframe(prop))
                    {
                        OperatorInterpolationAction action = GetDeleteSelectedKeyframeAction(prop);
                        actionList.Add(action);
                    }
                }
            }
            return actionList;
        }
        /// <summary>
        /// Copies the anchor array and removes the point for each selected sub-item. It throws
        /// unless the parameter has exactly two keyframes and non-null anchors.
        /// </summary>
        private OperatorInterpolationAction GetDeleteSelectedKeyframeAction(ExtendedParameterValueProperty item)
        {
            if (item.Keyframes.Count == 2 && item.Keyframes[0].AnchorPoints != null)
            {
                List<ParameterPoint> newpoints = new List<ParameterPoint>(item.Keyframes[0].AnchorPoints);
                foreach (int i in item.SelectedSubItem)
                {
                    newpoints.Remove(item.GetParameterPoint(i));
                }
                return GetDeleteAction(item, newpoints);
            }
            throw new Exception("PanandZoom anchorPoints must not null");
        }

        /// <summary>
        /// Removes only the anchor at the current position, found with the same lock-shifted lookup
        /// that CanDelete uses.
        /// </summary>
        private OperatorInterpolationAction GetDeleteCurSingleKeyframeAction(ExtendedParameterValueProperty item)
        {
            if (item.Keyframes.Count == 2 && item.Keyframes[0].AnchorPoints != null)
            {

                int curpositionPointIndex = item.GetKeyframeIndex(item.Position - item.GetLockTimeShift());
                List<ParameterPoint> newpoints = new List<ParameterPoint>(item.Keyframes[0].AnchorPoints);
                newpoints.Remove(item.GetParameterPoint(curpositionPointIndex));
                return GetDeleteAction(item, newpoints);
            }
            throw new Exception("PanandZoom anchorPoints must not null");
        }

        /// <summary>
        /// Keeps the first keyframe's key, interpolation and time interpolation, and swaps in the
        /// given anchor list. It throws when no valid parameter is found.
        /// </summary>
        private OperatorInterpolationAction GetDeleteAction(ExtendedParameterValueProperty item, List<ParameterPoint> anchorPoints)
        {
            var param = GetVaildParameter(item);
            if (param != null)
            {
                OperatorInterpolationAction action = default(OperatorInterpolationAction);
                action.type = OperatorInterpolationActionType.ModifyKeyframe;
                action.ParameterID = param.ID;
                action.key = param.Keyframes[0];
                Keyframe modifiedKey = new Keyframe(action.key.key, anchorPoints.ToArray(), action.key.Interpolation, action.key.TimeInterpolation);


                action.ModifiedKey = modifiedKey;
                return action;
            }
            throw new Exception("Can not get valild IParameter!");
        }

        /// <summary>
        /// Pasting needs the base check, clipboard text that loads as XML, and at least one
        /// CopyKeyframe whose Id resolves in the current operator to a parameter with exactly two
        /// keyframes.
        /// </summary>
        public override bool CanPaste(ExtendedParameterValueProperty item)
        {
            if (!base.CanPaste(item))
            {
                return false;
            }
            XmlDocument document = new XmlDocument();
            // With no resolver, external resources referenced by the clipboard XML are not fetched
            // during LoadXml.
            document.XmlResolver = null;
            // The clipboard text must be well-formed XML. Otherwise pasting is not possible.
            try
            {
                document.LoadXml(ClipboardWrapper.GetText());
            }
            catch (XmlException)
            {
                return false;
            }
            // Returns true at the first usable element; an Id attribute that is not numeric makes
            // Convert.ToInt32 throw here.
            XmlNodeList nodeList = document.GetElementsByTagName("CopyKeyframe");
            foreach (XmlElement node in nodeList)
            {
                int parameterID = Convert.ToInt32(node.GetAttribute("Id"));
                IParameter parameter = _iEP.GetParameter(parameterID);

                if (parameter != null && parameter.Keyframes.Count == 2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same rules as CanDelete: a selection must contain only anchor points, otherwise the
        /// keyframe at the lock-shifted position must be an anchor.
        /// </summary>
        public override bool CanCut(ExtendedParameterValueProperty item)
        {
            if (item.IsCurpositionHasKeyframe())
            {
                if (item.IsCurpositionKeyframeSelected())
                {
                    //遍历所有选中的关键帧
                    foreach (var i in item.SelectedSubItem)
                    {
                        // 选中一个不是关键帧的点，返回
                        if (!item.IsAnchorPoint(i))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return item.IsAnchorPoint(item.GetKeyframeIndex(item.Position - item.GetLockTimeShift()));

            }
            return false;
        }

        /// <summary>
        /// The root bag is put into paste stage before any actions are built. The clipboard payload
        /// decides between a cut and a plain paste, and both use item.Position as the base paste
        /// time.
        /// </summary>
        public override void Paste(ExtendedParameterValueProperty item, out object actionList, bool isPasteBlank = false)
        {
            ValuePropertyBag root = ValuePropertyHelper.GetRootPropertyBag(item);
            ValuePropertyHelper.ModifyPropertyIsPasteStage(root, true);
            actionList = null;
            bool isCut = false;

            GetPropFromClipboard(out IOperatorProperty prop, out isCut, out XmlDocument pasteKeyframesXml);
            // The clipboard property takes this operator's duration before its values are
            // interpolated.
            prop.Duration = _iEP.Duration;
            List<OperatorInterpolationAction> actionsList = new List<OperatorInterpolationAction>();

            if (isCut)
            {

                CutKeyframes(prop, pasteKeyframesXml, item.Position, ref actionList, isPasteBlank);
            }
            else
            {

                PasteKeyframes(prop, pasteKeyframesXml, item.Position, ref actionList, isPasteBlank);
            }
        }

        /// <summary>
        /// Works like PasteKeyframes, but each point is moved. It is only placed if the source time
        /// matches an existing anchor of the current parameter, and the point at the source time is
        /// then removed from the working list.
        /// </summary>
        private void CutKeyframes(IOperatorProperty prop, XmlDocument pasteKeyframesXml, MTime pasteTime, ref object actionList, bool isPasteBlank)
        {
            if (pasteKeyframesXml != null && pasteKeyframesXml.DocumentElement != null && prop != null)
            {
                //key:parameterId,value:ParameterPoint List for changed copy parameter
                Dictionary<int, List<ParameterPoint>> changedPointMap = new Dictionary<int, List<ParameterPoint>>();
                XmlNodeList copyParameters = pasteKeyframesXml.GetElementsByTagName("CopyKeyframe");
                List<OperatorInterpolationAction> actionsList = new List<OperatorInterpolationAction>();
                _pasteTimeList.Clear();
                foreach (XmlElement node in copyParameters)
                {

                    // Time and OffsetTime are the strings written by CreateCopyNode and are parsed
                    // back as doubles.
                    MTime sourceTime = new MTime(double.Parse(node.GetAttribute("Time")));
                    int sourceId = Convert.ToInt32(node.GetAttribute("Id"));
                    MTime offsetTime = new MTime(double.Parse(node.GetAttribute("OffsetTime")));
                    IParameter sourceParameter = _iEP.GetParameter(sourceId);
                    IParameter copyParameter = prop.GetParameter(sourceId);
                    if (!IsParameterValid(sourceParameter) || !IsParameterValid(copyParameter))
                        continue;
                    // The working list is fetched before the cut check, so a parameter whose
                    // elements are all rejected still gets an action that sets its points
                    // unchanged.
                    List<ParameterPoint> pointsList = GetChangeList(sourceParameter, changedPointMap, sourceId);
                    if (CanCutKeyframeNode(sourceTime, pasteTime + offsetTime, sourceParameter))
                    {
                        var newAnchorPoints = CutToAnchorPoints(copyParameter, sourceTime, pasteTime + offsetTime, pointsList, sourceId, isPasteBlank);
                        changedPointMap[sourceId] = newAnchorPoints;
                    }
                }

                GetPAZPasteActions(changedPointMap, ref actionsList);
                actionList = actionsList.ToArray();
                // Only the cut path empties the clipboard; a copy stays on it and can be pasted
                // again.
                ClipboardWrapper.SetText(string.Empty);
            }
        }

        /// <summary>
        /// Each element is placed at pasteTime + OffsetTime. For example, elements with offsets 0
        /// and 1.5 pasted at 10 land at 10 and 11.5. Several elements for one parameter build on
        /// the same working list in changedPointMap.
        /// </summary>
        private void PasteKeyframes(IOperatorProperty prop, XmlDocument pasteKeyframesXml, MTime pasteTime, ref object actionList, bool isPasteBlank)
        {
            if (pasteKeyframesXml != null && pasteKeyframesXml.DocumentElement != null && prop != null)
            {
                //key:parameterId,value:ParameterPoint List for changed copy parameter
                Dictionary<int, List<ParameterPoint>> changedPointMap = new Dictionary<int, List<ParameterPoint>>();
                XmlNodeList copyParameters = pasteKeyframesXml.GetElementsByTagName("CopyKeyframe");
                List<OperatorInterpolationAction> actionsList = new List<OperatorInterpolationAction>();
                _pasteTimeList.Clear();
                foreach (XmlElement node in copyParameters)
                {

                    MTime sourceTime = new MTime(double.Parse(node.GetAttribute("Time")));
                    int sourceId = Convert.ToInt32(node.GetAttribute("Id"));
                    MTime offsetTime = new MTime(double.Parse(node.GetAttribute("OffsetTime")));
                    IParameter sourceParameter = _iEP.GetParameter(sourceId);
                    IParameter copyParameter = prop.GetParameter(sourceId);
                    // This check does not look at KeyframesEnabled. A disabled parameter still
                    // reaches GetChangeList, and PasteTimeValid then rejects its points.
                    if (!ParameterValild(sourceParameter) || !ParameterValild(copyParameter))
                    {
                        continue;
                    }
                    List<ParameterPoint> pointsList = GetChangeList(sourceParameter, changedPointMap, sourceId);
                    if (CanPasteKeyframeNode(pasteTime + offsetTime, sourceParameter))
                    {

                        var newAnchorPoints = PasteToAnchorPoints(copyParameter, sourceTime, pasteTime + offsetTime, pointsList, sourceId, isPasteBlank);
                        changedPointMap[sourceId] = newAnchorPoints;
                    }
                }

                GetPAZPasteActions(changedPointMap, ref actionsList);
                actionList = actionsList.ToArray();

            }
        }


        /// <summary>
        /// Refuses times outside the open range between the two keyframes and times that already
        /// hold an anchor. A null anchor array accepts any in-range time.
        /// </summary>
        private bool CanPasteKeyframeNode(double pasteTime, IParameter parameter)
        {

            if (!PasteTimeValid(parameter, pasteTime))
            {
                return false;
            }
            if (parameter.Keyframes[0].AnchorPoints == null)
            {
                return true;
            }
            foreach (var pt in parameter.Keyframes[0].AnchorPoints)
            {
                if (DoubleEquals(pasteTime, pt.Time))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The anchor check here reads the parameter's stored anchors, not the working list built
        /// by earlier elements.
        /// </summary>
        private bool CanCutKeyframeNode(double sourceTime, double pasteTime, IParameter parameter)
        {
            if (!PasteTimeValid(parameter, pasteTime))
            {
                return false;
            }
            foreach (var pt in parameter.Keyframes[0].AnchorPoints)
            {
                if (DoubleEquals(sourceTime, pt.Time))
                {
                    return CanPasteKeyframeNode(pasteTime, parameter);
                }
            }
            return false;

        }
        /// <summary>
        /// Write copyParameterId to listMap if it doesn't exist, and return sourceId this parameter of changelist, 
        /// Otherwise,return the changelist of sourceId in listMap
        /// </summary>
        private List<ParameterPoint> GetChangeList(IParameter parameter, Dictionary<int, List<ParameterPoint>> listMap, int sourceId)
        {
            // The first request for an Id seeds the list from the parameter's current anchors, or
            // an empty list if there are none. Later requests return the list accumulated so far.
            List<ParameterPoint> list;
            if (!listMap.ContainsKey(sourceId))
            {
                if (parameter.Keyframes[0].AnchorPoints != null)
                {
                    list = new List<ParameterPoint>(parameter.Keyframes[0].AnchorPoints);
                }
                else
                {
                    list = new List<ParameterPoint>();
                }

                listMap[sourceId] = list;
            }
            else
            {
                list = listMap[sourceId];
            }

            return list;
        }

        /// <summary>
        /// Adds the point at the paste time and removes the point at the source time from the changelist.
        /// </summary>
        private List<ParameterPoint> CutToAnchorPoints(IParameter parameter, MTime sourceTime, MTime pasteTime, List<ParameterPoint> changelist, int sourceParameterId, bool isPasteBlank)
        {
            // The new point is inserted first, then the first point whose time equals the source
            // time is removed; the break ends the loop right after the Remove, before the
            // enumerator advances.
            var newAnchorPoints = PasteToAnchorPoints(parameter, sourceTime, pasteTime, changelist, sourceParameterId, isPasteBlank);
            foreach (var p in newAnchorPoints)
            {
                if (DoubleEquals(p.Time, sourceTime))
                {
                    newAnchorPoints.Remove(p);
                    break;
                }
            }
            return newAnchorPoints;
        }

        /// <summary>
        /// Builds a fresh list of copied points rather than editing the changelist, and inserts the
        /// new point in time order.
        /// </summary>
        private List<ParameterPoint> PasteToAnchorPoints(IParameter parameter, MTime sourceTime, MTime pasteTime, List<ParameterPoint> changelist, int sourceParameterId, bool isPasteBlank)
        {
            int index = GetChangeListInsertIndex(pasteTime, changelist);
            // A blank paste takes the current parameter's default value. Otherwise the clipboard
            // parameter's value is interpolated at the source time.
            ParameterValue insertValue = isPasteBlank ? _iEP.GetParameter(sourceParameterId).GetDefaultParameterValue() : parameter.InterpolatedValue(sourceTime);
            List<ParameterPoint> newpoints = new List<ParameterPoint>();
            for (int i = 0; i < changelist.Count; i++)
            {
                ParameterPoint newpoint = new ParameterPoint(changelist[i].Value, changelist[i].Time);
                newpoint.ParameterPointTimeType = changelist[i].ParameterPointTimeType;
                newpoint.GroupID = changelist[i].GroupID;
                // Points placed earlier in the same operation keep their paste-stage flag when the
                // list is rebuilt.
                if (_pasteTimeList.Contains(changelist[i].Time))
                {
                    newpoint.IsPasteStage = true;
                }
                newpoints.Add(newpoint);
            }
            ParameterPoint point = new ParameterPoint(insertValue, pasteTime);
            point.IsPasteStage = true;
            newpoints.Insert(index, point);
            // Recording the time lets later rebuilds in this operation flag this point again.
            _pasteTimeList.Add(pasteTime);
            return newpoints;
        }

        /// <summary>
        /// Returns the index of the first point strictly later than pasteTime, or the count to
        /// append. With times 2, 5 and 8, a paste at 6 gives 2 and a paste at 9 gives 3.
        /// </summary>
        private int GetChangeListInsertIndex(MTime pasteTime, List<ParameterPoint> changelist)
        {
            for (int i = 0; i < changelist.Count; i++)
            {
                if (changelist[i].Time > pasteTime)
                {
                    return i;
                }
            }
            return changelist.Count;
        }

        /// <summary>
        /// Emits one ModifyKeyframe per parameter Id, keeping the stored first keyframe's key and
        /// interpolation and replacing its anchor points with the merged list.
        /// </summary>
        private void GetPAZPasteActions(Dictionary<int, List<ParameterPoint>> map, ref List<OperatorInterpolationAction> actionsList)
        {
            foreach (var pId in map.Keys)
            {
                List<ParameterPoint> newPoints = map[pId];
                OperatorInterpolationAction action = default(OperatorInterpolationAction);
                action.type = OperatorInterpolationActionType.ModifyKeyframe;
                action.ParameterID = pId;
                action.key = _iEP.GetParameter(pId).Keyframes[0];
                Keyframe modifiedKey = new Keyframe(action.key.key, newPoints.ToArray(), action.key.Interpolation, action.key.TimeInterpolation);
                action.ModifiedKey = modifiedKey;
                actionsList.Add(action);
            }
        }

        /// <summary>
        /// With a selection, the root bag is searched recursively and no selected sub-item anywhere
        /// may be a first or last keyframe. Without a root bag the base rule applies.
        /// </summary>
        public override bool CanMove(ExtendedParameterValueProperty item)
        {
            if (item.IsCurpositionKeyframeSelected())
            {
                ValuePropertyBag bag = ValuePropertyHelper.GetRootPropertyBag(item);
                if (bag == null)
                {
                    return base.CanMove(item);
                }
                return CanMoveKeyframeInBag(bag);
            }
            if (item.IsCurpositionHasKeyframe())
            {
                var index = item.GetKeyframeIndex(item.Position - item.GetLockTimeShift());
                // Without a selection, the keyframe at the lock-shifted position may move unless
                // it is the first or the last.
                return index != 0 && !item.IsLastKeyframe(index);
            }
            return false;

        }

        #region 左右箭头移动 / 拖动

        public override bool CanDrag(ExtendedParameterValueProperty item)
        {
            if (item.IsCurpositionKeyframeSelected())
            {
                ValuePropertyBag bag = ValuePropertyHelper.GetRootPropertyBag(item);
                if (bag == null)
                {
                    return base.CanDrag(item);
                }
                return CanMoveKeyframeInBag(bag);
            }
            if (item.IsCurpositionHasKeyframe())
            {
                var index = item.GetKeyframeIndex(item.Position - item.GetLockTimeShift());
                return index != 0 && !item.IsLastKeyframe(index);
            }
            return false;
        }

        /// <summary>
        /// Recurses into nested bags and checks each extended property; other child types are
        /// ignored.
        /// </summary>
        private bool CanMoveKeyframeInBag(ValuePropertyBag bag)
        {
            for (int i = 0; i < bag.Count; i++)
            {
                if (bag[i] is ValuePropertyBag && !CanMoveKeyframeInBag((ValuePropertyBag)bag[i]))
                    return false;

                else if (bag[i] is ExtendedParameterValueProperty && !CanMoveSelectedKeyframe((ExtendedParameterValueProperty)bag[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false as soon as any selected sub-item is index 0 or the last keyframe.
        /// </summary>
        private bool CanMoveSelectedKeyframe(ExtendedParameterValueProperty item)
        {
            // 遍历所有选中的关键帧
            foreach (var i in item.SelectedSubItem)
            {
                // 选中的包含首尾帧，返回
                if (i == 0 || item.IsLastKeyframe(i))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Shifts every selected anchor by ShiftTime in one ModifyKeyframe action. It returns an
        /// empty list when the parameter is not valid or has no anchors.
        /// </summary>
        protected override List<OperatorInterpolationAction> GetDragSelectedActionForExtendedValueProperty(
            ExtendedParameterValueProperty item, DragKeyframeParameter dragparameter)
        {
            OperatorInterpolationAction action = default(OperatorInterpolationAction);
            IParameter param = GetVaildParameter(item);
            if (!IsParameterValid(param))
            {
                return new List<OperatorInterpolationAction>();
            }
            if (param.Keyframes[0].AnchorPoints == null)
            {
                return new List<OperatorInterpolationAction>();
            }


            List<ParameterPoint> anchorPoints = new List<ParameterPoint>(param.Keyframes[0].AnchorPoints);
            action.ModifiedKey = new Keyframe(param.Keyframes[0].key, anchorPoints.ToArray(), param.Keyframes[0].Interpolation, param.Keyframes[0].TimeInterpolation);
            action.key = param.Keyframes[0];
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.ParameterID = param.ID;

            foreach (int i in item.SelectedSubItem)
            {

                // Sub-item i maps to AnchorPoints[i - 1] because index 0 is the first keyframe.
                // CanDrag keeps 0 and the last index out of the selection, so the index stays
                // inside the array. The point is rebuilt with its value and group ID and a shifted
                // time.
                action.ModifiedKey.AnchorPoints[i - 1] = new ParameterPoint(action.ModifiedKey.AnchorPoints[i - 1].Value,
                    action.ModifiedKey.AnchorPoints[i - 1].Time + dragparameter.ShiftTime,
                    action.ModifiedKey.AnchorPoints[i - 1].GroupID);

            }
            return new List<OperatorInterpolationAction>() { action };
        }

        /// <summary>
        /// A valid parameter here is non-null and enabled, and has exactly the two keyframes this
        /// class expects.
        /// </summary>
        protected override bool IsParameterValid(IParameter parameter)
        {
            return parameter != null && parameter.Keyframes != null && parameter.KeyframesEnabled && parameter.Keyframes.Count == 2;
        }

        /// <summary>
        /// Same as the selected-drag path for a single sub-item index. Index 1 moves
        /// AnchorPoints[0] by shiftTime.
        /// </summary>
        protected override List<OperatorInterpolationAction> CreateDragActions(IParameter parameter, int index, MTime shiftTime)
        {
            Keyframe key = parameter.Keyframes[0];
            OperatorInterpolationAction action = default(OperatorInterpolationAction);
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.ParameterID = parameter.ID;
            action.key = key;

            List<ParameterPoint> anchorPoints = new List<ParameterPoint>(key.AnchorPoints);
            action.ModifiedKey = new Keyframe(key.key, anchorPoints.ToArray(), key.Interpolation, key.TimeInterpolation);
            ParameterPoint point = action.ModifiedKey.AnchorPoints[index - 1];
            action.ModifiedKey.AnchorPoints[index - 1] = new ParameterPoint(point.Value, action.ModifiedKey.AnchorPoints[index - 1].Time + shiftTime, action.ModifiedKey.AnchorPoints[index - 1].GroupID);

            return new List<OperatorInterpolationAction>() { action };
        }

        /// <summary>
        /// Dragging is only allowed for anchor points, never the first or last keyframe.
        /// </summary>
        protected override bool IsValidDragIndex(ExtendedParameterValueProperty item, int index)
        {
            return index != 0 && !item.IsLastKeyframe(index);
        }

        #endregion

        #region 复制粘贴

        /// <summary>
        /// Same as IsParameterValid without the KeyframesEnabled condition.
        /// </summary>
        private bool ParameterValild(IParameter parameter)
        {
            return parameter != null && parameter.Keyframes != null && parameter.Keyframes.Count == 2;
        }

        /// <summary>
        /// The paste time must lie strictly between the two keyframe times. With keys at 0 and 10,
        /// times 0 and 10 are rejected and 5 is accepted.
        /// </summary>
        private bool PasteTimeValid(IParameter parameter, MTime pasteTime)
        {
            if (!IsParameterValid(parameter))
            {
                return false;
            }
            if (parameter.Keyframes[1].key.Time > pasteTime)
            {
                return pasteTime > parameter.Keyframes[0].key.Time;
            }


            return false;
        }

        /// <summary>
        /// A property can be processed only when it has exactly two keyframes and a non-null anchor
        /// array on the first.
        /// </summary>
        private bool CanProcessKeyframe(ExtendedParameterValueProperty item)
        {
            if (item.Keyframes != null && item.Keyframes.Count == 2)
            {
                if (item.Keyframes[0].AnchorPoints != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取选中关键帧中最早的时间，作为 Offset 的起始时间
        /// </summary>
        protected MTime GetOffsetStartTime(ValuePropertyBag bag)
        {
            // Starts at positive infinity so the first selected time replaces it. With no
            // selection anywhere, infinity is returned.
            MTime startTime = MTime.PInfinity;
            foreach (ExtendedParameterValueProperty prop in bag)
            {
                foreach (int i in prop.SelectedSubItem)
                {
                    MTime time = prop.GetKeyframeTime(i);
                    if (time < startTime)
                        startTime = time;
                }
            }
            return startTime;
        }

        /// <summary>
        /// With a selection, each selected keyframe in the parent bag becomes one element with its
        /// offset from the earliest selected time. Without one, a single element holds the current
        /// position and a zero offset. An invalid parameter yields a document with no root.
        /// </summary>
        protected override XmlDocument CreateCopyXml(ExtendedParameterValueProperty item)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("CopyKeyframes");
            ValuePropertyBag bag = item.Parent as ValuePropertyBag;
            //计算偏差时间的起始时间，全局的，总时间范围内的
            MTime startTime = GetOffsetStartTime(bag);
            if (item.IsCurpositionKeyframeSelected())
            {

                CreateSelectedKeyframeCopyXml(ref document, ref root, bag, startTime);
            }
            else
            {
                IParameter param = GetVaildParameter(item);
                if (!IsParameterValid(param))
                {
                    return document;
                }
                string key = param.ID.ToString();

                // The current position is stored as the source time, and its zero offset puts the
                // paste exactly at the paste position.
                XmlElement keyframeNode = CreateCopyNode(document, new MTime(item.Position), new MTime(0), key);
                root.AppendChild(keyframeNode);
            }
            document.AppendChild(root);
            return document;

        }

        /// <summary>
        /// Times are written with MTime.ToString, and paste reads them back with double.Parse.
        /// </summary>
        private XmlElement CreateCopyNode(XmlDocument document, MTime time, MTime offsetTime, string id)
        {
            XmlElement keyframeNode = document.CreateElement("CopyKeyframe");
            keyframeNode.SetAttribute("Time", time.ToString());
            keyframeNode.SetAttribute("Id", id);
            keyframeNode.SetAttribute("OffsetTime", offsetTime.ToString());
            return keyframeNode;
        }
        /// <summary>
        /// Returns an empty document when the parameter is not valid, and the caller skips it.
        /// </summary>
        private XmlDocument GetCopyKeyframeXml(ExtendedParameterValueProperty item, MTime keyframeTime, MTime offsetTime)
        {
            XmlDocument document = new XmlDocument();
            IParameter param = GetVaildParameter(item);
            if (!IsParameterValid(param))
            {
                return document;
            }
            XmlElement keyframeNode = CreateCopyNode(document, keyframeTime, offsetTime, param.ID.ToString());
            document.AppendChild(keyframeNode);
            return document;
        }


        /// <summary>
        /// Each element is built in its own document and imported, because XmlDocument nodes cannot
        /// be appended across documents without ImportNode.
        /// </summary>
        private void CreateSelectedKeyframeCopyXml(ref XmlDocument pazXml, ref XmlElement element, ValuePropertyBag bag, MTime startTime)
        {
            foreach (ExtendedParameterValueProperty prop in bag)
            {
                foreach (int i in prop.SelectedSubItem)
                {
                    MTime keyTime = prop.GetKeyframeTime(i);
                    // Offset is keyTime minus the earliest selected time. Keyframes at 2.0 and 3.5
                    // give offsets 0 and 1.5.
                    XmlDocument tempXml = GetCopyKeyframeXml(prop, keyTime, keyTime - startTime);
                    if (tempXml.DocumentElement != null)
                    {
                        XmlNode node = pazXml.ImportNode(tempXml.DocumentElement, true);
                        element.AppendChild(node);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns one InsertKeyFrame action carrying a rebuilt first keyframe whose selected
        /// anchors and, if sub-item 0 is selected, the keyframe itself take the new group ID. It
        /// returns an empty list when the parameter is not valid or nothing is selected.
        /// </summary>
        protected override List<OperatorInterpolationAction> GetGroupActionForExtendedValueProperty(
            ExtendedParameterValueProperty item, int groupId)
        {
            List<OperatorInterpolationAction> list = new List<OperatorInterpolationAction>();
            IParameter param = GetVaildParameter(item);
            if (!IsParameterValid(param))
            {
                return list;
            }
            if (item.SelectedSubItem == null || item.SelectedSubItem.Count == 0)
            {
                return list;
            }

            //首尾分组不影响
            int index = 1;
            int keyFramesIndex = 0;
            if (param.Keyframes[keyFramesIndex].AnchorPoints != null)
            {
                List<ParameterPoint> anchorPoints = new List<ParameterPoint>();
                for (int i = 0; i < param.Keyframes[keyFramesIndex].AnchorPoints.Length; i++)
                {
                    // The counter starts at 1, so anchor i is matched against sub-item i + 1. With
                    // three anchors and a selection of 0 and 2, only AnchorPoints[1] changes here.
                    if (item.SelectedSubItem.Contains(index))
                    {
                        // The group ID is written into the parameter's own anchor array element
                        // before it is added to the new list.
                        param.Keyframes[keyFramesIndex].AnchorPoints[i].GroupID = groupId;
                    }
                    anchorPoints.Add(param.Keyframes[keyFramesIndex].AnchorPoints[i]);
                    index++;
                }
                OperatorInterpolationAction action = default(OperatorInterpolationAction);
                Keyframe modifiedKey = new Keyframe(param.Keyframes[keyFramesIndex].key, anchorPoints.ToArray(),
                    param.Keyframes[keyFramesIndex].Interpolation, param.Keyframes[keyFramesIndex].TimeInterpolation);
                // Sub-item 0 is the first keyframe, so its selection regroups the key. Otherwise
                // the key keeps its stored group ID.
                if (item.SelectedSubItem.Contains(0))
                {
                    modifiedKey.SetGroupID(groupId);
                }
                else
                {
                    modifiedKey.SetGroupID(param.Keyframes[keyFramesIndex].key.GroupID);
                }


                // Unlike the other paths, this action sets key to the rebuilt keyframe and leaves
                // ModifiedKey unset.
                action.type = OperatorInterpolationActionType.InsertKeyFrame;
                action.ParameterID = param.ID;
                action.key = modifiedKey;
                list.Add(action);
            }
            return list;
        }
    }
}
