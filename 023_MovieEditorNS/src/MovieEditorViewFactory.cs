/*
 * Builds a new MovieEditorView for any request, and ranks it best only for models whose runtime
 * type is exactly MovieEditorModel, so subclasses rank Unsupported.
 */
using Braveren.AppFramework.WPF;
using System.Windows;

namespace MovieEditorNS
{
    public class MovieEditorViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new MovieEditorView();
        }
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (typeof(MovieEditorModel) == model.GetType())
            {
                return MvRanking.BestMatch;
            }

            return MvRanking.Unsupported;
        }
    }
}
