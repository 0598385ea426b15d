/*
 * Look entry with an ID, name, visibility and expansion flags, and its titler keyframe parameter
 * values.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public interface ILookDetail
    {
        int ID { get; }
        string Name { get; }
        bool IsVisible { get; }
        bool IsExpanded { get; }
        IList<TitlerKeyframeParamter> ParameterValues { get; }
    }
}
