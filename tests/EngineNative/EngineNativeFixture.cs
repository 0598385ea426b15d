using System;
using System.IO;
using Braveren.AppFramework;
using Xunit;

namespace Tests.EngineNative
{
	/// <summary>
	/// Points the user data folders at a fresh temporary folder and starts the system part as the
	/// program's extender manager does, which publishes the settings.
	/// </summary>
	public class EngineNativeFixture : IDisposable
	{
		public readonly string Root = Path.Combine(Path.GetTempPath(), "EngineNative" + Guid.NewGuid().ToString("N"));
		private readonly string _config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		private readonly string _data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

		public EngineNativeFixture()
		{
			Directory.CreateDirectory(Root);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
			Assert.Equal(ExtenderRegistration.Error.NoError, new CSystemRegistration().Init());
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _config);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", _data);
			try { Directory.Delete(Root, true); }
			catch (IOException) { }
		}
	}

	[CollectionDefinition("EngineNative")]
	public class EngineNativeCollection : ICollectionFixture<EngineNativeFixture>
	{
	}
}
