/*
 * Adds no behaviour of its own; the constructor passes the ObjectHandle unchanged to the CDocument
 * base.
 */
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;


public class CStaticDocument : CDocument
{
    public CStaticDocument(ObjectHandle wcpDoc)
        : base(wcpDoc)
    {
    }
}
