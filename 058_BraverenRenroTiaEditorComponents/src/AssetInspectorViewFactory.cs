/*
 * Supplies inspector views for models implementing IAssetInspectorModel. An expert-level hint gets
 * the vertical control switched to WideFormat, and every other hint gets the horizontal control
 * with its default detail.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class AssetInspectorViewFactory : IViewFactory
    {

        public IView Create(IModel model, MvViewHint hint)
        {
            if (hint.level == MvExpertLevel.Expert)
            {
                AssetInspectorViewControl view = new AssetInspectorViewControl();
                view.Detail=AssetInspectorLevelOfDetail.WideFormat;
                return view;
            }
            else
            {
                AssetInspectorHorizontalViewControl view = new AssetInspectorHorizontalViewControl();
                return view;
            }
            
        }
        /// <summary>
        /// Other models get NoMatch, so this factory is only chosen for inspector models.
        /// </summary>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (model is IAssetInspectorModel)
                return MvRanking.ModelMatch;

            return MvRanking.NoMatch;
        }
    }
}
