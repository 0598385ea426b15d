// Stand-in for the in-product purchase adapter's welcome window callback parameter.
using System.Runtime.InteropServices;

namespace IPPCS
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct IPP_Callback_Param
    {
        public string name;
        public string value;
    }
}
