// Stand-in for the native interface look-ups of the S_iaf_NGEBase glue (its Module1 entry points).
internal partial class Module1
{
	// Without the engine an object's speed interface is the object itself.
	internal static unsafe INGSpeed* GetSpeedInterface(vfcore.PaletteRef* obj)
	{
		return (INGSpeed*)obj;
	}

	// A native buffer's copy and release: without the engine a buffer holds no native memory.
	internal static unsafe void pdu(std.NativeBuffer* target, std.NativeBuffer* source)
	{
	}

	internal static unsafe void jev(std.NativeBuffer* buffer)
	{
	}

	// A native bitmap buffer's release: without the engine it holds no native memory.
	internal static unsafe void mib(vfcore.DibBuffer* dib)
	{
	}
}
