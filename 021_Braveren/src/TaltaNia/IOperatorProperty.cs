/*
 * A view of an operator's parameters and timing. Callers look up parameters by integer ID, query
 * numeric ranges, sample interpolated values over time and compare two operator states, optionally
 * ignoring some parameter IDs. Only ID and Duration have setters here; every other property is
 * read-only through this interface. Numeric queries return a bool and deliver their values through
 * out parameters or caller-supplied arrays, so check the bool before using those values.
 */
using System.Collections.Generic;
using System.Xml;


namespace Braveren.TaltaNia
{
    public interface IOperatorProperty
    {
        OperatorId ID { get; set; }
        IList<IParameter> Parameters { get; }
        XmlDocument XML { get; }
        bool IsActive { get; }
        bool IsStatic { get; }
        bool GeneratesAlpha { get; }

        IParameter GetParameter(int ParamID);
        bool GetNumericParameterInfo(int ParamID, out double dmin, out double dmax, out double ddefault, out double dgranularity);
        double[] GetNumericValuePositions(int ParamID, Keyframe Start, double value);
        bool InterpolatePositions(int ParamIDX, int ParamIDY, MTime start, MTime step, int samples, double[] PosX, double[] PosY);
        bool Equals(IOperatorProperty other);
        bool Equals(IOperatorProperty other, int[] IgnoreIDs);

        MTime Duration { get; set; }
        bool Writable { get; }

        bool ApplyPreset(IOperatorPreset iEP);
        T InterpolatePositions<T>(int pID, MTime pos, T defaultV);
        T InterpolatePositions<T>(int pID, MTime pos, T defaultV, T noparameterV);
        /// <summary>
        /// 底层不仅有锁定时间，还有一个Curtime
        /// 注意这两个值是与实时播放相关的，为了让材质类特效，根据当前播放时间来改变预览图
        /// 而应用于所有特效
        /// </summary>
        MTime LockTime { get; }

        MTime CurTime { get; }
    }
}
