// Stand-in for the in-product purchase adapter's restore callback.
namespace IPPCS
{
    public delegate bool RestorePurchasesCallback(string item_id, IPP_LocalData item_local_data, ref IPP_RestoreType restore_type, ref string install_key, ref string install_folder_path, ref string commandline_vars);
}
