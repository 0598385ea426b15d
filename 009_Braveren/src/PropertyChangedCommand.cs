/*
 * Collects the settings of a property change on an effect: a parameter action, parameter IDs, a
 * position, interpolation actions, a snap tolerance and a change type. Each setter stores its
 * value as given, and the Set methods return true. The edit check and the command's own readiness
 * test both always pass, so only the base conditions and the duration decide IsInitialized.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using vfcore;


	[Serializable]
	internal class PropertyChangedCommand : BaseEffectCommand, IPropertyChangedCommand
	{
		OperatorParameterAction _action = OperatorParameterAction.None;
		/// <summary>
		/// Unlike in EffectPropertyParameterCommand, the ID and action arrays here start as null,
		/// and nothing in this class replaces them.
		/// </summary>
		int[] _IDs;
		MTime? _pos;
		OperatorInterpolationAction[] _actions = null;
		MTime _KeySnapTolerance;
		PropertyType _changeType;
		
      public override bool ProvidesProgress { get { return false; } }
      /// <summary>
      /// Reports the inherited _isSub flag, so the base setter does change what this command
      /// reports.
      /// </summary>
      public override bool SubCommand { get { return _isSub; } }
      public override bool ProtectDocumentVesion { get { return false; } }
      public override string Name {
         get { return "\"Set Property Parameters\""; }
      }

      public override string Description {
         get { return "\"Set Property Parameters\""; }
      }

		public override Type GetPublicType()
		{
			return typeof(IPropertyChangedCommand);
		}
			
		public PropertyChangedCommand()
		{
		}

		/// <summary>
		/// Answers true for any filter without calling OnDoEditFilter, so the check leaves the
		/// target untouched.
		/// </summary>
		unsafe public override bool OnCanDoEditFilter(CPRTObject* filter)
		{
			return true;
		}

		public override bool OnIsInitialized()
		{
			// No field is tested, so a command with none of its values set still passes this step.
			return true;
		}

		public virtual bool SetAction(OperatorParameterAction action) { _action = action; return true; }
		public virtual bool SetParameterIDs(int[] IDs) { _IDs = IDs; return true; }
		public virtual bool SetPosition(MTime pos) { _pos = pos; return true; }
		public virtual bool SetActions(OperatorInterpolationAction[] Actions) { _actions = Actions; return true; }
		public virtual MTime KeySnapTolerance { set { _KeySnapTolerance = value; } }
		public virtual PropertyType ChangeType { set { _changeType = value; } }
	}
