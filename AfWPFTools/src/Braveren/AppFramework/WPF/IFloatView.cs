using System.ComponentModel;
using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A view that can be undocked into a window of its own; it tells before IsFloat changes.
    /// </summary>
    public interface IFloatView : INotifyPropertyChanging
    {
        bool IsFloat { get; set; }

        string FloatTitle { get; set; }

        Window FloatWindowOwner { get; set; }
    }
}
