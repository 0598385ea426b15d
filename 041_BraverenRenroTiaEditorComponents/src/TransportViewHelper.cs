using System.Windows;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Attached flag of the transport views: HasInjectedElement marks an element that holds an
    /// element injected into the transport controls (TransportView_Controls_CustomPanel looks
    /// for the nearest such parent).
    /// </summary>
    public static class TransportViewHelper
    {
        public static readonly DependencyProperty HasInjectedElementProperty =
            DependencyProperty.RegisterAttached("HasInjectedElement", typeof(bool), typeof(TransportViewHelper), new PropertyMetadata(false));

        public static bool GetHasInjectedElement(DependencyObject element)
        {
            return (bool)element.GetValue(HasInjectedElementProperty);
        }
    }
}
