/*
 * Creates a MediaEditorView for any model, and ranks itself NotSoHigh for models whose type is or
 * derives from MediaEditorModel, None otherwise.
 */
using Braveren.AppFramework.WPF;

namespace MediaEditor
{
    public class MediaEditorViewFactory : IViewFactory
    {

        public IView Create(IModel model, MvViewHint hint)
        {
            return new MediaEditorView(model);
        }


        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            return typeof(MediaEditorModel).IsAssignableFrom(model.GetType())
                ? MvRanking.NotSoHigh
                : MvRanking.None;
        }
    }
}
