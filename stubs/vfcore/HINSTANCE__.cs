// Stand-in for the Windows or C runtime type HINSTANCE__, which the C++/CLI glue only handles by pointer.
public struct HINSTANCE__
{
}
