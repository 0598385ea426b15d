using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// ResetInlay replaces the element shown in the native video area.
    /// </summary>
    public interface IBasePlayerView : IView, INotifyPropertyChanged
    {
        IView OverlayControlView { set; }
        void ResetInlay(UIElement element);
        /// <summary>
        /// The named element of the player's UI, or null.
        /// </summary>
        FrameworkElement GetElementByName(string name);
    }
}
