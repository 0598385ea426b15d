using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Linq;


namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Picks a marker brush from a colour index. The input is either one index compared with a
    /// selected index, or a collection of selected indexes checked against one index.
    /// </summary>
    public class MarkerColorIdxToBrushConverter : IMultiValueConverter
    {

        #region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 1 || values.Length > 2) // two because of ItemContainerStyle and Style binding
            {
                return Binding.DoNothing;
            }

            bool isActiveColor = true;
            int markerIdx = -1;

            // List Item consists of marker itself
            // Search Item consists of observable collection of marker color idx
            if (values[0] is int)
            {
                int izvorniMarkerIdx = (int)values[0];
                markerIdx = izvorniMarkerIdx;
                // When a second index is given and it differs from the first, the brush keeps the
                // first index in its inactive variant. For example, values 2 and 4 give
                // Skin02_GeneralMarker3Inactive_Brush.
                if (values.Length == 2 && values[1] != null && values[1] != DependencyProperty.UnsetValue)
                {
                    int selectedMarkerIdx = (int)values[1];
                    if (izvorniMarkerIdx != selectedMarkerIdx)
                    {
                        isActiveColor = false;
                    }
                }
            }
            else if (values[0] is ObservableCollection<int> && values.Length == 2 && values[1] != null &&
                values[1] != DependencyProperty.UnsetValue)
            {
                ObservableCollection<int> selectedMarkersIdx = values[0] as ObservableCollection<int>;
                markerIdx = (int)values[1];
                // The active variant is used when the index is in the collection, and the inactive
                // one otherwise.
                isActiveColor = selectedMarkersIdx.Contains(markerIdx);
            }
            // The border parameter gives white for any resolved index and null otherwise, whatever
            // the active state.
            if (parameter is string && parameter as string == "border")
            {
                if (markerIdx >= 0)
                {
                    return Brushes.White;
                }
                return null;
            }
            else if (markerIdx >= 0)
            {
                // Resource keys are 1-based, so index 0 maps to Skin02_GeneralMarker1_Brush. A key
                // that is not in the application resources yields null.
                string key = "Skin02_GeneralMarker" + (markerIdx + 1).ToString() + (isActiveColor ? "" : "Inactive") + "_Brush";
                var brush = Application.Current.Resources[key] as Brush;
                return brush;
            }
            // No index was resolved, so the target keeps its current value.
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
