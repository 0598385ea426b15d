/*
 * Turns one keyframe's ease anchor points into a two-position point collection for the ease curve
 * editor, and turns an edited collection back into keyframe actions. SetEaseInfo, or a new
 * operator property, triggers Refresh. Refresh may first resolve the parameter and keyframe from a
 * path group, then copies the keyframe's anchors and rebuilds PointList, raising its change. Apply
 * later reads _pathFrom, _pathTo, _dependIDs and _parameterId as that refresh left them. It builds
 * the keyframe actions for each affected parameter with GetParameterAction and hands them to the
 * parent PathEditorModel to execute.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    class EaseEditorModel : PathEditorModelBase
    {
        /// <summary>
        /// Id tagged onto every vertical (Value) PointValue, while _horParamId tags the horizontal
        /// (Time) ones, so the two axes can be told apart; they are 1 and 0 by default.
        /// </summary>
        private int _verParamId = 1;
        private bool _HorizontalHaveTime = false;
        /// <summary>
        /// Parameters that share the selected path. Refresh clears the list, and it is refilled
        /// only when a path group match is found; if it stays empty, Apply with a path id emits no
        /// actions.
        /// </summary>
        private List<int> _dependIDs = new List<int>();
        /// <summary>
        /// Parameter being edited; -1 until SetEaseInfo, and overwritten from the path group when
        /// _pathId is 0 or more.
        /// </summary>
        int _parameterId = -1;
        private int _horParamId = 0;
        /// <summary>
        /// A value of -1 means no path, so the ease applies to _parameterId alone.
        /// </summary>
        int _pathId = -1;
        /// <summary>
        /// Start and end times of the path range, used as the times of the two keyframes Apply
        /// writes; both stay 0 until a path match sets them.
        /// </summary>
        double _pathFrom = 0;
        double _pathTo = 0;
        int _keyframeIndex = -1;
        TimeInterpolation _ti;
        private PathPointCollection _pointList = new PathPointCollection();
        /// <summary>
        /// Copy of the selected keyframe's ease anchors; it keeps its previous content whenever
        /// Refresh returns early.
        /// </summary>
        List<ParameterPoint> _points;

        protected override void OnSetOperatorProperty()
        {
            this.Refresh();
        }

        /// <summary>
        /// Stores the selection and rebuilds at once; with no operator property yet, Refresh
        /// returns early and the values wait for OnSetOperatorProperty to refresh.
        /// </summary>
        public void SetEaseInfo(int parameterId, int pathId, int keyframeIndex)
        {
            _parameterId = parameterId;
            _pathId = pathId;
            _keyframeIndex = keyframeIndex;
            this.Refresh();
        }
        private void Refresh()
        {
            if (_iop == null)
            {
                return;
            }
            // Cleared before path resolution so that a failed match leaves no stale dependents
            // from an earlier selection.
            _dependIDs.Clear();
            if (_pathId >= 0)
            {
                this.RefreshParameterIDAndKeyframeIndexByPath();
            }
            IParameter p = _iop.GetParameter(_parameterId);
            if (p == null)
            {
                return;
            }
            // Leaves _points and PointList as they were when the keyframe index is out of range or
            // the keyframe has no ease anchors.
            if (p.Keyframes == null || _keyframeIndex < 0 || p.Keyframes.Count <= _keyframeIndex
                || p.Keyframes[_keyframeIndex].EaseAnchorPoints == null)
            {
                return;
            }
            _ti = p.Keyframes[_keyframeIndex].TimeInterpolation;
            _points = new List<ParameterPoint>(p.Keyframes[_keyframeIndex].EaseAnchorPoints);
            this.RefreshPointList();
        }

        /// <summary>
        /// Position 0 carries a Time value and a Value value whose Anchors list each ease point;
        /// for example, points (time 0.25, value 0.1) and (0.75, 0.9) give time anchors 0.25 and
        /// 0.75 and value anchors 0.1 and 0.9. Position 1 carries plain values 1 and 1, and the
        /// range is fixed to 0..1.
        /// </summary>
        private void RefreshPointList()
        {
            if (_iop == null)
            {
                return;
            }
            // The SetPoint calls between SignUnUpdated and DeleteUnUpdated give the whole content
            // of the collection for this pass.
            _pointList.SignUnUpdated();
            string vName = "Value";
            string hName = "Time";
            double pos = 0;
            PointValue horValue = new PointValue() { ParamId = this.HorParamId, Value = 0, Type = GroupPathType.Free, Name = hName };
            PointValue verValue = new PointValue() { ParamId = this.VerParamId, Value = 0, Type = GroupPathType.Free, Name = vName };
            PointValue currentPv = null;
            foreach (ParameterPoint point in _points)
            {
                currentPv = new PointValue() { ParamId = this.HorParamId, Value = point.Time, Type = GroupPathType.Free, Name = hName, AnchorTime = point.Time };
                horValue.Anchors.Add(currentPv);
                // Each anchor's value is read as a double parameter value.
                currentPv = new PointValue() { ParamId = this.VerParamId, Value = (point.Value as TypedParameterValue<double>).Value, Type = GroupPathType.Free, Name = vName, AnchorTime = point.Time };
                verValue.Anchors.Add(currentPv);
            }
            _pointList.SetPoint(pos, horValue);
            _pointList.SetPoint(pos, verValue);
            pos = 1;
            currentPv = new PointValue() { ParamId = this.HorParamId, Value = 1, Type = GroupPathType.Free, Name = hName };
            _pointList.SetPoint(pos, currentPv);
            currentPv = new PointValue() { ParamId = this.VerParamId, Value = 1, Type = GroupPathType.Free, Name = vName };
            _pointList.SetPoint(pos, currentPv);
            _pointList.DeleteUnUpdated();
            _pointList.ResetPointName();
            _pointList.SetRange(0, 1);
            OnPropertyChanged("PointList");
        }

        /// <summary>
        /// Based on the Path id to get the parameter id which depend on the path, and the keyframeIndex.
        /// 
        /// </summary>
        private void RefreshParameterIDAndKeyframeIndexByPath()
        {
            IEffectManager effectManager = PublicInterface.Get<IEffectManager>();
            IOperatorEditorDescription editorDescripton = effectManager.GetEditorDescription(_iop.ID);
            if (editorDescripton.PathGroups == null)
            {
                return;
            }
            foreach (IOperatorEditorPathGroupDescription description in editorDescripton.PathGroups)
            {
                if (description.ID == _pathId)
                {
                    // Only the first dependency parameter is used to find the range and the
                    // keyframe index; the others are only collected into _dependIDs.
                    IParameter pEase = _iop.GetParameter(description.DependencyParameters[0]);
                    if (pEase == null || pEase.Keyframes == null)
                    {
                        return;
                    }
                    double from, to;
                    if (pEase.DeterminePathRange(description.ID, out from, out to))
                    {
                        for (int i = 0; i < pEase.Keyframes.Count; i++)
                        {
                            // Picks the first keyframe whose time lies within 1e-5 of the range
                            // start; for example, from 2.000003 matches a key at 2.0. Without a
                            // match, no field is changed.
                            if (Math.Abs(pEase.Keyframes[i].key.Time - from) < 1e-5)
                            {
                                _pathFrom = from;
                                _pathTo = to;
                                _dependIDs = new List<int>(description.DependencyParameters);
                                _parameterId = description.DependencyParameters[0];
                                _keyframeIndex = i;
                                return;
                            }
                        }
                    }
                    // Stops after the first group with this id, whether or not a keyframe matched.
                    return;
                }
            }
        }

        /// <summary>
        /// Builds up to two keyframe actions for one parameter, and returns an empty list unless
        /// the collection holds exactly two points. Point 0 becomes a key at _pathFrom, point 1 a
        /// key at _pathTo. ValueList[0] supplies the anchor times and ValueList[1] the anchor
        /// values, paired by index and rounded to three places; for example, 0.12345 becomes 0.123.
        /// </summary>
        private List<OperatorInterpolationAction> GetParameterAction(int pId, PathPointCollection pointList)
        {
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            if (pointList == null || pointList.Count != 2)
            {
                return actionList;
            }
            OperatorInterpolationAction action;
            // Values the parameter has at the path start and end, as returned by
            // InterpolatePositions; they become the values of the two written keys.
            double beginPos = _iop.InterpolatePositions<double>(pId, _pathFrom, 0);
            double endPos = _iop.InterpolatePositions<double>(pId, _pathTo, 0);
            for (int i = 0; i < pointList.Count; i++)
            {
                PathPoint point = pointList[i];
                // Points without exactly two values are skipped, so fewer than two actions can
                // result.
                if (point.ValueList != null && point.ValueList.Count == 2)
                {
                    PointValue vvValue = point.ValueList[0];
                    PointValue eValue = point.ValueList[1];
                    action = new OperatorInterpolationAction() { type = OperatorInterpolationActionType.Keyframe, ParameterID = pId };
                    ParameterPoint vp = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Float, i == 0 ? beginPos : endPos), i == 0 ? _pathFrom : _pathTo);
                    action.key = new Keyframe(vp, null, InterpolationTypes.Constant, TimeInterpolation.None);

                    if (eValue.Anchors != null && eValue.Anchors.Count > 0)
                    {
                        List<ParameterPoint> ps = new List<ParameterPoint>();
                        for (int j = 0; j < eValue.Anchors.Count; j++)
                        {
                            PointValue v = eValue.Anchors[j];
                            // Time anchor j is paired with value anchor j, so the time list needs
                            // at least as many entries as the value list.
                            ps.Add(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Float, Math.Round(v.Value, 3)), new MTime(Math.Round(vvValue.Anchors[j].Value, 3))));
                        }
                        action.key.EaseAnchorPoints = ps.ToArray();
                    }
                    // Each written key uses anchor-based easing and records the path id, the
                    // value's path type and the preset direction.
                    action.key.TimeInterpolation = TimeInterpolation.EaseInOutAtAnchors;
                    action.key.PathID = this._pathId;
                    action.key.PathType = eValue.Type;
                    action.key.Direction = GetDirection(pId);
                    actionList.Add(action);
                }


            }
            return actionList;
        }

        /// <summary>
        /// With a path, each dependent parameter gets its own keys from the same point list;
        /// without one, only _parameterId does. Nothing happens when no PathEditorModel parent is
        /// found.
        /// </summary>
        public void Apply(PathPointCollection pointList)
        {
            PathEditorModel pathmodel = this.FindParentModel(typeof(PathEditorModel), true) as PathEditorModel;
            if (pathmodel == null)
            {
                return;
            }
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            if (_pathId >= 0)
            {
                if (_dependIDs != null && _dependIDs.Count > 0)
                {
                    foreach (int depenparameterId in _dependIDs)
                    {
                        List<OperatorInterpolationAction> list = GetParameterAction(depenparameterId, pointList);
                        actionList.AddRange(list);
                    }
                }
            }
            else
            {
                actionList = GetParameterAction(_parameterId, pointList);
            }
            pathmodel.ApplyActions(actionList.ToArray());
        }

        /// <summary>
        /// Returns the direction of the first preset keyframe of the first path preset whose id
        /// equals the parameter id. It returns positive when there is no description, no matching
        /// preset or no preset keyframe.
        /// </summary>
        private KeyframeDirection GetDirection(int pId)
        {
            KeyframeDirection direction = KeyframeDirection.positive;
            IEffectManager effectManager = PublicInterface.Get<IEffectManager>();
            IOperatorEditorDescription editorDescripton = effectManager.GetEditorDescription(_iop.ID);
            if (editorDescripton == null || editorDescripton.PathPresets == null)
            {
                return direction;
            }
            foreach (GroupPathDependentParameter dp in editorDescripton.PathPresets)
            {
                if (dp.ID == pId && dp.PresetKeyframes != null && dp.PresetKeyframes.Count != 0)
                {
                    return dp.PresetKeyframes[0].Direction;
                }
            }
            return direction;
        }

        /// <summary>
        /// The same collection instance is kept and updated in place; views learn of changes
        /// through the PointList change notification.
        /// </summary>
        public PathPointCollection PointList
        {
            get { return _pointList; }
        }

        public int HorParamId
        {
            get { return _horParamId; }
            set
            {
                if (_horParamId != value)
                {
                    _horParamId = value;
                    OnPropertyChanged("HorParamId");
                }
            }
        }

        public int VerParamId
        {
            get { return _verParamId; }
            set
            {
                if (_verParamId != value)
                {
                    _verParamId = value;
                    OnPropertyChanged("VerParamId");
                }
            }
        }

        public bool HorizontalHaveTime
        {
            get { return _HorizontalHaveTime; }
            set
            {
                if (_HorizontalHaveTime != value)
                {
                    _HorizontalHaveTime = value;
                    OnPropertyChanged("HorizontalHaveTime");
                }
            }
        }

    }
}
