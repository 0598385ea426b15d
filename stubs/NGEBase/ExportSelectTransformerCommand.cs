// Stand-in for the native side of S_iaf_NGEBase's transformer choice: the chosen transformer's default parameter set
// is written into the export collection, which makes it the collection's transformer, with no preset applied yet.
using vfcore;

namespace Braveren.ElrenoServices
{
	internal partial class ExportSelectTransformerCommand
	{
		public unsafe override bool OnDoEditExport(MetricPair* iNGCollection)
		{
			if (!RewriteProperty(iNGCollection, GetDefaultParameters(_operatorId)))
				return false;
			NativeExportCollection.SetPreset(iNGCollection, null);
			return true;
		}
	}
}
