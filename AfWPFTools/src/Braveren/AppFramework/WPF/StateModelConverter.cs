using System;
using System.Globalization;
using System.Windows.Data;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Gives the state of a StateModelCommand: its on/off State, or its IntState for an int
    /// target.
    /// </summary>
    public class StateModelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            StateModelCommand command = value as StateModelCommand;
            if (command == null)
            {
                return null;
            }
            if (targetType == typeof(int))
            {
                return command.IntState;
            }
            return command.State;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
