/*
 * WPF value converter that decides whether a speaker control is enabled for a panner mode. The
 * bound value is the PannerMode, the converter parameter is the SpeakerType, and the result is a
 * boxed bool.
 */
using System;
using System.Windows.Data;
using Braveren.AppFramework.WPF.Controls.AudioControls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class SpeakerEnabledConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Enabled is the default. CenterOff disables only Center, and DialogMode disables
            // FrontLeft and FrontRight, so DialogMode with Center stays true; every other mode
            // leaves all speakers enabled.
            bool isEnabled = true;
            var panningMode = (PannerMode)value;
            var speakerType = (SpeakerType)parameter;

            switch (panningMode)
            {
                case PannerMode.CenterOff:
                    if (speakerType == SpeakerType.Center)
                        isEnabled = false;
                    break;

                case PannerMode.DialogMode:
                    if (speakerType == SpeakerType.FrontLeft || speakerType == SpeakerType.FrontRight)
                        isEnabled = false;
                    break;
            }

            return isEnabled;
        }
        /// <summary>
        /// Conversion is one-way only; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }   
}
