/*
 * Describes one parameter operation on an effect: an action, the parameter IDs it applies to, an
 * optional time position and a parameter point time type. Callers fill these in through Set
 * methods, each of which stores its value and returns true. The command is ready once it has at
 * least one ID and an action other than None. Position and time type may keep their defaults.
 */
using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;


	[Serializable]
	internal partial class EffectPropertyParameterCommand : BaseEffectCommand, IEffectPropertyParameterCommand
	{
		/// <summary>
		/// None means no action has been chosen, and it keeps OnIsInitialized false.
		/// </summary>
		OperatorParameterAction _action = OperatorParameterAction.None;
		/// <summary>
		/// Starts empty rather than null, so the Length check works before SetParameterIDs is
		/// called.
		/// </summary>
		int[] _IDs = new int[0];
		/// <summary>
		/// Nullable: the position stays unset unless SetPosition is called.
		/// </summary>
		MTime? _pos;
		/// <summary>
		/// This is the value used when SetParameterPointTimeType is never called.
		/// </summary>
		ParameterPointTimeTypes _parameterPointTimeType = ParameterPointTimeTypes.NoChange;
		
      public override bool ProvidesProgress { get { return false; } }
      /// <summary>
      /// Fixed at false, so the SubCommand setter inherited from BaseEffectCommand does not change
      /// what this command reports.
      /// </summary>
      public override bool SubCommand { get { return false; } }
      public override bool ProtectDocumentVesion {get { return false; }}
      public override string Name {
         get { return "\"Modify Effect Parameter\""; }
      }

      public override string Description {
         get { return "\"Modify Effect Parameter\""; }
      }

      public override Type GetPublicType()
      {
         return typeof(IEffectPropertyParameterCommand);
      }

      public EffectPropertyParameterCommand()
		{
		}

      unsafe public override bool OnCanDoEditFilter(CPRTObject* filter)
      {
         return OnDoEditFilter(filter);
      }

      public override bool OnIsInitialized()
      {
			// Both parts are needed. For example, IDs [3] with action None fail, and an empty ID
			// array with any action also fails.
			return _IDs.Length != 0 && _action != OperatorParameterAction.None;
      }

		public virtual bool SetAction(OperatorParameterAction action) { _action = action; return true; }
      public virtual bool SetPosition(MTime pos) { _pos = pos; return true; }
      public virtual bool SetParameterPointTimeType(ParameterPointTimeTypes value) { _parameterPointTimeType = value; return true; }
      /// <summary>
      /// Stores the caller's array reference as given.
      /// </summary>
      public virtual bool SetParameterIDs(int[] IDs) { _IDs = IDs; return true; }
   }
