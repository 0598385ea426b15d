// Stand-in for the 3D titler adapter: a plug-in object (such as a custom bevel) whose settings are named strings, kept per keyframe.
using System.Collections.Generic;

namespace Title3DAdapter
{
    public class Title3DPlugin
    {
        readonly SortedDictionary<double, Dictionary<string, string>> _keyframes = new SortedDictionary<double, Dictionary<string, string>>();

        /// <summary>
        /// A keyframe made at a new time starts as a copy of the settings in force there.
        /// </summary>
        public void SetPluginDataByUIDescription(string name, string value, double keyframe)
        {
            Dictionary<string, string> data;
            if (!_keyframes.TryGetValue(keyframe, out data))
            {
                data = new Dictionary<string, string>(GetData(keyframe));
                _keyframes[keyframe] = data;
            }
            data[name] = value;
        }

        public UIDataDescription GetUIDataDescription(double keyframe)
        {
            return new UIDataDescription(GetData(keyframe));
        }

        /// <summary>
        /// The settings of the last keyframe at or before the time; before the first keyframe, the first one's.
        /// </summary>
        Dictionary<string, string> GetData(double time)
        {
            Dictionary<string, string> data = null;
            foreach (KeyValuePair<double, Dictionary<string, string>> keyframe in _keyframes)
            {
                if (data != null && keyframe.Key > time)
                {
                    break;
                }
                data = keyframe.Value;
            }
            return data ?? new Dictionary<string, string>();
        }
    }
}
