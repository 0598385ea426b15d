using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

partial class CMediaManager
{
	/// <summary>
	/// The singleton is made by Instance only. Every codec starts with its ask flag set, so the
	/// first authority callback for each raises FeatureActivation once.
	/// </summary>
	private CMediaManager()
	{
		bAskForCodec = new bool[iMaxCodecs];
		for (int i = 0; i < bAskForCodec.Length; i++)
		{
			bAskForCodec[i] = true;
		}
		_mediaNotifyHandler = new WCPRTObject();
	}

	/// <summary>
	/// Drops the event handlers, so a disposed manager raises nothing.
	/// </summary>
	private void ReleaseManaged()
	{
		_featureActivation = null;
		_lockedMediaUsage = null;
		_mediaAuxInitUpdate = null;
		this.ReleaseUnmanaged();
	}

	/// <summary>
	/// A disposed manager is no longer the instance that Instance hands out.
	/// </summary>
	private void ReleaseUnmanaged()
	{
		lock (typeof(CMediaManager))
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
	}

	/// <summary>
	/// The kind of media a file holds (Video, Audio or Still), by the formats the engine opens;
	/// None when it opens no such file.
	/// </summary>
	public virtual SourceCategories QueryFilename(string filename)
	{
		return NativeMediaFormats.GetKind(filename);
	}

	[return: MarshalAs (UnmanagedType.U1)]
	public virtual bool QueryMediaObject(string filename, SourceCategories category, uint stream, uint index)
	{
		return CanOpen(filename, category, stream, index);
	}

	[return: MarshalAs (UnmanagedType.U1)]
	public virtual bool QueryMediaObject(Guid mediaGuid, SourceCategories category, uint stream, uint index)
	{
		return CanOpen(DocumentManager.GetRecordFile(mediaGuid), category, stream, index);
	}

	/// <summary>
	/// The file's media object of the asked category; null when the file is missing, holds no
	/// such media, or the stream or index is past its one stream.
	/// </summary>
	public virtual IMediaObject GetMediaObject(string filename, SourceCategories category, uint stream, uint index)
	{
		if (!CanOpen(filename, category, stream, index))
		{
			return null;
		}
		return new CMediaObject(filename, Guid.Empty, NativeMediaFormats.GetCategories(filename) & category, stream);
	}

	/// <summary>
	/// The media object of an asset database record's file; it keeps the record's guid.
	/// </summary>
	public virtual IMediaObject GetMediaObject(Guid mediaGuid, SourceCategories category, uint stream, uint index)
	{
		string filename = DocumentManager.GetRecordFile(mediaGuid);
		if (!CanOpen(filename, category, stream, index))
		{
			return null;
		}
		return new CMediaObject(filename, mediaGuid, NativeMediaFormats.GetCategories(filename) & category, stream);
	}

	public virtual IImageSource GetImageSource(Guid dbRecordGuid)
	{
		return new CMediaObjectImageSource(dbRecordGuid);
	}

	public virtual IList<string> GetExtensions(SourceCategories category, FileSupportTypes fileSupportTypes)
	{
		return NativeMediaFormats.GetExtensions(category, fileSupportTypes);
	}

	/// <summary>
	/// A file opens as one stream at index 0 of the categories its format holds.
	/// </summary>
	private static bool CanOpen(string filename, SourceCategories category, uint stream, uint index)
	{
		if (string.IsNullOrEmpty(filename) || !System.IO.File.Exists(filename) || stream != 0 || index != 0)
		{
			return false;
		}
		return (NativeMediaFormats.GetCategories(filename) & category) != 0;
	}
}
