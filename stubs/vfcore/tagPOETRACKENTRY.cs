// Stand-in for the Windows or C runtime type tagPOETRACKENTRY, which the C++/CLI glue only handles by pointer.
public struct tagPOETRACKENTRY
{
}
