// Stand-in for the in-product purchase adapter's restore kinds.
namespace IPPCS
{
    public enum IPP_RestoreType
    {
        IPP_RESTORE_NO_INSTALL,
        IPP_RESTORE_INSTALL_WITH_KEY
    }
}
