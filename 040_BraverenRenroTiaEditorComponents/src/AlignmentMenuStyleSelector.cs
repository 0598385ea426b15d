/*
 * Chooses a style for each menu entry by its exact runtime type, taking it from application-wide
 * resources by key. MenuItem, Separator and Border each get their own style, and any other type
 * falls back to the base selector.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class AlignmentMenuStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, System.Windows.DependencyObject container)
        {
            Type type = item.GetType();
            // The comparison is on the exact type, not "is", so a subclass of MenuItem, Separator
            // or Border falls through to the base selector.
            if (type == typeof(MenuItem))
            {
                return (Style)Application.Current.Resources["Skin02_MenuItemPath_Style"];
            }
            else if ( type == typeof(Separator))
            {
                return (Style)Application.Current.Resources["Skin02_Separator_Style"];
            }
            else if ( type == typeof(Border))
            {
                return (Style)Application.Current.Resources["Titler3x3MenuItem"];
            }
            return base.SelectStyle(item, container);
        }
    }
}
