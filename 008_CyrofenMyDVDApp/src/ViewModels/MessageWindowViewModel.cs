/*
 * View model for the message window, passing the application controller to ViewModelBase.
 */
using Cyrofen.MyDVDApp.Interfaces;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class MessageWindowViewModel : ViewModelBase
    {
        public MessageWindowViewModel(IApplicationController appController)
            : base(appController)
        { 
        }
    }
}
