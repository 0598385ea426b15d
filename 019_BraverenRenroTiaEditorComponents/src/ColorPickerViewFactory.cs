/*
 * Builds a ColorPickerView for whatever model it receives, and ranks itself High only for
 * ColorPickerModel instances and Low for every other model; Create itself does not check the
 * model's type.
 */
using Braveren.AppFramework.WPF;

// ReSharper disable CheckNamespace

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class ColorPickerViewFactory : IViewFactory
    {
        public IView Create ( IModel model , MvViewHint hint )
        {
            return new ColorPickerView(model);
        }

        public MvRanking GetRanking ( IModel model , MvViewHint hint )
        {
            if (model is ColorPickerModel)
            {
                return MvRanking.High;
            }
            else
            {
                return MvRanking.Low;
            }
        }
    }
}
