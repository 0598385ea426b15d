using System.Runtime.Versioning;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    /// <summary>
    /// Creates the view for the DVD menu list model
    /// </summary>
    public class DVDMenuListViewFactory : IViewFactory
    {

        /// <summary>
        /// Create an instance of a class that implements IView
        /// </summary>
        /// <param name="model">Instance of a class that implements IModel</param>
        /// <param name="hint">View creation hint</param>
        /// <returns>Instance of a class that implemets IView</returns>
        public IView Create(Braveren.AppFramework.WPF.IModel model, MvViewHint hint)
        {
            // The view builds its own control around the model, so Create does no type check and
            // relies on GetRanking having filtered the model first.
            return new DVDMenuListView(model);
        }
        /// <summary>
        /// Return the ranking of this view for the supplied model and view hint
        /// </summary>
        /// <param name="model">Instance of a class that implements IModel</param>
        /// <param name="hint">View hint</param>
        /// <returns></returns>
        public MvRanking GetRanking(Braveren.AppFramework.WPF.IModel model, MvViewHint hint)
        {
            // Only models assignable to DVDMenuListModel, including subclasses, rank as usable.
            // Any other model gets Unusable, so this factory is never picked for it.
            if ( !typeof( DVDMenuListModel ).IsAssignableFrom( model.GetType() ) )
            {
                return ( MvRanking.Unusable );
            }
            return ( MvRanking.Normal );
        }
    }
}
