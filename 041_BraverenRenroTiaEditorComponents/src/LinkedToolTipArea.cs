using System.Windows;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Attached settings of an area whose tooltip is linked to the help texts: whether its tooltip
    /// may also be shown while the area is part of the exporter.
    /// </summary>
    public static class LinkedToolTipArea
    {
        public static readonly DependencyProperty IsShowableInExporterProperty =
            DependencyProperty.RegisterAttached("IsShowableInExporter", typeof(bool), typeof(LinkedToolTipArea), new PropertyMetadata(false));

        public static bool GetIsShowableInExporter(DependencyObject element)
        {
            return (bool)element.GetValue(IsShowableInExporterProperty);
        }

        public static void SetIsShowableInExporter(DependencyObject element, bool value)
        {
            element.SetValue(IsShowableInExporterProperty, value);
        }
    }
}
