// Stands in for the DVDBValidateDlg COM library's validation dialog; no dialog is shown here and nothing is reported.
namespace DVDBValidateDlg
{
	public class CDVDBValidateDlgObjClass : IDVDBValidateDlgObj
	{
		public void Validate(int parentWindow, object projectData, int showDialog)
		{
		}
	}
}
