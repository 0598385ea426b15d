// Stand-in for the in-product purchase adapter's key/value metadata.
namespace IPPCS
{
    public struct IPP_Metadata
    {
        public string key;
        public string value;
    }
}
