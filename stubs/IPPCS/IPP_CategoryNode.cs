// Stand-in for the in-product purchase adapter's catalogue node.
using System.Collections.Generic;

namespace IPPCS
{
    public class IPP_CategoryNode
    {
        public string id;
        public List<IPP_Metadata> metadata_list = new List<IPP_Metadata>();
        public List<IPP_Item> item_list = new List<IPP_Item>();
        public List<IPP_CategoryNode> children = new List<IPP_CategoryNode>();
    }
}
