/*
 * Turns a burn image type index into its localized info text for a WPF binding: 0, 1 and 2 give
 * the files-and-folders, VIDEO_TS and ISO texts, and any other index gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api.Export;

namespace Braveren.RenroTia.EditorComponents.Export.BurnImage
{
	/// <summary>
	/// Converts the index of a burn image type to its info text
	/// </summary>
	public class IndexToInfoConverter : IValueConverter
	{
		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var info = String.Empty;
			// The bound value must be a boxed int; unboxing any other type throws.
			switch ((int)value)
			{
				// FilesAndFolders
				case 0: info = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/FilesAndFoldersInfo"); break;
				// VIDEO_TS
				case 1: info = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/VideoTSInfo"); break;
				// IsoFile
				case 2: info = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/ISOFileInfo"); break;
			}
			return info;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
