/*
 * Model contract for the DVD chapter list. It takes set-only timeline and player models and
 * reports chapter and return state under the playhead. It also exposes chapter and return
 * commands, a chapter count, a nullable target menu index and a menu view request event.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.Api
{
    public interface IDVDChapterListModel : IModel, INotifyPropertyChanged, IBaseDVDEditorComponentsModel, IBaseDVDEditorModel
    {
        IDVDTimelineModel TimelineModel { set; }
        IBasePlayerModel TimelinePlayerModel { set; }
        bool IsChapterUnderPlayhead { get; }
        bool IsReturnChapterUnderPlayhead { get; }
        ICommand AddChapterCommand { get; }
        ICommand DeleteChapterCommand { get; }
        ICommand CreateReturnCommand { get; }
        ICommand DeleteReturnCommand { get; }
        event RequestMenuViewDelegate RequestMenuView;
        int ChapterCount { get; }
        uint? TargetMenuIndexOfSelectedReturn { get; }
    }
}
