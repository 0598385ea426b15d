/*
 * Supplies the WPF view for a RelinkMissingMediaModel. The factory claims only that model type,
 * and the view wraps a relink control whose data context is a view model built from the model,
 * together with a callback that ends the hosting dialog.
 */
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Factory for RelinkMissingMediaView
    /// </summary>
    public class RelinkMissingMediaViewFactory : IViewFactory
    {
		public IView Create(IModel model, MvViewHint hint)
		{
			return new RelinkMissingMediaView();
		}

		public MvRanking GetRanking(IModel model, MvViewHint hint)
		{
			// Any other model type ranks NotPossible, so this view is chosen only for the relink
			// model or types derived from it.
			if (!typeof(RelinkMissingMediaModel).IsAssignableFrom(model.GetType()))
				return MvRanking.NotPossible;

			return MvRanking.Best;
		}
    }

    class RelinkMissingMediaView : View
    {
        private FrameworkElement _missingMediaCtrl;

        public RelinkMissingMediaView()
        {
            _missingMediaCtrl = new RelinkMissingMediaControl();
        }

        public override string ViewName
        {
            get
            {
                return "RelinkMissingMediaView";
            }
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _missingMediaCtrl;
            }
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            var missedMediaModel = (RelinkMissingMediaModel)Model;

            var vm = new RelinkMissingMediaViewModel(missedMediaModel, CloseWindow);

            _missingMediaCtrl.DataContext = vm;
        }

        private void CloseWindow(bool allRelinked)
        {
            // Setting DialogResult on the window that hosts the control closes it when it was
            // opened as a dialog, with allRelinked as the result.
            Window.GetWindow(UIElement).DialogResult = allRelinked;
        }
    }
}
