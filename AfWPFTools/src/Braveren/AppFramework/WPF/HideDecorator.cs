using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A decorator that hides its child.
    /// </summary>
    public class HideDecorator : Decorator
    {

    }
}
