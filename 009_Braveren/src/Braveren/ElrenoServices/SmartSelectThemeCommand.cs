/*
 * Selects a theme for a smart collection, together with a flag for applying global parameters. The
 * command counts as ready when the theme differs from OperatorId.Empty and its XML serializes to a
 * non-empty string. The flag plays no part in this.
 */
using System;

using Braveren.AppFramework;


using vfcore;

namespace Braveren.ElrenoServices
{
	[Serializable]
	internal class SmartSelectThemeCommand : BaseSmartCommand, ISmartSelectThemeCommand
	{
		private OperatorId _currentTheme;
		private Boolean _isApplyGlobalParameters;

		public override Boolean ProvidesProgress { get { return false; } }
		public override Boolean SubCommand { get { return false; } }
		public override Boolean ProtectDocumentVesion { get { return false; } }
		public override String Name { get { return "\"Insert Collections and Objects\""; } }
		public override String Description { get { return "\"Insert Objects into SmartCollection\""; } }

		public override Type GetPublicType()
		{
			return typeof(ISmartSelectThemeCommand);
		}

		public SmartSelectThemeCommand() 
			: base()
		{
		}
		
		public virtual OperatorId Theme
		{
			set
			{
				_currentTheme = value;
			}
		}
		
		public virtual Boolean ApplyGlobalParameters
		{
			set
			{
				_isApplyGlobalParameters = value;
			}
		}
		public override Boolean OnIsInitialized()
		{
			// The Empty comparison comes first, and && skips the XML read when it fails.
			return _currentTheme != OperatorId.Empty && !_currentTheme.XML.OuterXml.Equals(string.Empty) ;
		}
	}
}
