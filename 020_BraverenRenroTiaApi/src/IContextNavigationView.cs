/*
 * View contract with a nullable navigator height that can be read and set.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    public interface IContextNavigationView : IView, INotifyPropertyChanged
    {
        double? NavigatorHeight
        {
            get;
            set;
        }
    }
}
