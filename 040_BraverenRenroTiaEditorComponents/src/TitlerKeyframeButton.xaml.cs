/*
 * A Button with two bool dependency properties, IsSelected and IsDefaultValue, which styles,
 * templates or bindings can read or set. Both are registered without metadata, so each starts as
 * false.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class TitlerKeyframeButton : Button
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(TitlerKeyframeButton));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsDefaultValueProperty = DependencyProperty.Register("IsDefaultValue", typeof(bool), typeof(TitlerKeyframeButton));
        public bool IsDefaultValue
        {
            get { return (bool)GetValue(IsDefaultValueProperty); }
            set { SetValue(IsDefaultValueProperty, value); }
        }
    }
}
