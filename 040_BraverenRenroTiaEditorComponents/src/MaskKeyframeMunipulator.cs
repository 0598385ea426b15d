/*
 * Routes keyframe edits made on a mask page's nested sub-property rows (paste, move, delete,
 * group, ungroup and copy) to the operator properties that own them. The results become keyframes
 * on the parent operator. Each edit climbs from the edited row to its nearest sub-prop bag and
 * looks up that bag's parent ID in _Bag2SubFX. When the ID is found, the edit runs through the
 * owning OperatorPropertyBag's base-page manipulator, its actions are applied to that bag's IEP
 * with IOperatorPropertyHelper.ModifyOperator, and every bag's operator property for that ID is
 * packed into one SubProp keyframe at item.Position. When the ID is not mapped, the Recurse*
 * methods hand the edit to the mask-page manipulator of every bag in _subProps, giving one such
 * keyframe per changed ID; group numbers come from the highest GroupID under a bag plus one, and
 * ungrouping writes -1.
 */
using System;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class MaskKeyframeMunipulator : KeyframeMunipulatorBase
    {
        /// <summary>
        /// Passes the operator, the bag-to-parameter multimap and the property list to the base
        /// class. subProps maps a sub-effect parameter ID to the ordered OperatorPropertyBags whose
        /// operator properties form that parameter's SubProp value, and bag2SubFx maps a bag ID to
        /// such a parameter ID. Both dictionaries are stored by reference, so later changes made by
        /// the caller are seen here.
        /// </summary>
        public MaskKeyframeMunipulator(IOperatorProperty IEP, MultiMap<string, int> Bag2Fx, Dictionary<int, List<OperatorPropertyBag>> subProps, Dictionary<string, int> bag2SubFx, List<ValuePropertyBase> bagProp)
            : base(IEP, Bag2Fx, bagProp)
        {
            _subProps = subProps;
            _Bag2SubFX = bag2SubFx;
        }

        /// <summary>
        /// Paste is allowed on an owned sub-property only if the owning bag's base-page manipulator
        /// accepts the clipboard data and no keyframe already sits at the current position. Rows
        /// that resolve to no owning bag fall back to the base rule.
        /// </summary>
        public override bool CanPaste(ExtendedParameterValueProperty item)
        {
            OperatorPropertyBag bagToPasteOperatorObj = FindTargetPropertyBag(item);
            if (bagToPasteOperatorObj == null)
            {
                return base.CanPaste(item);
            }
            return bagToPasteOperatorObj.CreateMunipulator(PageType.Base).IsClipboardDataValid() && !item.IsCurpositionHasKeyframe();
        }

        /// <summary>
        /// Produces the paste as actions and changes nothing directly. For example, if _Bag2SubFX
        /// maps the parent bag to 7, _subProps[7] holds bags A, B and C, and the row sits under B's
        /// bag, the result is one AddKeyframe on parameter 7 at item.Position whose value is
        /// [A.IEP, B after paste, C.IEP]. actionArray stays null when the row has no sub-prop
        /// ancestor or that ancestor's parent is not a bag.
        /// </summary>
        public override void Paste(ExtendedParameterValueProperty item, out object actionArray, bool isPasteBlank=false)
        {
            actionArray = null;
            ValuePropertyBag rootBag = FindRootSubProp(item.ValueProperty);
            if (rootBag == null)
            {
                return;
            }
            ValuePropertyBag parentBag = rootBag.Parent as ValuePropertyBag;
            if (parentBag == null)
            {
                return;
            }
            // An unmapped parent ID sends the paste to every sub-property's mask-page manipulator,
            // one nesting level down.
            if (!_Bag2SubFX.ContainsKey(parentBag.ID))
            {
                RecurseExecutePasteAction(item, out actionArray, isPasteBlank);
                return;
            }
            List<IOperatorProperty> iops = GetPasteChangedIopList(item, _Bag2SubFX[parentBag.ID], isPasteBlank);
            // The keyframe carries the whole operator list, not only the changed entry, so the
            // parent's sub-property parameter is replaced as a unit at the paste position.
            OperatorInterpolationAction action = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.AddKeyframe,
                ParameterID = _Bag2SubFX[parentBag.ID],
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iops.ToArray()), item.Position), null)
            };

            List<OperatorInterpolationAction> ret = new List<OperatorInterpolationAction>() { action };
            actionArray = ret.ToArray();
        }

        /// <summary>
        /// Returns one operator property per bag in _subProps[id], in list order, with only the
        /// owning bag's entry replaced by its grouped form. An unknown id yields an empty list.
        /// Unlike the paste, move and delete variants, the owner is matched against the
        /// OperatorPropertyBag from FindTargetPropertyBag. Its change comes from Group_mask, which
        /// regroups every selected keyframe under that bag's root sub-prop.
        /// </summary>
        private List<IOperatorProperty> GetGroupChangedIopList(ExtendedParameterValueProperty item, int id)
        {
            List<IOperatorProperty> iops = new List<IOperatorProperty>();

            OperatorPropertyBag bagToPasteOperatorObj = FindTargetPropertyBag(item);

            object actions = null;
            if (!_subProps.ContainsKey(id))
            {
                return iops;
            }

            List<OperatorPropertyBag> props = _subProps[id];
            for (int i = 0; i < props.Count; i++)
            {
                if (props[i] == bagToPasteOperatorObj)
                {
                    // If the mask-page manipulator is not a MaskKeyframeMunipulator, actions stays
                    // null and the bag's current operator property is kept as is.
                    MaskKeyframeMunipulator munipulator = props[i].CreateMunipulator(PageType.Mask) as MaskKeyframeMunipulator;
                    if (munipulator != null)
                    {
                        munipulator.Group_mask(item, out actions);
                    }

                    if (actions is OperatorInterpolationAction[])
                    {
                        IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                        // The actions are applied to the bag's own operator property, and the
                        // modified operator property takes the bag's place in the list.
                        IOperatorProperty after = helper.ModifyOperator(props[i].IEP, actions as OperatorInterpolationAction[], MTime.Zero);
                        iops.Add(after);
                    }
                    else
                    {
                        iops.Add(props[i].IEP);
                    }

                }
                else
                {
                    iops.Add(props[i].IEP);
                }
            }

            return iops;
        }
        /// <summary>
        /// Walks _subProps[id] the same way as GetGroupChangedIopList, but sets the owning bag's
        /// selected keyframes to group -1 through UnGroup_mask.
        /// </summary>
        private List<IOperatorProperty> GetUnGroupChangedIopList(ExtendedParameterValueProperty item, int id)
        {
            List<IOperatorProperty> iops = new List<IOperatorProperty>();

            OperatorPropertyBag bagToPasteOperatorObj = FindTargetPropertyBag(item);

            object actions = null;
            if (!_subProps.ContainsKey(id))
            {
                return iops;
            }

            List<OperatorPropertyBag> props = _subProps[id];
            for (int i = 0; i < props.Count; i++)
            {
                if (props[i] == bagToPasteOperatorObj)
                {
                    MaskKeyframeMunipulator munipulator = props[i].CreateMunipulator(PageType.Mask) as MaskKeyframeMunipulator;
                    if (munipulator != null)
                    {
                        munipulator.UnGroup_mask(item, out actions);
                    }

                    if (actions is OperatorInterpolationAction[])
                    {
                        IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                        IOperatorProperty after = helper.ModifyOperator(props[i].IEP, actions as OperatorInterpolationAction[], MTime.Zero);
                        iops.Add(after);
                    }
                    else
                    {
                        iops.Add(props[i].IEP);
                    }

                }
                else
                {
                    iops.Add(props[i].IEP);
                }
            }

            return iops;
        }
        /// <summary>
        /// Builds the list the same way as the paste list. The owner is the entry whose TheBag is
        /// the item's root sub-prop, and its change comes from the base-page manipulator's Delete.
        /// </summary>
        private List<IOperatorProperty> GetDeleteChangedIopList(ExtendedParameterValueProperty item, int id)
        {
            List<IOperatorProperty> iops = new List<IOperatorProperty>();
            ValuePropertyBag bagToPaste = FindRootSubProp(item.ValueProperty);

            object actions;
            if (!_subProps.ContainsKey(id))
            {
                return iops;
            }

            List<OperatorPropertyBag> props = _subProps[id];
            for (int i = 0; i < props.Count; i++)
            {
                if (props[i].TheBag == bagToPaste)
                {

                    // The owning bag uses its base-page manipulator here, whereas
                    // RecurseExecuteDeleteAction goes through each bag's mask-page manipulator.
                    props[i].CreateMunipulator(PageType.Base).Delete(item, out actions);
                    if (actions is OperatorInterpolationAction[])
                    {
                        IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                        IOperatorProperty after = helper.ModifyOperator(props[i].IEP, actions as OperatorInterpolationAction[], MTime.Zero);
                        iops.Add(after);
                    }
                    else
                    {
                        iops.Add(props[i].IEP);
                    }

                }
                else
                {
                    iops.Add(props[i].IEP);
                }
            }

            return iops;
        }
        /// <summary>
        /// Offers the delete to every bag in every _subProps entry through its mask-page
        /// manipulator. For each parameter ID where at least one bag returned an action array, it
        /// adds one AddKeyframe at item.Position holding all of that entry's operator properties,
        /// changed or not. For example, if the entries are 3:[A,B] and 9:[C] and only C reports
        /// actions, the result is a single action for parameter 9. If nothing reports actions,
        /// actionArray stays null.
        /// </summary>
        public void RecurseExecuteDeleteAction(ExtendedParameterValueProperty item, out object actionArray)
        {
            actionArray = null;
            object action;
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            foreach (KeyValuePair<int, List<OperatorPropertyBag>> kv in _subProps)
            {
                List<IOperatorProperty> iops = new List<IOperatorProperty>();

                bool add = false;
                foreach (OperatorPropertyBag bag in kv.Value)
                {
                    IOperatorProperty after = bag.IEP;
                    bag.CreateMunipulator(PageType.Mask).Delete(item, out action);
                    // A null or differently typed result keeps the bag's current operator property
                    // and does not mark the entry as changed.
                    if (action is OperatorInterpolationAction[])
                    {
                        OperatorInterpolationAction[] actionArray2 = action as OperatorInterpolationAction[];
                        IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                        after = helper.ModifyOperator(bag.IEP, actionArray2, MTime.Zero);
                        add = true;
                    }
                    iops.Add(after);
                }
                // Entries with no change produce no keyframe, so untouched parameters keep their
                // existing keys.
                if (add)
                {
                    OperatorInterpolationAction oia = new OperatorInterpolationAction
                    {
                        type = OperatorInterpolationActionType.AddKeyframe,
                        ParameterID = kv.Key,
                        key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iops.ToArray()), item.Position), null),
                    };
                    actions.Add(oia);
                }
            }
            // null rather than an empty array tells the caller that nothing changed.
            if (actions.Count > 0)
            {
                actionArray = actions.ToArray();
            }
        }

        /// <summary>
        /// Builds the operator list for Paste. There is one entry per bag in _subProps[id], in
        /// order, and the bag whose TheBag is the item's root sub-prop is replaced by the result of
        /// its base-page paste actions. isPasteBlank is passed through unchanged. An unknown id
        /// gives an empty list, which Paste still wraps into a keyframe with an empty SubProp
        /// value.
        /// </summary>
        private List<IOperatorProperty> GetPasteChangedIopList(ExtendedParameterValueProperty item, int id, bool isPasteBlank = false)
        {
            List<IOperatorProperty> iops = new List<IOperatorProperty>();
            ValuePropertyBag bagToPaste = FindRootSubProp(item.ValueProperty);

            object actions;
            if (!_subProps.ContainsKey(id))
            {
                return iops;
            }

            List<OperatorPropertyBag> props = _subProps[id];
            for (int i = 0; i < props.Count; i++)
            {
                if (props[i].TheBag == bagToPaste)
                {

                    props[i].CreateMunipulator(PageType.Base).Paste(item, out actions, isPasteBlank);
                    if (actions is OperatorInterpolationAction[])
                    {
                        IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                        IOperatorProperty after = helper.ModifyOperator(props[i].IEP, actions as OperatorInterpolationAction[], MTime.Zero);
                        iops.Add(after);
                    }
                    else
                    {
                        iops.Add(props[i].IEP);
                    }

                }
                else
                {
                    iops.Add(props[i].IEP);
                }
            }

            return iops;
        }
        /// <summary>
        /// Works like RecurseExecuteDeleteAction but pastes: each bag's mask-page manipulator
        /// pastes with the same isPasteBlank flag, and one keyframe is produced per parameter ID
        /// whose bags reported actions.
        /// </summary>
        public void RecurseExecutePasteAction(ExtendedParameterValueProperty item, out object actionArray,bool isPasteBlank)
        {
            actionArray = null;
            object action;
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();

            foreach (KeyValuePair<int, List<OperatorPropertyBag>> kv in _subProps)
            {
                List<IOperatorProperty> iops = new List<IOperatorProperty>();

                bool add = false;
                foreach (OperatorPropertyBag bag in kv.Value)
                {
                    IOperatorProperty after = bag.IEP;
                    // Forwarding isPasteBlank keeps the same paste mode at every nesting level.
                    bag.CreateMunipulator(PageType.Mask).Paste(item, out action, isPasteBlank);

                    if (action is OperatorInterpolationAction[])
                    {
                        OperatorInterpolationAction[] actionArray2 = action as OperatorInterpolationAction[];
                        IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                        after = helper.ModifyOperator(bag.IEP, actionArray2, MTime.Zero);
                        add = true;
                    }
                    iops.Add(after);
                }
                if (add)
                {
                    OperatorInterpolationAction oia = new OperatorInterpolationAction
                    {
                        type = OperatorInterpolationActionType.AddKeyframe,
                        ParameterID = kv.Key,
                        key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iops.ToArray()), item.Position), null),
                    };
                    actions.Add(oia);
                }
            }
            if (actions.Count > 0)
            {
                actionArray = actions.ToArray();
            }
        }

        /// <summary>
        /// Asks each bag to Group, like the other Recurse* methods, and stamps every produced
        /// keyframe with GroupId. All parameters changed in one call therefore share one group
        /// number.
        /// </summary>
        public void RecurseExecuteGroupAction(ExtendedParameterValueProperty item, out object actionArray, int GroupId)
        {
            actionArray = null;
            object action;
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            foreach (KeyValuePair<int, List<OperatorPropertyBag>> kv in _subProps)
            {
                List<IOperatorProperty> iops = new List<IOperatorProperty>();

                bool add = false;
                foreach (OperatorPropertyBag bag in kv.Value)
                {
                    IOperatorProperty after = bag.IEP;
                    bag.CreateMunipulator(PageType.Mask).Group(item, out action);

                    if (action is OperatorInterpolationAction[])
                    {
                        OperatorInterpolationAction[] actionArray2 = action as OperatorInterpolationAction[];
                        IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                        after = helper.ModifyOperator(bag.IEP, actionArray2, MTime.Zero);
                        add = true;
                    }
                    iops.Add(after);
                }
                if (add)
                {
                    OperatorInterpolationAction oia = new OperatorInterpolationAction
                    {
                        type = OperatorInterpolationActionType.AddKeyframe,
                        ParameterID = kv.Key,
                        key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iops.ToArray()), item.Position), null),
                    };
                    // The group is set on the outer keyframe after it is built; the keyframes
                    // inside the nested operators receive their group from the nested Group calls.
                    oia.key.SetGroupID(GroupId);
                    actions.Add(oia);
                }
            }
            if (actions.Count > 0)
            {
                actionArray = actions.ToArray();
            }
        }
        /// <summary>
        /// Ungroups through each bag's mask-page manipulator and sets every produced outer keyframe
        /// to group -1.
        /// </summary>
        public void RecurseExecuteUnGroupAction(ExtendedParameterValueProperty item, out object actionArray, int GroupId)
        {
            actionArray = null;
            object action;
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            foreach (KeyValuePair<int, List<OperatorPropertyBag>> kv in _subProps)
            {
                List<IOperatorProperty> iops = new List<IOperatorProperty>();

                bool add = false;
                foreach (OperatorPropertyBag bag in kv.Value)
                {
                    IOperatorProperty after = bag.IEP;
                    bag.CreateMunipulator(PageType.Mask).UnGroup(item, out action);

                    if (action is OperatorInterpolationAction[])
                    {
                        OperatorInterpolationAction[] actionArray2 = action as OperatorInterpolationAction[];
                        IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                        after = helper.ModifyOperator(bag.IEP, actionArray2, MTime.Zero);
                        add = true;
                    }
                    iops.Add(after);
                }
                if (add)
                {
                    OperatorInterpolationAction oia = new OperatorInterpolationAction
                    {
                        type = OperatorInterpolationActionType.AddKeyframe,
                        ParameterID = kv.Key,
                        key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iops.ToArray()), item.Position), null),
                    };
                    oia.key.SetGroupID(-1);
                    actions.Add(oia);
                }
            }
            if (actions.Count > 0)
            {
                actionArray = actions.ToArray();
            }
        }
        /// <summary>
        /// Refuses a move when a keyframe is selected at the current position and the selected rows
        /// under the item's root property bag belong to more than one operator bag. Otherwise the
        /// decision goes to the owning bag's base-page manipulator, or to the base class when no
        /// owner is found.
        /// </summary>
        public override bool CanMove(ExtendedParameterValueProperty item)
        {
            if (IsMultiPropertyBagSelected(ValuePropertyHelper.GetRootPropertyBag(item)) && item.IsCurpositionKeyframeSelected())
            {
                return false;
            }

            OperatorPropertyBag bagToPasteOperatorObj = FindTargetPropertyBag(item);
            if (bagToPasteOperatorObj == null)
            {
                return base.CanMove(item);
            }
            return bagToPasteOperatorObj.CreateMunipulator(PageType.Base).CanMove(item);
        }
        /// <summary>
        /// Applies the same multi-bag selection rule as CanMove, then defers to the owning bag's
        /// base-page CanDrag or to the base class.
        /// </summary>
        public override bool CanDrag(ExtendedParameterValueProperty item)
        {
            if (IsMultiPropertyBagSelected(ValuePropertyHelper.GetRootPropertyBag(item)) && item.IsCurpositionKeyframeSelected())
            {
                return false;
            }

            OperatorPropertyBag bagToPasteOperatorObj = FindTargetPropertyBag(item);
            if (bagToPasteOperatorObj == null)
            {
                return base.CanDrag(item);
            }
            return bagToPasteOperatorObj.CreateMunipulator(PageType.Base).CanDrag(item);
        }
        /// <summary>
        /// Mirrors Paste. A mapped parent yields one AddKeyframe on the parent's sub-effect
        /// parameter, containing the owning bag's operator property after its base-page Move. An
        /// unmapped parent goes through RecurseExecuteDragAction. actionArray stays null when the
        /// row has no sub-prop ancestor or that ancestor's parent is not a bag.
        /// </summary>
        public override void Move(ExtendedParameterValueProperty item, out object actionArray)
        {
            actionArray = null;
            ValuePropertyBag rootBag = FindRootSubProp(item.ValueProperty);
            if (rootBag == null)
            {
                return;
            }
            ValuePropertyBag parentBag = rootBag.Parent as ValuePropertyBag;
            if (parentBag == null)
            {
                return;
            }
            if (!_Bag2SubFX.ContainsKey(parentBag.ID))
            {
                RecurseExecuteDragAction(item, out actionArray);
                return;
            }
            List<IOperatorProperty> iops = GetDragChangedIopList(item, _Bag2SubFX[parentBag.ID]);
            OperatorInterpolationAction action = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.AddKeyframe,
                ParameterID = _Bag2SubFX[parentBag.ID],
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iops.ToArray()), item.Position), null)
            };

            List<OperatorInterpolationAction> ret = new List<OperatorInterpolationAction>() { action };
            actionArray = ret.ToArray();
        }

        /// <summary>
        /// Builds the operator list for Move like the paste list, but applies the owning bag's
        /// base-page Move actions.
        /// </summary>
        private List<IOperatorProperty> GetDragChangedIopList(ExtendedParameterValueProperty item, int id)
        {
            List<IOperatorProperty> iops = new List<IOperatorProperty>();
            ValuePropertyBag bagToPaste = FindRootSubProp(item.ValueProperty);

            object actions;
            if (!_subProps.ContainsKey(id))
            {
                return iops;
            }

            List<OperatorPropertyBag> props = _subProps[id];
            for (int i = 0; i < props.Count; i++)
            {
                if (props[i].TheBag == bagToPaste)
                {

                    props[i].CreateMunipulator(PageType.Base).Move(item, out actions);
                    if (actions is OperatorInterpolationAction[])
                    {
                        IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                        IOperatorProperty after = helper.ModifyOperator(props[i].IEP, actions as OperatorInterpolationAction[], MTime.Zero);
                        iops.Add(after);
                    }
                    else
                    {
                        iops.Add(props[i].IEP);
                    }

                }
                else
                {
                    iops.Add(props[i].IEP);
                }
            }

            return iops;
        }
        /// <summary>
        /// Works like the other Recurse* methods but moves: Move uses it when the parent bag is not
        /// mapped, and it gives one keyframe per parameter ID whose bags reported move actions.
        /// </summary>
        public void RecurseExecuteDragAction(ExtendedParameterValueProperty item, out object actionArray)
        {
            actionArray = null;
            object action;
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            foreach (KeyValuePair<int, List<OperatorPropertyBag>> kv in _subProps)
            {
                List<IOperatorProperty> iops = new List<IOperatorProperty>();

                bool add = false;
                foreach (OperatorPropertyBag bag in kv.Value)
                {
                    IOperatorProperty after = bag.IEP;
                    bag.CreateMunipulator(PageType.Mask).Move(item, out action);
                    if (action is OperatorInterpolationAction[])
                    {
                        OperatorInterpolationAction[] actionArray2 = action as OperatorInterpolationAction[];
                        IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                        after = helper.ModifyOperator(bag.IEP, actionArray2, MTime.Zero);
                        add = true;
                    }
                    iops.Add(after);
                }
                if (add)
                {
                    OperatorInterpolationAction oia = new OperatorInterpolationAction
                    {
                        type = OperatorInterpolationActionType.AddKeyframe,
                        ParameterID = kv.Key,
                        key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iops.ToArray()), item.Position), null),
                    };
                    actions.Add(oia);
                }
            }
            if (actions.Count > 0)
            {
                actionArray = actions.ToArray();
            }
        }
        /// <summary>
        /// Returns an empty 0..0 range whenever CanDrag rejects the item, which includes the
        /// multi-bag selection case. Otherwise the range comes from the owning bag's base-page
        /// manipulator, or from the base class when there is no owner.
        /// </summary>
        public override DragRange GetDragRange(ExtendedParameterValueProperty item, double frameLength)
        {
            if (!CanDrag(item))
            {
                return new DragRange(0, 0);
            }
            OperatorPropertyBag bagToPasteOperatorObj = FindTargetPropertyBag(item);
            if (bagToPasteOperatorObj == null)
            {
                return base.GetDragRange(item, frameLength);
            }
            return bagToPasteOperatorObj.CreateMunipulator(PageType.Base).GetDragRange(item, frameLength);
        }
        /// <summary>
        /// Allows a copy with a keyframe selected at the current position only when the selection
        /// is confined to one operator bag. Without such a selection, only the base rule applies.
        /// </summary>
        public override bool CanCopy(ExtendedParameterValueProperty item)
        {
            if (item.IsCurpositionKeyframeSelected())
            {
                ValuePropertyBag rootBag = ValuePropertyHelper.GetRootPropertyBag(item);
                return (!IsMultiPropertyBagSelected(rootBag)) && base.CanCopy(item);
            }
            return base.CanCopy(item);
        }
        /// <summary>
        /// Defers to the owning bag's base-page manipulator, the same kind that CanPaste later
        /// checks with IsClipboardDataValid. Rows with no owner use the base copy.
        /// </summary>
        public override void Copy(ExtendedParameterValueProperty item)
        {
            OperatorPropertyBag bagToPasteOperatorObj = FindTargetPropertyBag(item);
            if (bagToPasteOperatorObj == null)
            {
                base.Copy(item);
                return;
            }
            bagToPasteOperatorObj.CreateMunipulator(PageType.Base).Copy(item);
        }
        /// <summary>
        /// Routes the delete like Paste and Move: one combined SubProp keyframe for a mapped
        /// parent, RecurseExecuteDeleteAction otherwise. The delete is expressed as an AddKeyframe
        /// that rewrites the parent's sub-property value at item.Position with the owning bag's
        /// operator property after deletion.
        /// </summary>
        public override void Delete(ExtendedParameterValueProperty item, out object actionArray)
        {
            actionArray = null;
            ValuePropertyBag rootBag = FindRootSubProp(item.ValueProperty);
            if (rootBag == null)
            {
                return;
            }
            ValuePropertyBag parentBag = rootBag.Parent as ValuePropertyBag;
            if (parentBag == null)
            {
                return;
            }
            if (!_Bag2SubFX.ContainsKey(parentBag.ID))
            {
                RecurseExecuteDeleteAction(item, out actionArray);
                return;
            }
            List<IOperatorProperty> iops = GetDeleteChangedIopList(item, _Bag2SubFX[parentBag.ID]);
            OperatorInterpolationAction action = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.AddKeyframe,
                ParameterID = _Bag2SubFX[parentBag.ID],
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iops.ToArray()), item.Position), null),
            };
            List<OperatorInterpolationAction> ret = new List<OperatorInterpolationAction>() { action };
            actionArray = ret.ToArray();

        }
        /// <summary>
        /// Resolves which OperatorPropertyBag owns the row. The root sub-prop's parent ID picks a
        /// parameter ID from _Bag2SubFX, and the entry in _subProps for that ID whose TheBag is the
        /// root sub-prop is returned. Returns null when the row has no sub-prop ancestor or no
        /// entry matches.
        /// </summary>
        public OperatorPropertyBag FindTargetPropertyBag(ExtendedParameterValueProperty item)
        {
            ValuePropertyBag bagToFind = FindRootSubProp(item.ValueProperty);
            if (bagToFind == null)
            {
                return null;
            }
            ValuePropertyBag parentBag = bagToFind.Parent as ValuePropertyBag;
            if (!_Bag2SubFX.ContainsKey(parentBag.ID))
            {
                return FindPropertyBagInSubProeprty(item);
            }


            int key = _Bag2SubFX[parentBag.ID];

            if (_subProps.ContainsKey(key))
            {
                List<OperatorPropertyBag> props = _subProps[key];
                for (int i = 0; i < props.Count; i++)
                {
                    if (props[i].TheBag == bagToFind)
                    {
                        return props[i];
                    }
                }

            }
            return null;

        }

        /// <summary>
        /// Answers whether the rows with selected keyframes under bag belong to more than one
        /// distinct OperatorPropertyBag. The set drops duplicates, so ten selected rows in one bag
        /// still count as one. The shared _selectedBags is cleared first and keeps the last result
        /// until the next call.
        /// </summary>
        private bool IsMultiPropertyBagSelected(ValuePropertyBag bag)
        {
            _selectedBags.Clear();
            GenerateSelectedBag(bag);
            return _selectedBags.Count > 1;
        }

        /// <summary>
        /// Walks the bag's children depth first. Nested bags are descended, and each
        /// ExtendedParameterValueProperty with at least one selected sub-item adds its owning bag
        /// when FindTargetPropertyBag finds one. The two type checks are independent, so a child
        /// matching both is handled by both.
        /// </summary>
        private void GenerateSelectedBag(ValuePropertyBag bag)
        {
            for (int i = 0; i < bag.Count; i++)
            {
                if (bag[i] is ValuePropertyBag)
                {
                    GenerateSelectedBag((ValuePropertyBag)bag[i]);
                }
                if (bag[i] is ExtendedParameterValueProperty)
                {
                    ExtendedParameterValueProperty ValueBag = (ExtendedParameterValueProperty)bag[i];
                    if (ValueBag.SelectedSubItem.Count > 0)
                    {
                        OperatorPropertyBag targetBag = FindTargetPropertyBag(ValueBag);
                        if (targetBag != null)
                        {
                            _selectedBags.Add(targetBag);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the mask-page manipulator of every bag, in dictionary order, to resolve the row and
        /// returns the first non-null answer. Each nested manipulator applies its own _Bag2SubFX,
        /// so each call goes down one more nesting level.
        /// </summary>
        private OperatorPropertyBag FindPropertyBagInSubProeprty(ExtendedParameterValueProperty BagItem)
        {
            foreach (KeyValuePair<int, List<OperatorPropertyBag>> kv in _subProps)
            {
                List<IOperatorProperty> iops = new List<IOperatorProperty>();

                foreach (OperatorPropertyBag bag in kv.Value)
                {
                    MaskKeyframeMunipulator munipulator = bag.CreateMunipulator(PageType.Mask) as MaskKeyframeMunipulator;
                    OperatorPropertyBag targetBag = munipulator.FindTargetPropertyBag(BagItem);
                    if (targetBag != null)
                    {
                        return targetBag;
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Walks up the Parent chain starting above the given property, so the property itself is
        /// never returned even if it is a sub-prop bag. Stops at the first ValuePropertyBag flagged
        /// IsSubProp and returns null after passing the top of the tree.
        /// </summary>
        public ValuePropertyBag FindRootSubProp(ValuePropertyBase bag)
        {
            ValuePropertyBase cur = bag.Parent;
            while (cur != null)
            {
                if (cur is ValuePropertyBag && (cur as ValuePropertyBag).IsSubProp)
                {
                    return cur as ValuePropertyBag;
                }
                cur = cur.Parent;
            }

            return null;
        }

        /// <summary>
        /// Collects group actions, depth first, for every ExtendedParameterValueProperty anywhere
        /// under bag, all with the same groupId.
        /// </summary>
        private List<OperatorInterpolationAction> GetGroupActionForBag(ValuePropertyBag bag,int groupId)
        {
            List<OperatorInterpolationAction> ret = new List<OperatorInterpolationAction>();
            for (int i = 0; i < bag.Count; i++)
            {
                ValuePropertyBag subBag = bag[i] as ValuePropertyBag;
                if (subBag!= null) {
                    ret.AddRange(GetGroupActionForBag(subBag, groupId));
                }
                ExtendedParameterValueProperty stubBag = bag[i] as ExtendedParameterValueProperty;
                if (stubBag != null)
                {
                    ret.AddRange(GetGroupActionForExtendedValueProperty(stubBag, groupId));

                }
            }
            return ret;
        }
        /// <summary>
        /// For each selected sub-item index of the row, takes the keyframe at that index from the
        /// row's parameter, sets its group to groupId, and wraps it in an AddKeyframe on that
        /// parameter. For example, selected indices 0 and 2 with groupId 4 give two actions whose
        /// keys are Keyframes[0] and Keyframes[2], each with group 4. A row without a valid
        /// parameter yields no actions.
        /// </summary>
        protected override List<OperatorInterpolationAction> GetGroupActionForExtendedValueProperty(ExtendedParameterValueProperty item, int groupId)
        {
            List<OperatorInterpolationAction> ret = new List<OperatorInterpolationAction>();
            ValuePropertyBag bagToPaste = FindRootSubProp(item);
            IParameter param = GetVaildParameter(item);
            if (!IsParameterValid(param))
            {
                return ret;
            }

            foreach (int i in item.SelectedSubItem)
            {
                OperatorInterpolationAction action = new OperatorInterpolationAction
                {
                    type = OperatorInterpolationActionType.AddKeyframe,
                    ParameterID = param.ID
                };
                // The selected indices are used directly as positions in param.Keyframes, so they
                // must fall within its range.
                Keyframe ki = param.Keyframes[i];
                ki.SetGroupID(groupId);
                action.key = ki;
              
                ret.Add(action);
            }

            return ret;
        }

        /// <summary>
        /// Returns the first parameter ID mapped to the row's value property that _iEP can resolve.
        /// Returns null when none resolves or the row has no mapping.
        /// </summary>
        protected override IParameter GetVaildParameter(ExtendedParameterValueProperty property)
        {
            List<int> IDs = new List<int>(GetPropertyIDs(property.ValueProperty));
            foreach (int id in IDs)
            {
                IParameter param = _iEP.GetParameter(id);
                if (param != null)
                {
                    return param;
                }
            }
            return null;
        }
        /// <summary>
        /// Looks up the property's ID in the bag-to-parameter multimap. An unmapped ID gives an
        /// empty array rather than null, so callers can iterate the result directly.
        /// </summary>
        protected override int[] GetPropertyIDs(ValuePropertyBase property)
        {
            if (!_Bag2FX.ContainsKey(property.ID))
            {
                return new int[] { };
            }
            List<int> IDs = new List<int>();
            foreach (int id in _Bag2FX[property.ID])
            {
                IDs.Add(id);
            }
            return IDs.ToArray();
        }

        /// <summary>
        /// Returns the next free group number under bag: the highest GroupID on any keyframe in its
        /// tree plus one. With keyframes grouped -1, 2 and 5 the result is 6; with no keyframes, or
        /// only -1 groups, it is 0.
        /// </summary>
        private int GetNewGroupID(ValuePropertyBag bag) {
           return GetMaxGroupIDFromBag(bag)+1;
        
        }

        /// <summary>
        /// Starts at -1, so an empty tree reports -1. ExtendedParameterValueProperty items
        /// contribute their keyframes' GroupID and are not descended, while nested bags are
        /// searched recursively. A property with null Keyframes contributes nothing.
        /// </summary>
        private int GetMaxGroupIDFromBag(ValuePropertyBag bag)
        {
            int maxId = -1;
            foreach (ValuePropertyBase curItem in bag.ValuePropertyList)
            {
                ExtendedParameterValueProperty ps = curItem as ExtendedParameterValueProperty;
                if (ps != null)
                {
                    if (ps.Keyframes != null) {
                        foreach (Keyframe key in ps.Keyframes)
                        {
                            maxId = Math.Max(maxId, key.key.GroupID);
                        }
                    }
                    // The continue keeps an item that is also a ValuePropertyBag from being
                    // searched a second time as a bag.
                    continue;
                }

                ValuePropertyBag subBag = curItem as ValuePropertyBag;
                if (subBag != null)
                {
                    int subId = GetMaxGroupIDFromBag(subBag);
                    maxId = Math.Max(subId, maxId);

                }
            }
            return maxId;
        }

        /// <summary>
        /// Sets group -1 on the affected keyframes. With a mapped parent it builds one AddKeyframe
        /// for the parent's sub-effect parameter, with the owning bag ungrouped through
        /// UnGroup_mask and the outer key set to -1, and returns true. The recursive path can still
        /// fill actionArray but returns false, and the early exits also return false with
        /// actionArray null.
        /// </summary>
        public override bool UnGroup(ExtendedParameterValueProperty item, out object actionArray)
        {
            actionArray = null;
            ValuePropertyBag rootBag = FindRootSubProp(item.ValueProperty);
            if (rootBag == null)
            {
                return false;
            }
            ValuePropertyBag parentBag = rootBag.Parent as ValuePropertyBag;
            if (parentBag == null)
            {
                return false;
            }
            if (!_Bag2SubFX.ContainsKey(parentBag.ID))
            {
                RecurseExecuteUnGroupAction(item, out actionArray,-1);
                return false;
            }
            List<IOperatorProperty> iops = GetUnGroupChangedIopList(item, _Bag2SubFX[parentBag.ID]);
            OperatorInterpolationAction action = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.AddKeyframe,
                ParameterID = _Bag2SubFX[parentBag.ID],
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iops.ToArray()), item.Position), null)
            };

            action.key.SetGroupID(-1);

            List<OperatorInterpolationAction> ret = new List<OperatorInterpolationAction>() { action };
            actionArray = ret.ToArray();

            return true;
        }
        /// <summary>
        /// Gives the affected keyframes a fresh group number and returns true only when it builds
        /// the single combined action itself. The recursive path and the early exits return false.
        /// A row whose ID is "Active" is looked up by its own ID in _Bag2SubFX and takes its group
        /// number from its own tree. Any other row uses its root sub-prop's parent bag for both.
        /// </summary>
        public override bool Group(ExtendedParameterValueProperty item, out object actionArray)
        {
            actionArray = null;

            ValuePropertyBag rootBag = FindRootSubProp(item.ValueProperty);
            if (item.ID == "Active") {
                if (!_Bag2SubFX.ContainsKey(item.ID))
                {
                    RecurseExecuteGroupAction(item, out actionArray, GetNewGroupID(item));
                    return false;
                }
                // The Active branch uses the item's own ID as the key, not a parent bag's ID.
                List<IOperatorProperty> iops = GetGroupChangedIopList(item, _Bag2SubFX[item.ID]);
                OperatorInterpolationAction action = new OperatorInterpolationAction
                {
                    type = OperatorInterpolationActionType.AddKeyframe,
                    ParameterID = _Bag2SubFX[item.ID],
                    key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iops.ToArray()), item.Position), null)
                };

                action.key.SetGroupID(GetNewGroupID(item));

                List<OperatorInterpolationAction> ret = new List<OperatorInterpolationAction>() { action };
                actionArray = ret.ToArray();

                return true; 
            }


            if (rootBag == null && item.ID!="Active")
            {
                return false;
            }
            
            ValuePropertyBag parentBag = rootBag.Parent as ValuePropertyBag;
            if (parentBag == null)
            {
                return false;
            }
            if (!_Bag2SubFX.ContainsKey(parentBag.ID))
            {
                RecurseExecuteGroupAction(item, out actionArray,GetNewGroupID(parentBag));
                return false;
            }
            List<IOperatorProperty> iops1 = GetGroupChangedIopList(item, _Bag2SubFX[parentBag.ID]);
            OperatorInterpolationAction action1 = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.AddKeyframe,
                ParameterID = _Bag2SubFX[parentBag.ID],
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iops1.ToArray()), item.Position), null)
            };

            // The outer key is numbered from the parent bag's tree, while Group_mask numbers the
            // inner keyframes from the root sub-prop's tree alone. The parent tree contains the
            // root tree, so the outer number is equal or higher.
            action1.key.SetGroupID(GetNewGroupID(parentBag));

            List<OperatorInterpolationAction> ret1 = new List<OperatorInterpolationAction>() { action1 };
            actionArray = ret1.ToArray();

            return true;
        }
        /// <summary>
        /// Groups every selected keyframe under the item's root sub-prop with that root bag's next
        /// free group number, and always returns true.
        /// </summary>
        public bool Group_mask(ExtendedParameterValueProperty item, out object actions)
        {

            ValuePropertyBag bagToPaste = FindRootSubProp(item.ValueProperty);

            List<OperatorInterpolationAction> actionArray = GetGroupActionForBag(bagToPaste,GetNewGroupID(bagToPaste));
            actions = actionArray == null ? null : actionArray.ToArray();
            return true;
        }

        /// <summary>
        /// Walks the same keyframes as Group_mask but writes group -1 to every selected keyframe
        /// under the root sub-prop, and always returns true.
        /// </summary>
        public bool UnGroup_mask(ExtendedParameterValueProperty item,out object actions)
        {

            ValuePropertyBag bagToPaste = FindRootSubProp(item.ValueProperty);

            List<OperatorInterpolationAction> actionArray = GetGroupActionForBag(bagToPaste, -1);
            actions = actionArray == null ? null : actionArray.ToArray();
            return true;
        }
        /// <summary>
        /// Returns true when some ancestor of the item is a ValuePropertyBag flagged IsSubProp.
        /// Like FindRootSubProp, it starts at the parent and does not check the item itself.
        /// </summary>
        public bool IsSubProperty(ExtendedParameterValueProperty item)
        {
            ValuePropertyBase curBag = item.Parent;
            while (curBag != null) {

                ValuePropertyBag bag = curBag as ValuePropertyBag;
                if (bag != null && bag.IsSubProp){
                    return true;
                }
                curBag = bag.Parent;
            }

            return false;
        
        }

        /// <summary>
        /// Scratch set refilled by each IsMultiPropertyBagSelected call.
        /// </summary>
        ISet<OperatorPropertyBag> _selectedBags = new HashSet<OperatorPropertyBag>();
        /// <summary>
        /// Maps a parameter ID to the ordered bags whose operator properties make up that
        /// parameter's SubProp value; this order fixes the order of every operator list built
        /// above.
        /// </summary>
        Dictionary<int, List<OperatorPropertyBag>> _subProps; //fxid -> bags
        /// <summary>
        /// Maps a bag ID to its sub-effect parameter ID; a parent bag missing here sends edits down
        /// the Recurse* path.
        /// </summary>
        Dictionary<string, int> _Bag2SubFX; //bagid->fxid
    }
}
