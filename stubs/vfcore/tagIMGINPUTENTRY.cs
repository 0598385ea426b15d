// Stand-in for the Windows or C runtime type tagIMGINPUTENTRY, which the C++/CLI glue only handles by pointer.
public struct tagIMGINPUTENTRY
{
}
