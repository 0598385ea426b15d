/*
 * Maps models to views: template editor models get a TemplateEditorView and placeholder selection
 * models get a PlaceHolderSelectView. GetRanking rates exactly these two model families as
 * Primary.
 */
using Braveren.AppFramework.WPF;

namespace TemplateEditor
{
    public class TemplateEditorViewFactory : IViewFactory
    {
        #region IViewFactory 成员

        public IView Create(IModel model, MvViewHint hint)
        {
            TemplateEditorModel templateEditorModel = null;
            // IsAssignableFrom also matches subclasses; the new view is returned without being
            // given the model in this method.
            if (typeof(TemplateEditorModel).IsAssignableFrom(model.GetType()))
            {
                templateEditorModel = model as TemplateEditorModel;
                return new TemplateEditorView();
            }
            PlaceHolderSelectModel _placeHolderSelectModel = null;
            //为文件激活PlaceholderSelect窗口
            if (typeof(PlaceHolderSelectModel).IsAssignableFrom(model.GetType()))
            {
                _placeHolderSelectModel = model as PlaceHolderSelectModel;
                return new PlaceHolderSelectView();
            }

            // Other models get no view, which matches the CanNot ranking below.
            return null;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (typeof(TemplateEditorModel).IsAssignableFrom(model.GetType())
                || typeof(PlaceHolderSelectModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.Primary;
            }
            return MvRanking.CanNot;
        }

        #endregion
    }
}
