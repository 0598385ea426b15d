// Stands in for the DSProjectData COM library (the disc-authoring project model): the DiscFormat values.
// The DF_ names are another version's spelling of the same five formats: the disc size list offers
// DVD sizes for DF_BD25 and DF_BD50_DL (DVD and AVCHD, which is written on DVDs), Blu-ray sizes for
// DF_BD25_BD50 and DF_BD50_BD100 (BDMV and BDAV), and Ultra HD sizes for DF_UHDBD25_UHDBD50.
namespace DSProjectData
{
	public enum DiscFormat
	{
		eDVD = 0,
		eAVCHD = 1,
		eBDMV = 2,
		eBDAV = 3,
		eUHDBR = 4,
		DF_BD25 = eDVD,
		DF_BD50_DL = eAVCHD,
		DF_BD25_BD50 = eBDMV,
		DF_BD50_BD100 = eBDAV,
		DF_UHDBD25_UHDBD50 = eUHDBR,
	}
}
