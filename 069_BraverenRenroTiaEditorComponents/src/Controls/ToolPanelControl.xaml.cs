/*
 * A lookless control with a single Content property. The ContentProperty attribute lets a child
 * written inside it in XAML become that content, and its look comes from its control template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
    [ContentProperty("Content")]
    public class ToolPanelControl : Control
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content",
                                        typeof(object),
                                        typeof(ToolPanelControl),
                                        new UIPropertyMetadata(null));

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
    }
}
