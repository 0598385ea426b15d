/*
 * Turns a list of playback display modes into a list of localized labels for a WPF binding,
 * looking each label up through StringTranslator by a fixed resource key; the conversion runs in
 * one direction only.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

#endregion using directives

namespace Braveren.RenroTia.EditorComponents.Util
{
    [ValueConversion(typeof(string), typeof(string))]
    public class PlaybackStereoToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A new list is returned on every call, so null or any value that is not an IList of
            // PlaybackDisplayMode yields an empty list rather than null.
            IList<string> stringList = new List<string>();

            if (value is IList<PlaybackDisplayMode>)
            {
                IList<PlaybackDisplayMode> playbackModes = value as IList<PlaybackDisplayMode>;

                // Labels are appended in input order; a mode with no label adds nothing, so the
                // result can be shorter than the input and positions need not line up.
                foreach (PlaybackDisplayMode mode in playbackModes)
                {
                    switch (mode)
                    {
                        case PlaybackDisplayMode.PS_Default:
                            stringList.Add(StringTranslator.GetString("Effect_Default"));
                            break;

                        case PlaybackDisplayMode.LeftView:
                            stringList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.LeftEye"));
                            break;

                        case PlaybackDisplayMode.PS_Stereo_RightEye:
                            stringList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.RightEye"));
                            break;

                        // SBS100 and SBS50 get different keys: the plain side-by-side label and
                        // the 3DSideBySide label.
                        case PlaybackDisplayMode.PS_Stereo_SBS100:
                            stringList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.SideBySide"));
                            break;

                        case PlaybackDisplayMode.PS_Stereo_Difference:
                            stringList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.Difference"));
                            break;

                        case PlaybackDisplayMode.PS_Stereo_Checkerboard:
                            stringList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.Checkerboard"));
                            break;

                        case PlaybackDisplayMode.PS_Stereo_SBS50:
                            stringList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.3DSideBySide"));
                            break;

                        case PlaybackDisplayMode.PS_Stereo_Anaglyph:
                            stringList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.Anaglyph"));
                            break;

                        case PlaybackDisplayMode.PS_Stereo_Hardware:
                            stringList.Add(StringTranslator.GetString("Desktop.RuntimeSettings.3DVision"));
                            break;

                        // The TAB100 and TAB50 modes add no label, so they never appear in the
                        // output list.
                        case PlaybackDisplayMode.PS_Stereo_TAB100:
                        case PlaybackDisplayMode.PS_Stereo_TAB50:
                            break;
                    }
                }
            }

            return stringList;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the forward direction exists; a TwoWay binding that tries to write back gets
            // NotSupportedException.
            throw new NotSupportedException();
        }

        #endregion
    }
}
