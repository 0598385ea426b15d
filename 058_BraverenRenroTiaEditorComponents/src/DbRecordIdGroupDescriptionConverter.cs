using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Turns a record id of the library view into the name of its group: the content of the
    /// library's column that sorts by the group key, as the column shows it.
    /// </summary>
    internal class DbRecordIdGroupDescriptionConverter : IValueConverter
    {
        private readonly MediaLibraryModel _model;
        private readonly BrowserSortKey _groupKey;

        public DbRecordIdGroupDescriptionConverter(MediaLibraryModel model, BrowserSortKey groupKey)
        {
            _model = model;
            _groupKey = groupKey;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is uint))
                return String.Empty;

            IDbObject dbObject = _model.GetDbObject((uint)value);
            if (dbObject == null || dbObject.Record == null || _model.Columns == null)
                return String.Empty;

            foreach (IBrowserColumnModel column in _model.Columns)
            {
                if (column.SortKey == _groupKey)
                {
                    object content = column.GetFieldContent(dbObject.Record);
                    return content != null ? System.Convert.ToString(content, culture) : String.Empty;
                }
            }
            return String.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
