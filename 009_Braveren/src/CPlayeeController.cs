/*
 * Builds playees from track and clip IDs, object IDs, file names and database GUIDs. For an object
 * ID, CreatePlayee first asks CanCreatePlayee, then looks up the document and the object, tries
 * the registered creators in list order, and then checks the built-in object kinds in a fixed
 * order; anything unmatched gets a CNullPlayee. Each public method logs every argument at debug
 * level 4, or only its own name at level 3, once per argument.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia;
internal class CPlayeeController : IPlayeeController
{
	/// <summary>
	/// Consulted in list order; the first creator whose CanHandle accepts the object builds the
	/// playee.
	/// </summary>
	private readonly List<IPlayeeCreator> _playeeCreators = new List<IPlayeeCreator>();

	public virtual string Description => "Real PlayeeController";

	public virtual IPlayee CreatePlayee(ID trackID, ID clipID, VideoFormat videoFormat, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool bEntireTrackToPlay)
	{
		// When only level 3 is active, the method name is logged three times, once for each
		// argument check.
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreatePlayee", trackID);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreatePlayee");
		}
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreatePlayee", clipID);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreatePlayee");
		}
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreatePlayee", videoFormat);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreatePlayee");
		}
		// bEntireTrackToPlay is passed on unchanged; no check is made on the IDs.
		return new CNGSequencePlayee(trackID, clipID, videoFormat, bEntireTrackToPlay);
	}

	public virtual IPlayee CreatePlayee(ID id)
	{
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreatePlayee", id);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreatePlayee");
		}
		// CanCreatePlayee repeats the document and object lookup, so each lookup runs twice on the
		// success path.
		if (!CanCreatePlayee(id))
		{
			return new CNullPlayee();
		}
		IDocumentInstance document = DocumentManager.Instance().GetDocument(NGID.op_Implicit(id).DocId);
		if (document == null)
		{
			// CanCreatePlayee already returned false for a missing document or object, so these
			// throws are reached only when the second lookup answers differently from the first.
			throw new ArgumentException();
		}
		ngObject nGObject = document.GetNGObject(id);
		if (nGObject == null)
		{
			throw new ArgumentException();
		}
		foreach (IPlayeeCreator playeeCreator in _playeeCreators)
		{
			if (playeeCreator.CanHandle(nGObject))
			{
				return playeeCreator.Create(NGID.op_Implicit(id));
			}
		}
		// The order decides ties: sequence, then DVD, then title, then resolution. An object that
		// passed CanCreatePlayee only as an rtiEffect matches none of these and ends as a
		// CNullPlayee.
		if (nGObject.As<rtiNGSequence>() != null)
		{
			return new CNGSequencePlayee(NGID.op_Implicit(id));
		}
		if (CDVDPlayee.CanHandle(NGID.op_Implicit(id)))
		{
			return new CDVDPlayee(NGID.op_Implicit(id));
		}
		if (CIMGTitlePlayee.CanHandle(nGObject))
		{
			return new CIMGTitlePlayee(NGID.op_Implicit(id));
		}
		if (nGObject.As<rtiGetResolution>() != null)
		{
			return new CNGNativeRangePlayee(NGID.op_Implicit(id));
		}
		return new CNullPlayee();
	}

	public virtual IPlayee CreatePlayee(string fileName)
	{
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreatePlayee", fileName);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreatePlayee");
		}
		// The file name is neither checked nor changed here.
		return new CFilePlayee(fileName);
	}

	public virtual IPlayee CreatePlayee(Guid guidDB)
	{
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreatePlayee", guidDB);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreatePlayee");
		}
		// An unhandled GUID gives a CNullPlayee, never null.
		if (!CNGObjPlayee.CanHandle(guidDB))
		{
			return new CNullPlayee();
		}
		return new CNGObjPlayee(guidDB);
	}

	[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
	public virtual bool CanCreatePlayee(ID id)
	{
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CanCreatePlayee", id);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CanCreatePlayee");
		}
		IDocumentInstance document = DocumentManager.Instance().GetDocument(NGID.op_Implicit(id).DocId);
		if (document == null)
		{
			return false;
		}
		ngObject nGObject = document.GetNGObject(id);
		if (nGObject == null)
		{
			return false;
		}
		// An rtiEffect is accepted here even though CreatePlayee has no branch of its own for it.
		if (nGObject.As<rtiEffect>() != null)
		{
			return true;
		}
		if (CIMGTitlePlayee.CanHandle(nGObject))
		{
			return true;
		}
		if (CDVDPlayee.CanHandle(NGID.op_Implicit(id)))
		{
			return true;
		}
		if (nGObject.As<rtiGetResolution>() == null)
		{
			return false;
		}
		return true;
	}

	public virtual IPlayee CreateTrackPlayee(ID seqID, ID trackID, VideoFormat videoFormat, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool isMaskObjectPreviewMode, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool isShowWholeObject, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool isMaskObjectSemiTransparent, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool is3DPreview)
	{
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreateTrackPlayee", trackID);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreateTrackPlayee");
		}
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreateTrackPlayee", seqID);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreateTrackPlayee");
		}
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreateTrackPlayee", videoFormat);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreateTrackPlayee");
		}
		// isShowWholeObject, isMaskObjectSemiTransparent and is3DPreview are used only in mask
		// preview mode and are ignored otherwise.
		if (isMaskObjectPreviewMode)
		{
			return new CNGSequencePlayee_MaskObjectPreview(seqID, trackID, videoFormat, isShowWholeObject, isMaskObjectSemiTransparent, is3DPreview);
		}
		// The sequence ID goes first and the track ID second.
		return new CNGSequencePlayee(seqID, trackID, videoFormat);
	}

	public virtual IPlayee CreateColorGradePlayee(ID trackID, ID clipID, VideoFormat videoFormat)
	{
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreateColorGradePlayee", trackID);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreateColorGradePlayee");
		}
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreateColorGradePlayee", clipID);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreateColorGradePlayee");
		}
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreateColorGradePlayee", videoFormat);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreateColorGradePlayee");
		}
		// Both IDs are converted to NGID before construction.
		return new CNGColorGradePlayee(NGID.op_Implicit(trackID), NGID.op_Implicit(clipID), videoFormat);
	}

	public virtual IPlayee CreateEWPInputPlayee(ID ewpID, ID clipID)
	{
		// Only the clip ID is logged; the EWP ID is passed through without logging.
		if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
		{
			DebugLog.LogFunc(341u, 4u, "CPlayeeController::CreateEWPInputPlayee", clipID);
		}
		else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
		{
			DebugLog.LogFunc(341u, 3u, "CPlayeeController::CreateEWPInputPlayee");
		}
		return new CNGEWPInputPlayee(ewpID, clipID);
	}
}
