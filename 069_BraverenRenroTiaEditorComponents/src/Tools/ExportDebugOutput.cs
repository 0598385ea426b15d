namespace Braveren.RenroTia.EditorComponents.Export.Tools
{
	/// <summary>
	/// Lower numbers are more severe, so filtering by a maximum level keeps Fatal, which is 0, and
	/// everything above it in severity.
	/// </summary>
	public enum ExportDebugLevel : uint 
	{ 
		Fatal = 0,
		Error = 1,
		Warning = 2,
		Trace = 3
	}
	 
	// Sub system which can use the debug facility
	public enum ExportDebugUser : uint
	{
		/// <summary>
		/// These values are set explicitly, so a new member needs its own number. The next free
		/// value after those shown is 460.
		/// </summary>
		ExportSettingsManager = 457,
		System = 458,
		ExportDeviceManagerCtrl = 459,
	}
}
