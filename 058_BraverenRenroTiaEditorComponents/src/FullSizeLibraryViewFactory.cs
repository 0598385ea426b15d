/*
 * Supplies the full-size library view to the view selection framework. GetRanking reports Ideal
 * only for a model implementing IRichLibraryModel when the hint carries no config, and Wrong
 * otherwise. Create builds the view by pairing the model with a new FullSizeLibraryControl.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class FullSizeLibraryViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new FullSizeLibraryView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (model is IRichLibraryModel && (null == hint.config))
            {
                return MvRanking.Ideal;
            }
            else
            {
                return MvRanking.Wrong;
            }
        }

        #endregion
    }

    class FullSizeLibraryView : RichLibraryView
    {
        #region RichLibraryView Members

        public override string ViewName {
            get {
                return "FullSizeLibraryView";
            }
        }
        #endregion

        /// <summary>
        /// Each view gets its own new control instance, passed together with the model to the
        /// RichLibraryView base.
        /// </summary>
        public FullSizeLibraryView(IModel model):base(model, new FullSizeLibraryControl())
        {
        }
    }
}
