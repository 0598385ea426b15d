// Stand-in for the native side of the S_iaf_NGEBase command base: the edits its C++ part makes on a command's target object.
using Braveren.TaltaNia;
using vfcore;

public abstract partial class BaseSingleObjectCommand
{
	/// <summary>
	/// Writes the operator property into the collection (a smart or export collection).
	/// </summary>
	protected unsafe bool RewriteProperty(MetricPair* iNGCollection, IOperatorProperty iOP)
	{
		return Module1.RewriteProperty(iNGCollection, iOP);
	}
}
