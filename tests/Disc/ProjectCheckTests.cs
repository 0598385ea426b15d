using System.IO;
using System.Runtime.InteropServices;
using Cyrofen.MyDVDApp.Models;
using DSProjectData;
using DSProjectUtilitiesCOMLib;
using DVDBValidateDlg;
using Xunit;

namespace Tests.Disc
{
	/// <summary>
	/// The engine's project check, given a project as the disc program makes it (without its
	/// dialog, so a fault comes back as the call's HRESULT).
	/// </summary>
	public class ProjectCheckTests
	{
		[Fact]
		public void AProjectWithoutTitlesOrWithAMissingVideoIsReported()
		{
			CDSProjectUtilitiesProxyClass proxy = new CDSProjectUtilitiesProxyClass();
			CDSProjectDataClass project = (CDSProjectDataClass)proxy.NewProject((int)DiscFormat.eDVD, 1, 0, 1);
			IDVDBValidateDlgObj validator = new CDVDBValidateDlgObjClass();
			COMException empty = Assert.Throws<COMException>(() => validator.Validate(0, project, 0));
			Assert.Equal(unchecked((int)VideoCoreError.E_RPLS_RECORD_TITLE_FIRST), empty.ErrorCode);

			string video = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mpg");
			File.WriteAllText(video, "video");
			proxy.AddTitle(project, video, 0);
			validator.Validate(0, project, 0);
			File.Delete(video);
			COMException missing = Assert.Throws<COMException>(() => validator.Validate(0, project, 0));
			Assert.Contains(video, missing.Message);
		}
	}
}
