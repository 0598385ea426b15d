/*
 * Concrete ResolutionWrapper whose two constructors only defer to the base class.
 */
using vfcore;
using Braveren.AppFramework;

public unsafe class rtiGetResolution : ResolutionWrapper
{
    public unsafe rtiGetResolution(ChannelHandle* pObj) : base(pObj)
    {
    }

    public rtiGetResolution()
    {
    }
}
