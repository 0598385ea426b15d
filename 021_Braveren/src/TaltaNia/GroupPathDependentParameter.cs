/*
 * Pairs an ID and a GroupPathType with a list of preset keyframes; PresetKeyframes stays null
 * until a caller assigns a list.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public class GroupPathDependentParameter
    {
        public int ID
        {
            get; set;
        }

        public GroupPathType Type
        {
            get; set;
        }

        public List<GroupPathPresetKeyframe> PresetKeyframes
        {
            get; set;
        }
    }
}
