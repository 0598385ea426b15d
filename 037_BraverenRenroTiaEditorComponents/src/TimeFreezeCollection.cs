using System.Collections.Generic;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The freeze frames of a clip, each a point with X = start and Y = duration (seconds).
    /// </summary>
    public class TimeFreezeCollection : List<Point>
    {
        public TimeFreezeCollection(IEnumerable<Point> freezes)
            : base(freezes)
        {
        }
    }
}
