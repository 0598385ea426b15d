/*
 * Describes one hardware output: an id, a none flag, and driver and output names.
 */
namespace Braveren.TaltaNia
{
    public struct RTHWOutputInfo
    {
        public int ID;
        public bool bNone;
        public string DriverName;
        public string OutputName;
    }
}
