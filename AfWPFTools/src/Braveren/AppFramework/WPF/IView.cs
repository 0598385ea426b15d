using System.ComponentModel;
using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A view of the model/view framework: shows one model through its UIElement.
    /// </summary>
    public interface IView : INotifyPropertyChanged
    {
        IModel Model { get; set; }

        FrameworkElement UIElement { get; }

        string ViewName { get; }

        MvViewHint MvViewHint { get; }

        void Initialize(MVCInfo info);

        bool Configure(MvViewHint hint);

        void AddNestedView(IView view);

        void DeleteChildViews();

        FrameworkElement FindElementByName(string name, bool recursive);

        void Shutdown();
    }
}
