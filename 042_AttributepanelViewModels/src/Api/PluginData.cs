using Title3DAdapter;

namespace Api
{
    /// <summary>
    /// A plug-in object, the path of its data and the keyframe time it is edited at.
    /// </summary>
    public struct PluginData
    {
        public Title3DPlugin title3DPlugin;
        public string dataPath;
        public double keyframe;
    }
}
