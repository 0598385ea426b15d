namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The asset inspector below the library in the levels other than Expert: the inspector
    /// control at its default level of detail.
    /// </summary>
    public class AssetInspectorHorizontalViewControl : AssetInspectorViewControl
    {
        public override string ViewName
        {
            get { return "AssetInspectorHorizontal"; }
        }
    }
}
