using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;

using RTFx2.Effects;
using RTFWrapper.vfparam;
using InteropUtils;
using DebugUtilCppCLI;

	/// <summary>
	/// Base for commands that edit an effect filter; readiness needs the base checks, an assigned
	/// duration and the subclass check.
	/// </summary>
	[Serializable]
	internal abstract class BaseEffectCommand : BaseSingleObjectCommand
	{
		/// <summary>
		/// Starts unassigned, so IsInitialized stays false until EffectDuration is set.
		/// </summary>
		protected MTime _duration = MTime.Unassigned;
		/// <summary>
		/// Keyframe syncing is on unless the caller turns it off.
		/// </summary>
		protected bool _syncKeyframes = true;
		protected bool _isSub;
		
		public BaseEffectCommand()
		{
		}
		
		unsafe public abstract bool OnCanDoEditFilter(CPRTObject* filter);
		unsafe public abstract bool OnDoEditFilter(CPRTObject* filter);
      public override bool IsInitialized { get { return base.IsInitialized && _duration.IsAssigned && OnIsInitialized(); } }
      public abstract bool OnIsInitialized();
		
		public virtual MTime EffectDuration { set { _duration = value;	} }
		public virtual bool SyncKeyframes { set { _syncKeyframes = value;	} }
		
		public virtual bool SubCommand
		{
			get
			{
				return _isSub;
			}
			set
			{
				_isSub = value;
			}
		}

      public override bool OnIsSimulateAbsolute()
      {
         return true;
      }
	}
