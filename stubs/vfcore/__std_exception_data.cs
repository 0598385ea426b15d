// Stand-in for the Windows or C runtime type __std_exception_data, which the C++/CLI glue only handles by pointer.
public struct __std_exception_data
{
}
