/*
 * Offers a DVD editor view, ranking itself Custom only for models whose runtime type is exactly
 * DVDEditorModel.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Editors.DVDEditorNS
{
	public class DVDEditorViewFactory : IViewFactory
	{
		public IView Create(IModel model, MvViewHint hint)
		{
			IView view = new DVDEditorView();
			return view;
		}
		
		public MvRanking GetRanking(IModel model, MvViewHint hint)
		{
			MvRanking mvRank = MvRanking.Unable;
			// An exact type match, so subclasses of DVDEditorModel stay Unable.
			if (typeof(DVDEditorModel) == model.GetType())
			{
				mvRank = MvRanking.Custom;
			}
			return mvRank;
		}
	}
}
