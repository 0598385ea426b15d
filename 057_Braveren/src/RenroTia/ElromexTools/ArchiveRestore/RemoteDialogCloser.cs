/*
 * Attached property that lets a binding set a Window's DialogResult, which in WPF closes a window
 * shown with ShowDialog.
 */
using System.Windows;

namespace Braveren.RenroTia.ElromexTools.ArchiveRestore
{
    public static class RemoteDialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(RemoteDialogCloser), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, DialogResultChanged));

        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Window window = d as Window;

            // Only a change away from null is applied, so the window takes its first non-null
            // result and ignores later changes.
            if (window != null && e.OldValue == null)
            {
                window.DialogResult = e.NewValue as bool?;
            }
        }

        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }
    }
}
