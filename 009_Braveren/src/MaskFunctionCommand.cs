using System;
using System.Runtime.InteropServices;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WinToolsExtensions;
using Braveren.TaltaNia;

/// <summary>
/// Switches a track or clip mask function between indices; it is always reported as initialized and
/// as able to edit.
/// </summary>
[Serializable]
internal class MaskFunctionCommand : BaseSequenceCommand, IMaskFunctionCommand
{
	#region member variables

	private IOperatorProperty _operatorProperty;	// the operator property to set the function
	private int _fromIndex;					// the index of the original function
	private int _toIndex;					// the index of the target function
	/// <summary>
	/// Values are -1 for the track mask, 0 for the internal clip mask and 1 for the external clip
	/// mask.
	/// </summary>
	private int _clipMaskIndex;				// -1 for track mask,  for clip mask function, 0: int mask, 1: ext mask
	private uint _trackIndex;
	private uint _clipIndex;
	private eFilterSourceObjectType _maskFunType;	// GFX, Key Frame ... 
	private bool _isSub;
	#endregion
	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return _isSub; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"Switch Mask Function\""; } }
	public override string Description { get { return "\"Switch Mask Function\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(IMaskFunctionCommand); }
	#endregion

	#region functions
	public MaskFunctionCommand()
	{
		_clipMaskIndex = -1; //if no value is set, this will be interpreted as track mask function
		_isSub = false;
	}
	#endregion

	#region Inherited Methods

	public override unsafe Boolean OnCanDoEditSequence(SequenceHandle* iSequence)
	{
		return true;
	}

	public override bool OnIsInitialized()
	{
		// No fields are validated, so unset indices keep their defaults: 0, or -1 for the mask
		// index.
		return true;
	}
	#endregion
	#region Public Methods
	public virtual int FromIndex
	{
		set
		{
			_fromIndex = value;
		}
	}
	public virtual int ToIndex
	{
		set
		{
			_toIndex = value;
		}
	}
	public virtual UInt32 TrackIndex
	{
		set
		{
			_trackIndex = value;
		}
	}
	public virtual UInt32 ClipIndex
	{
		set
		{
			_clipIndex = value;
		}
	}
	public virtual int ClipMaskIndex
	{
		set
		{
			_clipMaskIndex = value;
		}
	}
	public virtual int MaskFunType
	{
		set
		{
			// The cast does not check the range, so an int outside the enum's defined values is
			// stored unchanged.
			_maskFunType = (eFilterSourceObjectType)value;
		}
	}
	public virtual IOperatorProperty OperatorProperty
	{
		set
		{
			_operatorProperty = value;
		}
	}
	public virtual Boolean Subcommand
	{
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			_isSub = value;
		}
	}
	#endregion


}
