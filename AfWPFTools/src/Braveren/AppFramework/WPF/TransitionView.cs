using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows one view at a time; setting VisibleView replaces the shown one.
    /// </summary>
    public class TransitionView : ContentControl
    {
        public UIElement VisibleView
        {
            get { return Content as UIElement; }
            set { Content = value; }
        }
    }
}
