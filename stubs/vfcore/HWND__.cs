// Stand-in for the Windows or C runtime type HWND__, which the C++/CLI glue only handles by pointer.
public struct HWND__
{
}
