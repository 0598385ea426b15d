// Stand-in for the 3D titler adapter: a plug-in's settings at one time, read by name.
using System.Collections.Generic;

namespace Title3DAdapter
{
    public class UIDataDescription
    {
        readonly Dictionary<string, string> _data;

        public UIDataDescription(Dictionary<string, string> data)
        {
            _data = new Dictionary<string, string>(data);
        }

        /// <summary>
        /// Null for a setting the plug-in does not hold.
        /// </summary>
        public string GetUIDataDescription(string name)
        {
            string value;
            return _data.TryGetValue(name, out value) ? value : null;
        }
    }
}
