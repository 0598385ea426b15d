/*
 * Turns a TextBlock into its label's text prefixed with enough spaces to leave room for the
 * translated note text drawn in the bold header weight. The bound value is the TextBlock itself,
 * its DataContext must be a ValuePropertyNonSerializableLabel, and the converter works in one
 * direction only.
 */
using System; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Data; 
using System.Windows.Media;

using Braveren.AppFramework.WPF;
using Braveren.AppFramework;

namespace Desktop
{
    public class NoteTextConverter : IValueConverter
    {
        /// <summary>
        /// Measures str in the TextBlock's font, swapping in the weight from the
        /// Skin02_AltHeader_FontWeight application resource when isBold is set;
        /// WidthIncludingTrailingWhitespace matters because plain Width reports zero for a single
        /// space.
        /// </summary>
        private double GetTextWidth(string str, TextBlock tb, bool isBold)
        {
            FontWeight fontWeight = isBold ? (FontWeight)Application.Current.FindResource("Skin02_AltHeader_FontWeight") : tb.FontWeight;
            Typeface typeface = new Typeface(tb.FontFamily, tb.FontStyle, fontWeight, tb.FontStretch);
            var formattedText = new System.Windows.Media.FormattedText(str,
                                                                       System.Globalization.CultureInfo.CurrentCulture,
                                                                       FlowDirection.LeftToRight,
                                                                       typeface,
                                                                       tb.FontSize,
                                                                       System.Windows.Media.Brushes.Black);
            return formattedText.WidthIncludingTrailingWhitespace;
        }

        #region IValueConverter Members
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TextBlock tb = value as TextBlock;
            // Returns an empty string rather than throwing when the value or its DataContext is
            // not of the expected type.
            if (tb == null)
                return string.Empty;

            ValuePropertyNonSerializableLabel vp = tb.DataContext as ValuePropertyNonSerializableLabel;
            if (vp == null)
                return string.Empty;

            string noteText = StringTranslator.GetString("Desktop.ProjectSettings.Note");
            double noteWidth = GetTextWidth(noteText, tb, true);
            double spaceWidth = GetTextWidth(" ", tb, false);
            // A zero space width would make the division below meaningless, so the text is
            // returned with no padding.
            if (spaceWidth == 0.0)
                return ((ValueProperty<string>)vp).Value;

            string spaces = string.Empty;
            // Pads two spaces beyond the note's width; for example a note 60 units wide and a
            // space 4 units wide give 15 + 2 = 17 spaces.
            int count = (int)(noteWidth / spaceWidth) + 2;
            for (int i = 0; i < count; i++)
            {
                spaces += " ";
            }
            return spaces + ((ValueProperty<string>)vp).Value;
        }

        /// <summary>
        /// Converting back is not supported; any two-way use throws.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
