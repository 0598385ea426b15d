/*
 * Holds editable path-animation data as a time-ordered collection of path points. Each point
 * carries a list of PointValue entries kept in parameter-ID order, and each entry can have its own
 * anchors. Reloading follows a mark-and-sweep order: SignUnUpdated clears every flag, SetPoint
 * re-marks or inserts points by time, and DeleteUnUpdated drops whatever stayed unmarked.
 * FillPoint then gives every point a value for every parameter ID seen anywhere in the collection.
 * Readers such as GetValue, GetAnchorValue, GetPathType and GetRange take a point index plus a
 * parameter ID and return 0 or bezier when either is missing, with ID -1 meaning the time axis.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// 一个path point包含多个值，存在 ValueList 中。
    /// 例如：Position 参数需要两个值（x 和 y）
    /// Point 配置文件示例：
    /// <PathPoint Name="1">
    ///   <Value Name="Position" Value="0.892367421" Id="2010001" />
    ///   <Value Name="Position" Value="0.829585195" Id="2010002" />
    /// </PathPoint>
    /// </summary>
    public class PathPoint : INotifyPropertyChanged
    {
        // 状态点所在的时间
        private double _time = 0;

        #region Base
        // 实现INotifyPropertyChanged接口实现
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; within this class only the
        /// PointName setter calls it, so changes to Time or to the value list raise nothing here.
        /// </summary>
        public void OnPropertyChanged(string propName)
        {
            // 如果该类的对象存在在某个事件附件，则执行下面的函数
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion
        /// <summary>
        /// 单个状态点的特定参数的值，例如say一个点的位置，尺寸，透明度信息等
        /// </summary>
        private ObservableCollection<PointValue> _valueList = new ObservableCollection<PointValue>();
        /// <summary>
        /// Starts true, so a newly created point counts as updated until SignUnUpdated clears it.
        /// </summary>
        private bool _updated = true;
        /// <summary>
        /// 标记为不更新，
        /// 同时把所有PointValue对象也标记为不更新
        /// </summary>
        public void SignUnUpdated()
        {
            // Clears the point's flag and each value's flag; PathPoint.SetPoint later re-sets only
            // the point's own flag, while each value's flag is left to PointValue.
            _updated = false;
            foreach (var pv in _valueList)
            {
                pv.SignUnUpdated();
            }
        }
        /// <summary>
        /// 删除不更新
        /// 删除_valueList集合中所有未更新的值
        /// </summary>
        public void DeleteUnUpdated()
        {
            int count = _valueList.Count;
            if (count == 0)
            {
                return;
            }
            // Walks backwards so RemoveAt never shifts entries that are still to be checked; with
            // flags [kept, dropped, dropped], index 2 goes first, then index 1.
            for (int i = count - 1; i >= 0; --i)
            {
                if (_valueList[i].IsUpdated == false)
                {
                    _valueList.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// 对某个节点的特定参数进行设置（参数的值是很多个，包括时间等等，对应不同的操作）
        /// </summary>
        /// <param name="id">参数id，如位置信息id2.2等等</param>
        public void SetPointValue(int id, double value, int anchorIndex)
        {
            // An ID with no matching value is silently ignored.
            PointValue pv = _valueList.FirstOrDefault(p => p.ParamId == id);
            if (pv == null)
            {
                return;
            }
            // A negative or out-of-range anchor index, or a value without anchors, writes the main
            // value instead; for example, anchorIndex 2 on a value with two anchors sets pv.Value.
            if (anchorIndex < 0 || pv.Anchors == null || anchorIndex >= pv.Anchors.Count)
            {
                pv.Value = value; 
                return;
            }
            pv.Anchors[anchorIndex].Value = value;
        }
        /// <summary>
        /// 设置path PointList并标记为已更新
        /// </summary>
        public void SetPoint(PointValue v, double time)
        {
            // The flag and the time are set before the merge check, so a call that only updates an
            // existing value still marks the point and moves its time.
            _updated = true;
            _time = time;

            // At most one entry per parameter ID is kept here: a matching ID is updated in place,
            // otherwise the value is inserted in ID order by Add.
            foreach (var pv in _valueList)
            {
                if (pv.ParamId == v.ParamId)
                {
                    pv.Update(v);
                    return;
                }
            }
            Add(v);
        }
        /// <summary>
        /// 当前path PointList的所属参数的ID
        /// </summary>
        public List<int> GetParameterIDs()
        {
            // IDs come out in the list's ascending-ID order; PathPointCollection.GetIDs merges
            // these lists across points.
            List<int> idList = new List<int>();
            foreach (PointValue pv in ValueList)
            {
                idList.Add(pv.ParamId);
            }
            return idList;
        }

        /// <summary>
        /// 把它补完整：缺少的参数按当前时间插值得到
        /// </summary>
        public void FillPoint(IOperatorProperty iop, List<int> ids)
        {
            // Only IDs missing from this point get a new value, interpolated from the operator at
            // this point's time; existing values are left untouched. For example, ids [10, 20] on
            // a point that holds only 10 add a value for 20.
            foreach (int id in ids)
            {
                PointValue pv = _valueList.FirstOrDefault(p => p.ParamId == id);
                if (pv == null)
                {
                    pv = new PointValue();
                    pv.Name = iop.GetParameter(id).name;
                    pv.ParamId = id;
                    pv.Value = iop.InterpolatePositions<double>(id, (MTime)_time, 0);
                    Add(pv);
                }
            }
        }
        /// <summary>
        /// 使用Linq检测是否包含特定id的PointValue
        /// </summary>
        public bool ContainsID(int id)
        {
            PointValue pv = _valueList.FirstOrDefault(p => p.ParamId == id);
            return pv != null;
        }
        public double GetAnchorValue(int nAnchorIndex, int id)
        {
            // ID -1 asks for an anchor's time rather than its value, taken from the first entry in
            // the list; the result is 0 when that anchor does not exist.
            if (id == -1)
            {
                if (_valueList.Count > 0 && _valueList[0].Anchors.Count > nAnchorIndex)
                {
                    return _valueList[0].Anchors[nAnchorIndex].AnchorTime;
                }
                return 0;
            }
            PointValue pv = _valueList.FirstOrDefault(p => p.ParamId == id);
            // A missing value, anchor list or anchor index all yield 0, so a stored 0 cannot be
            // told apart from absence.
            if (pv == null || pv.Anchors == null || pv.Anchors.Count <= nAnchorIndex)
            {
                return 0;
            }
            return pv.Anchors[nAnchorIndex].Value;
        }
        public double GetValue(int id)
        {
            PointValue pv = _valueList.FirstOrDefault(p => p.ParamId == id);
            if (pv == null)
            {
                return 0;
            }
            return pv.Value;
        }
        /// <summary>
        /// Falls back to bezier when this point has no value for the ID.
        /// </summary>
        public GroupPathType GetPathType(int id)
        {
            PointValue pv = _valueList.FirstOrDefault(p => p.ParamId == id);
            if (pv != null)
            {
                return pv.Type;
            }
            return GroupPathType.bezier;
        }
        public void ResetPointName()
        {
            foreach (PointValue pv in ValueList)
            {
                pv.ResetPointName();
            }
        }
        /// <summary>
        /// 状态点支持的属性（大小，朝向，位置等），按参数id排序插入
        /// </summary>
        private void Add(PointValue v)
        {
            // Keeps _valueList sorted by ParamId by placing the new value before the first entry
            // with a larger ID, or at the end. For example, IDs [10, 30] plus 20 finds 30 at index
            // 1 and inserts there, giving [10, 20, 30]. An equal ID lands after the existing one,
            // because Add itself does not check for duplicates.
            PointValue findV = _valueList.FirstOrDefault(p => p.ParamId > v.ParamId);
            if (findV == null)
            {
                _valueList.Add(v);
                return;
            }
            int nindex = _valueList.IndexOf(findV);
            _valueList.Insert(nindex, v);
        }


        public ObservableCollection<PointValue> ValueList { get { return _valueList; } }
        public bool IsUpdated { get { return _updated; } }
        private string _pointName = string.Empty;
        public string PointName
        {
            get { return _pointName; }
            set
            {
                if (_pointName != value)
                {
                    _pointName = value;
                    OnPropertyChanged("PointName");
                }
            }
        }
        /// <summary>
        /// 状态点的时间
        /// </summary>
        public double Time
        {
            get { return _time; }
            set { _time = value; }
        }
    }
    /// <summary>
    /// 用于保存轨迹动画中三种状态点(start,middle,end)的数据。
    /// 配置文件示例（Path 配置为 DropDrown 编辑器时）
    /// <PathPoint Name="1">
    ///   <Value Name="Position" Value="0.892367421" Id="2010001" />
    ///   <Value Name="Position" Value="0.829585195" Id="2010002" />
    /// </PathPoint>
    /// </summary>
    public class PathPointCollection : ObservableCollection<PathPoint>
    {
        /// <summary>
        /// Set through IOP; while it is null, GetRange falls back to the bounds given by SetRange.
        /// </summary>
        private IOperatorProperty _iop = null;
        private double _duration = 0;
        private double _frameLength = 0.04;
        /// <summary>
        /// Both bounds start at -1, which GetRange treats as unset until SetRange supplies
        /// non-negative values with max above min.
        /// </summary>
        private double _min = -1;
        private double _max = -1;

        /// <summary>
        /// 全部设置为：不更新
        /// </summary>
        public void SignUnUpdated()
        {
            foreach (PathPoint pp in this)
            {
                pp.SignUnUpdated();
            }
        }
        /// <summary>
        /// 删除未更新的状态点，已更新的状态点删除其中未更新的参数
        /// </summary>
        public void DeleteUnUpdated()
        {
            // Walks backwards as in PathPoint: unmarked points are removed whole, while marked
            // points only shed their unmarked values.
            int count = this.Count;
            if (count == 0)
            {
                return;
            }
            for (int i = count - 1; i >= 0; --i)
            {
                if (this[i].IsUpdated)
                {
                    this[i].DeleteUnUpdated();
                }
                else
                {
                    RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// 对所有的状态点设置对应参数的值（位置，大小等等）
        /// </summary>
        public void FillPoint(IOperatorProperty iop)
        {
            // IDs are gathered once from all points before filling, so every point ends up with
            // the same ID set, and values added during the fill cannot change that list.
            List<int> ids = GetIDs();
            foreach (PathPoint pp in this)
            {
                pp.FillPoint(iop, ids);
            }
        }
        //对Path PointList的状态点赋名字,例如A,B,C
        public void ResetPointName()
        {
            // Names follow collection order, which SetPoint keeps sorted by time, so the earliest
            // point gets 'A', the next 'B', and so on; each letter is placed into a translated
            // format string.
            char name = (char)'A';
            string strFmt = Braveren.AppFramework.WPF.StringTranslator.GetString("PathEditor.PresetPointNameFormat");
            for (int i = 0; i < this.Count; ++i)
            {
                this[i].PointName = string.Format(strFmt, name);
                this[i].ResetPointName();
                ++name;
            }
        }
        /// <summary>
        /// 设置状态点
        /// </summary>
        /// <param name="time">动作发生时间</param>
        public void SetPoint(double time, PointValue pv)
        {
            foreach (PathPoint pp in this)
            {
                // Times within 0.0001 of each other count as the same point; an existing 0.5 and a
                // new 0.50005 merge, while 0.5002 makes a new point.
                if (Math.Abs(pp.Time - time) < 0.0001)
                {
                    pp.SetPoint(pv, time);
                    return;
                }
            }
            PathPoint newPP = new PathPoint();
            newPP.SetPoint(pv, time);

            //查找当前状态点的下一个状态点
            PathPoint findPP = this.FirstOrDefault(p => p.Time > time);
            if (findPP == null)
            {
                Add(newPP);
                return;
            }
            int nindex = IndexOf(findPP);
            Insert(nindex, newPP);
        }
        /// <summary>
        /// 检测是否有状态点包含特定id的参数
        /// </summary>
        public bool ContainsID(int id)
        {
            foreach (PathPoint pp in this)
            {
                if (pp.ContainsID(id))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 获取Pathpointlist当前已有的全部状态点的参数列表
        /// </summary>
        public List<int> GetIDs()
        {
            // Union removes duplicates and keeps first-seen order, so points with IDs [1, 2] and
            // [2, 3] give [1, 2, 3]; the chain is lazy and is only evaluated by ToList.
            IEnumerable<int> ss = new List<int>();
            foreach (PathPoint pp in this)
            {
                ss = ss.Union(pp.GetParameterIDs());
            }
            return ss.ToList();
        }
        public double GetValue(int nIndex, int id)
        {
            // ID -1 returns the point's time instead of a parameter value; an index past the end
            // gives 0 in either case.
            if (id == -1)
            {
                if (this.Count > nIndex)
                {
                    return this[nIndex].Time;
                }
                return 0;
            }
            if (this.Count > nIndex)
            {
                return this[nIndex].GetValue(id);
            }
            return 0;
        }
        /// <summary>
        /// 返回给定状态点索引的Anchor Point的值，不存在时返回0
        /// </summary>
        public double GetAnchorValue(int nIndex, int nAnchorIndex, int id)
        {
            if (this.Count > nIndex)
            {
                return this[nIndex].GetAnchorValue(nAnchorIndex, id);
            }
            return 0;
        }
        public GroupPathType GetPathType(int nIndex, int id)
        {
            // The time axis (ID -1) is always reported as bezier.
            if (id == -1)
            {
                return GroupPathType.bezier;
            }
            if (this.Count > nIndex)
            {
                return this[nIndex].GetPathType(id);
            }
            return GroupPathType.bezier;
        }
        public void SetRange(double minV, double maxV)
        {
            _min = minV; 
            _max = maxV;
        }
        public bool GetRange(int id, out double minValue, out double maxValue)
        {
            minValue = maxValue = 0;
            // ID -1 is the time axis, which ranges from 0 to Duration.
            if (id == -1)
            {
                minValue = 0;
                maxValue = Duration;
                return true;
            }

            // Without an operator, the SetRange bounds are used only if both are non-negative and
            // max exceeds min; with the initial -1 and -1, the method returns false and both
            // outputs stay 0.
            if (_iop == null)
            {
                if (_min >= 0 && _max >= 0 && _max > _min)
                {
                    minValue = _min;
                    maxValue = _max;
                    return true;
                }
                return false;
            }
            double defaultMinValue = 0;
            double defaultMaxValue = 0;
            // With an operator, the operator's numeric info decides both the bounds and the
            // result, and its default bounds are discarded.
            return _iop.GetNumericParameterInfo(id, out minValue, out maxValue, out defaultMinValue, out defaultMaxValue);
        }

        public IOperatorProperty IOP
        {
            get { return _iop; }
            set { _iop = value; }
        }
        public double Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }
        public double FrameLength
        {
            get { return _frameLength; }
            set { _frameLength = value; }
        }
    }
}
