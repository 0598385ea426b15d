/*
 * Looks up strings in a XAML resource dictionary that is loaded on first use and kept in a static
 * field.
 */
using System;
using System.Windows;


namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public class UserGeoOperationsStrings
	{
		static private ResourceDictionary _rd;

		static private void LoadGeoOperationsStrings()
		{
			if (_rd == null)
			{
				_rd = new ResourceDictionary();
				_rd.Source = new System.Uri("pack://application:,,,/X_ClipEditorComponents;component/Image/UserGeoOperationsStrings.xaml", System.UriKind.Absolute);
			}
		}

		static public string Item(string indexer)
		{
			LoadGeoOperationsStrings();
			// Returns null for a missing key or a value that is not a string.
			return _rd[indexer] as string;
		}
	}
}
