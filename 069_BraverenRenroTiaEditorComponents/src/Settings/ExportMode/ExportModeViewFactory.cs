/*
 * ExportModeViewFactory offers an ExportModeView for ExportModeModel instances, and
 * StateItemConvertorAutonamingMode turns an AutonamingMode value into a labelled StateItem for
 * one-way bindings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.RenroTia.EditorComponents.Export.Controls;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportMode
{
    public class ExportModeViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            // The model and hint are not used here; each call returns a new view.
            return new ExportModeView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // A model of ExportModeModel or any derived type ranks Primary and anything else is
            // Disqualified; a null model throws on GetType.
            if (typeof(ExportModeModel).IsAssignableFrom(model.GetType()) == false)
            {
                return MvRanking.Disqualified;
            }

            return MvRanking.Primary;
        }

        #endregion
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    public class StateItemConvertorAutonamingMode  : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            StateItem item = null;
            // Unboxing needs an int or an enum with an int underlying type; e.g. AutonamingMode.On
            // gives StateItem("ON", its numeric value), and unmatched numbers return null.
            int bop = (int)value;
            switch (bop)
            {
                case (int)AutonamingMode.Off:
                    item = new StateItem("OFF", bop);
                    break;
                case (int)AutonamingMode.On:
                    item = new StateItem("ON", bop);
                    break;
                default:
                    break;
            }
            return item;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
