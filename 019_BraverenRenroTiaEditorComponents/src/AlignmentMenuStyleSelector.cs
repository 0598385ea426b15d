using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// By attaching this style selector to a menu control in a DataTemplate
    /// Then different styles are specified by simply declaring items with the correct parameter types.
    /// Like List<MenuItem>(), List<Seaparator>(), or List<Border>()
    /// Since MenuItems can only be items in menus, (or objects with HeaderedItemControl) this module won't
    /// support MenuItems that are NOT HeaderedItemControl
    /// </summary>
    public class AlignmentMenuStyleSelector:StyleSelector
    {
        /// <summary>
        /// Matches the exact runtime type, so subclasses of MenuItem, Separator or Border fall
        /// through to the base style.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Throws if item is null.
            Type t=item.GetType();

            if (t == typeof(MenuItem))
            {
                // Style keys are looked up in the application resources; a missing key yields null
                // and the default style is used.
                return (Style)Application.Current.Resources["Skin02_MenuItemPath_Style"];
            }
            else if (t == typeof(Separator))
            {
                return (Style)Application.Current.Resources["Skin02_Separator_Style"];
            }
            else if (t == typeof(Border))
            {
                return (Style)Application.Current.Resources["Titler3x3MenuItem"];
            }
            else
            {
                // Any other item type gets whatever the base selector returns.
                return base.SelectStyle(item, container);
            }
        }
    }
}
