// Stand-in for the Windows or C runtime type tagSAFEARRAY, which the C++/CLI glue only handles by pointer.
public struct tagSAFEARRAY
{
}
