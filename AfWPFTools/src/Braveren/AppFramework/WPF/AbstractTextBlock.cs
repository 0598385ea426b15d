/*
 * Registers the attached Editor property. Whenever its value changes on an element, the previous
 * AttachedEditor is detached and the new one is attached, so the element it leaves no longer keeps
 * an edit box open.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Gives a TextBlock an in-place editor: AbstractTextBlock.Editor set to an AttachedEditor
    /// lets that editor edit the text block's text.
    /// </summary>
    public static class AbstractTextBlock
    {
        public static readonly DependencyProperty EditorProperty = DependencyProperty.RegisterAttached(
            "Editor", typeof(AttachedEditor), typeof(AbstractTextBlock), new PropertyMetadata(null, OnEditorChanged));

        public static AttachedEditor GetEditor(DependencyObject element)
        {
            return (AttachedEditor)element.GetValue(EditorProperty);
        }

        public static void SetEditor(DependencyObject element, AttachedEditor value)
        {
            element.SetValue(EditorProperty, value);
        }

        private static void OnEditorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AttachedEditor old = e.OldValue as AttachedEditor;
            if (old != null)
            {
                // Detaching closes any open edit before the new editor takes over.
                old.Detach();
            }
            AttachedEditor editor = e.NewValue as AttachedEditor;
            if (editor != null)
            {
                // On an element that is not a TextBlock, the editor gets null and never opens an
                // edit box.
                editor.Attach(d as TextBlock);
            }
        }
    }
}
