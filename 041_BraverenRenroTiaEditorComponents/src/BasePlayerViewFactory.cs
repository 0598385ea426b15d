/*
 * Supplies BasePlayerView instances to the view framework, but only for models that are
 * BasePlayerModel or derive from it.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// View factory
    /// </summary>
    public class BasePlayerViewFactory : IViewFactory
    {
        #region Interface methods

        /// <summary>
        /// Always creates a new view, whatever the model and hint; GetRanking is what limits which
        /// models reach this factory.
        /// </summary>
        public IView Create(IModel model, MvViewHint hint)
        {
            return new BasePlayerView();
        }

        /// <summary>
        /// Returns Hardware for BasePlayerModel and its subclasses and Unsupported for anything
        /// else. The model must be non-null, because GetType is called on it.
        /// </summary>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Is the model of a suitable type?
            if (!typeof(BasePlayerModel).IsAssignableFrom(model.GetType()))
            {
                // Not supported
                return MvRanking.Unsupported;
            }

            // Supported
            return MvRanking.Hardware;
        }

        #endregion
    }
}
