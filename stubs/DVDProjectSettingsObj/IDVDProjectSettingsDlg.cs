// Stands in for the DVDProjectSettingsObj COM library: the engine's project settings dialog.
namespace DVDProjectSettingsObj
{
	public interface IDVDProjectSettingsDlg
	{
	}
}
