namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// A clip control that a GenericPanel creates through IClipControlRegister, places on a track
    /// and reuses (IsUsed), and asks to render clips it does not show as controls.
    /// </summary>
    public interface ITimelineClipControl : IBasicControlInfo, IBasicClipRenderInfo
    {
    }
}
