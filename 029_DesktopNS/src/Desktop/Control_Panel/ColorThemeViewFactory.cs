/*
 * Matches ColorThemeModel instances, including subclasses, to ColorThemeView; any other model gets
 * the Nothing ranking.
 */
using System;
using Braveren.AppFramework.WPF;

namespace Desktop.Control_Panel
{
    class ColorThemeViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // The model and hint are ignored, and the returned view has no model attached yet.
            ColorThemeView view = new ColorThemeView();
            return view;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            System.Type modelType = model.GetType();

            if (typeof(ColorThemeModel).IsAssignableFrom(modelType))
            {
                return MvRanking.Correct;
            }
            else
            {
                return MvRanking.Nothing;
            }
        }
    }
}
