/*
 * Maps a PlayerStates value to the localized play tooltip when the Playing flag is clear and to
 * the pause tooltip when it is set. Unlike the int converter it does not check the target type,
 * and a null or unset value throws at the cast. The conversion is one-way.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Data;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;

#endregion
namespace Braveren.RenroTia.EditorComponents.Util
{
    public class StateToStringConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PlayerStates playerState = (PlayerStates)value;
            if ((playerState & PlayerStates.Playing) == 0)  // Play
                return StringTranslator.GetString("ToolTipPlay");
            else // pause
                return StringTranslator.GetString("ToolTipPause");
        }



        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion

    }
}
