/*
 * Holds a list of drive strings and the selected index for binding; neither property raises change
 * notifications, so later changes are not announced.
 */
using System.Collections.ObjectModel;
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models;
using System.Windows;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class DriveSelectionViewModel : ViewModelBase
    {
        public DriveSelectionViewModel(IApplicationController appController)
            : base(appController)
        {
        }
        public ObservableCollection<string> DriveStrings { get; set; }
        public int SelectedDriveIdx { get; set; }
    }
}
