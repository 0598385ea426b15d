/*
 * Converts between view-change states and scroll states for WPF bindings, pairing six named values
 * one-to-one. Convert and ConvertBack use the same pairs, so any of those six survives a round
 * trip unchanged. Every other input, including null or a value of the wrong type, becomes the
 * target enum's Unknown rather than an exception.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class ViewChangeStateToScrollStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ViewChangeStates)
            {
                switch ((ViewChangeStates)value)
                {
                    // The first part of each state name picks the horizontal setting: On gives
                    // HorizontalOn, Off gives HorizontalOff, and Hide gives AllHidden. The ruler
                    // part picks the vertical setting: NameChanged means on and Disable means off,
                    // while the Hidden ruler cases map to the hidden scroll states.
                    case ViewChangeStates.ViewChangeOn_UpdateRulerNameChanged: return ScrollState.HorizontalOnVerticalOn;
                    case ViewChangeStates.ViewChangeOn_UpdateRulerDisable: return ScrollState.HorizontalOnVerticalOff;
                    case ViewChangeStates.ViewChangeOff_UpdateRulerNameChanged: return ScrollState.HorizontalOffVerticalOn;
                    case ViewChangeStates.ViewChangeOff_UpdateRulerDisable: return ScrollState.HorizontalOffVerticalOff;
                    case ViewChangeStates.ViewChangeOff_UpdateRulerHidden: return ScrollState.HorizontalHidden;
                    case ViewChangeStates.ViewChangeHide_UpdateRulerHidden: return ScrollState.AllHidden;
                }
            }
            return ScrollState.Unknown;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Mirrors Convert. ScrollState.Unknown has no case here, so it maps to
            // ViewChangeStates.Unknown.
            if (value is ScrollState)
            {
                switch ((ScrollState)value)
                {
                    case ScrollState.HorizontalOnVerticalOn: return ViewChangeStates.ViewChangeOn_UpdateRulerNameChanged;
                    case ScrollState.HorizontalOnVerticalOff: return ViewChangeStates.ViewChangeOn_UpdateRulerDisable;
                    case ScrollState.HorizontalOffVerticalOn: return ViewChangeStates.ViewChangeOff_UpdateRulerNameChanged;
                    case ScrollState.HorizontalOffVerticalOff: return ViewChangeStates.ViewChangeOff_UpdateRulerDisable;
                    case ScrollState.HorizontalHidden: return ViewChangeStates.ViewChangeOff_UpdateRulerHidden;
                    case ScrollState.AllHidden: return ViewChangeStates.ViewChangeHide_UpdateRulerHidden;
                }
            }
            return ViewChangeStates.Unknown;
        }
    }
}
