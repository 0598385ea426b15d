/*
 * Offers ImportEditorView for any model that is an ImportEditorModel or derives from one; Create
 * builds a new view on every call and ignores the model and hint.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Editors.ImportEditor
{
	public class ImportEditorViewFactory : IViewFactory
	{
		#region IViewFactory Members

		public IView Create(IModel model, MvViewHint hint)
		{
			return new ImportEditorView();
		}

		public MvRanking GetRanking(IModel model, MvViewHint hint)
		{
			if (!typeof(ImportEditorModel).IsAssignableFrom(model.GetType()))
				return MvRanking.CanNotHandle;

			return MvRanking.CanHandle;
		}

		#endregion
	}
}
