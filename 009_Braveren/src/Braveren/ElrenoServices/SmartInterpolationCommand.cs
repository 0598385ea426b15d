/*
 * Holds the inputs of an interpolation edit on a smart collection: an effect duration and
 * interpolation actions. The command is ready once a non-empty action array is set.
 * AdjustParameters compares a property set with a version adjusted by the transformer service. For
 * each parameter whose value differs, it updates the local parameter and appends an action
 * recording the new value.
 */
using System;
using Braveren.AppFramework;

using System.Xml.Serialization;
using System.Collections.Generic;

using Braveren.ElrenoServices;
using vfcore;


namespace Braveren.ElrenoServices
{
	[Serializable]
	internal class SmartInterpolationCommand : BaseSmartCommand, ISmartInterpolationCommand
	{
		private MTime _duration;
		/// <summary>
		/// Starts empty, so OnIsInitialized reports false until SetActions is called.
		/// </summary>
		private OperatorInterpolationAction[] _actions = new OperatorInterpolationAction[0];

		public override Boolean ProvidesProgress { get { return false; } }
		public override Boolean SubCommand { get { return false; } }
		public override Boolean ProtectDocumentVesion { get { return false; } }
		public override String Name { get { return "\"Set Smart Parameter\""; } }
		public override String Description { get { return "\"Set Smart Parameter\""; } }

		public override Type GetPublicType()
		{
			return typeof(ISmartInterpolationCommand);
		}

		public SmartInterpolationCommand() : base()
		{
		}
		
		public virtual MTime EffectDuration
		{
			set
			{
			  _duration = value;
			}
		}

		public virtual Boolean SetActions(OperatorInterpolationAction[] actions)
		{
			// Keeps the caller's array reference. A null array makes OnIsInitialized throw at
			// Length.
			_actions = actions;
			return true;
		}

		public override Boolean OnIsInitialized()
		{
			if ( 0 == _actions.Length)
				return (false);
			return true;
		}
		
		/// <summary>
		/// Returns false when the service, theme or adjusted property set is missing, or when the
		/// parameter counts differ. Otherwise it returns true, including when the service returns
		/// no adjusted XML and nothing changes. Actions are appended to the caller's list.
		/// </summary>
		private unsafe Boolean AdjustParameters(MetricPair* iNGCollection, IOperatorProperty iOP, List<OperatorInterpolationAction> actionsList)
		{
			List<IParameter> currentStaticParameters = new List<IParameter>();
			IParameter globalParam;
			IParameter localParam;
			
			ITransformerService iTS = PublicInterface.Get<ITransformerService>();
			if (null == iTS)
				return false;
			
			String templateParams  = iOP.XML.InnerXml;
			
			String resStr = iTS.AdjustParameters(templateParams);
			if (null == resStr || 0 == resStr.Length)
				return true;
			
			System.Xml.XmlDocument resDoc = new System.Xml.XmlDocument();
			resDoc.InnerXml = resStr;
			
			if (null == resDoc)
				return false;
			
			OperatorId opID = GetCurrentTheme(iNGCollection);
			if ( opID == OperatorId.Empty)
				return false;
			
			RTFx2Wrapper rtfx2 = new RTFx2Wrapper();
			// The adjusted XML is read against the collection's current theme rather than iOP's
			// own ID.
			IOperatorProperty iOPRes = rtfx2.Properties_Create(resDoc.DocumentElement, opID);
			if( null == iOPRes )
				return false; // will happen if the op is not loaded
			
			System.Xml.XmlNodeList nodes = resDoc.ChildNodes;
			// Parameters are walked by index in the adjusted set and matched to the local set by
			// ID. The counts must be equal, but the order may differ.
			int globalParamsCount = iOP.Parameters.Count;
			if (globalParamsCount != iOPRes.Parameters.Count)
				return false;
			
			for (int n=0; n < globalParamsCount; n++)
			{
				globalParam = iOPRes.Parameters[n];
				localParam = iOP.GetParameter(globalParam.ID);
				
				if ( null != globalParam)
				{
					// Only the value at position 0 is compared. For example, local 0.5 against
					// adjusted 0.8 produces one action, while equal values produce none.
					if (globalParam.InterpolatedValue(0) != localParam.InterpolatedValue(0))
					{
						rtfx2.Parameter_SetStaticValue(localParam, globalParam.InterpolatedValue(0));
												
	                                                OperatorInterpolationAction action = new OperatorInterpolationAction();

						// The keyframe is built after Parameter_SetStaticValue and reads
						// localParam at that point, keyed at position 0.
						Keyframe keyFrame = new Keyframe(new ParameterPoint(localParam.InterpolatedValue(0), 0), null);
						action.key = keyFrame;
						action.ParameterID = localParam.ID;
						action.type = OperatorInterpolationActionType.SetValueAndInterpolation;
						actionsList.Add(action);
					}
				}
			}
			return true;
		}

	} // end of class SmartInterpolationCommand

} // end of namespace Braveren.ElrenoServices
