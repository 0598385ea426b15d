namespace Tests
{
    /// <summary>The id of a document's top-level object, as the engine's object paths spell it.</summary>
    internal static unsafe class ObjectIds
    {
        public static NGID Of(uint doc, uint element)
        {
            uint* path = stackalloc uint[2];
            path[0] = element;
            path[1] = 0;
            return new NGID(doc, path);
        }
    }
}
