// Stands in for the DVDProjectSettingsObj COM library's settings dialog; the program shows its own settings window instead.
namespace DVDProjectSettingsObj
{
	public class CDVDProjectSettingsDlgClass : IDVDProjectSettingsDlg
	{
	}
}
