/*
 * Applies a stored parameter set to an export collection. Callers pass a serialized parameter set
 * through ParameterSet. OnDoEditExport then starts from the default parameters and replaces them
 * with a property built from the stored XML when one is present. It makes the result the active
 * set, hands its XML to the export settings manager when that service is registered, and rewrites
 * the collection's property with it. OnIsInitialized reports ready only when stored XML is
 * present.
 */
using System;

using System.Xml;
using Braveren.AppFramework;
using Braveren.ElrenoServices;


using vfcore;

namespace Braveren.ElrenoServices
{
	[Serializable]
	internal class ExportApplyParameterSetCommand : BaseExportCommand, IExportApplyParameterSetCommand
	{
		private String _savedParameterSet;
		
		public override Boolean ProvidesProgress { get { return false; } }
		public override Boolean SubCommand { get { return false; } }
		public override Boolean ProtectDocumentVesion { get { return false; } }
		public override String Name { get { return "\"Set Export Parameter\""; } }
		public override String Description { get { return "\"Set Export Parameter\""; } }

		public override Type GetPublicType()
		{
			return typeof(IExportApplyParameterSetCommand);
		}

		public ExportApplyParameterSetCommand() : base()
		{
		}
		
		public virtual String ParameterSet
		{
			set
			{
				_savedParameterSet = value;
			}
		}
		/// <summary>
		/// Returns false early when the command is not initialized or when no default parameters
		/// exist. Any exception is traced and swallowed, and the method then returns retVal as it
		/// stood. So a throw after SetAsActiveParameterSet succeeded still returns true.
		/// </summary>
		public unsafe override Boolean OnDoEditExport(MetricPair* iNGCollection)
		{
			if ( ResDebug.Is_wPrintf_User_Level_Active(345u, 3u) ) { DebugLog.Trace(345u, 3u, "ExportApplyParameterSetCommand::OnDoEditExport" + " " + "");}
			
			IOperatorProperty iOP;
			Boolean retVal = false;
			
			if ( false == IsInitialized )
				return false;
			
			try
			{
				iOP = GetDefaultParameters();
				
				if (null == iOP)
					return false;
				
				if (!String.IsNullOrEmpty(_savedParameterSet))
				{
					XmlDocument savedParamsDoc = new XmlDocument();
					savedParamsDoc.LoadXml(_savedParameterSet);

					RTFx2Wrapper RTFx2 = new RTFx2Wrapper();
					// The new property reuses the default parameters' ID, so only the values come
					// from the stored XML.
					iOP = RTFx2.Properties_Create(savedParamsDoc.DocumentElement, iOP.ID);

					retVal = RTFx2.Properties_SetWritable( iOP, true);
					if (!retVal)
						return false;
				}
						
				retVal =  SetAsActiveParameterSet(iOP);
				
				if (retVal)
				{
					IExportSettingsManager esm = PublicInterface.Get<IExportSettingsManager>();
					if ( null != esm)
					{
						// The settings manager is optional: if it is missing, the property is
						// still rewritten.
						esm.SelectOperatorPropertyXml( iOP.XML.InnerXml);
					}
					retVal = RewriteProperty(iNGCollection, iOP);
				}
			}
			catch (System.Exception e)
			{
				if ( ResDebug.Is_wPrintf_User_Level_Active(345u, 3u) ) { DebugLog.Trace(345u, 3u, "ExportApplyParameterSetCommand::OnDoEditExport" + " " + "EXCEPTION - MSG: {0}", new object[]{e.Message});}
			}
			return retVal;
		}
		
		public override Boolean OnIsInitialized()
		{
			if (!String.IsNullOrEmpty(_savedParameterSet))
				return true;
			return false;
		}
	}
}
