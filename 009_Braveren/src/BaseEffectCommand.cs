/*
 * Base for commands that edit one effect object through native pointers. The single-object base
 * passes the resolved target to OnCanDoEdit and OnDoEdit. These cast it to a filter pointer and
 * return it on success or null on failure. Both the check and the edit go through OnDoEditFilter,
 * so by default checking an edit performs it. Readiness needs the base conditions, an assigned
 * duration and the subclass's own OnIsInitialized.
 */
using System;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;


	[Serializable]
	internal abstract class BaseEffectCommand : BaseSingleObjectCommand
	{
		/// <summary>
		/// Starts as Unassigned, so IsInitialized stays false until EffectDuration is set.
		/// </summary>
		protected MTime _duration = MTime.Unassigned;
		protected bool _syncKeyframes = true;
		protected bool _isSub;
		
		public BaseEffectCommand()
		{
		}
		
		/// <summary>
		/// The default check gets its answer by running OnDoEditFilter itself.
		/// </summary>
		unsafe public virtual bool OnCanDoEditFilter(CPRTObject* filter) { return OnDoEditFilter(filter); }
		unsafe public virtual bool OnDoEditFilter(CPRTObject* filter) { return NativeEdit.Apply(this, filter); }
		// The target object resolved by BaseSingleObjectCommand is handed on as this level's native type.
		public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnCanDoEditFilter((CPRTObject*)cpTarget) ? cpTarget : null; }
		public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditFilter((CPRTObject*)cpTarget) ? cpTarget : null; }
      /// <summary>
      /// The checks short-circuit, so OnIsInitialized is reached only after the base check passes
      /// and the duration is assigned.
      /// </summary>
      public override bool IsInitialized { get { return base.IsInitialized && _duration.IsAssigned && OnIsInitialized(); } }
      public abstract bool OnIsInitialized();
		
		public virtual MTime EffectDuration { set { _duration = value;	} }
		public virtual bool SyncKeyframes { set { _syncKeyframes = value;	} }
		
		// The effect is the target object of the edit.
		public virtual ID EffectId
		{
			// A value that is not an NGID stores null in the shared target field.
			set { _idTargetObject = value as NGID; }
		}

		/// <summary>
		/// Subclasses that override only the getter still inherit this setter. Some of them report
		/// _isSub, and others report a fixed false whatever was set.
		/// </summary>
		public override bool SubCommand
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
