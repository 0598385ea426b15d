/*
 * Describes one file queued for transfer. The local path is fixed at construction, and the media
 * type, free-form parameters and progress record sit alongside it. FileId and RemoteUrl are stored
 * inside the progress object, so assigning a new Progress also replaces them.
 */
using System;
using System.Collections.Specialized;
using System.IO;

namespace Braveren.CloudManager
{
	class FileTransferItem
	{
		// Member variables
		private string _localPath;
		private MediaType _mediaType;
		private NameValueCollection _parameters;
		private FileTransferProgress _progress;

		// Properties to access member variables
		public string FileId
		{
			get
			{
				// Delegates to Progress, so setting Progress to null makes FileId and RemoteUrl
				// throw.
				return Progress.FileId;
			}

			set
			{
				Progress.FileId = value;
			}
		}

		public string RemoteUrl
		{
			get
			{
				return Progress.RemoteUrl;
			}

			set
			{
				Progress.RemoteUrl = value;
			}
		}

		public string LocalFilePath
		{
			get
			{
				return _localPath;
			}
		}

		public MediaType FileMediaType
		{
			get
			{
				return _mediaType;
			}

			set
			{
				_mediaType = value;
			}
		}

		public NameValueCollection Parameters
		{
			get
			{
				return _parameters;
			}
		}

		public FileTransferProgress Progress
		{
			get
			{
				return _progress;
			}
			set
			{
				_progress = value;
			}
		}

		public string FileName
		{
			get
			{
				return Path.GetFileName(_localPath);
			}
		}

        public string FileType
		{
			get
			{
				string ext = System.IO.Path.GetExtension(_localPath);
				// The comparison ignores case, so "clip.MOV" gives "Quicktime". Any other
				// extension, or none, falls through to "mp4".
				if (String.Compare(".mov", ext, true) == 0)
					return "Quicktime";
				if (String.Compare(".wmv", ext, true) == 0)
					return "wmv";
				else return "mp4";
			}
		}

		// Constructor
		public FileTransferItem( string localPath )
		{
			_localPath = localPath;
			// New items default to Generic and an empty parameter set. Their progress starts as
			// Pending with zero bytes.
			_mediaType = MediaType.Generic;
			_parameters = new NameValueCollection();
			_progress = new FileTransferProgress();
		}
	}
}
