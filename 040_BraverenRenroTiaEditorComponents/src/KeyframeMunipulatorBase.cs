/*
 * Turns keyframe editing commands (copy, paste, cut, group, ungroup, move, drag limits and delete)
 * on one operator property into lists of OperatorInterpolationAction, which are returned as object
 * arrays and are not applied here. Copy writes clipboard XML: one Property element per parameter
 * and one CopyKeyframes element. Paste reads that XML back, rebuilds the source property through
 * IOperatorManager, and turns each CopyKeyframe into AddKeyframe actions, plus RemoveKeyframe
 * actions for a cut. The value-property-to-parameter multimap and the _BagProps list find a
 * parameter's owning property and its locked partners, which get matching actions. _frameLength is
 * set by the public drag-range methods and then read by GetItemDragRange.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Braveren.TaltaNia;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Base class whose public virtual methods each check or build one editor command for the
    /// property the item belongs to. Many of them walk the item's whole root bag, not only the
    /// item.
    /// </summary>
    public class KeyframeMunipulatorBase
    {
        /// <summary>
        /// The operator property the commands work on. Its parameters are read for copy, drag and
        /// delete. Its Duration and ID are the reference values for paste checks.
        /// </summary>
        protected readonly IOperatorProperty _iEP;
        /// <summary>
        /// Maps a value property's ID to its parameter IDs. GetPropertyIDs reads it, and a key with
        /// no entry gives no IDs.
        /// </summary>
        protected readonly MultiMap<string, int> _Bag2FX;
        /// <summary>
        /// Flat list that FindPropertyByID scans. When it is null, no owning property is found, so
        /// locked partners get no actions.
        /// </summary>
        protected List<ValuePropertyBase> _BagProps;
        /// <summary>
        /// Minimum gap, in time units, kept between neighbouring keyframes while dragging. It is 0
        /// until GetDragRange or GetSelectedItemDragRange stores a value, and it keeps the value
        /// from the latest such call.
        /// </summary>
        protected double _frameLength = 0;

        /// <summary>
        /// Stores the arguments as given, without checks. Of the public members, only CanPaste
        /// tests the operator property for null.
        /// </summary>
        public KeyframeMunipulatorBase(IOperatorProperty IEP, MultiMap<string, int> Bag2Fx, List<ValuePropertyBase> bagProp)
        {
            _iEP = IEP;
            _Bag2FX = Bag2Fx;
            _BagProps = bagProp;
        }

        /// <summary>
        /// True only when there is an operator property, the clipboard holds keyframe data copied
        /// from this same operator, and no keyframe sits at the item's current position. A paste
        /// there would collide with that keyframe.
        /// </summary>
        public virtual bool CanPaste(ExtendedParameterValueProperty item)
        {
            if (_iEP == null)
            {
                return false;
            }
            if (!IsClipboardDataValid())
            {
                return false;
            }
            return !item.IsCurpositionHasKeyframe();
        }

        /// <summary>
        /// 复制粘贴关键帧的核心函数
        /// </summary>
        public virtual void Paste(ExtendedParameterValueProperty item, out object actionArray, bool isPasteBlank = false)
        {
            //设置为粘贴状态
            ValuePropertyBag RootBag = ValuePropertyHelper.GetRootPropertyBag(item);
            // Marks the whole root bag as being in the paste stage before any action is built.
            // Each keyframe that CreatePasteAction makes is flagged the same way.
            ValuePropertyHelper.ModifyPropertyIsPasteStage(RootBag, true);

            // An out parameter must be set on every path. Both CutKeyframes and PasteKeyframes
            // overwrite it.
            actionArray = null;
            //从剪切板获取copy的keyframe的xml数据
            GetPropFromClipboard(out IOperatorProperty property, out bool iscut, out XmlDocument xmlDoc);

            //修正paste的属性的duration
            property.Duration = _iEP.Duration;

            // The IsCut attribute read from the clipboard chooses the branch. A cut also removes
            // the source keyframes and clears the clipboard; a plain paste only adds keyframes.
            if (iscut)
            {
                // The playhead time is the paste anchor. Each copied keyframe lands at this time
                // plus its own OffsetTime.
                CutKeyframes(property, xmlDoc, new MTime(item.Position), out actionArray, isPasteBlank);
            }
            else
            {
                PasteKeyframes(property, xmlDoc, new MTime(item.Position), out actionArray, isPasteBlank);
            }
        }

        /// <summary>
        /// 粘贴关键帧
        /// </summary>
        private void PasteKeyframes(IOperatorProperty prop, XmlDocument pasteKeyframesXml, MTime pasteTime, out object actionArray, bool isPasteBlank)
        {
            // Missing XML, an empty document or no rebuilt property give a null actionArray rather
            // than an empty array.
            if (pasteKeyframesXml == null || pasteKeyframesXml.DocumentElement == null || prop == null)
            {
                actionArray = null;
                return;
            }
            // Searches all descendants, so every CopyKeyframe under the CopyKeyframes root is
            // handled in document order.
            XmlNodeList xmlNodes = pasteKeyframesXml.GetElementsByTagName("CopyKeyframe");
            var actions = new List<OperatorInterpolationAction>();
            foreach (XmlElement item in xmlNodes)
            {
                // Time is where the value is sampled on the clipboard property. OffsetTime is the
                // distance from the earliest copied keyframe, and it is 0 for a copy made at the
                // playhead.
                MTime sourceTime = new MTime(double.Parse(item.GetAttribute("Time")));
                int parameterId = Convert.ToInt32(item.GetAttribute("Id"));
                MTime offsetTime = new MTime(double.Parse(item.GetAttribute("OffsetTime")));
                // copyParameter comes from this operator and is used only for the range and
                // collision test. newParameter comes from the rebuilt clipboard property and
                // supplies the value, the interpolation and the target ID.
                var copyParameter = _iEP.GetParameter(parameterId);
                var newParameter = prop.GetParameter(parameterId);
                // Both parameters need at least one keyframe. The target time must also lie
                // strictly inside the span from the first keyframe to the first keyframe plus
                // duration, and it must not match an existing keyframe. Example: first keyframe at
                // 0, duration 10, paste at 4 with offset 2 gives 6, which is accepted unless a
                // keyframe already sits at 6.
                if (ParameterValild(copyParameter) && ParameterValild(newParameter) && CanPasteKeyframeNode((double)(pasteTime + offsetTime), copyParameter, _iEP.Duration))
                {
                    OperatorInterpolationAction action = CreatePasteAction(newParameter, sourceTime, pasteTime + offsetTime, isPasteBlank);
                    actions.Add(action);
                    // Actions for locked partner properties follow the main action, so they appear
                    // right after it in the array.
                    actions.AddRange(GetLockedPropertyPasteActions(prop, parameterId, sourceTime, pasteTime + offsetTime, isPasteBlank));
                }
            }
            // Yields an empty array when the document exists but no node passes the checks.
            actionArray = actions.ToArray();
        }

        /// <summary>
        /// Finds the value property that owns parameterId and takes its parent as the extended
        /// property. If that property's locking is on, it builds one paste action for each other
        /// locked property that maps to exactly one parameter, using the same source and target
        /// times. Partners that map to zero or several IDs are skipped.
        /// </summary>
        private List<OperatorInterpolationAction> GetLockedPropertyPasteActions(IOperatorProperty prop, int parameterId, MTime sourceTime, MTime pasteTime, bool isPasteBlank)
        {
            var actions = new List<OperatorInterpolationAction>();
            var valueProperty = FindPropertyByID(parameterId);
            var selfextendProperty = valueProperty?.Parent as ExtendedParameterValueProperty;
            if (selfextendProperty != null && selfextendProperty.PropertyLocking != null && selfextendProperty.PropertyLocking.LockedProperties != null && selfextendProperty.PropertyLocking.IsLocked)
            {
                foreach (ExtendedParameterValueProperty item in selfextendProperty.PropertyLocking.LockedProperties)
                {
                    // A reference comparison, so the property that started the paste is not pasted
                    // twice.
                    if (selfextendProperty != item)
                    {
                        int[] ids = GetPropertyIDs(item.ValueProperty);
                        // If the partner ID has no parameter on prop, the null fails
                        // PasteTimeValid and that partner is skipped.
                        if (ids.Length == 1 && CanPasteKeyframeNode((double)pasteTime, prop.GetParameter(ids[0]), _iEP.Duration))
                        {
                            actions.Add(CreatePasteAction(prop.GetParameter(ids[0]), sourceTime, pasteTime, isPasteBlank));
                        }
                    }
                }
            }
            return actions;
        }

        /// <summary>
        /// Samples the parameter at the source time, so the pasted value follows the parameter's
        /// interpolation even between keyframes. With isPasteBlank, the parameter's default value
        /// is used instead whenever it is not null.
        /// </summary>
        private OperatorInterpolationAction CreatePasteAction(IParameter parameter, MTime sourceTime, MTime pasteTime, bool isPasteBlank = false)
        {
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            ParameterValue parameterValue = parameter.InterpolatedValue(sourceTime);
            if (isPasteBlank)
            {
                parameterValue = parameter.GetDefaultParameterValue() ?? parameterValue;
            }
            // The interpolation and time interpolation are taken from the parameter's first
            // keyframe, so the parameter must have one. The null argument means no anchor points
            // are copied.
            action.key = new Keyframe(new ParameterPoint(parameterValue, pasteTime), null, parameter.Keyframes[0].Interpolation, parameter.Keyframes[0].TimeInterpolation);
            action.key.SetIsPasteStage(true);
            if (isPasteBlank)
            {
                // The blank flag is set only for a blank paste; otherwise the new keyframe keeps
                // the Keyframe constructor's default.
                action.key.SetIsBlank(true);
            }
            action.ParameterID = parameter.ID;
            action.type = OperatorInterpolationActionType.AddKeyframe;
            return action;
        }

        /// <summary>
        /// Passes only when the time is inside the parameter's valid span and no existing keyframe
        /// sits within 0.000001 of it.
        /// </summary>
        private bool CanPasteKeyframeNode(double pasteTime, IParameter parameter, MTime duration)
        {
            if (!PasteTimeValid(parameter, new MTime(pasteTime), duration))
            {
                return false;
            }
            foreach (var item in parameter.Keyframes)
            {
                // Time is compared with DoubleEquals because an MTime converted to double may
                // differ slightly after arithmetic with offsets.
                if (DoubleEquals(pasteTime, (double)item.key.Time))
                {
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Both bounds are strict. Example: first keyframe at 2 and duration 10 accept 5, but
        /// reject 2 and 12. A null parameter or null keyframe list gives false.
        /// </summary>
        private bool PasteTimeValid(IParameter parameter, MTime pasteTime, MTime duration)
        {
            if (parameter != null && parameter.Keyframes != null && pasteTime > parameter.Keyframes[0].key.Time && pasteTime < parameter.Keyframes[0].key.Time + duration)
            {
                return true;
            }

            return false;
        }

        public bool IsClipboardDataValid()
        {

            // copyResult holds the whole clipboard text. doc receives a standalone copy of the
            // first Property element, so IsPropertyXmlValid can treat it as a document root.
            XmlDocument copyResult = new XmlDocument();
            XmlDocument doc = new XmlDocument();
            try
            {
                // Text that is not well-formed XML, including empty text, makes LoadXml throw
                // XmlException, which is mapped to false below.
                copyResult.LoadXml(ClipboardWrapper.GetText());
                // The XmlNodeList indexer returns null for an index past the end, so a missing
                // Property element gives null here rather than an exception.
                XmlNode copyData = copyResult.GetElementsByTagName("Property")?[0];
                if (copyData == null)
                {
                    return false;
                }
                XmlNode xn = doc.ImportNode(copyData, true);
                doc.AppendChild(xn);
            }
            catch (XmlException)
            {
                return false;
            }

            // A Property element alone is not enough; there must also be keyframe data to paste.
            if (copyResult.DocumentElement.GetElementsByTagName("CopyKeyframes").Count == 0)
            {
                return false;
            }
            return IsPropertyXmlValid(doc);
        }

        /// <summary>
        /// Accepts property XML only when an operator manager is registered, an operator ID element
        /// is present and equals this operator's ID, the root has a ParameterId attribute, and the
        /// manager can rebuild a property from the XML. The ID test limits pasting to the operator
        /// the data was copied from.
        /// </summary>
        public bool IsPropertyXmlValid(XmlDocument propertyXml)
        {
            var OperatorManager = PublicInterface.Get<IOperatorManager>();
            if (OperatorManager == null)
            {
                return false;
            }
            // The ID element is the one CreatePropertyXml appends; only the first match is read.
            var idnodes = propertyXml.DocumentElement.GetElementsByTagName(OperatorIdXMLTags.ID_NodeName);
            if (idnodes == null || idnodes.Count == 0)
            {
                return false;
            }
            OperatorId id = new OperatorId(idnodes[0] as XmlElement);
            if (id != _iEP.ID)
            {
                return false;
            }
            // The property is rebuilt here only to confirm the XML can be turned into an operator
            // property; the result is then dropped.
            var targetProp = OperatorManager.GetOperatorProperties(propertyXml, false);

            return propertyXml.DocumentElement != null && propertyXml.DocumentElement.HasAttribute("ParameterId") && targetProp != null;
        }

        /// <summary>
        /// Does no validation and assumes IsClipboardDataValid has passed, as CanPaste requires.
        /// Only the first Property element is read, so its IsCut attribute and its property stand
        /// for all parameters that Copy wrote.
        /// </summary>
        protected void GetPropFromClipboard(out IOperatorProperty property, out bool isCut, out XmlDocument keyframesXml)
        {
            var OperatorManager = PublicInterface.Get<IOperatorManager>();
            XmlDocument copyResult = new XmlDocument();
            XmlDocument propertyDoc = new XmlDocument();

            copyResult.LoadXml(ClipboardWrapper.GetText());
            keyframesXml = new XmlDocument();
            // The CopyKeyframes subtree is moved into its own document, so PasteKeyframes and
            // CutKeyframes can search it alone.
            XmlNode copyKeyframes = copyResult.GetElementsByTagName("CopyKeyframes")[0];
            XmlNode xn = keyframesXml.ImportNode(copyKeyframes, true);
            keyframesXml.AppendChild(xn);

            XmlNode copyProperty = copyResult.GetElementsByTagName("Property")[0];
            XmlNode pn = propertyDoc.ImportNode(copyProperty, true);
            propertyDoc.AppendChild(pn);
            // Reads the text that bool.ToString wrote in CreatePropertyXml; bool.Parse accepts
            // that form.
            isCut = bool.Parse(propertyDoc.DocumentElement.GetAttribute("IsCut"));

            property = OperatorManager.GetOperatorProperties(propertyDoc, false);
        }

        #region Copy

        /// <summary>
        /// Copying needs a keyframe at the current position, even when a selection is what gets
        /// copied.
        /// </summary>
        public virtual bool CanCopy(ExtendedParameterValueProperty item)
        {
            return item.IsCurpositionHasKeyframe();
        }

        /// <summary>
        /// 拷贝关键帧核心代码
        /// </summary>
        public virtual void Copy(ExtendedParameterValueProperty item)
        {
            // Only parameters that resolve on this operator count. When there are none, the method
            // returns early and the clipboard is left unchanged.
            List<IParameter> parameterList = GetVaildParameterList(item);
            if (parameterList.Count <= 0)
            {
                return;
            }

            // Built first because it holds the offsets of all selected keyframes in the root bag,
            // or playhead nodes with offset 0 when the playhead keyframe is not selected.
            XmlDocument keyframesXml = CreateCopyXml(item);
            var outerDocument = new XmlDocument();
            // Clipboard layout: a CopyData root, then one Property element per parameter, then one
            // CopyKeyframes element holding CopyKeyframe children. Readers find each part by tag
            // name, so the order matters only for which Property comes first.
            var rootNode = outerDocument.CreateElement("CopyData");
            foreach (var parameter in parameterList)
            {
                XmlDocument propertyDoc = CreatePropertyXml(item, parameter);
                var propXmlNode = outerDocument.ImportNode(propertyDoc.DocumentElement, true);
                rootNode.AppendChild(propXmlNode);
            }

            var keyframeXmlNode = outerDocument.ImportNode(keyframesXml.DocumentElement, true);
            rootNode.AppendChild(keyframeXmlNode);
            outerDocument.AppendChild(rootNode);

            // Only the outer XML text goes to the clipboard. Everything, including the IsCut flag,
            // is read back from that text.
            ClipboardWrapper.SetText(outerDocument.DocumentElement.OuterXml);
        }
        #endregion

        #region Group
        /// <summary>
        /// One more than the largest group ID in the tree. Example: keyframe group IDs 0 and 3 plus
        /// an anchor point with 5 give 6. A tree with no group IDs above -1 gives 0.
        /// </summary>
        private int GetNewGroupID(ValuePropertyBag bag)
        {
            return GetMaxGroupIDFromBag(bag) + 1;
        }

        /// <summary>
        /// Takes the maximum over every keyframe's GroupID and every anchor point's GroupID,
        /// recursing into nested bags. It starts at -1, the value UnGroup assigns.
        /// </summary>
        private int GetMaxGroupIDFromBag(ValuePropertyBag bag)
        {
            int maxGroupID = -1;
            foreach (ValuePropertyBase item in bag.ValuePropertyList)
            {
                ExtendedParameterValueProperty extendedItem = item as ExtendedParameterValueProperty;
                if (extendedItem != null)
                {
                    if (extendedItem.Keyframes != null)
                    {
                        foreach (Keyframe keyframe in extendedItem.Keyframes)
                        {
                            maxGroupID = Math.Max(maxGroupID, keyframe.key.GroupID);
                            if (keyframe.AnchorPoints != null)
                            {
                                foreach (ParameterPoint anchorPoints in keyframe.AnchorPoints)
                                {
                                    maxGroupID = Math.Max(maxGroupID, anchorPoints.GroupID);
                                }
                            }
                        }

                    }
                }
                else
                {
                    ValuePropertyBag valuePropertyBag = item as ValuePropertyBag;
                    if (valuePropertyBag != null)
                    {
                        int group = GetMaxGroupIDFromBag(valuePropertyBag);
                        maxGroupID = Math.Max(group, maxGroupID);
                    }
                }
            }

            return maxGroupID;
        }

        /// <summary>
        /// Walks the bag in order and recurses into child bags. It collects actions that stamp
        /// groupId on the selected keyframes of every extended property it meets.
        /// </summary>
        private List<OperatorInterpolationAction> GetGroupActionForBag(ValuePropertyBag bag, int groupId)
        {
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            for (int i = 0; i < bag.Count; i++)
            {
                // These two tests are not exclusive. A child that is both a bag and an extended
                // property gets both its nested actions and its own.
                if (bag[i] as ValuePropertyBag != null)
                {
                    actions.AddRange(GetGroupActionForBag(bag[i] as ValuePropertyBag, groupId));
                }
                if (bag[i] as ExtendedParameterValueProperty != null)
                {
                    actions.AddRange(GetGroupActionForExtendedValueProperty(bag[i] as ExtendedParameterValueProperty, groupId));
                }
            }
            // Covers the case where the bag passed in is itself an extended property, whose own
            // selected keyframes would otherwise be missed.
            var item = bag as ExtendedParameterValueProperty;
            if (item != null)
            {
                actions.AddRange(GetGroupActionForExtendedValueProperty(item, groupId));
            }
            return actions;
        }

        protected virtual List<OperatorInterpolationAction> GetGroupActionForExtendedValueProperty(ExtendedParameterValueProperty item, int groupId)
        {
            var actions = new List<OperatorInterpolationAction>();
            // Only the first parameter that resolves is grouped, unlike move and delete, which act
            // on all of the item's parameters.
            var parameter = GetVaildParameter(item);
            if (!IsParameterValid(parameter))
            {
                return actions;
            }
            // SelectedSubItem holds indices into the parameter's keyframe list, so each selected
            // index picks one keyframe.
            foreach (int i in item.SelectedSubItem)
            {
                OperatorInterpolationAction action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.AddKeyframe;
                action.ParameterID = parameter.ID;
                Keyframe keyFrame = parameter.Keyframes[i];
                // The group ID is set on the existing keyframe object at once, before any action
                // is applied. The AddKeyframe action then carries that same object.
                keyFrame.SetGroupID(groupId);
                action.key = keyFrame;
                actions.Add(action);

            }

            return actions;
        }

        /// <summary>
        /// Assigns group ID -1 to every selected keyframe in the root bag, not only those of the
        /// item. It always returns true.
        /// </summary>
        public virtual bool UnGroup(ExtendedParameterValueProperty item, out object actions)
        {
            var bag = ValuePropertyHelper.GetRootPropertyBag(item);

            var actionList = GetGroupActionForBag(bag, -1);
            actions = actionList?.ToArray();
            return true;
        }

        /// <summary>
        /// Puts all keyframes selected anywhere in the root bag into one new group, whose ID comes
        /// from a scan of the same bag done before any ID changes. It always returns true.
        /// </summary>
        public virtual bool Group(ExtendedParameterValueProperty item, out object actions)
        {
            var bag = ValuePropertyHelper.GetRootPropertyBag(item);
            var newGroupID = GetNewGroupID(bag);
            var actionList = GetGroupActionForBag(bag, newGroupID);
            actions = actionList?.ToArray();

            return true;
        }
        #endregion

        #region Cut

        /// <summary>
        /// Removal is allowed only if the target time is inside the valid span, the source time
        /// holds a keyframe, and that target time is free. Example: keyframes at 0 and 3, source 3,
        /// target 5 give true. Target 3 gives false, because the source keyframe occupies it.
        /// </summary>
        private bool CanCutKeyframeNode(double sourceTime, double pasteTime, IParameter parameter, MTime duration)
        {
            if (!PasteTimeValid(parameter, new MTime(pasteTime), duration))
            {
                return false;
            }
            foreach (var item in parameter.Keyframes)
            {
                if (DoubleEquals(sourceTime, (double)item.key.Time))
                {
                    return CanPasteKeyframeNode(pasteTime, parameter, duration);
                }

            }
            return false;
        }
        /// <summary>
        /// Searches the second parameter's keyframes for one at the source time and returns a
        /// RemoveKeyframe for it. If none matches, it returns default(OperatorInterpolationAction).
        /// </summary>
        private OperatorInterpolationAction CreateCutAction(IParameter copyParameter, IParameter parameter, MTime sourceTime, MTime pasteTime, bool isPasteBlank)
        {
            foreach (var item in parameter.Keyframes)
            {
                var point = item.key;
                if (DoubleEquals((double)point.Time, (double)sourceTime))
                {
                    return new OperatorInterpolationAction { key = item, type = OperatorInterpolationActionType.RemoveKeyframe, ParameterID = parameter.ID, };
                }
            }
            return default(OperatorInterpolationAction);
        }
        /// <summary>
        /// Like PasteKeyframes, but each copied keyframe may yield an add at the target and then a
        /// remove at the source, each followed by actions for locked partners. The removal is taken
        /// from this operator's parameter, so the keyframe moves rather than duplicates.
        /// </summary>
        private void CutKeyframes(IOperatorProperty prop, XmlDocument copyKeyframesXml, MTime pasteTime, out object actionArray, bool isPasteBlank)
        {
            if (copyKeyframesXml == null || copyKeyframesXml.DocumentElement == null || prop == null)
            {
                actionArray = null;
                return;
            }
            XmlNodeList xmlNodes = copyKeyframesXml.GetElementsByTagName("CopyKeyframe");
            var actions = new List<OperatorInterpolationAction>();
            foreach (XmlElement item in xmlNodes)
            {
                MTime sourceTime = new MTime(double.Parse(item.GetAttribute("Time")));
                int id = Convert.ToInt32(item.GetAttribute("Id"));
                MTime offsetTime = new MTime(double.Parse(item.GetAttribute("OffsetTime")));
                var copyParameter = _iEP.GetParameter(id);
                var pasteParameter = prop.GetParameter(id);
                if (ParameterValild(copyParameter) && ParameterValild(pasteParameter))
                {
                    if (CanPasteKeyframeNode((double)(pasteTime + offsetTime), copyParameter, _iEP.Duration))
                    {
                        OperatorInterpolationAction action = CreatePasteAction(pasteParameter, sourceTime, pasteTime + offsetTime, isPasteBlank);
                        actions.Add(action);
                        actions.AddRange(GetLockedPropertyPasteActions(prop, id, sourceTime, pasteTime + offsetTime, isPasteBlank));
                    }
                    // Checked apart from the paste test above, but CanCutKeyframeNode repeats that
                    // test. When the target collides with an existing keyframe, nothing is added
                    // or removed for this node.
                    if (CanCutKeyframeNode((double)sourceTime, (double)(pasteTime + offsetTime), copyParameter, _iEP.Duration))
                    {
                        // The arguments are passed in this order, so CreateCutAction searches
                        // copyParameter, the keyframes of this operator, for the source keyframe.
                        OperatorInterpolationAction action = CreateCutAction(pasteParameter, copyParameter, sourceTime, pasteTime + offsetTime, isPasteBlank);
                        actions.Add(action);
                        actions.AddRange(GetLockedPropertyCutActions(prop, pasteParameter, id, sourceTime, pasteTime + offsetTime, isPasteBlank));
                    }
                }
            }
            actionArray = actions.ToArray();
            // Clears the clipboard, so the cut can be pasted only once. Empty text then fails
            // parsing in IsClipboardDataValid, and CanPaste returns false.
            ClipboardWrapper.SetText(string.Empty);
        }

        /// <summary>
        /// Mirrors GetLockedPropertyPasteActions for removal. Each other locked partner with
        /// exactly one parameter loses its keyframe at the source time, when CanCutKeyframeNode
        /// allows it for that partner's own parameter.
        /// </summary>
        private List<OperatorInterpolationAction> GetLockedPropertyCutActions(IOperatorProperty prop, IParameter copyParameter, int parameterId, MTime sourceTime, MTime pasteTime, bool isPasteBlank)
        {
            var actions = new List<OperatorInterpolationAction>();
            var valueProperty = FindPropertyByID(parameterId);
            var selfextendProperty = valueProperty?.Parent as ExtendedParameterValueProperty;
            if (selfextendProperty != null && selfextendProperty.PropertyLocking != null && selfextendProperty.PropertyLocking.LockedProperties != null && selfextendProperty.PropertyLocking.IsLocked)
            {
                foreach (ExtendedParameterValueProperty item in selfextendProperty.PropertyLocking.LockedProperties)
                {
                    if (selfextendProperty != item)
                    {
                        int[] ids = GetPropertyIDs(item.ValueProperty);
                        if (ids.Length == 1 && CanCutKeyframeNode((double)sourceTime, (double)pasteTime, prop.GetParameter(ids[0]), _iEP.Duration))
                        {
                            actions.Add(CreateCutAction(copyParameter, prop.GetParameter(ids[0]), sourceTime, pasteTime, isPasteBlank));
                        }
                    }
                }
            }
            return actions;
        }

        #endregion

        #region Move

        /// <summary>
        /// The first keyframe can never move. When the playhead keyframe is selected, no selected
        /// keyframe anywhere in the root bag may be index 0. Otherwise the keyframe at the
        /// playhead, shifted by the lock time shift, must exist and not be index 0.
        /// </summary>
        public virtual bool CanMove(ExtendedParameterValueProperty item)
        {
            if (item.IsCurpositionKeyframeSelected())
            {
                var Bag = ValuePropertyHelper.GetRootPropertyBag(item);

                return SelectedKeyframeCanMoveInBag(Bag);
            }
            return item.IsCurpositionHasKeyframe() && item.GetKeyframeIndex(new MTime(item.Position - item.GetLockTimeShift())) != 0;
        }

        /// <summary>
        /// Uses the same test as CanMove; GetDragRange depends on it to reject undraggable states.
        /// </summary>
        public virtual bool CanDrag(ExtendedParameterValueProperty item)
        {
            if (item.IsCurpositionKeyframeSelected())
            {
                var Bag = ValuePropertyHelper.GetRootPropertyBag(item);

                return SelectedKeyframeCanMoveInBag(Bag);
            }
            return item.IsCurpositionHasKeyframe() && item.GetKeyframeIndex(new MTime(item.Position - item.GetLockTimeShift())) != 0;
        }

        /// <summary>
        /// Recursive and stops at the first property that fails, so one selected first keyframe
        /// anywhere blocks the whole move.
        /// </summary>
        private bool SelectedKeyframeCanMoveInBag(ValuePropertyBag Bag)
        {
            for (int i = 0; i < Bag.Count; i++)
            {
                if (Bag[i] as ValuePropertyBag != null && !SelectedKeyframeCanMoveInBag(Bag[i] as ValuePropertyBag))
                {
                    return false;
                }
                if (Bag[i] as ExtendedParameterValueProperty != null && !SelectedKeyframeCanMove(Bag[i] as ExtendedParameterValueProperty))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// An empty selection passes; any selected index 0 fails.
        /// </summary>
        private bool SelectedKeyframeCanMove(ExtendedParameterValueProperty item)
        {
            if (item.SelectedSubItem.Count == 0)
            {
                return true;
            }
            foreach (var selectedSubItem in item.SelectedSubItem)
            {
                if (selectedSubItem == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks CanMove again and leaves actionArray null when it fails. Otherwise it builds
        /// ModifyKeyframe actions for the selection or for the single playhead keyframe.
        /// </summary>
        public virtual void Move(ExtendedParameterValueProperty item, out object actionArray)
        {
            actionArray = null;
            if (!CanMove(item))
            {
                return;
            }
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();

            if (item.IsCurpositionKeyframeSelected())
            {
                actionList = GetDragSelectedKeyframeAction(item);
            }
            else if (item.IsCurpositionHasKeyframe())
            {
                actionList = GetCurSingleKeyframeDragAction(item);
            }

            // Removes later duplicates, meaning ModifyKeyframe actions with the same parameter ID
            // and the same original time. These arise when locked partners are also moved as
            // selected items. Example: [p1@2, p1@2, p2@2] keeps the first p1@2 and p2@2.
            for (int i = 0; i < actionList.Count; i++)
            {
                if (actionList[i].type == OperatorInterpolationActionType.ModifyKeyframe)
                {
                    int index = i + 1;
                    while (index < actionList.Count)
                    {
                        if (actionList[index].type == OperatorInterpolationActionType.ModifyKeyframe && actionList[index].ParameterID == actionList[i].ParameterID && actionList[index].key.key.Time == actionList[i].key.key.Time)
                        {
                            actionList.RemoveAt(index);
                            // RemoveAt shifts the list, so the same index is checked again without
                            // advancing.
                            continue;
                        }
                        index++;
                    }
                }

            }
            actionArray = actionList.ToArray();
        }
        /// <summary>
        /// The keyframe index is found once from the item's playhead position. It is then applied
        /// to each parameter of the item, all shifted by the item's current drag amount.
        /// </summary>
        private List<OperatorInterpolationAction> GetCurSingleKeyframeDragAction(ExtendedParameterValueProperty item)
        {
            var actions = new List<OperatorInterpolationAction>();
            var parameterList = GetVaildParameterList(item);
            foreach (var parameter in parameterList)
            {
                if (IsParameterValid(parameter))
                {
                    int index = item.GetKeyframeIndex(new MTime(item.Position - item.GetLockTimeShift()));
                    double shiftTime = item.DragParameter.ShiftTime;
                    actions.AddRange(CreateDragActions(parameter, index, new MTime(shiftTime)));
                }
            }
            return actions;
        }

        /// <summary>
        /// Collects drag actions depth-first in bag order, sharing one drag parameter, so every
        /// selected keyframe moves by the same shift.
        /// </summary>
        private List<OperatorInterpolationAction> GetDragSelectedActionForBag(ValuePropertyBag bag, DragKeyframeParameter dragparameter)
        {
            var actions = new List<OperatorInterpolationAction>();

            for (int i = 0; i < bag.Count; i++)
            {
                if (bag[i] as ValuePropertyBag != null)
                {
                    actions.AddRange(GetDragSelectedActionForBag(bag[i] as ValuePropertyBag, dragparameter));
                }
                if (bag[i] as ExtendedParameterValueProperty != null)
                {
                    actions.AddRange(GetDragSelectedActionForExtendedValueProperty(bag[i] as ExtendedParameterValueProperty, dragparameter));
                }
            }
            return actions;
        }

        /// <summary>
        /// Every selected index is applied to every valid parameter of the item, so all of the
        /// item's parameters move together.
        /// </summary>
        protected virtual List<OperatorInterpolationAction> GetDragSelectedActionForExtendedValueProperty(ExtendedParameterValueProperty item, DragKeyframeParameter dragparameter)
        {
            var actions = new List<OperatorInterpolationAction>();
            var parameterList = GetVaildParameterList(item);
            {
                foreach (var parameter in parameterList)
                {
                    if (IsParameterValid(parameter))
                    {
                        foreach (int i in item.SelectedSubItem)
                        {
                            actions.AddRange(CreateDragActions(parameter, i, new MTime(dragparameter.ShiftTime)));
                        }
                    }
                }
            }
            return actions;
        }

        /// <summary>
        /// The original keyframe goes in key and a shifted copy in ModifiedKey, with the same
        /// value, the same interpolation and the same blank flag, but no anchor points. Example:
        /// time 4 with shift -1.5 gives 2.5.
        /// </summary>
        private OperatorInterpolationAction CreateDragkeyframeAction(Keyframe keyframe, int id, double shiftTime)
        {
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = keyframe;
            action.ParameterID = id;
            action.ModifiedKey = new Keyframe(new ParameterPoint(keyframe.key.Value, keyframe.key.Time + new MTime(shiftTime)), null,
                keyframe.Interpolation, keyframe.TimeInterpolation);
            action.ModifiedKey.SetIsBlank(keyframe.key.IsBlank);
            return action;
        }
        private List<OperatorInterpolationAction> GetDragSelectedKeyframeAction(ExtendedParameterValueProperty item)
        {
            ValuePropertyBag RootBag = ValuePropertyHelper.GetRootPropertyBag(item);
            return GetDragSelectedActionForBag(RootBag, item.DragParameter);
        }


        /// <summary>
        /// The main parameter's keyframe moves first. Then keyframes of locked partners at the same
        /// original time move by the same shift.
        /// </summary>
        protected virtual List<OperatorInterpolationAction> CreateDragActions(IParameter parameter, int index, MTime shiftTime)
        {
            var actions = new List<OperatorInterpolationAction>();
            actions.Add(CreateDragkeyframeAction(parameter.Keyframes[index], parameter.ID, (double)shiftTime));
            actions.AddRange(GetLockedPropertyMoveActions(parameter.Keyframes[index].key.Time, parameter.ID, (double)shiftTime));
            return actions;
        }

        /// <summary>
        /// For each other locked partner with exactly one parameter, finds the partner keyframe at
        /// the same time. A result of -1 means the partner has no keyframe there, and it is
        /// skipped.
        /// </summary>
        private List<OperatorInterpolationAction> GetLockedPropertyMoveActions(MTime keyframeTime, int parameterId, double shiftTime)
        {
            var actions = new List<OperatorInterpolationAction>();
            var valueProperty = FindPropertyByID(parameterId);
            var selfextendProperty = valueProperty?.Parent as ExtendedParameterValueProperty;
            if (selfextendProperty != null && selfextendProperty.PropertyLocking != null && selfextendProperty.PropertyLocking.LockedProperties != null && selfextendProperty.PropertyLocking.IsLocked)
            {
                foreach (ExtendedParameterValueProperty item in selfextendProperty.PropertyLocking.LockedProperties)
                {
                    if (selfextendProperty != item)
                    {
                        int[] ids = GetPropertyIDs(item.ValueProperty);
                        if (ids.Length == 1)
                        {
                            int index = item.GetKeyframeIndex(keyframeTime);
                            if (index != -1)
                            {
                                actions.Add(CreateDragkeyframeAction(item.Keyframes[index], ids[0], shiftTime));
                            }
                        }
                    }
                }
            }
            return actions;
        }

        /// <summary>
        /// Starts unbounded and narrows the range to the intersection of each locked partner's own
        /// range at this time. Example: [-2, 5] and [-1, 8] give [-1, 5].
        /// </summary>
        private DragRange GetLockedPropertyDragRange(MTime keyframeTime, int parameterId)
        {
            //计算出最大dragRange，方法是已存在关键帧的dragRange的交集
            var dragRange = new DragRange(double.MinValue, double.MaxValue);
            var valueProperty = FindPropertyByID(parameterId);
            var selfextendProperty = valueProperty?.Parent as ExtendedParameterValueProperty;
            if (selfextendProperty != null && selfextendProperty.PropertyLocking != null && selfextendProperty.PropertyLocking.LockedProperties != null && selfextendProperty.PropertyLocking.IsLocked)
            {
                foreach (ExtendedParameterValueProperty item in selfextendProperty.PropertyLocking.LockedProperties)
                {
                    if (selfextendProperty != item)
                    {
                        int[] ids = GetPropertyIDs(item.ValueProperty);
                        if (ids.Length == 1)
                        {
                            int index = item.GetKeyframeIndex(keyframeTime);
                            // A partner whose matching keyframe is itself selected is skipped; its
                            // limits come from the selection walk instead.
                            if (index != -1 && item.SelectedSubItem.Contains(index)) continue;
                            if (index != -1)
                            {
                                DragRange length = GetItemDragRange(item, index);
                                dragRange = new DragRange(Math.Max(dragRange.MinShiftTime, length.MinShiftTime), Math.Min(dragRange.MaxShiftTime, length.MaxShiftTime));
                            }
                        }
                    }
                }
            }

            return dragRange;
        }

        /// <summary>
        /// Returns (0, 0) when dragging is not allowed. Otherwise it stores the frame length first,
        /// because GetItemDragRange reads it. A selection gives the limit for all selected
        /// keyframes; a single playhead keyframe gives its own limit; any other state gives a NaN
        /// pair.
        /// </summary>
        public virtual DragRange GetDragRange(ExtendedParameterValueProperty item, double frameLength)
        {
            if (!CanDrag(item))
            {
                return new DragRange(0, 0);
            }
            _frameLength = frameLength;
            if (item.IsCurpositionKeyframeSelected())
            {
                return GetSelectedItemDragRange(item);
            }
            if (item.IsCurpositionHasKeyframe())
            {
                int index = item.GetKeyframeIndex(new MTime(item.Position - item.GetLockTimeShift()));
                return GetItemDragRange(item, index);
            }
            return new DragRange(double.NaN, double.NaN);
        }

        /// <summary>
        /// Public entry that must set _frameLength before the protected overload computes anything.
        /// </summary>
        public DragRange GetSelectedItemDragRange(ExtendedParameterValueProperty item, double frameLength)
        {
            _frameLength = frameLength;
            return GetSelectedItemDragRange(item);
        }
        /// <summary>
        /// Always covers the whole root bag, whichever item is passed.
        /// </summary>
        protected DragRange GetSelectedItemDragRange(ExtendedParameterValueProperty item)
        {
            var Bag = ValuePropertyHelper.GetRootPropertyBag(item);
            return GetDragRangeForSelectedItemInBag(Bag);
        }
        /// <summary>
        /// Gives the allowed shift, relative to the keyframe's time, that keeps it at least
        /// _frameLength from its neighbours. For the last keyframe, the upper bound is the first
        /// keyframe time plus duration minus _frameLength. Example: keyframes 0, 4 and 10 with
        /// frame length 1: index 1 gives (-3, 5). Index 2 with duration 12 gives (-5, 1).
        /// </summary>
        protected DragRange GetItemDragRange(ExtendedParameterValueProperty item, int index)
        {
            // -1 means no keyframe, so no limit applies and the intersection callers build is left
            // unchanged.
            if (index == -1)
            {
                return new DragRange(double.MinValue, double.MaxValue);
            }
            if (!item.KeyframesEnabled || item.Keyframes == null)
            {
                return new DragRange(double.MinValue, double.MaxValue);
            }

            // By default this blocks the first keyframe, giving a zero range, since the
            // previous-keyframe lookup below needs an index above 0.
            if (!IsValidDragIndex(item, index))
            {
                return new DragRange(0, 0);
            }
            MTime startTime = item.GetKeyframeTime(index - 1) + new MTime(_frameLength);
            MTime endeTime = index == item.KeyframeCount - 1 ? new MTime(item.Duration) + item.GetKeyframeTime(0) - new MTime(_frameLength) : item.GetKeyframeTime(index + 1) - new MTime(_frameLength);
            MTime curTime = item.GetKeyframeTime(index);

            return new DragRange((double)(startTime - curTime), (double)(endeTime - curTime));
        }

        /// <summary>
        /// Intersects limits over every extended property in the tree. Only the first selected
        /// keyframe can limit leftward movement and only the last can limit rightward movement,
        /// since the keyframes between them move with them. Locked partners at those two times
        /// narrow the range further.
        /// </summary>
        private DragRange GetDragRangeForSelectedItemInBag(ValuePropertyBag bag)
        {
            var rang = new DragRange(double.MinValue, double.MaxValue);

            for (int i = 0; i < bag.Count; i++)
            {
                if (bag[i] as ValuePropertyBag != null)
                {
                    var tempRange = GetDragRangeForSelectedItemInBag(bag[i] as ValuePropertyBag);
                    rang = new DragRange(Math.Max(rang.MinShiftTime, tempRange.MinShiftTime), Math.Min(rang.MaxShiftTime, tempRange.MaxShiftTime));
                }
                if (bag[i] as ExtendedParameterValueProperty != null)
                {
                    var item = (ExtendedParameterValueProperty)bag[i];


                    // Only the minimum is taken here; the maximum comes from the last selected
                    // keyframe on the next lines.
                    DragRange tempRange = GetItemDragRange(item, item.GetFirsetSelectedIndex());
                    rang = new DragRange(Math.Max(rang.MinShiftTime, tempRange.MinShiftTime), rang.MaxShiftTime);

                    tempRange = GetItemDragRange(item, item.GetLastSelectedIndex());
                    rang = new DragRange(rang.MinShiftTime, Math.Min(rang.MaxShiftTime, tempRange.MaxShiftTime));

                    var parameter = GetVaildParameter(item);
                    if (IsParameterValid(parameter))
                    {

                        int index = item.GetFirsetSelectedIndex();
                        if (index != -1)
                        {
                            tempRange = GetLockedPropertyDragRange(item.GetKeyframeTime(index), parameter.ID);
                            rang = new DragRange(Math.Max(rang.MinShiftTime, tempRange.MinShiftTime), Math.Min(rang.MaxShiftTime, tempRange.MaxShiftTime));
                        }

                        index = item.GetLastSelectedIndex();
                        if (index != -1)
                        {
                            tempRange = GetLockedPropertyDragRange(item.GetKeyframeTime(index), parameter.ID);
                            rang = new DragRange(Math.Max(rang.MinShiftTime, tempRange.MinShiftTime), Math.Min(rang.MaxShiftTime, tempRange.MaxShiftTime));
                        }
                    }
                }

            }
            rang = new DragRange(rang.MinShiftTime, rang.MaxShiftTime);
            return rang;
        }

        #endregion

        #region Cut

        /// <summary>
        /// A cut copies the keyframes and then deletes them, so it needs both.
        /// </summary>
        public virtual bool CanCut(ExtendedParameterValueProperty item)
        {
            return CanCopy(item) && CanDelete(item);
        }

        #endregion

        #region Delete

        /// <summary>
        /// The first keyframe can never be deleted. Unlike CanMove, the selection test here looks
        /// only at this item's own selected indices, not the whole bag.
        /// </summary>
        public virtual bool CanDelete(ExtendedParameterValueProperty item)
        {
            if (item.IsCurpositionHasKeyframe())
            {
                if (item.IsCurpositionKeyframeSelected())
                {
                    foreach (var selectedSubItem in item.SelectedSubItem)
                    {
                        if (selectedSubItem == 0)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return item.GetKeyframeIndex(new MTime(item.Position - item.GetLockTimeShift())) != 0;
            }
            return false;
        }

        /// <summary>
        /// Chooses between the same two cases as CanDelete, but does not call it. All the actions
        /// are RemoveKeyframe actions carrying the existing keyframe objects.
        /// </summary>
        public virtual void Delete(ExtendedParameterValueProperty item, out object actionArray)
        {
            var actions = new List<OperatorInterpolationAction>();
            // As in CanDelete, the selection is used only when the keyframe at the playhead is
            // selected.
            if (item.IsCurpositionKeyframeSelected())
            {
                actions = CreateDeleteMultiSelectedKeyframesActions(ValuePropertyHelper.GetRootPropertyBag(item));
            }
            else
            {
                actions = CreateDeleteCurPositionKeyframeActionList(item);
            }

            actionArray = actions.ToArray();
        }

        /// <summary>
        /// Each extended property's actions come before those of nested bags met at the same
        /// position in the list.
        /// </summary>
        private List<OperatorInterpolationAction> CreateDeleteMultiSelectedKeyframesActions(ValuePropertyBag bag)
        {
            var actions = new List<OperatorInterpolationAction>();
            for (int i = 0; i < bag.Count; i++)
            {
                if (bag[i] as ExtendedParameterValueProperty != null)
                {
                    actions.AddRange(CreateDeleteSelectedKeyframeAction((bag[i] as ExtendedParameterValueProperty)));
                }
                if (bag[i] as ValuePropertyBag != null)
                {
                    actions.AddRange(CreateDeleteMultiSelectedKeyframesActions(bag[i] as ValuePropertyBag));
                }
            }
            return actions;
        }

        /// <summary>
        /// The index at the playhead is found from the item and then applied to each of its valid
        /// parameters.
        /// </summary>
        private List<OperatorInterpolationAction> CreateDeleteCurPositionKeyframeActionList(ExtendedParameterValueProperty item)
        {
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            List<IParameter> parameterList = GetVaildParameterList(item);
            foreach (var parameter in parameterList)
            {
                if (IsParameterValid(parameter))
                {
                    actions.Add(CreateDeleteAction(parameter.Keyframes[item.GetKeyframeIndex(new MTime(item.Position - item.GetLockTimeShift()))], parameter.ID));
                }
            }
            return actions;
        }

        /// <summary>
        /// Every selected index is removed from every valid parameter of the item.
        /// </summary>
        private List<OperatorInterpolationAction> CreateDeleteSelectedKeyframeAction(ExtendedParameterValueProperty item)
        {
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            List<IParameter> parameterList = GetVaildParameterList(item);
            foreach (IParameter parameter in parameterList)
            {
                if (IsParameterValid(parameter))
                {
                    foreach (int i in item.SelectedSubItem)
                    {
                        actions.Add(CreateDeleteAction(parameter.Keyframes[i], parameter.ID));
                    }
                }
            }
            return actions;
        }

        private OperatorInterpolationAction CreateDeleteAction(Keyframe keyframe, int id)
        {
            return new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.RemoveKeyframe,
                ParameterID = id,
                key = keyframe
            };
        }
        #endregion

        #region Common
        /// <summary>
        /// Used by group, move, delete and copy. Unlike ParameterValild, it also requires keyframes
        /// to be enabled.
        /// </summary>
        protected virtual bool IsParameterValid(IParameter parameter)
        {
            return parameter != null && parameter.Keyframes != null && parameter.KeyframesEnabled && parameter.Keyframes.Count > 0;
        }
        /// <summary>
        /// Virtual so subclasses can change which keyframes are fixed. The base rule blocks only
        /// index 0.
        /// </summary>
        protected virtual bool IsValidDragIndex(ExtendedParameterValueProperty item, int index)
        {
            return index != 0;
        }
        /// <summary>
        /// Returns the first property in list order whose mapped IDs include the given ID, or null
        /// when none do or the list is null.
        /// </summary>
        protected ValuePropertyBase FindPropertyByID(int id)
        {
            if (_BagProps == null)
            {
                return null;
            }
            foreach (var ValueProperty in _BagProps)
            {
                int[] ids = GetPropertyIDs(ValueProperty);
                List<int> l1 = new List<int>(ids);
                if (l1.Contains(id))
                {
                    return ValueProperty;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first mapped ID that resolves on this operator, in multimap order, or null.
        /// </summary>
        protected virtual IParameter GetVaildParameter(ExtendedParameterValueProperty property)
        {
            List<int> l1 = new List<int>(GetPropertyIDs(property.ValueProperty));
            foreach (int i in l1)
            {
                IParameter parameter = _iEP.GetParameter(i);
                if (parameter != null)
                {
                    return parameter;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every mapped ID that resolves on this operator. An item with no mapping gives
        /// an empty list.
        /// </summary>
        protected virtual List<IParameter> GetVaildParameterList(ExtendedParameterValueProperty property)
        {
            var parameterList = new List<IParameter>();
            List<int> l1 = new List<int>(GetPropertyIDs(property.ValueProperty));
            foreach (int i in l1)
            {
                IParameter parameter = _iEP.GetParameter(i);
                if (parameter != null)
                {
                    parameterList.Add(parameter);
                }
            }
            return parameterList;
        }

        /// <summary>
        /// Used only by paste and cut. It needs keyframes to exist but ignores whether they are
        /// enabled.
        /// </summary>
        private bool ParameterValild(IParameter parameter)
        {
            return parameter != null && parameter.Keyframes != null && parameter.Keyframes.Count > 0;
        }

        /// <summary>
        /// Copies the multimap's values for the property's ID into a new array; a missing key gives
        /// an empty array.
        /// </summary>
        protected virtual int[] GetPropertyIDs(ValuePropertyBase property)
        {
            if (!_Bag2FX.ContainsKey(property.ID))
            {
                return new int[0];
            }
            List<int> l1 = new List<int>();

            foreach (var value in _Bag2FX[property.ID])
            {
                l1.Add(value);
            }
            return l1.ToArray();
        }

        /// <summary>
        /// Absolute tolerance of 0.000001: 1.0000004 equals 1, but 1.00001 does not.
        /// </summary>
        protected bool DoubleEquals(double value1, double value2)
        {
            double diff = 0.000001;
            return value1 == value2 || Math.Abs(value1 - value2) < diff;
        }
        #endregion

        #region Clipboard
        /// <summary>
        /// Starts from this operator's XML and adds CopyTime, ParameterId and IsCut attributes. It
        /// then appends the operator ID element, which IsPropertyXmlValid later compares with the
        /// pasting operator's ID.
        /// </summary>
        protected virtual XmlDocument CreatePropertyXml(ExtendedParameterValueProperty item, IParameter parameter)
        {
            XmlDocument result = new XmlDocument();
            var copyProperty = _iEP;
            result = copyProperty.XML;

            MTime copyTime = new MTime(item.Position);
            result.DocumentElement.SetAttribute("CopyTime", copyTime.ToString());
            result.DocumentElement.SetAttribute("ParameterId", parameter.ID.ToString());
            result.DocumentElement.SetAttribute("IsCut", item.IsCut.ToString());
            var doc = copyProperty.ID.XML;
            XmlNode xn = result.ImportNode(doc.DocumentElement, true);
            result.DocumentElement.AppendChild(xn);
            return result;
        }

        /// <summary>
        /// Builds the CopyKeyframes element. When the playhead keyframe is selected, it holds one
        /// node per selected keyframe per valid parameter anywhere in the root bag. Otherwise it
        /// holds one node per valid parameter of the item at the playhead.
        /// </summary>
        protected virtual XmlDocument CreateCopyXml(ExtendedParameterValueProperty item)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement copyKeyframesEnement = doc.CreateElement("CopyKeyframes");
            ValuePropertyBag rootPropertyBag = ValuePropertyHelper.GetRootPropertyBag(item);
            MTime startTime = GetOffsetStartTimeForBag(rootPropertyBag);
            // For selected keyframes, offsets are measured from the earliest selected time.
            // Example: selected at 2 and 5 give offsets 0 and 3, so a paste at 10 lands them at 10
            // and 13.
            if (item.IsCurpositionKeyframeSelected())
            {
                CreateSelectedKeyframeCopyXml(ref doc, ref copyKeyframesEnement, rootPropertyBag, startTime);
            }
            else
            {
                List<IParameter> parameterList = GetVaildParameterList(item);
                foreach (var parameter in parameterList)
                {
                    if (IsParameterValid(parameter))
                    {
                        copyKeyframesEnement.AppendChild(CreateCopyNode(doc, new MTime(item.Position), new MTime(0), parameter.ID.ToString()));
                    }
                }
            }
            doc.AppendChild(copyKeyframesEnement);
            return doc;
        }

        /// <summary>
        /// Returns the earliest selected keyframe time in the whole tree, or positive infinity when
        /// nothing is selected.
        /// </summary>
        private MTime GetOffsetStartTimeForBag(ValuePropertyBag bag)
        {
            MTime time = MTime.PInfinity;
            for (int i = 0; i < bag.Count; i++)
            {
                if (bag[i] as ValuePropertyBag != null)
                {
                    var tempTime = GetOffsetStartTimeForBag(bag[i] as ValuePropertyBag);
                    if (tempTime < time)
                    {
                        time = tempTime;
                    }
                }
                if (bag[i] as ExtendedParameterValueProperty != null)
                {
                    var tempTime = GetOffsetStartTime(bag[i] as ExtendedParameterValueProperty);
                    if (tempTime < time)
                    {
                        time = tempTime;
                    }
                }
            }
            return time;
        }

        /// <summary>
        /// Takes the minimum over this property's selected keyframe times; with no selection it
        /// stays at positive infinity.
        /// </summary>
        protected MTime GetOffsetStartTime(ExtendedParameterValueProperty property)
        {
            MTime time = MTime.PInfinity;
            foreach (int i in property.SelectedSubItem)
            {
                var tempTime = property.GetKeyframeTime(i);
                if (tempTime < time)
                {
                    time = tempTime;
                }
            }
            return time;
        }

        /// <summary>
        /// Each node is created in a temporary document and imported into copyXml before being
        /// attached, since an element can only be appended within its owner document.
        /// </summary>
        private void CreateSelectedKeyframeCopyXml(ref XmlDocument copyXml, ref XmlElement element, ValuePropertyBag bag, MTime startTime)
        {
            for (int i = 0; i < bag.Count; i++)
            {
                if (bag[i] as ExtendedParameterValueProperty != null)
                {
                    ExtendedParameterValueProperty item = (ExtendedParameterValueProperty)bag[i];
                    foreach (int index in item.SelectedSubItem)
                    {
                        MTime time = item.GetKeyframeTime(index);
                        XmlDocument tempDoc = new XmlDocument();
                        var parameterList = GetVaildParameterList(item);
                        foreach (var parameter in parameterList)
                        {
                            if (IsParameterValid(parameter))
                            {
                                XmlNode xn = copyXml.ImportNode(CreateCopyNode(tempDoc, time, time - startTime, parameter.ID.ToString()), true);

                                element.AppendChild(xn);
                            }
                        }
                    }
                }
                if (bag[i] as ValuePropertyBag != null)
                {
                    CreateSelectedKeyframeCopyXml(ref copyXml, ref element, bag[i] as ValuePropertyBag, startTime);
                }
            }
        }

        /// <summary>
        /// Writes the three attributes that PasteKeyframes and CutKeyframes parse back: the source
        /// Time, the parameter Id and the OffsetTime from the earliest copied keyframe.
        /// </summary>
        private XmlElement CreateCopyNode(XmlDocument document, MTime time, MTime offsetTime, string id)
        {
            XmlElement result = document.CreateElement("CopyKeyframe");
            result.SetAttribute("Time", time.ToString());
            result.SetAttribute("Id", id);
            result.SetAttribute("OffsetTime", offsetTime.ToString());
            return result;
        }
        #endregion
    }
}
