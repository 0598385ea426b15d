namespace EVVOTRO
{
	// EVVOTRO.USSUploadState
	public enum USSUploadState : int
	{
		/// <summary>
		/// Members carry explicit values because they cross into native code as int.
		/// </summary>
		USS_VIDEOUPLOAD_INITIAL = 0,
		USS_VIDEOUPLOAD_BEGIN = 1,
		USS_VIDEOUPLOAD_UPLOADING = 2,
		USS_VIDEOUPLOAD_VIDEO_DATA_SENT = 3,
		USS_VIDEOUPLOAD_FINISH = 4,
		USS_VIDEOUPLOAD_WATCHURL = 5,
		USS_VIDEOUPLOAD_ERROR = 6,
		USS_VIDEOUPLOAD_STATUS = 7,
		USS_VIDEOUPLOAD_FORCE_TERMINATE = 8
	}
	// EVVOTRO.USS_RESPONSE
	public enum USS_RESPONSE : int
	{
		/// <summary>
		/// Response codes start at 10, so a zero or an upload stage value passed in their place
		/// matches no member.
		/// </summary>
		OK = 10,
		INVALID_NETWORK = 11,
		NO_INIT = 12,
		ACCOUNT_ERROR = 13,
		UPLOAD_LIMITATION_EXCEEDED = 14,
		METADATA_MISSED = 15,
		VIDEOINFO_MISSED = 16,
		CANCEL = 17,
		METADATA_ERROR = 18,
		NO_AUTH = 19
	}
	// EVVOTRO.UploadCallBackDelegate
	public delegate void UploadCallBackDelegate(EVVOTRO.USSUploadState state, double progress);
}
