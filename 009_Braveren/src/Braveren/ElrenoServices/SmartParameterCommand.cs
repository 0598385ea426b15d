/*
 * Modifies parameters of a smart collection. Callers set an action and the parameter IDs it
 * applies to, and optionally a position and an effect duration. The command is ready only when at
 * least one ID is set and the action is something other than Disable. The constructor's defaults
 * therefore leave it not ready.
 */
using System;
using Braveren.AppFramework;

using System.Xml.Serialization;

using Braveren.ElrenoServices;


namespace Braveren.ElrenoServices
{
	[Serializable]
	internal class SmartParameterCommand : BaseSmartCommand, ISmartParameterCommand
	{
		private MTime _duration;
		private OperatorParameterAction _action;
		/// <summary>
		/// Starts empty, so OnIsInitialized stays false until SetParameterIDs is called.
		/// </summary>
		private Int32[]  _IDs;
		/// <summary>
		/// Nullable, so an unset position can be told apart from any set time.
		/// </summary>
		private MTime?  _pos;

		public override Boolean ProvidesProgress { get { return false; } }
		public override Boolean SubCommand { get { return false; } }
		public override Boolean ProtectDocumentVesion { get { return false; } }
		public override String Name { get { return "\"Modify Smart Parameter\""; } }
		public override String Description { get { return "\"Modify Smart Parameter\""; } }

		public override Type GetPublicType()
		{
			return typeof(ISmartParameterCommand);
		}

		public SmartParameterCommand() : base()
		{
			// Disable doubles as the "no action chosen" marker that OnIsInitialized rejects.
			_action = OperatorParameterAction.Disable;
			_IDs    = new Int32[0];
		}
		
		public virtual MTime EffectDuration
		{
			set
			{
				_duration = value;
			}
		}

		public virtual Boolean SetAction(OperatorParameterAction action)
		{
			_action = action;
			return true;
		}
		
		public virtual Boolean SetPosition(MTime pos )
		{
			_pos = pos;
			return true;
		}

		public virtual Boolean SetParameterIDs(Int32[] IDs)
		{
			// Stores the array reference as given. Passing null makes OnIsInitialized throw when
			// it reads Length.
			_IDs = IDs;
			return true;
		}
	
		public override Boolean OnIsInitialized()
		{
			if ( 0 == _IDs.Length || (_action == OperatorParameterAction.Disable))
				return (false);
			return true;
		}

	} // end of class SmartParameterCommand

} // end of namespace Braveren.ElrenoServices
