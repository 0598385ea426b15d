/*
 * Hosts the timeline player's "Inlay" view inside a Grid as the 360 preview. It looks that view up
 * by hint through ModelViewManager and registers it as a nested view.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// The timeline's 360 preview view: shows the inlay of the timeline player that its
	/// PanoPreviewModel wraps.
	/// </summary>
	public class PanoPreview : View
	{
		private readonly Grid _userControl = new Grid();

		public override string ViewName
		{
			get { return "PanoPreview"; }
		}

		public override FrameworkElement UIElement
		{
			get { return _userControl; }
		}

		public override void CreateChildViews()
		{
			base.CreateChildViews();

			PanoPreviewModel model = Model as PanoPreviewModel;
			// Without a PanoPreviewModel that has a player, the grid stays empty.
			if (model == null || model.M_Player == null)
				return;

			IView inlayView = ModelViewManager.GetView(model.M_Player, new MvViewHint(MvExpertLevel.Novice, "Inlay"));
			if (inlayView != null)
			{
				// The view is registered as nested before its element is added, so the view
				// manager and the visual tree both hold it.
				AddNestedView(inlayView);
				_userControl.Children.Add(inlayView.UIElement);
			}
		}
	}
}
