using System.Windows;

using Braveren.RenroTia.EditorComponents.TitleEditorComponents;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{   
    /// <summary>
    /// This class is a factory class to create a TitleLowerLibView 
    /// </summary>
    public class TitleLowerLibViewFactory : Braveren.AppFramework.WPF.IViewFactory
    {
        /// <summary>
        /// This function creates the XAML view object associated with a given model. The AppFrame calls this method when it needs to create a view for a particular model.
        /// </summary>
        /// <param name="model">The model for which to create a view.</param>
        /// <param name="hint">The model-view hint to use when creating the view.</param>
        /// <returns>The created view, as a Braveren.AppFramework.WPF.IView.</returns>
        public Braveren.AppFramework.WPF.IView Create(Braveren.AppFramework.WPF.IModel model, Braveren.AppFramework.WPF.MvViewHint hint)
        {
            // The model is passed as is. GetRanking has already limited this factory to
            // TitleLowerLibModel.
            TitleLowerLibView view = new TitleLowerLibView(model);
            
            return view;
        }

        /// <summary>
        /// This method specifies how appropriate this class is for a given hint-model pair.   The AppFrame calls this function to determine which of a group of UI factories to be used to construct a particular model.
        /// </summary>
        /// <param name="model">The model being considered.</param>
        /// <param name="hint">The hint being considered.</param>
        /// <returns>An Braveren.AppFramework.WPF.MvRanking indicating this factory's ability to create a usable UI, where 
        /// MvRanking.Impossible = Factory incapable of handling specified model-hint    pair.
        /// MvRanking.Weak = Has some mandatory feature missing, renders view unusable in given context.
        /// MvRanking.Mandatory = Completely useless UI, but model is required by application, so this compromise is selected.
        /// MvRanking.Ok= It will work, but may have a few missing features or is otherwise not quite ideal.
        /// MvRanking.Good = Does everything you wanted, but there could be others even better for your job.
        /// MvRanking.Ideal = Perfect for your purpose.
        /// </returns>
        public Braveren.AppFramework.WPF.MvRanking GetRanking(Braveren.AppFramework.WPF.IModel model, Braveren.AppFramework.WPF.MvViewHint hint)
        {
            // Derived model types are accepted too. Any other model gets Impossible, so another
            // factory's view is chosen.
            if (!(typeof(TitleLowerLibModel).IsAssignableFrom(model.GetType())))
            {
                return Braveren.AppFramework.WPF.MvRanking.Impossible;
            }
            // Every hint gets the same Ok ranking, so a factory with a higher ranking for the same
            // model wins.
            return Braveren.AppFramework.WPF.MvRanking.Ok;
        }
    }
}
