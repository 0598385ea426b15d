/*
 * Gives the splash window a view model that holds only the application controller.
 */
using Cyrofen.MyDVDApp.Interfaces;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class SplashWindowViewModel : ViewModelBase
    {
        public SplashWindowViewModel(IApplicationController appController) : base(appController)
        { }
    }
}
