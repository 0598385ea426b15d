/*
 * Status values for reading a disc, with OK as zero.
 */
namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public enum DVDBDReadResult
    {
        OK=0,
        Reading,
        EndReading,
        Error,
        Protected,
        CanNotBeOpened,
        FileSystem,
        Purchase
    }
}
