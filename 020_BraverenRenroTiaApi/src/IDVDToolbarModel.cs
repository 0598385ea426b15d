/*
 * Toolbar model for DVD button editing: set-only timeline and player models and the selected
 * button's name. It has commands to move between buttons, create, remove or insert a link, set a
 * thumbnail and set the button name.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows.Input;

using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IDVDToolbarModel : IModel, INotifyPropertyChanged, IBaseDVDEditorComponentsModel, IBaseDVDEditorModel
    {
        IDVDTimelineModel TimelineModel { set; }
        IBasePlayerModel TimelinePlayerModel { set; }
        string SelectedButtonName { get; }

        ICommand SelectNextButton { get; }
        ICommand SelectPreviousButton { get; }

        ICommand CreateLinkForSelectedButton { get; }
        ICommand RemoveLinkForSelectedButton { get; }
        ICommand InsertLinkForSelectedButton { get; }

        ICommand SetThumbnailForSelectedButton { get; }

        ICommand SetButtonNameCommand { get; }
    }
}
