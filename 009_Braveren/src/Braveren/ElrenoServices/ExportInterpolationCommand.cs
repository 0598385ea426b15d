/*
 * Holds the inputs of an interpolation edit on an export collection: an effect duration and an
 * array of interpolation actions. Readiness depends only on the actions, so the duration may stay
 * at its default.
 */
using System;
using Braveren.AppFramework;

using System.Xml.Serialization;

using Braveren.ElrenoServices;


namespace Braveren.ElrenoServices
{
	[Serializable]
	internal partial class ExportInterpolationCommand : BaseExportCommand, IExportInterpolationCommand
	{
		private MTime _duration;
		/// <summary>
		/// Starts empty, so OnIsInitialized reports false until SetActions is called.
		/// </summary>
		private OperatorInterpolationAction[] _actions = new OperatorInterpolationAction[0];

		public override Boolean ProvidesProgress { get { return false; } }
		public override Boolean SubCommand { get { return false; } }
		public override Boolean ProtectDocumentVesion { get { return false; } }
		public override String Name { get { return "\"Set Export Parameter\""; } }
		public override String Description { get { return "\"Set Export Parameter\""; } }

		public override Type GetPublicType()
		{
			return typeof(IExportInterpolationCommand);
		}

		public ExportInterpolationCommand() : base()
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
			// Stores the caller's array reference as given. A null array makes OnIsInitialized
			// throw when it reads Length, and an empty one leaves the command not ready.
			_actions = actions;
			return true;
		}

		public override Boolean OnIsInitialized()
		{
			if ( 0 == _actions.Length)
				return (false);
			return true;
		}
		
	}
}
