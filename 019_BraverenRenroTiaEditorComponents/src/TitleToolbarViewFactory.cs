/*
 * Creates TitleToolbarView for any model it is handed, and ranks models assignable to
 * TitleToolbarModel as Best and all others as Incompatible, regardless of the hint.
 */
using System;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
	public class TitleToolbarViewFactory : IViewFactory
	{
		public IView Create(IModel model, MvViewHint hint)
		{
			return new TitleToolbarView(model);
		}

		public MvRanking GetRanking(IModel model, MvViewHint hint)
		{
			Type modelType = model.GetType();

			if (!typeof(TitleToolbarModel).IsAssignableFrom(modelType))
				return MvRanking.Incompatible;

			return MvRanking.Best;
		}
	}
}
