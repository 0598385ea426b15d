/*
 * Splits a bound string around the Prefix property. With the parameter "ReturnPrefix" in any
 * letter case it returns the prefix; otherwise it returns the rest. For example, with Prefix "ab"
 * and value "abcd", it returns "ab" or "cd" respectively. Converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	[ValueConversion(typeof(string), typeof(string), ParameterType = typeof(string))]
	public class GetPrefixConverter : IValueConverter
	{
		public string Prefix { get; set; }

		public object Convert(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			// Returns part of the given string (source) based
			// on whether the output is the Prefix or not.

			bool returnPrefix = parameter != null &&
				"ReturnPrefix".Equals(parameter.ToString(), StringComparison.InvariantCultureIgnoreCase);

			// No Support for Case Sensitive "ExcludePrefix" operation.

			if (value != null)
			{
				String source = value.ToString();
				// When Prefix is empty or does not match, ReturnPrefix yields an empty string. Any
				// other request yields the original value object unchanged, not its string form.
				if (!String.IsNullOrEmpty(Prefix) && source.StartsWith(Prefix))
				{
					if (returnPrefix)
					{
						return source.Remove(Prefix.Length);
					}
					else
					{
						return source.Substring(Prefix.Length);
					}
				}
				else
				{
					if (returnPrefix)
					{
						return string.Empty;
					}
					else
					{
						return value;
					}
				}
			}

			// A null value yields UnsetValue rather than a string.
			return System.Windows.DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType,
			   object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
