/*
 * Builds LowerLibraryView for any model and offers it only for media library models requested with
 * the hint config "lower".
 */
using System;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MediaBrowser;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class LowerLibraryViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new LowerLibraryView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Because && short-circuits, the string cast runs only for media library models; a
            // non-string config throws InvalidCastException, and null fails the comparison.
            if (model is IMediaLibraryModel && (String)hint.config == "lower")
            {
                return MvRanking.RankNormal;
            }
            return MvRanking.RankNotSupported;
        }
    }
}
