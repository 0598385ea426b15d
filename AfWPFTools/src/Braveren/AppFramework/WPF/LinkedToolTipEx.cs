/*
 * Attached string properties that together make up an element's tool tip text. All six share one
 * change callback that rebuilds the whole text from their current values, so setting them in any
 * order gives the same result.
 */
using System.Text;
using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A tool tip with a caption, a text and links to a media clip and to more information,
    /// attached to an element.
    /// </summary>
    public static class LinkedToolTipEx
    {
        public static readonly DependencyProperty CaptionProperty = Register("Caption");
        public static readonly DependencyProperty ContentProperty = Register("Content");
        public static readonly DependencyProperty MediaCaptionProperty = Register("MediaCaption");
        public static readonly DependencyProperty MediaLinkProperty = Register("MediaLink");
        public static readonly DependencyProperty MoreInfoCaptionProperty = Register("MoreInfoCaption");
        public static readonly DependencyProperty MoreInfoLinkProperty = Register("MoreInfoLink");

        /// <summary>
        /// Shows the links themselves in the tool tips.
        /// </summary>
        public static bool IsDebug { get; set; }

        private static DependencyProperty Register(string name)
        {
            // Every property defaults to null and calls OnChanged on each change.
            return DependencyProperty.RegisterAttached(name, typeof(string), typeof(LinkedToolTipEx), new PropertyMetadata(null, OnChanged));
        }

        /// <summary>
        /// Setting any one of these properties rebuilds the tool tip.
        /// </summary>
        public static void SetCaption(DependencyObject element, string value)
        {
            element.SetValue(CaptionProperty, value);
        }

        public static void SetContent(DependencyObject element, string value)
        {
            element.SetValue(ContentProperty, value);
        }

        public static void SetMediaCaption(DependencyObject element, string value)
        {
            element.SetValue(MediaCaptionProperty, value);
        }

        public static void SetMediaLink(DependencyObject element, string value)
        {
            element.SetValue(MediaLinkProperty, value);
        }

        public static void SetMoreInfoCaption(DependencyObject element, string value)
        {
            element.SetValue(MoreInfoCaptionProperty, value);
        }

        public static void SetMoreInfoLink(DependencyObject element, string value)
        {
            element.SetValue(MoreInfoLinkProperty, value);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a FrameworkElement has a ToolTip. On other objects the values are only stored.
            FrameworkElement element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }
            // Lines follow a fixed order: caption, content, media caption, more-info caption,
            // then, with IsDebug, the two links. Null or empty values are skipped. A caption of
            // Gain and a media caption of Video, with nothing else set, give Gain, a newline, then
            // Video.
            StringBuilder text = new StringBuilder();
            Append(text, (string)d.GetValue(CaptionProperty));
            Append(text, (string)d.GetValue(ContentProperty));
            Append(text, (string)d.GetValue(MediaCaptionProperty));
            Append(text, (string)d.GetValue(MoreInfoCaptionProperty));
            // IsDebug is read only here, so changing it affects only tool tips rebuilt afterwards.
            if (IsDebug)
            {
                Append(text, (string)d.GetValue(MediaLinkProperty));
                Append(text, (string)d.GetValue(MoreInfoLinkProperty));
            }
            // When there is no text at all, the tool tip is removed rather than shown empty.
            element.ToolTip = text.Length > 0 ? text.ToString() : null;
        }

        private static void Append(StringBuilder text, string line)
        {
            if (!string.IsNullOrEmpty(line))
            {
                // A newline goes only between lines, never before the first one.
                if (text.Length > 0)
                {
                    text.Append('\n');
                }
                text.Append(line);
            }
        }
    }
}
