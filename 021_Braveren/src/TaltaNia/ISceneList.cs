/*
 * A snapshot of scene boundaries, whether hidden scenes are enabled, and a linear in and out
 * range.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{

    /// <summary>
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface ISceneList : IObjectSnapshot, IQueryInterface
    {
        /// <summary>
        /// Returns a bool and hands back inTime and outTime as out values.
        /// </summary>
        bool GetLinearRange(out MTime inTime, out MTime outTime);
        IList<SceneBoundary> Scenes { get; }
        bool HiddenScenesEnabled { get; }
    }
}
