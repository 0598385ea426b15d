/*
 * Converts an item display style to Visible when it matches the configured style and to Collapsed
 * otherwise; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser {

	/// <summary>
	/// A converter used to bind a .Visibility property to an associated .DisplayStyle
	/// </summary>
	[ValueConversion( typeof( ItemDisplayStyle ), typeof( Visibility ) )]
    public class ItemDisplayToVisibilityConverter : IValueConverter {
		/// <summary>
		/// Holds the enum's zero value until VisibleDisplayStyle is set.
		/// </summary>
		ItemDisplayStyle _visibleDisplayStyle;
		public string VisibleDisplayStyle {
			get { return _visibleDisplayStyle.ToString(); }
			// Name matching ignores case; a name that is not a member of ItemDisplayStyle makes
			// Enum.Parse throw.
			set { _visibleDisplayStyle = (ItemDisplayStyle) Enum.Parse( typeof( ItemDisplayStyle ), value, true ); }
		}

		public object Convert( object value, Type targetType, object parameter, CultureInfo culture ) {
			ItemDisplayStyle currentDisplayStyle = (ItemDisplayStyle) value;
			return currentDisplayStyle == _visibleDisplayStyle ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) {
			throw new NotSupportedException();
		}
	}
}
