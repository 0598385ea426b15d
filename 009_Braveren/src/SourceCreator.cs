internal class SourceCreator
{
    /// <summary>
    /// Only static members may be used; the private constructor blocks instances.
    /// </summary>
    private SourceCreator() { }  // Do not ever expose a public constructor!! Only use static methods of this class.

}
