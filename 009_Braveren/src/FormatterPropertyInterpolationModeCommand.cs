using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Braveren.ElrenoServices;

	/// <summary>
	/// Support for the IFormatterPropertyInterpolationModeCommand interface
	/// </summary>
	[Serializable]
	class FormatterPropertyInterpolationModeCommand : BaseFormatterEffectCommand, IFormatterPropertyInterpolationModeCommand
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
			get { return "\"Set Formatter Interpolation maode\""; }
		}

		/// <summary>
		/// Description.
		/// </summary>
		public override string Description
		{
			get { return "\"Set Formatter Interpolation maode\""; }
		}
		#endregion

		#region INGCommand Members
		/// <summary>
		/// The public interface type of the command.
		/// </summary>
		/// <returns>The type</returns>
		public override System.Type GetPublicType()
		{
			return typeof(IFormatterPropertyInterpolationModeCommand);
		}
		#endregion

    /// <summary>
    /// Null means no mode was chosen; the setter is write-only, so this field is the only record of
    /// it.
    /// </summary>
    private FormatterInterpolationMode? _InterpolationMode = null;

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
		{
        // The command is initialised only after the InterpolationMode setter has run at least
        // once.
        return (_InterpolationMode.HasValue && base.OnIsInitialized()) ? true : false;
		}

		public virtual FormatterInterpolationMode InterpolationMode
		{
			set { _InterpolationMode = value; }
		}

		public virtual UInt32 ClipIndex
		{
			set { _clipIndex = value; }
		}

		public virtual UInt32 TrackIndex
		{
			set { _trackIndex = value; }
		}
	}
