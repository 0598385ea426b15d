using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Check box of a group tree entry; SelectionGroup is the library model whose selection the
    /// entry belongs to.
    /// </summary>
    public class GroupCheckBox : CheckBox
    {
        public static readonly DependencyProperty SelectionGroupProperty =
            DependencyProperty.Register("SelectionGroup", typeof(object), typeof(GroupCheckBox), new PropertyMetadata(null));

        public object SelectionGroup
        {
            get { return GetValue(SelectionGroupProperty); }
            set { SetValue(SelectionGroupProperty, value); }
        }
    }
}
