// Stand-in for the in-product purchase adapter's store item.
using System.Collections.Generic;

namespace IPPCS
{
    public class IPP_Item
    {
        public string id;
        public string internal_name;
        public string list_price_formated;
        public string sale_price_formated;
        public string currency_code;
        public List<IPP_Metadata> metadata_list = new List<IPP_Metadata>();
        public IPP_LocalData local_data = new IPP_LocalData();
    }
}
