using Braveren.RenroTia.Api;
namespace MovieEditorNS
{
    /// <summary>
    /// One preview tab of the movie editor's player bar: the mode it shows and whether it is in
    /// the main tab.
    /// </summary>
    public class TabItemDataView
    {
        public TabItemDataView(PlayerBarViewModes tabType, bool isInMainTab)
        {
            TabType = tabType;
            IsInMainTab = isInMainTab;
        }
        public PlayerBarViewModes TabType { get; set; }
        public bool IsInMainTab { get; set; }
    }
}
