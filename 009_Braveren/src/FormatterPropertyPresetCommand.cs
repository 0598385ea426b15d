using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Braveren.ElrenoServices;

	/// <summary>
	/// Support for the interface IFormatterPropertyPresetCommand
	/// </summary>
	[Serializable]
  class FormatterPropertyPresetCommand : BaseFormatterEffectCommand, IFormatterPropertyPresetCommand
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
			get { return "\"Set Formatter Effect Parameter to Preset\""; }
		}

		/// <summary>
		/// Description.
		/// </summary>
    override public string Description
		{
			get { return "\"Set Formatter Effect Parameter to Preset\""; }
		}
		#endregion

		#region INGCommand Members
		/// <summary>
		/// The public interface type of the command.
		/// </summary>
		/// <returns>The type</returns>
    override public System.Type GetPublicType()
		{
			return typeof(IFormatterPropertyPresetCommand);
		}
		#endregion

    /// <summary>
    /// Null until SetPresetName is called.
    /// </summary>
    private string _Presetname;

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
		{
        // A null or empty preset name keeps the command uninitialised, even though SetPresetName
        // accepted it.
        return (!String.IsNullOrEmpty(_Presetname) && base.OnIsInitialized()) ? true : false;
		}

    #region IFormatterPropertyPresetCommand Members

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetPresetName(string PresetName)
    {
        // Stored without validation and always reports success; an empty name is only rejected by
        // OnIsInitialized.
        _Presetname = PresetName;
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
  }
