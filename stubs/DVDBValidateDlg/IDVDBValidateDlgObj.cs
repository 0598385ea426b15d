// Stands in for the DVDBValidateDlg COM library: the engine's dialog that checks a project before it is made.
namespace DVDBValidateDlg
{
	public interface IDVDBValidateDlgObj
	{
		void Validate(int parentWindow, object projectData, int showDialog);
	}
}
