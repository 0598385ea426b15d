/*
 * Describes one chapter marker as a bindable item. It carries the marker's identity and start
 * time, its display texts, and its selection state, with a brush for each state. It also offers a
 * command that deletes the selected chapters. Through INotifyPropertyChanged, bound views follow
 * edits.
 */
namespace Braveren.RenroTia.Api.MovieEditor
{
    using System.ComponentModel;
    using System.Windows.Input;
    using System.Windows.Media;
    using Braveren.TaltaNia;

    public interface IChapterMarkerItem : INotifyPropertyChanged
    {
        ICommand DeleteSelectedChaptersCommand { get; }
        bool IsUpdated { get; set; }
        uint Index { get; set; }
        string ChapterName { get; set; }
        uint UID { get; set; }
        MTime StartTime { get; set; }
        bool IsSelected { get; set; }
        SolidColorBrush Color { get; set; }
        SolidColorBrush SelectedColor { get; set; }
        string ToolTip { get; set; }
        string Label { get; set; }
        string Description { get; set; }
        bool IsCustomizeChapterName { get; set; }
    }
}
