/*
 * Picks a star-sized grid height from two bound values: three shares when the current edit effect
 * is Corrections and the corrections type is NoiseReduction, otherwise one share.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class CurEditCorrectionsToHeightConverter : IMultiValueConverter
    {
        #region IMultiValueConverter implementation
        public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
			// A null array, fewer than two values or a null entry all fall back to the single
			// share.
			if ((value != null) && (value.Count() > 1) && (value[0] != null)
				&& value[0].Equals(TimelineMediaEditorModel.CurEditEffectType.Corrections)
				&& (value[1] != null) && value[1].Equals(TimelineMediaEditorModel.CorrectionsType.NoiseReduction))
			{
				return new GridLength(3, GridUnitType.Star);
			}

			return new GridLength(1, GridUnitType.Star);
		}
		public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new System.NotSupportedException();
		}
		#endregion
    }
}
