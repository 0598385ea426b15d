// Stand-in for the cloud library's C++ item wrapper: a counted reference to a item.
using UnifiedLibrary;

internal unsafe struct CULFileTransferItemWrapper
{
    internal IULFileTransferItem* _item;
}
