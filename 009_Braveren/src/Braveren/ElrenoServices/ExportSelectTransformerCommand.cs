/*
 * Selects the transformer for an export collection, set through Theme, along with a flag for
 * applying global parameters. The command counts as ready once the stored operator ID differs from
 * OperatorId.Empty. The flag has no effect on readiness.
 */
using System;

using Braveren.AppFramework;


using vfcore;


namespace Braveren.ElrenoServices
{
	[Serializable]
	internal partial class ExportSelectTransformerCommand : BaseExportCommand, IExportSelectTransformerCommand
	{
		private OperatorId _operatorId;
		private Boolean _isApplyGlobalParameters;

		public override Boolean ProvidesProgress { get { return false; } }
		public override Boolean SubCommand { get { return false; } }
		public override Boolean ProtectDocumentVesion { get { return false; } }
		public override String Name { get { return "\"Insert Collections and Objects\""; } }
		public override String Description { get { return "\"Insert Objects into ExportCollection\""; } }

		public override Type GetPublicType()
		{
			return typeof(IExportSelectTransformerCommand);
		}

		public ExportSelectTransformerCommand() : base()
		{
		}
		
		public virtual OperatorId Theme
		{
			set
			{
				_operatorId = value;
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
			OperatorId emptyOpId = OperatorId.Empty;

			return (_operatorId != emptyOpId);
		}
		
		/// <summary>
		/// Returns true without reading anything from the instance.
		/// </summary>
		private Boolean ReadGlobalParameters() 
		{
			return true;
		}
	}
}
