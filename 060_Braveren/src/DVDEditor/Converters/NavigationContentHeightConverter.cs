using System;
using System.Windows.Data;
using System.Windows;

namespace DVDEditor.Converters
{
	/// <summary>
	/// Implements the "IMultiValueConverter" Interface to convert the current navigation mode
	/// and the stored content heights to the GridLength of the navigation content area.
	/// </summary>
	public class NavigationContentHeightConverter : IMultiValueConverter
	{ 
		/// <summary>
		/// The navigation mode of the last conversion.
		/// </summary>		
		string navMode;
		/// <summary>
		/// The content height used in the "Storyline" mode when no height is stored.
		/// </summary>		
		public double OnStoryline { get; set; } 
		/// <summary>
		/// The content height used in the "Navigator" mode.
		/// </summary>		
		public double OnNavigator { get; set; } 
		/// <summary>
		/// The content height used in the "DVDMenu" mode when no height is stored.
		/// </summary>		
		public double OnDVDMenu { get; set; }
		/// <summary>
		/// The content height used in any other mode.
		/// </summary>		
		public double OnNone { get; set; }
		 
		public Object Convert (object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			// Anything that isn't a string returns null and leaves navMode as it was, so
			// ConvertBack keeps using the last valid mode.
			if (!(values[0] is string))
				return null;
			
				// The mode is kept because ConvertBack gets no mode and has to know which stored
				// height the new value belongs to.
				navMode = (string) values[0];

			switch (navMode)
			{
				case "Storyline":
					
					// A value that isn't a double becomes 0; only NaN means no height is stored
					// and brings in the default.
					var storylineHeight = (values[1] is double ? (double) values[1] : 0);					 

					if (Double.IsNaN (storylineHeight))
					{
						return new GridLength (OnStoryline);
					}
					else
					{
						return new GridLength (storylineHeight);						
					}
				case "DVDMenu":
					
					var dvdMenuHeight =  (values[2] is double ? (double) values[2] : 0);					 

					if (Double.IsNaN (dvdMenuHeight))
					{
						return new GridLength (OnDVDMenu);
					}
					else
					{
						return new GridLength (dvdMenuHeight);						
					}
				case "Navigator":
					// Navigator and every other mode use fixed heights and ignore the stored
					// values.
					return new GridLength (OnNavigator);
				default:
					return new GridLength (OnNone);
			}
		}
		
		public object[] ConvertBack (object value, Type[] targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			// Writes the new height only to the slot for the current mode; the other slot gets
			// PositiveInfinity.
			switch (navMode)
			{
				case "Storyline":
					// Index 0 is the mode itself, given an empty string here.
					return new object[] { string.Empty, (value is GridLength ? ((GridLength) value).Value : 0), double.PositiveInfinity};
				case "DVDMenu":
					return new object[] { string.Empty, double.PositiveInfinity, (value is GridLength ? ((GridLength) value).Value : 0) };
				default:
					return new object[] {string.Empty, double.PositiveInfinity, double.PositiveInfinity};
			}	
		}		
	}
}
