/*
 * Supplies the view for the startup page setting: GetRanking reports Ok only when the model is a
 * StartupPageSettingModel or a type derived from it, and CantDo otherwise. Create then returns a
 * new StartupPageSettingView without looking at the model or the hint.
 */
namespace Desktop.Control_Panel
{
    using System.Reflection;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.EditorComponents.ControlPanelComponents;

    internal class StartupPageSettingViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new StartupPageSettingView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (typeof(StartupPageSettingModel).IsAssignableFrom(
                    model.GetType()))
            {
                return MvRanking.Ok;
            }
            return MvRanking.CantDo;
        }

        #endregion
    }
}
