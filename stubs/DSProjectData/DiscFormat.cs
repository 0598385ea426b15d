// Stands in for the DSProjectData COM library (the disc-authoring project model): the DiscFormat values.
namespace DSProjectData
{
	public enum DiscFormat
	{
		eDVD = 0,
		eAVCHD = 1,
		eBDMV = 2,
		eBDAV = 3,
		eUHDBR = 4,
		DF_BD25 = 0x10,
		DF_BD50_DL = 0x11,
		DF_BD25_BD50 = 0x12,
		DF_BD50_BD100 = 0x13,
		DF_UHDBD25_UHDBD50 = 0x14,
	}
}
