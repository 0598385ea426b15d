// Stand-in for the native vfcore type SessionHandle (an open document of the engine), which the C++/CLI glue handles by pointer.
namespace vfcore
{
	public struct SessionHandle
	{
		/// <summary>The document in the engine's document store.</summary>
		public uint DocId;

		public unsafe CPNGObject* GetRootObject()
		{
			return NativeDocumentStore.GetRoot(DocId);
		}
	}
}
