using System.Runtime.CompilerServices;
using Braveren.TaltaNia;
using Braveren.AppFramework;

#region CNGColorGradePlayee
/// <summary>
/// Colour grade preview over a single clip of a track.
/// </summary>
internal class CNGColorGradePlayee : CNGSequencePlayee, IColorGradeSequencePlayee
{
	public CNGColorGradePlayee(NGID trackId, NGID clipId, VideoFormat videoFormat)
	{
		// If Initial throws, the partly built playee is disposed before the exception leaves the
		// constructor, since the caller never gets a reference to dispose.
		bool completed = false;
		try
		{
			// create document and initialize documetn manager
			_isMask3DPreview = false;
			_closeDocument = false;

			Initial(trackId, clipId, videoFormat);

			completed = true;
		}

		finally
		{
			if (!completed)
			{
				base.Dispose(true);
			}
		}
	}

	/// <summary>
	/// The preview plays a document of its own around the clip, closed with the playee (the
	/// engine renders it at the video format).
	/// </summary>
	private void Initial(NGID trackId, NGID clipId, VideoFormat videoFormat)
	{
		uint docId = DocumentManager.Instance().NewObjectIDDocument(clipId);
		if (docId == 0)
		{
			return;
		}
		_closeDocument = true;
		SetId(new NGID(docId));
	}

	/// <summary>
	/// The preview's clip takes the color corrections of the clip on the track; nothing happens
	/// when the clip is not on the track or the preview has no document.
	/// </summary>
	public virtual unsafe void SyncCorrections(ID trackID, ID clipID)
	{
		NGID trackId = trackID as NGID;
		NGID clipId = clipID as NGID;
		if (trackId == null || clipId == null || _id == null || _id.IsInvalid())
		{
			return;
		}
		IDocumentInstance doc = DocumentManager.Instance().GetDocument(trackId.DocId);
		ngObject trackObject = doc == null ? null : doc.GetNGObject(trackId);
		rtiTrack iTrack = trackObject == null ? null : trackObject.As<rtiTrack>(true);
		uint uTargetClipIndex;
		if (!GetTargetClipIndex(iTrack, trackId, clipId, doc, out uTargetClipIndex))
		{
			return;
		}
		NativeMethods.SyncColorGradeCorrections(_viewObjectFrozen.W(), trackId, uTargetClipIndex);
	}

	/// <summary>
	/// Finds the position of clipId within the track. Returns false with index 0 when any argument
	/// is null or invalid, or the clip is not on the track.
	/// </summary>
	unsafe private bool GetTargetClipIndex(rtiTrack iTrack, NGID trackId, NGID clipId, IDocumentInstance doc
		, out uint uTargetClipIndex)
	{
		if (iTrack != null &&
			!(trackId == null || trackId.IsInvalid()) &&
			!(clipId == null || clipId.IsInvalid()) &&
			doc != null)
		{
			uTargetClipIndex = 0;
			uint nClips = iTrack.GetNItems();
			bool bFind = false;
			// Linear scan that stops at the first match, so with duplicate ids the lowest index
			// wins.
			for (uint i = 0; i < nClips; ++i)
			{
				NGID cid = iTrack.GetClipId(trackId, i);
				if (cid == clipId)
				{
					uTargetClipIndex = i;
					bFind = true;
					break;
				}
			}
			return bFind;
		}
		else
		{
			uTargetClipIndex = 0;
			return false;
		}

	}
} // class CNGColorGradePlayee

#endregion
