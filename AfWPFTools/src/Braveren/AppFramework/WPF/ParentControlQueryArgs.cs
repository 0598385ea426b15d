using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A control's question to its parents for a place to show a part of itself; the parent that
    /// answers sets Host.
    /// </summary>
    public class ParentControlQueryArgs : RoutedEventArgs
    {
        public ParentControlQueryArgs(ParentControlQueryAction action, string caption)
            : base(ParentControlQuery.QueryParentControlEvent)
        {
            Action = action;
            Caption = caption;
        }

        public ParentControlQueryAction Action { get; private set; }

        public string Caption { get; private set; }

        public ContentControl Host { get; set; }
    }
}
