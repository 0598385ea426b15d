/*
 * Wraps a cloud provider for use as a list entry and exposes it through Provider; ToString returns
 * the provider's Name, so any text display of the holder shows that name.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.ULServices;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class CloudPrviderHolder
    {
        private IULSProvider _provider;

        public CloudPrviderHolder(IULSProvider provider)
        {
            _provider = provider;
        }

        public IULSProvider Provider
        {
            get { return _provider; }
        }

        public override string ToString()
        {
            return _provider.Name;
        }
    }
}
