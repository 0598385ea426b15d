using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DVDEditor.Converters
{
	/// <summary>
	/// Implements the "IValueConverter" Interface to provide a "one-way" conversion
	/// of the navigation mode to the value configured for that mode.
	/// </summary>
	public class NavigationModeToValueConverter : IValueConverter
	{  
		/// <summary>
		/// The value returned for the "Storyline" mode.
		/// </summary>
		public Object OnStoryline { get; set; }

		/// <summary>
		/// The value returned for the "Navigator" mode.
		/// </summary>
		public Object OnNavigator { get; set; }

		/// <summary>
		/// The value returned for the "DVDMenu" mode.
		/// </summary>
		public Object OnDVDMenu { get; set; }
		/// <summary>
		/// The value returned for any other mode.
		/// </summary>
		public Object OnNone { get; set; }

		/// <summary>
		/// Mode names are matched exactly, with case sensitivity, against the NavigationModes
		/// constants.
		/// </summary>
		public Object Convert (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			// A value that isn't a string gives null, not OnNone.
			if (!(value is string))
				return null;
			

			switch ((string) value)
			{
				case "Storyline":
					return OnStoryline;
				case "Navigator":
					return OnNavigator;
				case "DVDMenu":
					return OnDVDMenu;
				default:
					return OnNone;
			}
		}

		public Object ConvertBack (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			// A one-way converter: changes to the target never flow back to the mode.
			return Binding.DoNothing;
		}		
	}
}
