// Stand-in for the native side of S_iaf_NGEBase's preset choice: the preset the command keeps (its XML and id) is
// applied to the export collection's parameters, and becomes the collection's preset.
using System.Xml;
using Braveren.TaltaNia;
using vfcore;

namespace Braveren.ElrenoServices
{
	internal partial class ExportApplyPresetCommand
	{
		public unsafe override bool OnDoEditExport(MetricPair* iNGCollection)
		{
			if (!IsInitialized)
				return false;
			XmlDocument presetXml = new XmlDocument();
			presetXml.LoadXml(_metaData);
			CXMLOperatorPreset preset = new CXMLOperatorPreset(presetXml.DocumentElement, _presetId, null);
			IOperatorProperty parameters = GetCurrentParameters();
			if (!preset.IsValid || !new RTFx2Wrapper().Properties_ApplyPreset(parameters, preset) || !RewriteProperty(iNGCollection, parameters))
				return false;
			NativeExportCollection.SetPreset(iNGCollection, preset);
			return true;
		}
	}
}
