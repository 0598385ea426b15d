// Stand-in for the native social upload library's wrapper: no sharing site is reached, so sign-in is always refused and an upload ends in an error.
using System;

namespace EVVOTRO
{
	public class SocialServiceWrapper
	{
		private UploadCallBackDelegate _callback;

		/// <summary>
		/// cloudType picks the site: 0 YouTube, 1 Facebook, 3 Vimeo, 4 Box.
		/// </summary>
		public SocialServiceWrapper(int cloudType)
		{
		}

		public USS_RESPONSE checkAuthentication(IntPtr ownerWindow)
		{
			return USS_RESPONSE.NO_AUTH;
		}

		public string getServiceUserName()
		{
			return string.Empty;
		}

		public string getWatchURL()
		{
			return string.Empty;
		}

		public void registerCallback(UploadCallBackDelegate callback)
		{
			_callback = callback;
		}

		public USS_RESPONSE uploadVideo(string fileLocation, string title, string description, string privacy, string tag, string parentID)
		{
			if (_callback != null)
				_callback(USSUploadState.USS_VIDEOUPLOAD_ERROR, 0);
			return USS_RESPONSE.NO_AUTH;
		}

		public void logout()
		{
		}

		public void close()
		{
			_callback = null;
		}
	}
}
