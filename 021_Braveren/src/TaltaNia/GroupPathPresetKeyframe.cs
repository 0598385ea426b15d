/*
 * Mutable preset keyframe with a direction, time, type and value, plus its own list of anchors.
 * Nothing is initialized here, so Anchors is null until assigned and the numbers start at zero.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public class GroupPathPresetKeyframe
    {
        public KeyframeDirection Direction
        {
            get; set;
        }
        
        public double Time
        {
            get; set;
        }

        public GroupPathType Type
        {
            get; set;
        }

        public double Value
        {
            get; set;
        }

        public List<GroupPathPresetAnchor> Anchors
        {
            get; set;
        }
    }
}
