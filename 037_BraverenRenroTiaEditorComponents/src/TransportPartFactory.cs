/*
 * View factory for a single hint, "TrimEditorTransport". It ranks itself as a good match for
 * generic preview models carrying that hint, and it creates the view from the hint string.
 */
using System.Collections.Generic;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TransportPartFactory : IViewFactory
    {
        private static readonly List<string> SupportedViews = new List<string>
        {
            "TrimEditorTransport"
        };

        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            string hintString = hint.config as string;
            switch (hintString)
            {
                case "TrimEditorTransport":
                    return new TrimEditorTransportView();

            }
            return null;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // A hint whose config is not a string becomes null and is not supported. Create checks
            // only the hint and never the model type.
            if (model is IGenericPreviewModel && SupportedViews.Contains(hint.config as string))
            {
                return MvRanking.UserGood;
            }
            return MvRanking.NotSupported;
        }
        #endregion
    }
}
