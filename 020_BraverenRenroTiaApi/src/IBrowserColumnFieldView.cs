/*
 * View contract for one column field, refreshed from a browser item model via UpdateContent.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.Api
{
    public interface IBrowserColumnFieldView : IView, INotifyPropertyChanged
    {
        void UpdateContent(IBrowserItemModel itemModel);
    }
}
