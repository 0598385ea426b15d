/*
 * Turns pan-and-zoom edits into the actions the operator should apply; each edit arrives as an
 * array of operator interpolation actions for the Zoom, PositionX, PositionY and Rotation
 * parameters. At the first frame an edit becomes four fresh keyframe actions built from a
 * PZParameter. At a later position it becomes Change actions that insert or replace an anchor
 * point inside each parameter's first keyframe, and removing a keyframe strips the anchor at that
 * position. Anchor edits pass through AlignAnchors, which drops anchors lying strictly inside the
 * frame that holds the edit time. The public entry points either replace the caller's array
 * through a ref parameter or rewrite its elements in place.
 */
using System;
using System.Collections.Generic;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Windows;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class PAZHelper: IPAZHelper, IPublicInterface
    {
        #region IPAZHelper Members

        public string Description
        {
            get 
            {
                return "PAZHelper";
            }
        }

        /// <summary>
        /// Rebuilds the key of each Zoom, position or rotation action with the given time
        /// interpolation, keeping its point, anchors, interpolation and group ID; other parameter
        /// IDs are left as they are. The array's elements are replaced in place, so the caller sees
        /// the change without a return value.
        /// </summary>
        public void CheckOperatorInterpolationActionsForSmooth(OperatorInterpolationAction[] InterpolationActions, TimeInterpolation ti)
        {
            for (int i = 0; i < InterpolationActions.Length;i++ )
            {
                if (IsPZMainParameter(InterpolationActions[i].ParameterID))
                {
                    Keyframe tempKey = InterpolationActions[i].key;
                    Keyframe newKey = new Keyframe(tempKey.key, tempKey.AnchorPoints, tempKey.Interpolation, ti);
                    newKey.SetGroupID(tempKey.key.GroupID);
                    InterpolationActions[i].key = newKey;
                }
            }
        }

        #region merging PAZEditorModel.cs

        public void ChangeOperatorInterpolationActionsForKeyframsMode(PanAndZoomEditMode mode, MTime position, PZParameter pzp, IOperatorProperty iop, TimeInterpolation ti, MTime frameLength, ref OperatorInterpolationAction[] InterpolationActions)
        {
            MTime duration = iop.Duration;
            // Nothing changes in Static mode or when the edit sits exactly at the operator's end,
            // where the position equals the duration.
            if (mode == PanAndZoomEditMode.Static || position == duration)
            {
                return;
            }

            bool bIsNotFirstFrame = (position != new MTime(0.0));

            // Starts from the caller's pan-and-zoom values and overwrites only the fields whose
            // parameter appears among the actions; each such value must be a
            // TypedParameterValue<double>, because the result of the cast is read directly.
            PZParameter pzpOfAction0th = pzp;
            bool bIsChanged = false;
            for (int i = 0; i < InterpolationActions.Length; i++)
            {
                switch (InterpolationActions[i].ParameterID)
                {
                    case (int)PZParameters.Zoom://Zoom
                        pzpOfAction0th.zoom = ((InterpolationActions[i].key.key.Value as TypedParameterValue<double>).Value);
                        bIsChanged = true;
                        break;
                    case (int)PZParameters.PositionX://PositionX
                        pzpOfAction0th.x = ((InterpolationActions[i].key.key.Value as TypedParameterValue<double>).Value);
                        bIsChanged = true;
                        break;
                    case (int)PZParameters.PositionY://PositionY
                        pzpOfAction0th.y = ((InterpolationActions[i].key.key.Value as TypedParameterValue<double>).Value);
                        bIsChanged = true;
                        break;
                    case (int)PZParameters.Rotation://Rotation
                        pzpOfAction0th.r = ((InterpolationActions[i].key.key.Value as TypedParameterValue<double>).Value);
                        bIsChanged = true;
                        break;
                    default:
                        break;
                }
            }

            // Actions for other parameters alone leave the array untouched. Off the first frame
            // the edit becomes anchors at the time of the first action's key rather than at
            // position; at time zero all four keyframes are rebuilt from the merged values with
            // type none.
            if (bIsChanged)
            {
                if (bIsNotFirstFrame)
                {
                    //Config Anchors
                    InterpolationActions = CreateAnchorInterpolationActions(InterpolationActions, InterpolationActions[0].key.key.Time, iop, frameLength);
                }
                else
                {
                    InterpolationActions = CreateKeyframeActions(OperatorInterpolationActionType.none, pzpOfAction0th, ti, position, iop, frameLength);
                }
            }
        }

        public void ChangeOperatorInterpolationActionsForRemoveKeyframe(MTime position, IOperatorProperty iop, ref OperatorInterpolationAction[] InterpolationActions)
        {
            // Edits at time zero or at the operator's end leave the array untouched.
            if (position == MTime.Zero || iop.Duration == position)
            {
                return;
            }
            List<OperatorInterpolationAction> arlistActions = new List<OperatorInterpolationAction>();
            // Each incoming action becomes a Change whose key is the original keyframe. Its
            // ModifiedKey keeps the same point, interpolation and time interpolation but drops the
            // anchor at position, and a null or empty anchor array yields an empty one.
            foreach (OperatorInterpolationAction action0th in InterpolationActions)
            {
                OperatorInterpolationAction newAction = new OperatorInterpolationAction();
                newAction.ParameterID = action0th.ParameterID;
                newAction.type = (OperatorInterpolationActionType.Change);
                newAction.key = (action0th.key);

                Keyframe keyframe = action0th.key;
                ParameterPoint[] anchorsArr = keyframe.AnchorPoints;
                List<ParameterPoint> anchors = new List<ParameterPoint>();
                if (anchorsArr != null && anchorsArr.Length > 0)
                {
                    anchors = new List<ParameterPoint>(anchorsArr);
                }
                foreach (ParameterPoint anchor in anchors)
                {
                    if (anchor.Time == position)
                    {
                        // Only the first anchor at position is removed. The break leaves the
                        // foreach right after the removal, since enumerating a List further after
                        // it has been modified would throw.
                        anchors.Remove(anchor);
                        break;
                    }
                }

                newAction.ModifiedKey = new Keyframe(keyframe.key, anchors.ToArray(), keyframe.Interpolation, keyframe.TimeInterpolation);

                arlistActions.Add(newAction);
            }
            InterpolationActions = arlistActions.ToArray();
        }
        #endregion

        private bool IsPZMainParameter(int ParameterID)
        {
            // Treats every ID from Zoom through Rotation, inclusive, as a pan-and-zoom main
            // parameter, so it relies on those enum values forming a contiguous range.
            return (ParameterID >= (int)PZParameters.Zoom && ParameterID <= (int)PZParameters.Rotation);//PAZ Only
        }

        /// <summary>
        /// Fills one slot of a keyframe action array for parameter pId. At time zero the new key
        /// takes the anchors of the parameter's current first keyframe, passed through
        /// AlignAnchors; at any other time it has no anchors. The key uses easeOut interpolation
        /// and inherits the group ID of the first existing keyframe when there is one.
        /// </summary>
        private void CreateKeyframeActions(OperatorInterpolationAction[] actions, MTime Position, IOperatorProperty iop, MTime frameLength, TimeInterpolation ti, double value, int pId, int actionIndex)
        {
            ParameterPoint[] anchors = null;
            actions[actionIndex].type = OperatorInterpolationActionType.none;
            actions[actionIndex].ParameterID = pId;
            if (Position == MTime.Zero && iop.GetParameter(pId).Keyframes.Count > 0)
            {
                anchors = iop.GetParameter(pId).Keyframes[0].AnchorPoints;
            }
            AlignAnchors(Position, frameLength, ref anchors);

            actions[actionIndex].key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Float, value), Position), anchors, InterpolationTypes.easeOut, ti);
            if (iop.GetParameter(pId).Keyframes.Count > 0)
            {
                actions[actionIndex].key.SetGroupID(iop.GetParameter(pId).Keyframes[0].key.GroupID);
            }
        }

        private OperatorInterpolationAction[] CreateKeyframeActions(OperatorInterpolationActionType type, PZParameter param, TimeInterpolation ti, MTime Position, IOperatorProperty iop, MTime frameLength)
        {
            // Builds four keyframe actions at Position in a fixed order: index 0 Zoom, 1
            // PositionX, 2 PositionY and 3 Rotation, each carrying the matching field of param.
            int numOfActions = 4;
            OperatorInterpolationAction[] actions = new OperatorInterpolationAction[numOfActions];

            CreateKeyframeActions(actions, Position, iop, frameLength, ti, param.zoom, (int)PZParameters.Zoom, 0);
            CreateKeyframeActions(actions, Position, iop, frameLength, ti, param.x, (int)PZParameters.PositionX, 1);
            CreateKeyframeActions(actions, Position, iop, frameLength, ti, param.y, (int)PZParameters.PositionY, 2);
            CreateKeyframeActions(actions, Position, iop, frameLength, ti, param.r, (int)PZParameters.Rotation, 3);

            return actions;
        }

        private OperatorInterpolationAction[] CreateAnchorInterpolationActions(OperatorInterpolationAction[] InterpolationActions, MTime time, IOperatorProperty iop, MTime frameLength)
        {
            // Produces an array parallel to the input, with one result at each index.
            OperatorInterpolationAction[] actions = new OperatorInterpolationAction[InterpolationActions.Length];
            for (int i = 0; i < InterpolationActions.Length; i++)
            {
                // When keyframes are disabled for a parameter, the action carries this
                // parameter's own key unchanged instead of an anchor.
                if (!iop.Parameters[InterpolationActions[i].ParameterID].KeyframesEnabled)
                {
                    OperatorInterpolationAction changeAction = new OperatorInterpolationAction();
                    changeAction.type = (OperatorInterpolationActionType.none);
                    changeAction.key = (InterpolationActions[i].key);
                    changeAction.ParameterID = (InterpolationActions[i].ParameterID);
                    actions[i] = changeAction;
                    continue;
                }
                actions[i] = CreateAnchorInterpolationAction(InterpolationActions[i].ParameterID, time, (InterpolationActions[i].key.key.Value as TypedParameterValue<double>).Value, iop, frameLength);
            }
            return actions;
        }

        /// <summary>
        /// Requires the parameter to have at least one keyframe, since its anchors are read from
        /// Keyframes[0]. The scan assumes the anchors are ordered by time. With anchors at 10 and
        /// 30, a time of 20 inserts at index 1, a time of 30 replaces the second anchor, and a time
        /// of 40 appends at index 2.
        /// </summary>
        private OperatorInterpolationAction CreateAnchorInterpolationAction(int ParameterID, MTime time, double value, IOperatorProperty iop, MTime frameLength)
        {
            OperatorInterpolationAction retAction = new OperatorInterpolationAction();

            Keyframe keyframe = iop.Parameters[ParameterID].Keyframes[0];
            ParameterPoint[] anchorsArr = keyframe.AnchorPoints;

            List<ParameterPoint> anchors = new List<ParameterPoint>();
            if (anchorsArr != null && anchorsArr.Length > 0)
            {
                anchors = new List<ParameterPoint>(anchorsArr);
            }
            int insertionIndex = anchors.Count;
            int indexOfReplacement = -1;
            foreach (ParameterPoint point in anchors)
            {
                if (point.Time == time)
                {
                    indexOfReplacement = anchors.IndexOf(point);
                    break;
                }
                else if (point.Time > time)
                {
                    insertionIndex = anchors.IndexOf(point);
                    break;
                }
            }

            // A replaced anchor keeps the old GroupID and IsPasteStage flag and takes only the new
            // value; an inserted anchor gets neither.
            if (indexOfReplacement != -1)
            {
                ParameterPoint pp = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Float, value), time, anchors[indexOfReplacement].GroupID);
                pp.IsPasteStage = anchors[indexOfReplacement].IsPasteStage;
                anchors[indexOfReplacement] = pp;
            }
            else
            {
                anchors.Insert(insertionIndex, new ParameterPoint(new TypedParameterValue<double>(ParameterType.Float, value), time));
            }

            AlignAnchors(time, frameLength, ref anchors);
            // The action pairs the untouched keyframe as key with a copy holding the edited
            // anchors as ModifiedKey, so the old and new states both travel with it.
            retAction.type = (OperatorInterpolationActionType.Change);
            retAction.key = (keyframe);
            retAction.ModifiedKey = new Keyframe(keyframe.key, anchors.ToArray(), keyframe.Interpolation, keyframe.TimeInterpolation);
            retAction.ParameterID = ParameterID;


            return retAction;
        }

        #region cut from PAZEditorModel
        /// <summary>
        /// Removes anchors lying strictly between pos and the next frame boundary, where pos is
        /// time passed through Trunc with the frame length, and reports whether any were removed.
        /// With pos 20 and frameLength 10, any anchor after 20 and before 30 goes, while anchors at
        /// 20 and 30 stay. An unassigned or infinite frame length, or a null or empty list, changes
        /// nothing.
        /// </summary>
        private bool AlignAnchors(MTime time, MTime frameLength, ref List<ParameterPoint> anchors)
        {
            MTime delta = frameLength;
            if (delta.IsUnassigned || delta.IsInfinity || anchors == null || anchors.Count == 0)
            {
                return false;
            }

            MTime pos = time.Trunc(delta);
            MTime frame = pos + delta;
            bool removed = false;

            for (int i = 0; i < anchors.Count; ++i)
            {
                MTime point = anchors[i].Time;
                if (point > pos && point < frame)
                {
                    anchors.RemoveAt(i);
                    // Stepping i back after RemoveAt keeps the element that shifted into slot i
                    // from being skipped.
                    --i;
                    removed = true;
                }
            }

            return removed;
        }

        /// <summary>
        /// A null array stays null. The caller's reference is replaced with a new array only when
        /// something was removed, and otherwise is left as it is.
        /// </summary>
        private bool AlignAnchors(MTime time, MTime frameLength, ref ParameterPoint[] anchors)
        {
            if (anchors == null)
                return false;
            
            List<ParameterPoint> anchorsList = new List<ParameterPoint>(anchors); 
            if (!AlignAnchors(time, frameLength, ref anchorsList))
                return false;

            anchors = anchorsList.ToArray();
            return true;
        }
        #endregion

        #endregion
    }
}
