/*
 * Public contract with one call that announces a filter status change.
 */
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    public interface IDVDFilterManager : IPublicInterface
    {
        void NotifyFilterStatusChanged();
    }
}
