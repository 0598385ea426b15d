/*
 * Applies an export preset. The Preset setter captures the preset's outer XML and its ID, and
 * OnIsInitialized treats the command as ready once that XML is non-empty.
 */
using System;

using Braveren.AppFramework;
using Braveren.ElrenoServices;



namespace Braveren.ElrenoServices
{
	[Serializable]
	internal partial class ExportApplyPresetCommand : BaseExportCommand, IExportApplyPresetCommand
	{
		String _metaData;
		Int32 _presetId;

		public override Boolean ProvidesProgress { get { return false; } }
		public override Boolean SubCommand { get { return false; } }
		public override Boolean ProtectDocumentVesion { get { return false; } }
		public override String Name { get { return "\"Apply preset\""; } }
		public override String Description { get { return "\"Apply preset\""; } }

		public override Type GetPublicType()
		{
			return typeof(IExportApplyPresetCommand);
		}		
		
		public ExportApplyPresetCommand() : base()
		{
		}
		
		public virtual IOperatorPreset Preset
		{
			set
			{
				// Reading value.XML makes a null preset throw here. The preset ID is stored but
				// takes no part in the readiness check.
				_metaData  = value.XML.OuterXml;
				_presetId  = value.PresetID;
			}
		}
		
		public override Boolean OnIsInitialized()
		{
			if (!String.IsNullOrEmpty(_metaData))
				return true;
			return false;
		}
	}
}
