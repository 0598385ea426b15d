/*
 * Carries an array of interpolation actions and a key snap tolerance for one effect edit. It is
 * ready only once SetActions has supplied a non-empty array. Edit checks are answered by running
 * the edit itself. SubCommand reports the settable flag inherited from BaseEffectCommand.
 */
using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;


	[Serializable]
	internal partial class EffectInterpolationCommand : BaseEffectCommand, IEffectInterpolationCommand
	{
		public EffectInterpolationCommand()
		{
		}

		/// <summary>
		/// Starts as an empty array rather than null, so OnIsInitialized can read Length before
		/// SetActions is called.
		/// </summary>
		OperatorInterpolationAction[] _actions = new OperatorInterpolationAction[0];
		/// <summary>
		/// Zero tolerance is used until KeySnapTolerance is set.
		/// </summary>
		MTime _KeySnapTolerance = MTime.Zero;
   
      public override bool ProvidesProgress { get { return false; } }
      /// <summary>
      /// Reports the inherited _isSub flag, so the base setter does change what this command
      /// reports.
      /// </summary>
      public override bool SubCommand { get { return _isSub; } }
      public override bool ProtectDocumentVesion { get { return false; } }
      public override string Name {
         get { return "\"Set Effect Parameter\""; }
      }

      public override string Description {
         get { return "\"Set Effect Parameter\""; }
      }

      public override Type GetPublicType()
      {
        return typeof(IEffectInterpolationCommand);
      }

		unsafe public override bool OnCanDoEditFilter(CPRTObject* filter)
		{
			return OnDoEditFilter(filter);
		}

		public override bool OnIsInitialized()
		{
			// An empty array, including the initial one, means there is nothing to apply.
			return _actions.Length != 0;		
		}

		public virtual MTime KeySnapTolerance { set { _KeySnapTolerance = value; } }

		/// <summary>
		/// Stores the caller's array reference and returns true for any input.
		/// </summary>
		public virtual bool SetActions(OperatorInterpolationAction[] actions) { _actions = actions; return true; }
	}
