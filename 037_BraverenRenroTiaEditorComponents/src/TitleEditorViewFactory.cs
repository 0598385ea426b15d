/*
 * Ranks TitleEditorView High only when the model's exact runtime type is TitleEditorModel, so
 * subclasses rank None. Create always returns a new view and ignores its arguments.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TitleEditorViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new TitleEditorView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (typeof(TitleEditorModel) != model.GetType())
                return MvRanking.None;
            else
                return MvRanking.High;
        }

        #endregion
    }
}
