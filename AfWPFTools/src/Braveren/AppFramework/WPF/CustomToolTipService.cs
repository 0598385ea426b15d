using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A tool tip of a caption and a content text, attached to an element.
    /// </summary>
    public static class CustomToolTipService
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.RegisterAttached(
            "Caption", typeof(string), typeof(CustomToolTipService), new PropertyMetadata(null, OnChanged));

        public static readonly DependencyProperty ContentProperty = DependencyProperty.RegisterAttached(
            "Content", typeof(object), typeof(CustomToolTipService), new PropertyMetadata(null, OnChanged));

        public static string GetCaption(DependencyObject element)
        {
            return (string)element.GetValue(CaptionProperty);
        }

        public static void SetCaption(DependencyObject element, string value)
        {
            element.SetValue(CaptionProperty, value);
        }

        public static object GetContent(DependencyObject element)
        {
            return element.GetValue(ContentProperty);
        }

        public static void SetContent(DependencyObject element, object value)
        {
            element.SetValue(ContentProperty, value);
        }

        /// <summary>The text the element's tool tip shows (see OnChanged), or null.</summary>
        internal static object Shown(DependencyObject d)
        {
            string caption = GetCaption(d);
            object content = GetContent(d);
            bool noContent = content == null || content as string == string.Empty;
            return string.IsNullOrEmpty(caption) ? (noContent ? null : content)
                : (noContent ? (object)caption : caption + "\n" + content);
        }

        /// <summary>
        /// The tool tip shows the caption over the content; without both, only the one given,
        /// and none without either.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }
            object shown = Shown(d);
            if (shown == null)
            {
                element.ToolTip = null;
                return;
            }
            CustomToolTip toolTip = element.ToolTip as CustomToolTip ?? new CustomToolTip();
            toolTip.Content = shown;
            element.ToolTip = toolTip;
        }
    }
}
