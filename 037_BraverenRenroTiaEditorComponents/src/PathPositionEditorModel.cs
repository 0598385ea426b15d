/*
 * Builds the path position editor's point list from the operator's keyframes and writes edited
 * points back as keyframe actions. When the operator property is set, RefreshPointList refills the
 * same PathPointCollection through its mark, set, sweep, fill and name steps, then keeps
 * VerParamId on a parameter that still exists. StartDrawCurve and EndDrawCurve switch the
 * horizontal axis between a second parameter and time. Apply walks a point collection and sends
 * one batch to the enclosing PathEditorModel: removals for every involved parameter first, then
 * one keyframe per point value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// 轨迹位置编辑器的数据模型
    /// </summary>
    internal class PathPositionEditorModel : PathEditorModelBase
    {
        /// <summary>
        /// A single instance is kept and refilled in place, so anything bound to PointList sees the
        /// same object across refreshes.
        /// </summary>
        private PathPointCollection _pointList = new PathPointCollection();
        //横坐标(x)字段
        private int _horParamId = -1;
        /// <summary>
        /// -1 means no horizontal parameter has been chosen yet; StartDrawCurve only picks one in
        /// that state.
        /// </summary>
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

        //纵坐标(y)字段
        private int _verParamId = -1;
        public int VerParamId
        {
            get { return _verParamId; }
            set {
                if (_verParamId != value)
                {
                    _verParamId = value;
                    OnPropertyChanged("VerParamId");
                }
            }
        }
        //时间轴字段
        private bool _HorizontalHaveTime = true;
        /// <summary>
        /// True while the horizontal axis shows time; StartDrawCurve clears it and EndDrawCurve
        /// sets it back.
        /// </summary>
        public bool HorizontalHaveTime
        {
            get { return _HorizontalHaveTime; }
            set {
                if (_HorizontalHaveTime != value)
                {
                    _HorizontalHaveTime = value;
                    OnPropertyChanged("HorizontalHaveTime");
                }
            }
        }

        public PathPointCollection PointList { get { return _pointList; } }


        #region Base
        /// <summary>
        /// 设置操作属性后刷新点列表
        /// </summary>
        protected override void OnSetOperatorProperty()
        {
            RefreshPointList();
        }
        #endregion

        /// <summary>
        /// 更新PointList
        /// </summary>
        private void RefreshPointList()
        {
            // Without an operator, the existing points are left as they are.
            if (_iop == null)
            {
                return;
            }
            // 原PointList 中的点都设置标志为“未更新”，在下面的操作中被更新的点会重新标记，然后未更新的直接清理掉
            _pointList.SignUnUpdated();
            // Each qualifying keyframe of each parameter becomes one value on one point, and
            // keyframes of different parameters at the same time end up on the same point through
            // SetPoint's time tolerance.
            foreach (var param in _iop.Parameters)
            {
                //一个key frame存储一个状态点，一个值参数(例如:x,y)(一个时间点)
                if (param.KeyframesEnabled &&
                    param.Keyframes != null &&
                    param.Keyframes.Count != 0)
                {
                    foreach (var key in param.Keyframes)
                    {
                        //动画移动轨迹是一个一个的点存下来然后用于画动画，key是一个点
                        var pkeyValue = key.key.Value as TypedParameterValue<double>;
                        // Only double-valued keyframes with PathID >= 0 are used; a point that no
                        // qualifying keyframe re-marks is swept by DeleteUnUpdated below.
                        if (pkeyValue != null && key.PathID >= 0)
                        {
                            //初始化一个状态点轨迹点对象
                            PointValue pv = new PointValue()
                            {
                                ParamId = param.ID,
                                Type = key.PathType,
                                Name = param.name,
                                Value = pkeyValue.Value
                            };
                            if (key.AnchorPoints != null && key.AnchorPoints.Length > 0)
                            {
                                foreach (ParameterPoint pp in key.AnchorPoints)
                                {
                                    // An anchor's time is stored as AnchorTime, and its own value
                                    // goes to Value.
                                    pkeyValue = pp.Value as TypedParameterValue<double>;
                                    PointValue apv = new PointValue()
                                    {
                                        AnchorTime = (double)pp.Time,
                                        Value = pkeyValue.Value
                                    };
                                    //new完了Value和Time就直接添加到集合中了
                                    pv.Anchors.Add(apv);
                                }
                            }
                            // The keyframe time is cast to double and used directly as the point
                            // time.
                            _pointList.SetPoint((double)key.key.Time, pv);
                        }
                    }
                }
            }
            //删除集合中不用更新的点
            _pointList.DeleteUnUpdated();
            //把它补完整
            _pointList.FillPoint(_iop);
            //给点名字
            _pointList.ResetPointName();
            // These copies let GetRange and other readers of the collection work without the
            // model; they are overwritten on every refresh.
            _pointList.IOP = _iop;
            _pointList.Duration = this.Duration;
            _pointList.FrameLength = this.FrameLength;
            //重新设置当前编辑参数
            List<int> ids = _pointList.GetIDs();
            //如果当前纵向参数不在点列表的参数中，则使用第一个参数
            if (_verParamId == -1 || ids.Contains(_verParamId) == false)
            {
                // VerParamId is kept while it still exists; otherwise it switches to the first
                // collected ID, and it stays unchanged when there are no IDs at all.
                if (ids.Count > 0)
                {
                    VerParamId = ids[0];
                }
            }
            //移动轨迹状态点列表，触发UI更新
            OnPropertyChanged("PointList");
        }
        /// <summary>
        /// 开始绘制曲线时的设置
        /// </summary>
        public void StartDrawCurve()
        {
            // When no horizontal parameter is set, the first ID different from the vertical one is
            // chosen; with IDs [10, 20] and vertical 10, horizontal becomes 20, and with a single
            // ID it stays -1.
            List<int> ids = _pointList.GetIDs();
            if (_horParamId == -1)
            {
                foreach (int id in ids)
                {
                    if (id != _verParamId)
                    {
                        HorParamId = id;
                        break;
                    }
                }
            }

            // Cleared in every case, so the horizontal axis stops showing time while drawing.
            HorizontalHaveTime = false;
        }
        /// <summary>
        /// 结束绘制曲线时的设置
        /// </summary>
        public void EndDrawCurve()
        {
            HorizontalHaveTime = true;
        }
        /// <summary>
        /// 应用此轨迹
        /// 把PointList数据转换为关键帧动作并交给PathEditorModel执行
        /// </summary>
        /// <param name="pointList">移动轨迹的动作列表集合</param>
        public void Apply(PathPointCollection pointList)
        {
            // Without an enclosing PathEditorModel, nothing is applied.
            PathEditorModel pathEditorModel = FindParentModel(typeof(PathEditorModel), true) as PathEditorModel;
            if (pathEditorModel == null)
            {
                return;
            }
            //轨迹动画所依赖的参数
            List<int> parameterIDs = pointList.GetIDs();

            // All actions go into one list and one ApplyActions call, so every removal comes
            // before any new keyframe in the same batch.
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            //对于这些依赖参数来说
            foreach (int pId in parameterIDs)
            {
                //移除该参数现有的关键帧
                OperatorInterpolationAction action = new OperatorInterpolationAction();
                // Each involved parameter gets both a Remove and a RemoveAllKeyframe action.
                action.type = OperatorInterpolationActionType.Remove;
                action.ParameterID = pId;
                actionList.Add(action);

                action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.RemoveAllKeyframe;
                action.ParameterID = pId;
                actionList.Add(action);
            }

            //循环节点列表
            foreach (PathPoint pp in pointList)
            {
                //循环某个节点的参数列表
                foreach (PointValue pv in pp.ValueList)
                {
                    OperatorInterpolationAction action = new OperatorInterpolationAction();
                    action.type = OperatorInterpolationActionType.SetKeyframe;
                    action.ParameterID = pv.ParamId;
                    // The keyframe time is the point time multiplied by _duration and then aligned
                    // to _frameLength; for example, Time 0.5 with _duration 10 gives MTime 5
                    // before alignment.
                    ParameterPoint pp2 = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, pv.Value), new MTime(pp.Time * _duration).Align(_frameLength));
                    action.key = new Keyframe(pp2, null, InterpolationTypes.SetValues, TimeInterpolation.NotApplicable);
                    // PathID and Direction come from the operator's current keyframes and the
                    // editor description, not from the point itself.
                    action.key.PathID = this.GetPathID(pv.ParamId);
                    action.key.PathType = pv.Type;
                    action.key.Direction = this.GetDirection(pv.ParamId);
                    actionList.Add(action);
                }
            }
            pathEditorModel.ApplyActions(actionList.ToArray());
        }
        /// <summary>
        /// 获取参数预设轨迹中第一个预设关键帧的方向
        /// </summary>
        private KeyframeDirection GetDirection(int pId)
        {
            // Stays positive when the editor description or its presets are missing, or when no
            // preset matches the ID.
            KeyframeDirection dir = KeyframeDirection.positive;
            IEffectManager em = PublicInterface.Get<IEffectManager>();
            IOperatorEditorDescription ged = em.GetEditorDescription(_iop.ID);
            if (ged == null || ged.PathPresets == null)
            {
                return dir;
            }
            foreach (GroupPathDependentParameter gp in ged.PathPresets)
            {
                // Uses the first preset keyframe of the first preset whose ID matches.
                if (gp.ID == pId && gp.PresetKeyframes != null && gp.PresetKeyframes.Count > 0)
                {
                    return gp.PresetKeyframes[0].Direction;
                }
            }
            return dir;
        }
        private int GetPathID(int pid)
        {
            // Returns the PathID of the parameter's first keyframe that has one (>= 0), or -1 when
            // the operator, the parameter or its keyframes are missing.
            int id = -1;
            IParameter parameter = _iop?.GetParameter(pid);
            if (parameter == null || parameter.KeyframesEnabled == false || parameter.Keyframes == null)
            {
                return id;
            }
            foreach (Keyframe kf in parameter.Keyframes)
            {
                if (kf.PathID >= 0)
                {
                    return kf.PathID;
                }
            }
            return id;
        }
    }
}
