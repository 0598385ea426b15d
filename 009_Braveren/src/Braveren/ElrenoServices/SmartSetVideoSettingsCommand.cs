/*
 * Applies video format settings to a smart collection. The command is ready once Settings has been
 * assigned.
 */
using System;
using Braveren.ElrenoServices;
using vfcore;


using Braveren.ElrenoServices.Commands;
using Braveren.ElrenoServices.Commands.Sequence;
using Braveren.AppFramework;

namespace Braveren.ElrenoServices
{
	[Serializable]
	internal class SmartSetVideoSettingsCommand : BaseSmartCommand, ISmartSetVideoSettingsCommand
	{
		/// <summary>
		/// Nullable so that "never set" differs from every VideoFormat value. Any assignment, even
		/// the type's default value, makes OnIsInitialized true.
		/// </summary>
		private VideoFormat? _videoFormat;

		public override Boolean ProvidesProgress { get { return false; } }
		public override Boolean SubCommand { get { return false; } }
		public override Boolean ProtectDocumentVesion { get { return false; } }
		public override String Name { get { return "\"Insert Metadata\""; } }
		public override String Description { get { return "\"Insert VideoFormat into SmartCollection\""; } }

		public override Type GetPublicType()
		{
			return typeof(ISmartSetVideoSettingsCommand);
		}

		public SmartSetVideoSettingsCommand() 
			: base()
		{
		}
		
		public virtual VideoFormat Settings
		{
			set
			{
				// The value is wrapped into the nullable field here, so HasValue becomes true.
				_videoFormat = value;
			}
		}
	
		public override Boolean OnIsInitialized()
		{
			return _videoFormat.HasValue;
		}
	}
}
