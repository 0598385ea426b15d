using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.PresetFormat
{
    /// <summary>
    /// PresetFormatViewFactory
    /// </summary>
    public class PresetFormatViewFactory : IViewFactory
    {
        /// <summary>
        /// Method to Create the View
        /// </summary>
        /// <param name="model">Model associated with view</param>
        /// <param name="hint">view hint</param>
        /// <returns>Export view</returns>
        public IView Create(IModel model, MvViewHint hint)
        {

            return new PresetFormatView();
        }

        /// <summary>
        /// GetRanking
        /// </summary>
        /// <param name="model">model</param>
        /// <param name="hint">hint</param>
        /// <returns></returns>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Accepts PresetFormatModel and any subclass; any other model makes this factory
            // decline.
            if (!typeof(PresetFormatModel).IsAssignableFrom(model.GetType()))
                return MvRanking.Unable;

            return MvRanking.Likely;
        }
    }
}
