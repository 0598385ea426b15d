namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement
{
    // enum for capture device type   
    public enum CaptureDeviceType
    {
        /// <summary>
        /// Unknown comes last, after the known types.
        /// </summary>
        DVHDV,      // DVHDV device  
        Camera,     // Camera
        Unknown,    // Unknown type           
    }
}
