// Stand-in for the native side of S_iaf_NGEBase's export commands: the edit each makes on its export collection.
// The commands that choose a transformer or a range have their own native halves beside this one; the other export
// commands' edits are the engine's (NativeEdit).
using vfcore;

abstract partial class BaseExportCommand
{
	protected unsafe bool EditExportCollection(MetricPair* iNGCollection)
	{
		return NativeEdit.Apply(this, iNGCollection);
	}
}
