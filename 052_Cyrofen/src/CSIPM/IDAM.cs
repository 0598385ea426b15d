using MSXML2;

namespace CSIPM
{
	//##ModelId=4935E1A80138
	public interface IDAM
	{
		//##ModelId=4935E1A801C6
		ePCU_FUNCTIONS_RETURN GetCategoryXML(out string strXMLBuffer, out int n);
		//##ModelId=4935E1A801D5
		ePCU_FUNCTIONS_RETURN Search(string search, int eSortOrder, int ePCUExclude, string entitlement, int nStartIndex, int nCount, out int nTotalRecords, out IXMLDOMDocument2 assets);
		//##ModelId=4935E1A801E5
		ePCU_FUNCTIONS_RETURN SearchCategoryNode(string categoryNodePath, int eSortOrder, string entitlement, int nStartIndex, int nCount, out int nTotalRecords, out IXMLDOMDocument2 assets);
		//##ModelId=4935E1A801F3
		ePCU_FUNCTIONS_RETURN DownloadFile(string fileURL, bool bSilent, string strDestinationPath, bool bAsync);
		//##ModelId=4935E1A80202
		ePCU_FUNCTIONS_RETURN DownloadFiles(string filesURLList, bool bSilent, string strDestinationPath, bool bAsync);
		//##ModelId=4935E1A80211
		ePCU_FUNCTIONS_RETURN GetAssetData(string assetId, out IXMLDOMDocument assets);
		//##ModelId=4935E1A80220
		void Release(bool bNoUse);
	}
}
