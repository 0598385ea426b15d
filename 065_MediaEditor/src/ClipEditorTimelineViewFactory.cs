/*
 * Lets the view framework create ClipEditorTimelineView instances and rank how well they fit a
 * model. Model types other than ClipEditorAVModel are refused.
 */
using Braveren.AppFramework.WPF;

namespace MediaEditor
{
    public class ClipEditorTimelineViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            ClipEditorTimelineView clipEditorView = new ClipEditorTimelineView();
            return clipEditorView;
        }
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // For example, a ClipEditorAVModel or subclass with hint.config "timeline" yields
            // MV_BEST. Any other config, or one that is not a string, yields MV_GOOD.
            if (!typeof(ClipEditorAVModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.MV_CANT_SHOW;
            }
            else if (model is ClipEditorAVModel && hint.config is string && hint.config as string == "timeline")
            {
                return MvRanking.MV_BEST;
            }
            else
            {
                return MvRanking.MV_GOOD;
            }
        }
    }
}
