/*
 * View contract that takes an overlay drop control element, set only.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows;

namespace Braveren.RenroTia.Api
{
    public interface IDVDChapterListView : IView, INotifyPropertyChanged
    {
        FrameworkElement OverlayDropControl { set; }
    }
}
