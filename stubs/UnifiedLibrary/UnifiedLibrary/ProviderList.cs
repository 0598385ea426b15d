// Stand-in for the cloud library's provider list: the providers of one category and capability filter, asked from the cloud manager.
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace UnifiedLibrary
{
    internal class ProviderList : NativeObject
    {
        private readonly CloudConnector _connector;
        private List<Provider> _providers = new List<Provider>();

        internal readonly uint Categories;
        internal readonly uint Capabilities;

        internal ProviderList(CloudConnector connector, uint categories, uint capabilities)
        {
            _connector = connector;
            Categories = categories;
            Capabilities = capabilities;
        }

        /// <summary>
        /// Replaces the list with the cloud manager's answer; on an error answer the list is kept.
        /// </summary>
        internal bool Update()
        {
            XElement response = _connector.SendRequest(new XElement("Req",
                new XAttribute("Cmd", "GetProviderList"),
                new XAttribute("AppId", _connector.AppId),
                new XAttribute("Categories", Categories),
                new XAttribute("Capabilities", Capabilities),
                new XAttribute("AppVersion", _connector.AppVersion),
                new XAttribute("Culture", _connector.Culture)));
            if (response == null)
            {
                return false;
            }
            List<Provider> providers = new List<Provider>();
            foreach (XElement node in response.Elements("Provider"))
            {
                Provider provider = new Provider();
                provider.ID = int.Parse((string)node.Element("ID") ?? "0", CultureInfo.InvariantCulture);
                provider.Name = (string)node.Element("Name");
                provider.Categories = uint.Parse((string)node.Element("Category") ?? "0", CultureInfo.InvariantCulture);
                provider.Capabilities = uint.Parse((string)node.Element("Capabilities") ?? "0", CultureInfo.InvariantCulture);
                provider.WebAppUrl = (string)node.Element("WebAppURL");
                provider.AppId = _connector.AppId;
                providers.Add(provider);
            }
            lock (this)
            {
                _providers = providers;
            }
            return true;
        }

        internal Provider Find(string name)
        {
            lock (this)
            {
                return _providers.Find(p => string.Compare(p.Name, name, true) == 0);
            }
        }
    }
}
