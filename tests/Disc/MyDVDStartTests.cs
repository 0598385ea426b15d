using System.IO;
using Cyrofen.MyDVDApp.Utility;
using Xunit;

namespace Tests.Disc
{
	/// <summary>
	/// The disc program's start as far as it runs without WPF: App.OnStartup's first steps, the
	/// feature certificate beside the program and the in-product messaging, both refusing here.
	/// </summary>
	public class MyDVDStartTests
	{
		[Fact]
		public void ARefusingCertificateLeavesEveryDiscTypeOffAndTheMessagingMakesNoCore()
		{
			string appRoot = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(appRoot);
			File.WriteAllText(Path.Combine(appRoot, "MyDVD.rxc"), "certificate");
			try
			{
				UtilityFunction.InitApplicationFeatueFromConfigurationFile(appRoot);
				UtilityFunction.Init_ICPU1(appRoot);

				Assert.DoesNotContain(true, UtilityFunction.CheckAllowedProjectTypesFromConfiguraionFile().Values);
				Assert.False(UtilityFunction.BDProjectEnabled());
				Assert.DoesNotContain(true, UtilityFunction.CheckUpgradeAndRegisterAllowedFromConfiguraionFile().Values);
				Assert.Equal("MyDVD", UtilityFunction.GetProductNameFromConfigurationFile()["product-name"]);
				Assert.Null(UtilityFunction.ipcuCore);
			}
			finally
			{
				Directory.Delete(appRoot, true);
			}
		}
	}
}
