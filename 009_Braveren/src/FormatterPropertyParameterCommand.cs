using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Braveren.ElrenoServices;

	/// <summary>
	/// Support for the interface IFormatterPropertyParameterCommand
	/// </summary>
	[Serializable]
	class FormatterPropertyParameterCommand : BaseFormatterEffectCommand, IFormatterPropertyParameterCommand
	{
		/// <summary>
		/// False - does not provide progress.
		/// </summary>
		override public bool ProvidesProgress
		{
			[return: MarshalAs(UnmanagedType.U1)]get  { return false; }
		}

		/// <summary>
		/// False - is not a Sub Command.
		/// </summary>
		override public bool SubCommand
		{
			[return: MarshalAs(UnmanagedType.U1)]get  { return false; }
		}

		/// <summary>
		/// False - this command can be used with document version protection.
		/// </summary>
		override public bool ProtectDocumentVesion
		{
			[return: MarshalAs(UnmanagedType.U1)]get  { return false; }
		}

		#region IVFCommand Members
		/// <summary>
		/// Name of Command.
		/// </summary>
		override public string Name
		{
			get { return "\"Modify Formatter Parameter\""; }
		}

		/// <summary>
		/// Description.
		/// </summary>
		override public string Description
		{
			get { return "\"Modify Formatter Parameter\""; }
		}
		#endregion

		#region INGCommand Members
		/// <summary>
		/// The public interface type of the command.
		/// </summary>
		/// <returns>The type</returns>
		override public System.Type GetPublicType()
		{
			return typeof(IFormatterPropertyParameterCommand);
		}
		#endregion

		/// <summary>
		/// Stays None until SetAction is called, and OnIsInitialized rejects None, so an action
		/// must always be chosen explicitly.
		/// </summary>
		private OperatorParameterAction _action = OperatorParameterAction.None;
  
 		/// <summary>
 		/// Starts empty rather than null so OnIsInitialized can read Length without a null check;
 		/// an empty list keeps the command uninitialised.
 		/// </summary>
 		private int[] _IDs = new int[0];

		/// <summary>
		/// Null means no position was set; OnIsInitialized does not check it, so a command without
		/// a position still counts as initialised.
		/// </summary>
		private MTime? _pos = null;

		public FormatterPropertyParameterCommand()
		{
		}
  
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnIsInitialized()
		{
            // All three must hold: the base state, at least one ID and an action other than None.
            return (base.OnIsInitialized() && _IDs.Length > 0 && _action != OperatorParameterAction.None) ? true : false;
		}
  
		#region IFormatterPropertyParameterCommand Members
		/// <summary>
		/// the action to perform on a formatter property
		/// </summary>
		/// <param name="action">the action</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SetAction(OperatorParameterAction action)
		{
			// Accepts any value, None included, and always reports success; validity is judged
			// later by OnIsInitialized.
			_action = action;
			return true;
		}

		/// <summary>
		/// Set the position of the property to modify
		/// </summary>
		/// <param name="pos">the position</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SetPosition(MTime pos)
		{
			_pos = pos;
			return true;
		}
		#endregion

		public virtual UInt32 ClipIndex
		{
			set { _clipIndex = value; }
		}

		public virtual UInt32 TrackIndex
		{
			set { _trackIndex = value; }
		}

		public virtual bool SetParameterIDs(int[] IDs) { _IDs = IDs; return true; }
	}
