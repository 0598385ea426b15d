namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework;

    /// <summary>
    /// Model behind the panel in the settings inspector that restores earlier purchases.
    /// </summary>
    public interface IRestorePurchaseInspectorControlPanelModel : IPublicInterface
    {
    }
}
