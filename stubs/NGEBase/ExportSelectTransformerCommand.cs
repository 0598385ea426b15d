// Stand-in for the native side of S_iaf_NGEBase's transformer choice: the chosen transformer's default parameter set
// is written into the export collection, which makes it the collection's transformer.
using vfcore;

namespace Braveren.ElrenoServices
{
	internal partial class ExportSelectTransformerCommand
	{
		public unsafe override bool OnDoEditExport(MetricPair* iNGCollection)
		{
			return RewriteProperty(iNGCollection, GetDefaultParameters(_operatorId));
		}
	}
}
