/*
 * Contract for a panel that can be asked to show its reset-and-backup view for a property, given
 * by sender and name.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework;

    public interface IResetRalveTiaInspectorControlPanelModel : IPublicInterface
    {
        void OnShowResetAndBackupRalveTiaControlPanel(ValuePropertyBase sender, string propertyname);
    }
}
