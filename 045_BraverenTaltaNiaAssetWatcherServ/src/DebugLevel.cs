namespace Braveren.TaltaNia.AssetWatcherService
{
	/// <summary>
	/// Trace levels of the asset services, for ResDebug.
	/// </summary>
	internal static class DebugLevel
	{
		public const uint Verbose = 20u;
	}
}
