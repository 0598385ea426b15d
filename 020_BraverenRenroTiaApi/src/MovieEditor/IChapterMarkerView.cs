/*
 * Chapter marker view. The owner hands it, write-only, the overlay control used for drops.
 */
namespace Braveren.RenroTia.Api.MovieEditor
{
    using System.ComponentModel;
    using System.Windows;
    using Braveren.AppFramework.WPF;


    public interface IChapterMarkerView : IView, INotifyPropertyChanged
    {
        FrameworkElement OverlayDropControl { set; }
    }
}
