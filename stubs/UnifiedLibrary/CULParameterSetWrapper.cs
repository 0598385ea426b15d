// Stand-in for the cloud library's C++ parameter set wrapper: a counted reference to a parameter set and the position of its enumeration.
using UnifiedLibrary;

internal unsafe struct CULParameterSetWrapper
{
    internal IULParameterSet* _set;
    internal int _position;
}
