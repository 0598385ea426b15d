/*
 * Maps a BoolConjunction to a panel index and back: True is 0 and False is 1. Any other
 * conjunction becomes -1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	[ValueConversion(typeof(RenroTia.Api.BoolConjunction), typeof(int))]
	class BoolFlagToIndexConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Selects the index of the item to show in the panel
			switch ((Api.BoolConjunction)value)
			{
				case Api.BoolConjunction.True:
					return 0;
				case Api.BoolConjunction.False:
					return 1;
				default:
					return -1;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			switch ((int)value)
			{
				case 0:
					return RenroTia.Api.BoolConjunction.True;
				case 1:
					return RenroTia.Api.BoolConjunction.False;
				// Any index other than 0 or 1, including -1, converts back to True.
				default:
					return RenroTia.Api.BoolConjunction.True;
			}
		}
	}
}
