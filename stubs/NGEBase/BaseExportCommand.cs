// Stand-in for the native side of S_iaf_NGEBase's export commands: the edit each makes on its export collection.
// Each export command makes its own edit: the parameter set's command in 009 itself, the commands that choose a
// transformer, a preset or a range and the one that edits the parameters in their native halves beside this one. The
// engine's edit below (NativeEdit) serves a command without one.
using vfcore;

abstract partial class BaseExportCommand
{
	protected unsafe bool EditExportCollection(MetricPair* iNGCollection)
	{
		return NativeEdit.Apply(this, iNGCollection);
	}
}
