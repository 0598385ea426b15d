namespace msclr.interop
{
    /// <summary>
    /// Base of the marshaling helpers kept by a marshal_context.
    /// </summary>
    internal class context_node_base
    {
        public static bool _Needs_Context = true;
    }
}
