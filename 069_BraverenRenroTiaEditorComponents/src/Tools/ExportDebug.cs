using System;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Export.Tools
{
	/// <summary>
	/// The export components' trace output, by sub system and level.
	/// </summary>
	public static class ExportDebug
	{
		public static void Write(ExportDebugLevel level, string message)
		{
			Write(ExportDebugUser.System, level, message);
		}

		public static void Write(ExportDebugUser user, ExportDebugLevel level, string message)
		{
			DebugLog.Traceln((uint)user, (uint)level, "{0}", message);
		}
	}
}
