using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Keeps the elements a panel no longer shows, so the panel can use them again instead of
    /// making new ones.
    /// </summary>
    public interface IFrameworkElementPool
    {
        void AddElement(FrameworkElement elem);

        /// <summary>An element to use again, taken out of the pool; null when it is empty.</summary>
        FrameworkElement NextElement { get; }

        void Clear();
    }
}
