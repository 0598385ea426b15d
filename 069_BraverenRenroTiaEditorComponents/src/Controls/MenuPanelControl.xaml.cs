/*
 * A lookless control that carries a title string and one arbitrary content object. Both are plain
 * dependency properties with null defaults and no callbacks, and its look comes entirely from the
 * control template that styles it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
    /// <summary>
    /// Lets a child element written inside the control in XAML be assigned to Content without
    /// property-element syntax.
    /// </summary>
    [ContentProperty("Content")]
    public class MenuPanelControl : Control
    {
        public static readonly DependencyProperty HeaderProperty = 
            DependencyProperty.Register("Header", 
                                        typeof(string), 
                                        typeof(MenuPanelControl), 
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content",
                                        typeof(object),
                                        typeof(MenuPanelControl),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Marks Header as title text for localization tooling.
        /// </summary>
        [Localizability(LocalizationCategory.Title)]
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
    }
}
