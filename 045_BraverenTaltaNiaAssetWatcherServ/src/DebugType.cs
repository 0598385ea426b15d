namespace Braveren.TaltaNia.AssetWatcherService
{
	/// <summary>
	/// Trace users of the asset services, for ResDebug.
	/// </summary>
	internal static class DebugType
	{
		public const uint Service = 6u;
	}
}
