/*
 * Channel and severity numbers passed to ResDebug.wPrintf, as InlayToolTip does with User and
 * Error.
 */
namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
	internal static class RD
	{
		public static uint User = 804;
        public static uint CriticalError = 0;
		public static uint Error = 1;
		public static uint Warning = 2;
		public static uint Info = 3;
		public static uint Perf = 4;
	}
}
