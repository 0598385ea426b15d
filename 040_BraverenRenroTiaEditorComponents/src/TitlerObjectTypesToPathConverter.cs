/*
 * One-way WPF converter that maps a TitlerObjectTypes value to an icon geometry taken from the
 * application resources.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Util
{
  [ValueConversion(typeof(TitlerObjectTypes), typeof(string))]
  public class TitlerObjectTypesToPathConverter : IValueConverter
  {

    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Only a Geometry target is accepted; any other target type throws.
      if (targetType != typeof(System.Windows.Media.Geometry)) {
        throw new InvalidOperationException("The target must be a Geometry!");
      }

      // value must be a boxed TitlerObjectTypes, and null or another type fails the cast.
      switch ((TitlerObjectTypes)value) {
        case TitlerObjectTypes.Text:
          return Application.Current.Resources["Skin02_TextTool2_Geometry"];
        case TitlerObjectTypes.Media:
          return Application.Current.Resources["Skin_Video_Geometry"];
        case TitlerObjectTypes.Shape:
          return Application.Current.Resources["Skin_Shape_Geometry"];
        // Any type other than Text, Media or Shape falls back to the help geometry.
        default:
          return Application.Current.Resources["Skin_Help_Geometry"];
      }
    }

    /// <summary>
    /// Converting back is not supported and always throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion
  }
}
