using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;

using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Row of the DVD chapter list; UID identifies the chapter and LinkUID the item it links to.
    /// </summary>
    public interface IChapterListItem : INotifyPropertyChanged
    {
        ICommand DeleteSelectedChaptersCommand { get; }
        ICommand DeleteSelectedPGCsCommand { get; }
        bool IsUpdated { get; set; }
        uint Index { get; set; }                            //Index is shown in chapter list
        string Label { get; set; }                         //Title is Chapter name
        uint UID { get; set; }
        uint LinkUID { get; set; }
        MTime StartTime { get; set; }
        bool IsSelected { get; set; }
        bool IsInSelectedSceneSequence { get; set; }         //Use to highlight Chapter list items for the Scene Sequence represented by the
                                                            //ScenesView Tab.
        SolidColorBrush Color { get; set; }
        SolidColorBrush SelectedColor { get; set; }
        string Name { get; set; }
        string ToolTip { get; set; }
        bool MultipleItems { get; set; }
        ChapterListItemType ItemType { get; set; }
    }
}
