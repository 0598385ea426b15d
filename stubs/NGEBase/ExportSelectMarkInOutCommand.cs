// Stand-in for the native side of S_iaf_NGEBase's export range: the range goes to the export state and is kept by the
// export collection.
using vfcore;

partial class ExportSelectMarkInOutCommand
{
	public unsafe override bool OnDoEditExport(MetricPair* iNGCollection)
	{
		if (!SetMarkInOut(_markIn, _markOut))
			return false;
		NativeExportCollection.SetMarkInOut(iNGCollection, _markIn, _markOut);
		return true;
	}
}
