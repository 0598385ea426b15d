/*
 * Declares callbacks for edited mask paths (with a uint type) and follow paths as point lists, and
 * for picking one face by index.
 */
using Braveren.TaltaNia;
using System.Collections.Generic;
using System.Windows;

namespace Braveren.RenroTia.Api
{
    public interface IMotionTrackEditorModel
    {
        void OnMaskObjectPathChanged(List<Point> motionPath, uint type);

        void OnFollowObjectPathChanged(List<Point> motionPath);

        void OnSelectOneFace(int index);
    }
}
