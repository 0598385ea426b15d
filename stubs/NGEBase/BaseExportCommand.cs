// Stand-in for the native side of S_iaf_NGEBase's export commands: the edit each makes on its export collection.
// A command's native half reads the values its setters kept (the command's own fields, which the command
// sequence serializes with it): a chosen transformer writes its default parameter set into the collection,
// which makes it the collection's transformer; a range is kept by the collection and handed to the export
// state. The other export commands' edits are the engine's (NativeEdit).
using System.Reflection;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using vfcore;

abstract partial class BaseExportCommand
{
	protected unsafe bool EditExportCollection(MetricPair* iNGCollection)
	{
		if (this is ExportSelectTransformerCommand)
		{
			return RewriteProperty(iNGCollection, GetDefaultParameters(Carried<OperatorId>("_operatorId")));
		}
		if (this is ExportSelectMarkInOutCommand)
		{
			MTime markIn = Carried<MTime>("_markIn");
			MTime markOut = Carried<MTime>("_markOut");
			if (!SetMarkInOut(markIn, markOut))
				return false;
			NativeExportCollection.SetMarkInOut(iNGCollection, markIn, markOut);
			return true;
		}
		return NativeEdit.Apply(this, iNGCollection);
	}

	private T Carried<T>(string field)
	{
		return (T)GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this);
	}
}
