using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The help topic and caption attached to elements, and F1 help: the topic of the nearest
    /// element that has one is shown.
    /// </summary>
    public static class Help
    {
        public static readonly DependencyProperty TopicProperty = DependencyProperty.RegisterAttached(
            "Topic", typeof(string), typeof(Help), new PropertyMetadata(null));

        public static readonly DependencyProperty HelpCaptionProperty = DependencyProperty.RegisterAttached(
            "HelpCaption", typeof(string), typeof(Help), new PropertyMetadata(null));

        public static string GetTopic(DependencyObject element)
        {
            return (string)element.GetValue(TopicProperty);
        }

        public static void SetTopic(DependencyObject element, string value)
        {
            element.SetValue(TopicProperty, value);
        }

        public static string GetHelpCaption(DependencyObject element)
        {
            return (string)element.GetValue(HelpCaptionProperty);
        }

        public static void SetHelpCaption(DependencyObject element, string value)
        {
            element.SetValue(HelpCaptionProperty, value);
        }

        /// <summary>
        /// Whether the help window is shown.
        /// </summary>
        public static bool HelpWindowVisible { get; private set; }

        /// <summary>
        /// The topic the help window shows.
        /// </summary>
        public static string CurrentTopic { get; private set; }

        /// <summary>
        /// Shows the help of the element, or of the nearest element above it with a topic.
        /// </summary>
        public static void ShowF1Help(FrameworkElement element)
        {
            for (DependencyObject current = element; current != null; current = System.Windows.Media.VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current))
            {
                string topic = GetTopic(current);
                if (!string.IsNullOrEmpty(topic))
                {
                    CurrentTopic = topic;
                    HelpWindowVisible = true;
                    return;
                }
                if (!(current is System.Windows.Media.Visual))
                {
                    break;
                }
            }
        }
    }
}
