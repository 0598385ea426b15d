// Stands in for the DVDBValidateDlg COM library's validation dialog: it checks the project for what the disc program reads from it (titles, and each title's video) and shows what it found in a Windows Forms message box; without the dialog a fault comes back as the call's failing HRESULT.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DSProjectData;

namespace DVDBValidateDlg
{
	public class CDVDBValidateDlgObjClass : IDVDBValidateDlgObj
	{
		private const int E_RPLS_RECORD_TITLE_FIRST = unchecked((int)0x8004521E);
		private const int E_FILE_NOT_FOUND = unchecked((int)0x80070002);

		public void Validate(int parentWindow, object projectData, int showDialog)
		{
			IDSProjectData project = (IDSProjectData)projectData;
			List<string> faults = new List<string>();
			int code = 0;
			if (project.TitleCount == 0)
			{
				faults.Add("The project has no titles.");
				code = E_RPLS_RECORD_TITLE_FIRST;
			}
			for (int i = 0; i < project.TitleCount; i++)
			{
				IDSTitle title = (IDSTitle)project.GetTitle(i);
				string source = string.IsNullOrEmpty(title.Source) ? title.GetSourceFromProd() : title.Source;
				if (!File.Exists(source))
				{
					faults.Add(string.Format("Title {0}: its video {1} is missing.", i + 1, source));
					if (code == 0)
						code = E_FILE_NOT_FOUND;
				}
			}
			if (showDialog != 0)
				ShowFaults(faults);
			else if (code != 0)
				throw new COMException(string.Join(" ", faults), code);
		}

		private static void ShowFaults(List<string> faults)
		{
			string text = faults.Count == 0 ? "The project is ready to be made." : string.Join("\n", faults);
			MessageBox.Show(text, "Project check", MessageBoxButtons.OK, faults.Count == 0 ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
		}
	}
}
