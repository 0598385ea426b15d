using Braveren.ElrenoServices;

namespace InteropUtil
{
    /// <summary>
    /// Converts Managed GUID to Native GUID and Vice Versa
    /// </summary>
    internal class GuidConverter
    {
    }
}
