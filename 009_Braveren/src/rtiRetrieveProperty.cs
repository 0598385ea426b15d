/*
 * Concrete RetrievePropertyWrapper whose two constructors only hand off to the base class.
 */
using vfcore;
using Braveren.AppFramework;

/// <summary>
/// Wrapper for IRetrieveProperty
/// </summary>
public unsafe class rtiRetrieveProperty : RetrievePropertyWrapper
{
    public unsafe rtiRetrieveProperty(ChannelHandle* pObj) : base(pObj)
    {
    }

    public rtiRetrieveProperty()
    {
    }
}
