/*
 * Builds an image-fill change for a title detail from a detail id, an IImageParameterValue and
 * insert-info entries. The entries come from two AddInsertInfo overloads, one for record insert
 * info and one for scene insert info, and are kept in one list in the order they are added.
 * OnIsInitialized also requires the id and the image.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
internal class CUpdateFillImageDetailTitleCommand : CBaseTitleCommand, IUpdateFillImageDetailTitleCommand
{
	public override bool ProvidesProgress
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return default(bool);
		}
	}

	public override bool SubCommand
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return default(bool);
		}
	}

	public override bool ProtectDocumentVesion
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return default(bool);
		}
	}

	public override string Name
	{
		get
		{
			return "\"Update Fill Image Detail\"";
		}
	}

	public override string Description
	{
		get
		{
			return "\"Update Fill Image Detail\"";
		}
	}

	public override Type GetPublicType()
	{
		return typeof(IUpdateFillImageDetailTitleCommand);
	}

	protected int? _DetailId = null;

	protected IImageParameterValue _Image = null;

	/// <summary>
	/// Filled through AddInsertInfo; OnIsInitialized needs at least one entry.
	/// </summary>
	private System.Collections.Generic.List<object> _insertInfos = new System.Collections.Generic.List<object>();

	public CUpdateFillImageDetailTitleCommand()
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe override bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		return OnDoEditTitle(iTitle);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool OnIsInitialized()
	{
		return _DetailId.HasValue && _Image != null && _insertInfos.Count != 0;
	}

	public virtual int DetailId
	{
		set
		{
			_DetailId = value;
		}
	}

	public virtual IImageParameterValue Image
	{
		set
		{
			_Image = value;
		}
	}

	/// <summary>
	/// Appends the entry without checking for duplicates and returns true in every case. Adding the
	/// same info twice gives two list entries.
	/// </summary>
	public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info)
	{
		_insertInfos.Add(info);
		return true;
	}

	/// <summary>
	/// Scene entries share the list with record entries, so one entry of either kind satisfies the
	/// Count check.
	/// </summary>
	public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.SceneInsertInfo info)
	{
		_insertInfos.Add(info);
		return true;
	}
}
