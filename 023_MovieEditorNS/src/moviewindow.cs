/*
 * Declares shared editor types: a preview extender exposing two tab sources, the string names of
 * three navigation modes, and the four ways a subproject can be saved.
 */
namespace MovieEditorNS {

    public interface IPreviewEditorExtender
    {
        System.Collections.Generic.List<TabItemDataView> MainTabControlSource { get; }

        System.Collections.Generic.List<TabItemDataView> SecondTabControlSource { get; }
    }

    static class NavigationModes
    {
        public const string None = "None";
        public const string Navigator = "Navigator";
        public const string Storyline = "Storyline";
    }

    public enum SubProjectSaveType
    {
        Save,
        SaveAs,
        SaveAsNewTitle,
        SaveAsNewShortcut
    }

}
