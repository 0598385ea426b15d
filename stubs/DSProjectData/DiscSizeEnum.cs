// Stands in for the DSProjectData COM library (the disc-authoring project model): the DiscSizeEnum values.
namespace DSProjectData
{
	public enum DiscSizeEnum
	{
		digm_dvd47 = 0,
		digm_dvd85 = 1,
		digm_dvd14 = 2,
		digm_BD25 = 3,
		digm_BD50 = 4,
		digm_uhd_bluray_100 = 5,
		digm_uhd_bluray_128 = 6,
	}
}
