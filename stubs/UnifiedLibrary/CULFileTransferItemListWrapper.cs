// Stand-in for the cloud library's C++ item list wrapper: a counted reference to a item list and the position of its enumeration.
using UnifiedLibrary;

internal unsafe struct CULFileTransferItemListWrapper
{
    internal IULFileTransferItemList* _list;
    internal int _position;
}
