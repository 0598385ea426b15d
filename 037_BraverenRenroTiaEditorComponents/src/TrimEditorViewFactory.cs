/*
 * Builds trim editor views from the hint's config string and ranks this factory during model-view
 * lookup.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TrimEditorViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // A config that is not a string becomes null, falls to default, and returns null, as
            // does any unrecognised name.
            switch (hint.config as string)
            {
                case "TrimEditor":
                    return new TrimEditorView();

                case "TrimEditorTransport":
                    return new TrimEditorTransportView();
                default:
                    return null;
            }
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Highest only when both checks pass. For example, a trim editor model with config
            // "TrimEditor" ranks Highest, while the same model with any other config ranks Lowest.
            // Create does not check the model type itself.
            if (model is ITrimEditorModel && SupportedViews.Contains(hint.config as string)) return MvRanking.Highest;

            return MvRanking.Lowest;
        }

        private List<string> SupportedViews = new List<string>() { "TrimEditor", "TrimEditorTransport" };
    }
}
