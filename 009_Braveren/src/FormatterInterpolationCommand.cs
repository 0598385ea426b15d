using System;
using System.Runtime.InteropServices;
using Braveren.ElrenoServices;

	/// <summary>
	/// Support for the interface IFormatterInterpolationCommand
	/// </summary>
	[Serializable]
	class FormatterInterpolationCommand : BaseFormatterEffectCommand, IFormatterInterpolationCommand
	{
		/// <summary>
		/// False - does not provide progress.
		/// </summary>
		public override bool ProvidesProgress
		{
            [return: MarshalAs(UnmanagedType.U1)]get { return false; }
		}

		/// <summary>
		/// False - is not a Sub Command.
		/// </summary>
		public override bool SubCommand
		{
            [return: MarshalAs(UnmanagedType.U1)]get { return false; }
		}

		/// <summary>
		/// False - this command can be used with document version protection.
		/// </summary>
		public override bool ProtectDocumentVesion
		{
            [return: MarshalAs(UnmanagedType.U1)]get { return false; }
		}

		#region IVFCommand Members
        /// <summary>
        /// Name of Command.
        /// </summary>
        public override string Name
        {
            get { return "\"Set Formatter Effect Parameter\""; }
        }

		/// <summary>
		/// Description.
		/// </summary>
		public override string Description 
		{ 
			get { return "\"Set Formatter Effect Parameter\""; }
		}
		#endregion IVFCommand Members
		#region INGCommand Members
		/// <summary>
		/// The public interface type of the command.
		/// </summary>
		/// <returns>The type</returns>
		public override System.Type GetPublicType()
		{
			return typeof(IFormatterInterpolationCommand);
		}
		#endregion

		/// <summary>
		/// Starts empty rather than null so Length can be read safely; while it stays empty the
		/// command is never initialised.
		/// </summary>
		private OperatorInterpolationAction[] _actions = new OperatorInterpolationAction[ 0 ];

		public FormatterInterpolationCommand()
		{
		}

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnIsInitialized()
		{
			// The local check runs first, so the base check is skipped when there are no actions.
			return _actions.Length > 0 && base.OnIsInitialized() ? true : false;
		}

		public virtual UInt32 ClipIndex
		{
			set { _clipIndex = value; }
		}

		public virtual UInt32 TrackIndex
		{
			set { _trackIndex = value; }
		}

		public virtual bool SetActions(OperatorInterpolationAction[] actions) { _actions = actions; return true; }
	}
