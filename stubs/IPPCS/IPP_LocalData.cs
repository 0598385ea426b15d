// Stand-in for the in-product purchase adapter's local state of an item.
namespace IPPCS
{
    public class IPP_LocalData
    {
        public bool is_purchased;
    }
}
