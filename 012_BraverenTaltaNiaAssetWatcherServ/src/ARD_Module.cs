namespace Braveren.TaltaNia.AssetWatcherService
{
	/// <summary>
	/// Trace users of the asset watchers, for ResDebug.
	/// </summary>
	internal static class ARD_Module
	{
		public const uint AssetWatcher = 6u;
	}
}
