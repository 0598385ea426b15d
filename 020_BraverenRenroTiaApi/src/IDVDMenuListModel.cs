/*
 * Model contract for the DVD menu list: an observable collection of menu items and selection by
 * index list with a selection type. Menus are added from database objects either by appending or
 * by inserting at an index. There is also a delete command and an activation event. Chapter list
 * and timeline models are passed in through set-only properties.
 */
using Braveren.AppFramework.WPF;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Input;

using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IDVDMenuListModel : IModel, INotifyPropertyChanged, IBaseDVDEditorComponentsModel, IBaseDVDEditorModel
    {
        int GetSelectedMenuIndex();
        SolidColorBrush SelectedMenuColor { get; }
        event MenuListActivatedDelegate MenuListActivated;
        bool IsMenuListEmpty { get; }
        void AppendMenuToList(IList<IDbObject> dbObjects);
        void AddMenuCommand(IList<IDbObject> DbObjects, int InsertIndex);
        ICommand DeleteMenuCommand { get; }
        ObservableCollection<IMenuListItem> MenuList { get; }
        void SelectMenusCommand(IList<int> SelectedIndexes, SelectionType SelectionType);
        IDVDChapterListModel ChapterListModel { set; }
        IDVDTimelineModel TimelineModel { set; }
    }
}
