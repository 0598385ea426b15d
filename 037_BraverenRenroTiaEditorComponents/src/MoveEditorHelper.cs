/*
 * Registers a Boolean attached property that any UIElement can carry, defaulting to false. The
 * static get and set accessors read and write it through the element's dependency property store.
 */
using System;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Function for managing several states that are usefull for managing the MovieEditor macro system.
    /// </summary>
    public static class MoveEditorHelper
    {

        public static void SetIsElementIgnoredDueTabActivation(UIElement element, Boolean value)
        {
            element.SetValue(IsElementIgnoredDueTabActivationProperty, value);
        }

        public static Boolean GetIsElementIgnoredDueTabActivation(UIElement element)
        {
            return (Boolean)element.GetValue(IsElementIgnoredDueTabActivationProperty);
        }

        /// <summary>
        /// The metadata has no change callback, so setting the value only stores it, and any effect
        /// comes from code that reads it.
        /// </summary>
        public static readonly DependencyProperty IsElementIgnoredDueTabActivationProperty =
            DependencyProperty.RegisterAttached("IsElementIgnoredDueTabActivation", typeof(Boolean), typeof(MoveEditorHelper), new UIPropertyMetadata(false));
    }
}
