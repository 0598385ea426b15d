/*
 * Picks the localized tooltip for a play/pause control from two bound values, an IPlayer in
 * values[0] and its PlayerStates in values[1]. An optional bool parameter selects the trim variant
 * of the play tooltip. When the Playing flag is set it returns the pause tooltip. Otherwise it
 * chooses between trim, standard and full play texts, the last two depending on
 * JalreVia.IsPinnacleTypePlusOrUlt. The conversion is one-way.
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
    public class PlayerStateToToolTipMultiConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IPlayer player = values[0] as IPlayer;
            // With no player bound, the plain play tooltip is returned without looking at the
            // state value.
            if (player == null)
                return StringTranslator.GetString("ToolTipPlay");

            // Binding.DoNothing leaves the current tooltip in place while the state binding has
            // not produced a value yet.
            if (values[1] == null || values[1] == DependencyProperty.UnsetValue)
                return Binding.DoNothing;

            bool trimInfo = false;
            // Only a boxed bool counts; a string such as "True" passed from XAML leaves trimInfo
            // false.
            if (parameter is bool)
                trimInfo = (bool)parameter;

            PlayerStates playerState = (PlayerStates)values[1];
            // Playing is tested as a flag, so a state that combines Playing with other flags still
            // yields the pause tooltip.
            if ((playerState & PlayerStates.Playing) == 0)
            {
                if (trimInfo)
                {
                    return StringTranslator.GetString("ToolTipTrimPlay");
                }
                else
                {
                    // Outside trim mode, the standard play text is used when this check returns
                    // false and the full play text when it returns true.
                    if (!JalreVia.IsPinnacleTypePlusOrUlt())
                    {
                        return StringTranslator.GetString("ToolTipPlayStd");
                    }
                    else
                    { 
                        return StringTranslator.GetString("ToolTipPlay");
                    }
                }
            }
            else
            { // pause
                return StringTranslator.GetString("ToolTipPause");
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
