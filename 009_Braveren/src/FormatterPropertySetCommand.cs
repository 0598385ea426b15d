using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Braveren.ElrenoServices;

	/// <summary>
	/// Support for the interface IFormatterPropertySetCommand
	/// </summary>
	[Serializable]
	class FormatterPropertySetCommand : BaseFormatterEffectCommand, IFormatterPropertySetCommand
	{
		/// <summary>
		/// False - does not provide progress.
		/// </summary>
		public override bool ProvidesProgress
		{
			[return: MarshalAs(UnmanagedType.U1)]get  { return false; }
		}

		/// <summary>
		/// False - is not a Sub Command.
		/// </summary>
		public override bool SubCommand
		{
			[return: MarshalAs(UnmanagedType.U1)]get  { return false; }
		}

		/// <summary>
		/// False - this command can be used with document version protection.
		/// </summary>
		public override bool ProtectDocumentVesion
		{
			[return: MarshalAs(UnmanagedType.U1)]get  { return false; }
		}

		#region IVFCommand Members
		/// <summary>
		/// Name of Command.
		/// </summary>
		public override string Name
		{
			get { return "\"Set Formatter Effect Parameters\""; }
		}

		/// <summary>
		/// Description.
		/// </summary>
		public override string Description
		{
			get { return "\"Set Formatter Effect Parameters\""; }
		}
		#endregion

		#region INGCommand Members
		/// <summary>
		/// The public interface type of the command.
		/// </summary>
		/// <returns>The type</returns>
		public override System.Type GetPublicType()
		{
			return typeof(IFormatterPropertySetCommand);
		}
		#endregion

    /// <summary>
    /// Null until SetNewProp receives a non-null property.
    /// </summary>
    private IOperatorProperty _NewProp;

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
		{
      // A null property keeps the command uninitialised whatever the base state is.
      return ((_NewProp != null) && base.OnIsInitialized()) ? true : false;
		}
   
		#region IFormatterPropertySetCommand Members
		/// <summary>
		/// set the new formatter sequence properties
		/// </summary>
		/// <param name="NewProp">new formatter sequence properties</param>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetNewProp(IOperatorProperty NewProp)
		{
			// Stored even when null, so passing null clears any earlier property as well as
			// returning false.
			_NewProp = NewProp;
      return (NewProp !=null);
		}

		/// <summary>
		/// The pan and zoom property that OldProp becomes with the interpolation mode and time
		/// interpolation given, built by the engine's formatter; hand it to SetNewProp.
		/// </summary>
		public virtual IOperatorProperty GetPanAndZoomProperty(IOperatorProperty OldProp, FormatterInterpolationMode mode, TimeInterpolation eTI)
		{
			return NativeFormatter.GetPanAndZoomProperty(OldProp, mode, eTI);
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
	}
