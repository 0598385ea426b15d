using System;
using System.Runtime.InteropServices;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.CancelAutoplay
{
    /// <summary>
    /// Answers the shell's autoplay query for volumes (memory cards, discs, drives).
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class VolumeAutoplayController : RotAutoplayController, IQueryCancelAutoPlay
    {
        // The shell looks up an IQueryCancelAutoPlay registered under this class id.
        private static readonly Guid CLSID_QueryCancelAutoPlay = new Guid("331F1768-05A9-4ddd-B86E-DAE34DDC998A");

        protected override Guid MonikerClassId
        {
            get { return CLSID_QueryCancelAutoPlay; }
        }

        /// <summary>
        /// S_FALSE cancels autoplay for the volume, S_OK lets it go ahead.
        /// </summary>
        public int AllowAutoPlay(string pszPath, AutoplayContent dwContentType, string pszLabel, int dwSerialNumber)
        {
            return ShouldCancel(pszPath, dwContentType, pszLabel) ? S_FALSE : S_OK;
        }
    }
}
