/*
 * Opaque 16-byte native struct whose Delete passes the given pointer to the native deleter.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct XmlEDL_Property
{
  private long _data;

  [SpecialName]
  public static unsafe void Delete(XmlEDL_Property* property)
  {
    NativeMethods.DeleteXmlEdlProperty(property);
  }
}
