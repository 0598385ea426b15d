using System.Windows;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.MatchColorEditor
{
    /// <summary>
    /// Factory class for providing an instance of <see cref="IView"/>.
    /// </summary>
    public class MatchColorEditorViewFactory : IViewFactory
    {
        /// <summary>
        /// Creates concrete instances of IView.
        /// </summary>
        /// <param name="model">A backing model.</param>
        /// <param name="hint">The presentation hint.</param>
        /// <returns>An instance of IView for presenting the model.</returns>
        public IView Create(IModel model, MvViewHint hint)
        {
            // The model and hint are ignored; GetRanking decides which models reach here.
            return new MatchColorEditorView();
        }

        /// <summary>
        /// GetRanking determines how good a matchcolorEditorView will be to show the given model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="hint">The hint.</param>
        /// <returns>how highly this view ranks for showing the given model</returns>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Also accepts subclasses of MatchColorEditorModel.
            if (!typeof(MatchColorEditorModel).IsAssignableFrom(model.GetType()))
                return MvRanking.Cannot;
            return MvRanking.Good;
        }

    }
}
