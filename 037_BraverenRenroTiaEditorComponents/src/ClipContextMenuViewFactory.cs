using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Builds the timeline's context menu views: the clip menu (hint "Mask" for a clip with an
    /// effect source, "ClipMask" for a clip mask), the filters menu and the keyframe menu. Other
    /// models are left to other factories.
    /// </summary>
    public class ClipContextMenuViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            string config = hint.config as string;
            if (model is IClipContextMenuModel)
            {
                switch (config)
                {
                    case "Mask":
                        return new MaskClipContextMenuView();
                    case "ClipMask":
                        return new ClipMaskContextMenuView();
                    default:
                        return new ClipContextMenuView();
                }
            }
            if (model is IFiltersContextMenuModel)
                return new ClipFiltersContextMenuView();
            if (model is IKeyframeContextMenuModel)
                return new KeyframeContextMenuView();
            return null;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (model is IClipContextMenuModel || model is IFiltersContextMenuModel || model is IKeyframeContextMenuModel)
                return MvRanking.Highest;
            return MvRanking.Lowest;
        }
    }
}
