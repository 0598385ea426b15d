using Braveren.ElrenoServices;

namespace InteropUtil
{
    /// <summary>
    /// Converts Managed GUID to Native GUID and Vice Versa
    /// </summary>
    internal class GuidConverter
    {
        public static _GUID GuidToGUID(ref System.Guid guid)
        {
            return new _GUID(guid);
        }
    }
}
