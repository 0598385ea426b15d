using System.Collections.Generic;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Builds the three/four-point editor's views from the hint's config string: the editor
    /// ("TFPEditor") and its shared transport ("TFPEditorTransport"); other configs give null.
    /// </summary>
    public class TFPEditorViewFactory : IViewFactory
    {
        private readonly List<string> _supportedViews = new List<string>() { "TFPEditor", "TFPEditorTransport" };

        public IView Create(IModel model, MvViewHint hint)
        {
            switch (hint.config as string)
            {
                case "TFPEditor":
                    return new TFPEditorView();
                case "TFPEditorTransport":
                    return new TFPEditorTransportView();
                default:
                    return null;
            }
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (model is ITFPEditorModel && _supportedViews.Contains(hint.config as string))
                return MvRanking.Highest;
            return MvRanking.Lowest;
        }
    }
}
