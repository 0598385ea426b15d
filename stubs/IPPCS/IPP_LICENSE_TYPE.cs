// Stand-in for the in-product purchase adapter's licence kinds.
namespace IPPCS
{
    public enum IPP_LICENSE_TYPE
    {
        IPP_user_standard,
        IPP_user_trial,
        IPP_distributor
    }
}
