using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.CancelAutoplay
{
    /// <summary>
    /// Answers the shell's hardware events for devices that are no volume (video cameras,
    /// portable devices), which the volume query does not cover.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class VideoCameraAutoplayHandler : RotAutoplayController, IHWEventHandler
    {
        private static readonly Guid HandlerClassId = new Guid("6C0F3A5E-2B8D-4E8A-9C41-7D2E5B1F0A93");

        protected override Guid MonikerClassId
        {
            get { return HandlerClassId; }
        }

        public int Initialize(IntPtr initCmdLine)
        {
            return S_OK;
        }

        /// <summary>
        /// S_FALSE keeps the shell from going on with the device's autoplay.
        /// </summary>
        public int HandleEvent(StringBuilder deviceId, StringBuilder altDeviceId, StringBuilder eventType)
        {
            string path = deviceId != null ? deviceId.ToString() : null;
            string label = altDeviceId != null ? altDeviceId.ToString() : null;
            return ShouldCancel(path, AutoplayContent.AutoPlayMovies, label) ? S_FALSE : S_OK;
        }

        public int HandleEventWithContent(IntPtr deviceId, IntPtr altDeviceId, IntPtr eventType, IntPtr pDataObject)
        {
            string path = deviceId != IntPtr.Zero ? Marshal.PtrToStringUni(deviceId) : null;
            string label = altDeviceId != IntPtr.Zero ? Marshal.PtrToStringUni(altDeviceId) : null;
            return ShouldCancel(path, AutoplayContent.AutoPlayMovies, label) ? S_FALSE : S_OK;
        }
    }
}
