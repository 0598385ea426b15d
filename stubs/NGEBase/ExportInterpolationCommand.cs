// Stand-in for the native side of S_iaf_NGEBase's export parameter edit: the command's actions are applied to the
// export collection's parameters as the operator property helper applies such actions, and the changed parameter set
// becomes the collection's.
using Braveren.AppFramework;
using Braveren.TaltaNia;
using vfcore;

namespace Braveren.ElrenoServices
{
	internal partial class ExportInterpolationCommand
	{
		public unsafe override bool OnDoEditExport(MetricPair* iNGCollection)
		{
			if (!IsInitialized)
				return false;
			IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
			return helper != null && RewriteProperty(iNGCollection, helper.ModifyOperator(GetCurrentParameters(), _actions, MTime.Zero));
		}
	}
}
