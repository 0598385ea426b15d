/*
 * Turns edits made in the operator property editor into actions that callers apply to the operator
 * held in _iEP. The edits covered are path toggles, ease insertion, keyframe and activation
 * toggles, adding or deleting a selective color, display-effect switches on sub-properties, and
 * keyframe deletion. Most methods only fill out parameters, as OperatorInterpolationAction arrays
 * or as an OperatorParameterAction with int arrays of parameter IDs. They read the shared state
 * _iEP, pos, CurrentPos, _Bag2FX, _subProps and TheBag. The display-effect traversal is the
 * exception: it rewrites _iEP and TheBag recursively through
 * IOperatorPropertyHelper.ModifyOperator before its caller builds the matching actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class OperatorPropertyBag : IOperatorPropertyData
    {
        #region ACTIONS

        /// <summary>
        /// Builds the action list for a group bag whose path switch has just changed. actions stays
        /// null when the item is not a ValuePropertyBag or its group has no path groups. It is also
        /// left null when a preset's parameter cannot be found in _iEP; in that case the actions
        /// collected so far are dropped.
        /// </summary>
        public void GetActionsForPathEnabled(ValuePropertyBase item, out object actions)
        {
            actions = null;
            ValuePropertyBag Bag = item as ValuePropertyBag;
            if (Bag == null)
                return;

            // The editor description for this operator ID supplies the keyframe presets for each
            // dependency parameter.
            IEffectManager effectManager = PublicInterface.Get<IEffectManager>();
            IOperatorEditorDescription OEDesc = effectManager.GetEditorDescription(_iEP.ID);
           
            // Locates the group description that belongs to this bag among SubBags; only groups
            // with at least one path group produce actions.
            IOperatorEditorGroupDescription oed = OperatorPropertyBagHelper.FindGroupDescripe(SubBags, Bag);
            if (oed == null || oed.PathGroups == null || oed.PathGroups.Count == 0)
                return; //no action

            List<OperatorInterpolationAction> aList = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction action = new OperatorInterpolationAction();

            // Enabled branch: a dependency parameter that has a KEYFRAME preset but no keyframes
            // yet gets an EnableKeyframe action, then one InsertKeyFrame action per preset
            // keyframe. Parameters that already have keyframes get no actions here.
            if (Bag.IsPathEnabled)
            {
                foreach (IOperatorEditorPathGroupDescription pg in oed.PathGroups)
                {
                    foreach (Int32 i in pg.DependencyParameters)
                    {
                        GroupPathDependentParameter gpdp = OEDesc.GetPresets(i, GroupPathType.KEYFRAME);

                        if (gpdp != null)
                        {
                            IParameter parameter = _iEP.GetParameter(gpdp.ID);
                            if (parameter == null)
                                return;

                            if (!parameter.KeyframesEnabled)
                            {
                                action = new OperatorInterpolationAction();
                                action.type = OperatorInterpolationActionType.EnableKeyframe;
                                action.ParameterID = gpdp.ID;
                                aList.Add(action);

                                foreach (GroupPathPresetKeyframe kf in gpdp.PresetKeyframes)
                                {
                                    action = new OperatorInterpolationAction();
                                    action.type = OperatorInterpolationActionType.InsertKeyFrame;
                                    action.ParameterID = gpdp.ID;

                                    ParameterPoint[] pAnc = null;
                                    // Anchors are optional, and pAnc stays null when a preset
                                    // keyframe has none. Anchor times are not scaled but marked
                                    // DURATION_RATIO, so they remain ratios.
                                    if (kf.Anchors != null && kf.Anchors.Count > 0)
                                    {
                                        List<ParameterPoint> points = new List<ParameterPoint>();
                                        foreach (GroupPathPresetAnchor presetAnchor in kf.Anchors)
                                        {
                                            ParameterPoint ancKF = new ParameterPoint(new TypedParameterValue<double>(ParameterType.DOUBLE, presetAnchor.Value), new MTime(presetAnchor.Time));
                                            ancKF.ParameterPointTimeType = ParameterPointTimeTypes.DURATION_RATIO;
                                            points.Add(ancKF);
                                        }
                                        pAnc = points.ToArray();
                                    }

                                    // Preset time is multiplied by _iEP.Duration, so kf.Time 0.25
                                    // with a duration of 400 gives a keyframe at 100. The keyframe
                                    // is tagged with the path group ID, path type and direction so
                                    // it is tied to that path.
                                    action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.DOUBLE, kf.Value), new MTime(kf.Time * (double)_iEP.Duration)), pAnc, InterpolationTypes.spline, TimeInterpolation.EaseInOutAtAnchors)
                                    {
                                        PathID = pg.ID,
                                        PathType = kf.Type,
                                        Direction = kf.Direction
                                    };

                                    aList.Add(action);
                                }
                            }
                        }
                    }

                    // Each path group's own parameter gets an int value of 1 at time zero. This
                    // happens even when none of its dependencies needed new keyframes.
                    action = new OperatorInterpolationAction();

                    action.type = OperatorInterpolationActionType.InsertKeyFrame;
                    action.ParameterID = pg.ParameterID;
                    action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, 1), new MTime(0)), null, InterpolationTypes.spline, TimeInterpolation.EaseInOutAtAnchors);
                    aList.Add(action);
                }
            }
            else
                if (!Bag.IsPathEnabled)
                {
                    foreach (IOperatorEditorPathGroupDescription pg in oed.PathGroups)
                    {
                        foreach (Int32 i in pg.DependencyParameters)
                        {
                            GroupPathDependentParameter gpdp = OEDesc.GetPresets(i, GroupPathType.KEYFRAME);
                            if (gpdp != null)
                            {
                                action = new OperatorInterpolationAction();
                                action.type = OperatorInterpolationActionType.DisableKeyframe;
                                action.ParameterID = gpdp.ID;
                                aList.Add(action);
                            }
                        }

                        action = new OperatorInterpolationAction();
                        action.type = OperatorInterpolationActionType.InsertKeyFrame;
                        action.ParameterID = pg.ParameterID;
                        ParameterPoint pObsolete = new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, 0), new MTime(0));

                        action.key = new Keyframe(pObsolete, null, InterpolationTypes.spline, TimeInterpolation.EaseInOutAtAnchors);

                        aList.Add(action);
                    }
                }

            // With at least one path group, the list holds at least one action per group, namely
            // the group parameter keyframe.
            actions = aList.ToArray();
        } //GetActionsForPathEnabled()

        /// <summary>
        /// Handles the AddEase case for one path, identified by operatorParameter.PathID. For every
        /// dependency parameter of that path group, it finds the first keyframe at the path's start
        /// time and emits a ModifyKeyframe action carrying the requested time interpolation and two
        /// fixed ease anchors. Returns with actions null if a parameter is missing or its path
        /// range cannot be determined.
        /// </summary>
        private void GetActionsForPathEaseOperator_Add(ValuePropertyBase item, EaseOperatorParameter operatorParameter, out object actions)
        {
            actions = null;
            // Ext is only used as a type check; items that are not extended parameter properties
            // produce no actions.
            ExtendedParameterValueProperty Ext = item as ExtendedParameterValueProperty;
            if (Ext == null)
                return;

            IEffectManager effectManager = PublicInterface.Get<IEffectManager>();
            IOperatorEditorDescription OEDesc = effectManager.GetEditorDescription(_iEP.ID);
            if (OEDesc.PathGroups == null)
                return;

            List<OperatorInterpolationAction> aList = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            foreach (IOperatorEditorPathGroupDescription pg in OEDesc.PathGroups)
            {
                // Only the path group whose ID matches the requested path is processed; other
                // groups are skipped.
                if (pg.ID == operatorParameter.PathID)
                {
                    foreach (Int32 i in pg.DependencyParameters)
                    {
                        IParameter parameter = _iEP.GetParameter(i);
                        if (parameter == null)
                            return;

                        double dStart = 0;
                        double dEnd = 0;

                        // DeterminePathRange yields the start and end times of this path on the
                        // parameter, and only the start is used below.
                        if (!parameter.DeterminePathRange(operatorParameter.PathID, out dStart, out dEnd))
                            return;

                        foreach (Keyframe key in parameter.Keyframes)
                        {
                            // Keyframe times are compared with a tolerance of 1e-5, so a keyframe
                            // at 2.000003 matches a start of 2.0.
                            if (Math.Abs((double)(key.key.Time - (MTime)dStart)) < 1e-5)
                            {
                                action = new OperatorInterpolationAction();
                                action.type = OperatorInterpolationActionType.ModifyKeyframe;
                                action.ParameterID = i;
                                // The action carries the parameter's own Keyframe instance, with
                                // TimeInterpolation and EaseAnchorPoints assigned on it.
                                action.key = key;
                                action.key.TimeInterpolation = operatorParameter.Type;

                                // Replaces any previous ease anchors with exactly two points whose
                                // values are 0.0 and whose times are fixed at 0.11 and 0.5.
                                action.key.EaseAnchorPoints = new ParameterPoint[2]
                                {
                                    new ParameterPoint(new TypedParameterValue<double>(ParameterType.DOUBLE, 0.0), new MTime(0.11)),
                                    new ParameterPoint(new TypedParameterValue<double>(ParameterType.DOUBLE, 0.0), new MTime(0.5))
                                };

                                aList.Add(action);

                                // Only the first keyframe at the start time is modified per
                                // parameter.
                                break;
                            }
                        }
                    }
                }
            }

            actions = aList.ToArray();
        }//GetActionsForPathEaseOperator()

        /// <summary>
        /// Entry point for ease operators. A p that is not an EaseOperatorParameter, or any
        /// operator type other than AddEase, leaves actions null.
        /// </summary>
        public void GetActionsForPathEaseOperator(ValuePropertyBase item, object p, out object actions)
        {
            actions = null;

            EaseOperatorParameter operatorParameter = p as EaseOperatorParameter;
            if (operatorParameter == null)
                return;

            if (operatorParameter.OperatorType == EaseOperatorParameter.EaseOperatorType.AddEase)
                GetActionsForPathEaseOperator_Add(item, operatorParameter, out actions);
        }//GetActionsForPathEaseOperator()

        /// <summary>
        /// Resolves which change a sub-property of an extended parameter represents. Value edits
        /// are delegated and fill only actions. The keyframe and activate toggles fill actions with
        /// a single OperatorParameterAction and parameters with an int array of effect parameter
        /// IDs. Any other sub-property of an extended parameter leaves both outputs null.
        /// </summary>
        public void GetActionsForModifiedProperty(ValuePropertyBase BagItem, out object actions, out object parameters)
        {
            actions = null;
            parameters = null;

            if (BagItem.Parent is ExtendedParameterValueProperty)
            {
                // A null owner, or the owner's own value property, is treated as a plain value
                // edit.
                ExtendedParameterValuePropertyBase ext = ExtendedParameterValuePropertyBase.FromSubProperty(BagItem);

                if (ext == null || BagItem == ext.ValueProperty)
                {
                    GetActionsForModifiedValueProperty(BagItem, out actions);
                    return;
                }

                if (BagItem == ext.EnableKeyframesProperty)
                {
                    ArrayList al = new ArrayList();
                    // _Bag2FX maps a value property ID to the effect parameter IDs it drives; one
                    // property may map to several IDs.
                    foreach (int i in _Bag2FX[ext.ValueProperty.ID])
                        al.Add(i);

                    // While locking is active, the toggle also covers every locked sibling. The
                    // owner is skipped to avoid adding its IDs twice. For example, an owner mapped
                    // to {5} and a sibling mapped to {7, 8} give {5, 7, 8}.
                    if (ext.PropertyLocking != null && ext.PropertyLocking.LockedProperties != null && ext.PropertyLocking.IsLocked)
                    {
                        foreach (ExtendedParameterValueProperty child in ext.PropertyLocking.LockedProperties)
                        {
                            if (child != ext)
                            {
                                foreach (int i in _Bag2FX[child.ValueProperty.ID])
                                    al.Add(i);
                            }
                        }
                    }

                    // The property already holds its new value, so true yields EnableKeyframes and
                    // false yields DisableKeyframes.
                    actions = ext.EnableKeyframesProperty.Value ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;
                    // ToArray(typeof(int)) produces an int[] returned through the object
                    // parameter.
                    parameters = al.ToArray(typeof(int));

                    return;
                }

                // Same ID gathering as the keyframe toggle, including locked siblings, but mapped
                // to Activate or Deactivate.
                if (BagItem == ext.ActivateParameterProperty)
                {
                    ArrayList al = new ArrayList();
                    foreach (int i in _Bag2FX[ext.ValueProperty.ID])
                        al.Add(i);

                    if (ext.PropertyLocking != null && ext.PropertyLocking.LockedProperties != null && ext.PropertyLocking.IsLocked)
                    {
                        foreach (ExtendedParameterValueProperty child in ext.PropertyLocking.LockedProperties)
                        {
                            if (child != ext)
                            {
                                foreach (int i in _Bag2FX[child.ValueProperty.ID])
                                    al.Add(i);
                            }
                        }
                    }

                    actions = ext.ActivateParameterProperty.Value ? OperatorParameterAction.Activate : OperatorParameterAction.Deactivate;
                    parameters = al.ToArray(typeof(int));

                    return;
                }
            }
            else //no parent or not child bag item
            {
                GetActionsForModifiedValueProperty(BagItem, out actions);
            }
        }//GetActionsForModifiedProperty()

        /// <summary>
        /// Handles the add-color and delete-color buttons, chosen by propertyName. Any other name
        /// returns empty arrays in all three outputs rather than null.
        /// </summary>
        public void GetActionsForAddAnotherColorAndDelete(ValuePropertyBase BagItem, string propertyName, out object actions, out object enableParameters, out object disableParameters)
        {
            actions = null;
            enableParameters = null;
            disableParameters = null;
            ArrayList enableal = new ArrayList();
            ArrayList disableal = new ArrayList();

            IList<IParameter> paraList = _iEP.Parameters;
            List<OperatorInterpolationAction> aList = new List<OperatorInterpolationAction>();

            if (propertyName == "AddAnotherColor")
            {
                // Lock parameters mark which color slots are in use, and 99 is the lock ID of the
                // last slot the code handles.
                int maxLockID = 99;
                foreach (IParameter p in paraList)
                {
                    // The first Lock parameter in _iEP.Parameters order whose value at pos is 0 is
                    // taken as the free slot and set to 1 with a hold keyframe at pos.
                    if (p.name == "Lock" && ((p.InterpolatedValue(pos)) as TypedParameterValue<int>).Value == 0)
                    {
                        OperatorInterpolationAction action = new OperatorInterpolationAction();
                        action.type = OperatorInterpolationActionType.InsertKeyFrame;

                        ParameterValue pValue = new TypedParameterValue<int>(ParameterType.INT, 1);
                        ParameterPoint pObsolete = new ParameterPoint(pValue, pos);
                        
                        action.key = new Keyframe(pObsolete, null, InterpolationTypes.hold, TimeInterpolation.EaseInOutAtAnchors);
                        action.ParameterID = p.ID;
                        aList.Add(action);

                        // Only when the claimed lock is the last one, ID 99, is the add-button
                        // state also changed. Claiming any other slot emits just the lock
                        // keyframe.
                        if (p.ID != maxLockID)
                            break;
                       
                        ChangeAddAnotherColorButtonState(aList, true);

                        break;
                    }
                }
            }
            else if (propertyName == "DeleteSelectiveColor")
            {
                int parameterId = GetParameterIDForValueProperty(BagItem);
                // A slot's lock parameter sits 9 IDs after the color's parameter, so a color
                // parameter with ID 20 has lock ID 29.
                int lockID = parameterId + 9;

                // The color queue is shifted or reset first, then the button-state keyframe is
                // written with the deleting value.
                ResetColorQueueValues(BagItem, lockID, aList, enableal, disableal);
                ChangeAddAnotherColorButtonState(aList, false);
            }

            // The enable and disable lists are filled only by the delete path; for an add they
            // return as empty int arrays.
            enableParameters = enableal.ToArray(typeof(int));
            disableParameters = disableal.ToArray(typeof(int));
            actions = aList.ToArray();
        }//GetActionsForAddAnotherColorAndDelete()

        /// <summary>
        /// Treats the last parameter in _iEP.Parameters as the add-button state and writes a hold
        /// keyframe at pos: 0 when adding, 1 when deleting. An empty parameter list makes the index
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        private void ChangeAddAnotherColorButtonState(List<OperatorInterpolationAction> actions, bool isAdd)
        {
            IList<IParameter> paraList = _iEP.Parameters;
            int paraID = paraList[paraList.Count - 1].ID;
            int value = 0;

            if (!isAdd)
            {
                value = 1;
            }

            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;

            ParameterValue pValue = new TypedParameterValue<int>(ParameterType.INT, value);
            ParameterPoint pObsolete = new ParameterPoint(pValue, pos);

            action.key = new Keyframe(pObsolete, null, InterpolationTypes.hold, TimeInterpolation.EaseInOutAtAnchors);
            action.ParameterID = paraID;
            actions.Add(action);
        }//ChangeAddAnotherColorButtonState()

        /// <summary>
        // This method will set the current selective color property box value to defaut values.
        // If the current box is the bottom one, the value will reset to default. That means this color
        // is no longer selective.
        // If the current box is not the bottom one, the box value will move down, and the bottom queue will
        // will reset to default.
        /// </summary>
        private void ResetColorQueueValues(ValuePropertyBase BagItem, int lockID, List<OperatorInterpolationAction> actions, ArrayList enableal, ArrayList disableal)
        {
            // Each color slot spans paraStep IDs, 10, in the parameter list and paraLayoutNum
            // entries, 3, in the bag's ValuePropertyList, with its extended property at offset 1.
            IList<IParameter> paraList = _iEP.Parameters;
            int maxLockID = 99;
            bool isResetToDefault = false;
            int paraLayoutNum = 3;
            int paraStep = 10;

            // Nothing is added unless the item sits under an extended property whose parent is a
            // ValuePropertyBag.
            if (BagItem.Parent != null && BagItem.Parent is ExtendedParameterValueProperty)
            {
                ExtendedParameterValueProperty Ext = BagItem.Parent as ExtendedParameterValueProperty;
                if (Ext.Parent != null && Ext.Parent is ValuePropertyBag)
                {
                    ValuePropertyBag ptb = Ext.Parent as ValuePropertyBag;

                    // Starts at the lock of the slot after the deleted one and walks down the
                    // queue. For example, lockID 29 gives i = 39, then 49, and so on while i < 99.
                    int i = lockID + paraStep;
                    while (i < maxLockID)
                    {
                        IParameter lockParameter = GetParameter(paraList, i);

                        // An unlocked slot ends the queue. If the slot right after the deleted one
                        // is already unlocked, nothing is shifted and the deleted slot itself is
                        // reset after the loop.
                        if (((lockParameter.InterpolatedValue(pos)) as TypedParameterValue<int>).Value == 0) // reset complete
                        {
                            break;
                        }

                        int nextRangeID = i + paraStep;

                        IParameter nextLockParameter = GetParameter(paraList, nextRangeID);

                        bool isNextColorRangeInDefaultState = true;

                        // When no lock exists one slot further on, the following range is treated
                        // as being in its default state.
                        if (nextLockParameter != null)
                        {
                            isNextColorRangeInDefaultState = ((nextLockParameter.InterpolatedValue(pos)) as TypedParameterValue<int>).Value == 0;
                        }

                        // These are the first IDs of the previous and current slots. With i = 39,
                        // preLockID is 20 and curLockID is 30, selecting ValuePropertyList entries
                        // 20/10*3+1 = 7 and 30/10*3+1 = 10.
                        int preLockID = i - paraStep - 9;
                        int curLockID = i - 9;

                        ExtendedParameterValueProperty prevProp = ptb.ValuePropertyList[preLockID / paraStep * paraLayoutNum + 1] as ExtendedParameterValueProperty;
                        ExtendedParameterValueProperty curProp = ptb.ValuePropertyList[curLockID / paraStep * paraLayoutNum + 1] as ExtendedParameterValueProperty;

                        //copy color
                        (prevProp.ValueProperty as ValuePropertyBinary).Value = (curProp.ValueProperty as ValuePropertyBinary).Value;

                        //copy GammaLow
                        int prevGammaLowLayoutID = i - paraStep - 6;
                        // Gamma low sits 6 IDs below the lock. With i = 39 the source is 33 and
                        // the destination is 23.
                        int curGammaLowLayoutID = i - 6;

                        IParameter prevGammaLow = GetParameter(paraList, prevGammaLowLayoutID);
                        IParameter curGammaLow = GetParameter(paraList, curGammaLowLayoutID);

                        // The destination's keyframes are deleted before the source's keyframes
                        // are inserted under the destination ID. When the list is applied in
                        // order, the destination ends up with only the source's animation.
                        if (prevGammaLow.KeyframesEnabled)
                        {
                            foreach (Keyframe kf in prevGammaLow.Keyframes)
                            {
                                OperatorInterpolationAction action = new OperatorInterpolationAction();
                                action.type = OperatorInterpolationActionType.DeleteKeyframe;
                                action.ParameterID = prevGammaLow.ID;
                                // Each copied keyframe keeps value, time, interpolation and time
                                // interpolation, but its anchors are set to null.
                                action.key = new Keyframe(new ParameterPoint(kf.key.Value, kf.key.Time), null, kf.Interpolation, kf.TimeInterpolation);
                                actions.Add(action);
                            }
                        }

                        if (curGammaLow.KeyframesEnabled)
                        {
                            foreach (Keyframe kf in curGammaLow.Keyframes)
                            {
                                OperatorInterpolationAction action = new OperatorInterpolationAction();
                                action.type = OperatorInterpolationActionType.InsertKeyFrame;
                                action.ParameterID = prevGammaLow.ID;
                                action.key = new Keyframe(new ParameterPoint(kf.key.Value, kf.key.Time), null, kf.Interpolation, kf.TimeInterpolation);
                                actions.Add(action);
                            }

                            // An animated source copied onto a destination without keyframes needs
                            // that destination's keyframing switched on, so its ID goes to the
                            // enable list.
                            if (!prevGammaLow.KeyframesEnabled)
                                enableal.Add(prevGammaLow.ID);
                        }
                        else
                        {
                            // A static source turns off the destination's keyframing if it was on,
                            // then copies the source's current value at pos as a hold keyframe.
                            if (prevGammaLow.KeyframesEnabled)
                                disableal.Add(prevGammaLow.ID);

                            OperatorInterpolationAction action = new OperatorInterpolationAction();
                            action.type = OperatorInterpolationActionType.InsertKeyFrame;

                            ParameterPoint pObsolete = new ParameterPoint(curGammaLow.InterpolatedValue(pos), pos);

                            action.key = new Keyframe(pObsolete, null, InterpolationTypes.hold, TimeInterpolation.EaseInOutAtAnchors);
                            action.ParameterID = prevGammaLow.ID;
                            actions.Add(action);
                        }

                        //copy GammaHigh
                        int prevGammaHighID = i - paraStep - 4;
                        // Gamma high sits 4 IDs below the lock, so with i = 39 the source is 35
                        // and the destination is 25. It is copied with the same rules as gamma
                        // low.
                        int curGammaHighID = i - 4;

                        IParameter prevGammaHigh = GetParameter(paraList, prevGammaHighID);
                        IParameter curGammaHigh = GetParameter(paraList, curGammaHighID);

                        if (prevGammaHigh.KeyframesEnabled)
                        {
                            foreach (Keyframe kf in prevGammaHigh.Keyframes)
                            {
                                OperatorInterpolationAction action = new OperatorInterpolationAction();
                                action.type = OperatorInterpolationActionType.DeleteKeyframe;
                                action.ParameterID = prevGammaHigh.ID;
                                action.key = new Keyframe(new ParameterPoint(kf.key.Value, kf.key.Time), null, kf.Interpolation, kf.TimeInterpolation);
                                actions.Add(action);
                            }
                        }

                        if (curGammaHigh.KeyframesEnabled)
                        {
                            foreach (Keyframe kf in curGammaHigh.Keyframes)
                            {
                                OperatorInterpolationAction action = new OperatorInterpolationAction();
                                action.type = OperatorInterpolationActionType.InsertKeyFrame;
                                action.ParameterID = prevGammaHigh.ID;
                                action.key = new Keyframe(new ParameterPoint(kf.key.Value, kf.key.Time), null, kf.Interpolation, kf.TimeInterpolation);
                                actions.Add(action);
                            }

                            if (!prevGammaHigh.KeyframesEnabled)
                                enableal.Add(prevGammaHigh.ID);
                        }
                        else
                        {
                            if (prevGammaHigh.KeyframesEnabled)
                                disableal.Add(prevGammaHigh.ID);

                            OperatorInterpolationAction action = new OperatorInterpolationAction();
                            action.type = OperatorInterpolationActionType.InsertKeyFrame;

                            ParameterPoint pObsolete = new ParameterPoint(curGammaHigh.InterpolatedValue(pos), pos);

                            action.key = new Keyframe(pObsolete, null, InterpolationTypes.hold, TimeInterpolation.EaseInOutAtAnchors);
                            action.ParameterID = prevGammaHigh.ID;
                            actions.Add(action);
                        }

                        // Records that at least one slot was shifted, so the deleted item is not
                        // reset on its own afterwards.
                        isResetToDefault = true;

                        // The source slot is reset after its values move up. The next iteration
                        // refills it from the slot below if that one is locked.
                        ResetColorToDefault(curProp, actions, enableal, disableal, isNextColorRangeInDefaultState);

                        i += paraStep;
                    }

                    if (!isResetToDefault)
                    {
                        // No slot followed the deleted one, so the deleted item itself returns to
                        // its default state.
                        ResetColorToDefault(BagItem, actions, enableal, disableal, true);
                    }
                }
            }
        }//ResetColorQueueValues()

        /// <summary>
        /// Applies the display-effect change across the sub-property tree first, so that TheBag and
        /// every child _iEP already reflect it. It then emits a keyframe for this bag's display
        /// flag at CurrentPos and one SubProp keyframe per _subProps entry holding the children's
        /// updated operators.
        /// </summary>
        public void GetActionsForDisplaySubPropEffect(ValuePropertyBase BagItem, bool isDisplayEffect, out object actions)
        {
            TraverseModifiesSubPropDisplayEffectState(BagItem, isDisplayEffect);

            List<OperatorInterpolationAction> aList = new List<OperatorInterpolationAction>();

            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
            // Convert.ToInt32 maps the bool to 1 for true and 0 for false.
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, Convert.ToInt32(TheBag.DisplayEffect)), new MTime((double)CurrentPos)), null, InterpolationTypes.spline, TimeInterpolation.EaseInOutAtAnchors);
            aList.Add(action);

            foreach (KeyValuePair<int, List<OperatorPropertyBag>> subProp in _subProps)
            {
                List<IOperatorProperty> propList = new List<IOperatorProperty>();
                foreach (OperatorPropertyBag bag in subProp.Value)
                    propList.Add(bag._iEP);

                action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.InsertKeyFrame;
                action.ParameterID = subProp.Key;
                // SubProp arrays are written with hold interpolation at CurrentPos.
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, propList.ToArray()), CurrentPos), null, InterpolationTypes.hold, TimeInterpolation.EaseInOutAtAnchors);
                aList.Add(action);
            }

            actions = aList.ToArray();
        }

        /// <summary>
        /// Recursively updates display-effect state and returns whether this bag displays
        /// afterwards. The target bag, and every bag below it through isTargetChild, takes the
        /// requested state and writes it into _iEP at once. Each bag with children then takes the
        /// OR of its children's results, so switching off the last displayed leaf also switches off
        /// its parents up the chain.
        /// </summary>
        public bool TraverseModifiesSubPropDisplayEffectState(ValuePropertyBase BagItem, bool isDisplayEffect, bool isTargetChild = false)
        {
            bool allDisplay = false;

            if (TheBag == BagItem || isTargetChild == true)
            {
                TheBag.UpdateDisplayEffectState(isDisplayEffect);
                
                // allDisplay is true only for the target and its descendants, and it is passed
                // down as isTargetChild.
                allDisplay = true;
                // set current bag all display state to true
                List<OperatorInterpolationAction> innerNewAction = new List<OperatorInterpolationAction>();
                OperatorInterpolationAction innerAction = new OperatorInterpolationAction();

                innerAction.type = OperatorInterpolationActionType.InsertKeyFrame;
                innerAction.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
                innerAction.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, Convert.ToInt32(TheBag.DisplayEffect)), new MTime((double)CurrentPos)), null, InterpolationTypes.spline, TimeInterpolation.EaseInOutAtAnchors);
                innerNewAction.Add(innerAction);
                IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                // ModifyOperator returns the updated operator, which replaces _iEP so that later
                // steps and parent bags see the new flag.
                _iEP = helper.ModifyOperator(_iEP, innerNewAction.ToArray(), MTime.Zero);
            }

            // A leaf bag reports its own current flag, whether or not it was changed above.
            if (_subProps.Count == 0)
                return TheBag.DisplayEffect; // no children, short out via own value

            bool hasActiveChildren = false;
            foreach (KeyValuePair<int, List<OperatorPropertyBag>> subProp in _subProps)
            {
                List<IOperatorProperty> propList = new List<IOperatorProperty>();
                foreach (OperatorPropertyBag bag in subProp.Value)
                {
                    // The |= operator does not short-circuit, so every child is visited and
                    // updated even after one reports that it displays.
                    hasActiveChildren |= bag.TraverseModifiesSubPropDisplayEffectState(BagItem, isDisplayEffect, allDisplay);                
                    propList.Add(bag._iEP);
                }

                List<OperatorInterpolationAction> newAction = new List<OperatorInterpolationAction>();
                OperatorInterpolationAction action = new OperatorInterpolationAction();

                action.type = OperatorInterpolationActionType.InsertKeyFrame;
                action.ParameterID = subProp.Key;
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, propList.ToArray()), CurrentPos), null, InterpolationTypes.hold, TimeInterpolation.EaseInOutAtAnchors);
                newAction.Add(action);

                IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                // The rebuilt SubProp keyframe carries the children's updated operators, so this
                // bag's _iEP embeds their new state.
                _iEP = helper.ModifyOperator(_iEP, newAction.ToArray(), MTime.Zero);
            }

            // A bag with children follows them: if any child displays, the bag displays, otherwise
            // it is switched off and the flag is written again.
            if (hasActiveChildren != TheBag.DisplayEffect)
            {
                // my children display state does not match current state, update it.
                TheBag.UpdateDisplayEffectState(hasActiveChildren);

                List<OperatorInterpolationAction> innerNewAction = new List<OperatorInterpolationAction>();
                OperatorInterpolationAction innerAction = new OperatorInterpolationAction();

                innerAction.type = OperatorInterpolationActionType.InsertKeyFrame;
                innerAction.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
                innerAction.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.INT, Convert.ToInt32(hasActiveChildren)), new MTime((double)CurrentPos)), null, InterpolationTypes.spline, TimeInterpolation.EaseInOutAtAnchors);
                innerNewAction.Add(innerAction);
                IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                _iEP = helper.ModifyOperator(_iEP, innerNewAction.ToArray(), MTime.Zero);
            }

            return hasActiveChildren;
        }

        /// <summary>
        /// A value property inside a sub-property group is deleted as a sub-property entry, and the
        /// returned index is not used. Any other item goes through the normal keyframe deletion.
        /// </summary>
        public void GetDeleteKeyframeAction(ExtendedParameterValueProperty item, out object actions)
        {
            actions = null;

            //Check this keyframe is binded with other parameter only now, sub group can not binded with other parameter.
            bool bIsSubGroup = (FindRootSubProp(item.ValueProperty) != null);
            if (bIsSubGroup)
            {
                int Index;
                GetActionsForDeleteSubProp(item, out actions, out Index);
                return;
            }
            else
            {
                GetDeleteNormalKeyframeAction(item, out actions);
                return;
            }
        }
        #endregion // ACTIONS
    }
}
