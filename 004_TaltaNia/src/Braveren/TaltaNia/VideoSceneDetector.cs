/*
 * Finds the times of scene changes in a video and keeps them both as a list and as a scene list
 * file named after the media with .scn.xml appended. Interval mode builds the list in place from
 * the content duration. Content and DateAndTime run the base background analysis, whose Infer
 * stores the engine's times, writes the file and lists it in the source record. Availability is
 * looked up, not stored: a non-empty list counts, and otherwise a scene list file or an SCN file
 * beside the media is loaded, which can also change the scene type and redo flag. Files hold frame
 * numbers, converted to and from seconds with the content's frame rate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
	//********************************************************************
	//	VideoSceneDetector - Computes Scene changes in Video stream
	//********************************************************************
	public partial class VideoSceneDetector : ContentAnalyzer, IVideoSceneDetector
	{
		///---Construction/Destruction
		public VideoSceneDetector()
			: base(__id, __name, __description, __contentType)
		{
			// Starts in None mode, for which Analyze neither detects nor builds a list.
			_sceneType = SceneDetectionType.None;
			_timeInterval = MTime.Zero;
			_sceneList = null;
			_sceneListFilePath = string.Empty;
			_redetect = false;
		}

		//---Deconstructors
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		//---Data members
		private static ContentAnalyzerIdentifier __id = ContentAnalyzerIdentifier.VideoSceneDetector;
		private static string __name = "Video Scene Detector";
		private static string __description = "Analyzes Video to detect Scene Changes by calculating Luminance & Complexity changes";
		private static ContentType __contentType = ContentType.Video;

		///---Implements IVideoSceneDetector
		public virtual SceneDetectionType SceneType
		{
			get { return _sceneType; }
			// Unlike the image detector's settings, changing the mode or the intervals does not
			// drop an existing list.
			set { _sceneType = value; }
		}

		public virtual MTime TimeInterval
		{
			get { return _timeInterval; }
			set { _timeInterval = value; }
		}

		public virtual MTime MinimumTimeInterval
		{
			get { return _minTimeInterval; }
			set { _minTimeInterval = value; }
		}

		public override bool IsMetadataAvailable
		{
			// The getter can load files and overwrite the list, its path, the scene type and the
			// redo flag. Setting true does nothing, and setting false clears the list and path.
			get { return _FindSceneList(); }
			protected set
			{
				if (!value)
				{
					SceneList = null;
					SceneListFilePath = string.Empty;
				}
			}
		}

		public virtual IList<MTime> SceneList
		{
			get { return _sceneList; }
			set { _sceneList = value; }
		}

		public virtual string SceneListFilePath
		{
			get { return _sceneListFilePath; }
			protected set { _sceneListFilePath = value; }
		}

		public virtual bool Redetect
		{
			get { return _redetect; }
			protected set { _redetect = value; }
		}

		public virtual bool CanDetect
		{
			get { return _CanSceneDetect(); }
		}

		public override bool Analyze()
		{
			// Clearing first makes the final availability check look for a fresh result; in None
			// mode nothing runs, yet the result is true when a scene list file already lies beside
			// the media.
			IsMetadataAvailable = false;

			DebugLog.Traceln(795, 2, "VideoSceneDetector::Analyze: {0}",
				new object[] { Path.GetFileName(GetContentFilePath()) });

			if (SceneType == SceneDetectionType.Interval)
			{
				RaiseJobEvent(new JobEventArgs(JobProgressionState.Started));

				// Interval mode is computed synchronously here without the background thread.
				SceneList = _CreateSceneListFromTimeInterval(TimeInterval);
				SceneListFilePath = _CreateSceneListFile();

				RaiseJobEvent(new JobEventArgs(JobCompletionStatus.Succeeded));
			}
			else if (SceneType == SceneDetectionType.Content || SceneType == SceneDetectionType.DateAndTime)
			{
				// Content and DateAndTime run the timed background analysis; only failure raises an
				// event here, success is reported elsewhere.
				if (!base.Analyze())
					RaiseJobEvent(new JobEventArgs(JobCompletionStatus.Failed));
			}

			return IsMetadataAvailable;
		}

		protected override unsafe bool Configure(IUnknown* pSettings)
		{
			return true;
		}

		public override bool SetContent(string mediaFilePath)
		{
			MetadataType = SourceProcessorWrapper.SceneMetadataType;
			// A newly bound file starts without a redo request; the flag is set only by reading a
			// scene list file.
			Redetect = false;
			return _SetContentFile(mediaFilePath);
		}

		protected override bool CreateReferenceInnerXMLFromFilePath(string mediaFilePath)
		{
			return CreateFileReferenceInnerXML(mediaFilePath);
		}

		/// <summary>
		/// Takes the scene times found by the engine, writes them to the scene list file and lists
		/// that file in the source record.
		/// </summary>
		protected override unsafe bool Infer(IUnknown* pMetadata)
		{
			if (pMetadata == null)
				return false;

			List<MTime> sceneList = new List<MTime>();
			// Each engine value becomes one scene time, cast the same way as seconds elsewhere in
			// this class; no values give an empty list.
			for (int i = 0; i < pMetadata->Count; i++)
				sceneList.Add((MTime)pMetadata->Values[i]);
			SceneList = sceneList;

			// A failed write returns null, and no available list returns an empty path, so both
			// count as failure; failing to list the file in the source record does not change the
			// result.
			SceneListFilePath = _CreateSceneListFile();
			if (string.IsNullOrEmpty(SceneListFilePath))
				return false;

			AddMetadataFile(SceneListFilePath);
			return true;
		}

		/// <summary>
		/// A list in memory counts first; else the scene list file beside the media is read, else an
		/// SCN file there is converted. A list read from a file also gives its method and redo flag.
		/// </summary>
		protected unsafe bool _FindSceneList()
		{
			if (_sceneList != null && _sceneList.Count > 0)
				return true;

			string contentFilePath = GetContentFilePath();
			if (contentFilePath == string.Empty)
				return false;

			SceneDetectionType sceneType = _sceneType;
			bool redetect = false;
			IList<MTime> sceneList = null;
			// For media clip.avi the files tried are clip.avi.scn.xml, then clip.avi.scn; the
			// scene list file wins when both exist.
			string sceneListFilePath = contentFilePath + GetSceneListFileExt();
			if (File.Exists(sceneListFilePath))
				sceneList = _CreateSceneListFromSceneListFile(sceneListFilePath, &sceneType, &redetect);
			else if (File.Exists(contentFilePath + GetSCNFileExt()))
				sceneList = _CreateSceneListFromSCNFile(contentFilePath + GetSCNFileExt(), &sceneType, &redetect);

			// Results go to locals first, so a missing or empty file leaves the fields as they
			// were.
			if (sceneList == null || sceneList.Count == 0)
				return false;

			_sceneList = sceneList;
			// After an SCN conversion, the stored path is the .scn.xml file the converter has just
			// written.
			_sceneListFilePath = sceneListFilePath;
			_sceneType = sceneType;
			_redetect = redetect;
			return true;
		}

		//---Scene utility functions
		protected IList<MTime> _CreateSceneListFromTimeInterval(MTime timeInterval)
		{
			// Times run from zero in steps of the TimeInterval property, which is the value
			// Analyze passes, while below the duration: 10 s with a 3 s interval gives 0, 3, 6 and
			// 9 s. Unbound content has duration zero and gives an empty list.
			if (timeInterval <= MTime.Zero)
				return null;

			MTime duration = GetContentDuration();
			List<MTime> sceneList = new List<MTime>();

			MTime sceneTime = (MTime)0.0;
			while (sceneTime < duration)
			{
				sceneList.Add(sceneTime);
				sceneTime = sceneTime + TimeInterval;
			}

			return sceneList;
		}

		protected unsafe IList<MTime> _CreateSceneListFromSCNFile(string scnFilePath, SceneDetectionType* sceneType, bool* redetect)
		{
			try
			{
				SceneListConverterLib.SCNConverterClass converter = new SceneListConverterLib.SCNConverterClass();
				// The converter writes the .scn.xml beside the media, which is then read back the
				// usual way; any error in loading, writing or reading gives null.
				converter.Load(scnFilePath);

				string sceneListFilePath = GetContentFilePath() + ".scn.xml";
				converter.PersistXML(sceneListFilePath);

				return _CreateSceneListFromSceneListFile(sceneListFilePath, sceneType, redetect);
			}
			catch (Exception)
			{
				return null;
			}
		}

		protected unsafe IList<MTime> _CreateSceneListFromSceneListFile(string sceneListFilePath, SceneDetectionType* sceneType, bool* redetect)
		{
			XmlDocument document = new XmlDocument();
			// Without a resolver, Load does not fetch external DTDs or entities that the file
			// refers to.
			document.XmlResolver = null;
			try
			{
				document.Load(sceneListFilePath);
			}
			catch (XmlException e)
			{
				// Only XML parse errors are caught and traced here, and they give null.
				DebugLog.Traceln(795, 0, "VideoSceneDetector::_CreateSceneListFromSceneListFile: Exception ({0}) while loading {1} file\n",
					new object[] { e.Message, Path.GetFileName(sceneListFilePath) });
				return null;
			}

			XmlElement root = document.DocumentElement;
			if (root == null)
				return null;

			XmlNodeList sceneNodes = root.GetElementsByTagName(SceneList_XMLTags.Scene_NodeName);
			if (sceneNodes.Count == 0)
				return null;

			List<MTime> sceneList = new List<MTime>();
			foreach (XmlElement sceneNode in sceneNodes)
			{
				// pos is a frame number and becomes seconds through the content's frame rate:
				// frame 250 at 25 fps is 10 s.
				uint frameNum = uint.Parse(sceneNode.GetAttribute(SceneList_XMLTags.Scene_FrameNum_ParamName));
				sceneList.Add((MTime)((double)frameNum / (double)GetContentFPS()));
			}

			*sceneType = GetSceneType(root.GetAttribute(SceneList_XMLTags.Type_ParamName));
			*redetect = root.GetAttribute(SceneList_XMLTags.Process_ParamName) == SceneList_XMLTags.Process_Redo_ValueName;

			return sceneList;
		}

		protected string _CreateSceneListFile()
		{
			// This check may itself load a list from disk; with no list the result is an empty
			// path, while a failed write below returns null.
			if (!IsMetadataAvailable)
				return string.Empty;

			XmlDocument document = new XmlDocument();

			XmlElement root = document.CreateElement(SceneList_XMLTags.Root_NodeName);
			root.SetAttribute(SceneList_XMLTags.Count_ParamName, ((uint)SceneList.Count).ToString());
			root.SetAttribute(SceneList_XMLTags.Type_ParamName, GetSceneTypeName(SceneType));
			document.AppendChild(root);

			uint fps = GetContentFPS();
			foreach (MTime sceneTime in SceneList)
			{
				// Seconds are truncated to a whole frame: 3.99 s at 25 fps is 99.75, written as
				// 99.
				uint frameNum = (uint)(sceneTime.Seconds * fps);

				XmlElement sceneNode = document.CreateElement(SceneList_XMLTags.Scene_NodeName);
				sceneNode.SetAttribute(SceneList_XMLTags.Scene_FrameNum_ParamName, frameNum.ToString());
				root.AppendChild(sceneNode);
			}

			// The file is always the media path plus .scn.xml, the same file _FindSceneList looks
			// for, and XmlWriter.Create replaces any file already there.
			string sceneListFilePath = GetContentFilePath() + ".scn.xml";
			try
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;

				XmlWriter writer = XmlWriter.Create(sceneListFilePath, settings);
				document.Save(writer);
				writer.Close();
			}
			catch (Exception e)
			{
				DebugLog.Traceln(795, 0, "VideoSceneDetector::_CreateSceneListFile: Exception ({0}) while creating {1} file\n",
					new object[] { e.Message, Path.GetFileName(sceneListFilePath) });
				return null;
			}

			DebugLog.Traceln(795, 2, "VideoSceneDetector::_CreateSceneListFile: {0} created",
				new object[] { Path.GetFileName(sceneListFilePath) });

			return sceneListFilePath;
		}

		protected string GetSceneTypeName(SceneDetectionType sceneType)
		{
			string sceneTypeName = string.Empty;

			// An unknown type gives an empty name, which GetSceneType reads back as None.
			if (sceneType == SceneDetectionType.None)
				sceneTypeName = SceneList_XMLTags.Type_Manual_ValueName;
			else if (sceneType == SceneDetectionType.Content)
				sceneTypeName = SceneList_XMLTags.Type_Video_ValueName;
			else if (sceneType == SceneDetectionType.DateAndTime)
				sceneTypeName = SceneList_XMLTags.Type_Timestamp_ValueName;
			else if (sceneType == SceneDetectionType.Interval)
				sceneTypeName = SceneList_XMLTags.Type_Interval_ValueName;

			return sceneTypeName;
		}

		/// <summary>
		/// Unknown or missing names fall back to None.
		/// </summary>
		protected SceneDetectionType GetSceneType(string sceneTypeName)
		{
			SceneDetectionType sceneType = SceneDetectionType.None;

			if (sceneTypeName == SceneList_XMLTags.Type_Manual_ValueName)
				sceneType = SceneDetectionType.None;
			else if (sceneTypeName == SceneList_XMLTags.Type_Video_ValueName)
				sceneType = SceneDetectionType.Content;
			else if (sceneTypeName == SceneList_XMLTags.Type_Timestamp_ValueName)
				sceneType = SceneDetectionType.DateAndTime;
			else if (sceneTypeName == SceneList_XMLTags.Type_Interval_ValueName)
				sceneType = SceneDetectionType.Interval;

			return sceneType;
		}

		protected string GetSceneListFileExt()
		{
			return ".scn.xml";
		}

		protected string GetSCNFileExt()
		{
			return ".scn";
		}

		protected bool _CanSceneDetect()
		{
			// Only DateAndTime mode is restricted; it requires DV (dvsd) video.
			if (SceneType != SceneDetectionType.DateAndTime)
				return true;

			string contentFilePath = GetContentFilePath();
			if (contentFilePath == string.Empty)
				return true;

			IMediaManager mediaManager = PublicInterface.Get<IMediaManager>();
			if (mediaManager == null)
				return true;

			IMediaObject mediaObject = mediaManager.GetMediaObject(contentFilePath, SourceCategories.Video);
			if (mediaObject == null)
				return true;

			// The codec name matches only in these two spellings; when the path, media manager or
			// media object is unavailable, the checks above answer true.
			return mediaObject.CodecName == "dvsd" || mediaObject.CodecName == "DVSD";
		}

		//---Data Members
		private SceneDetectionType _sceneType;
		private MTime _timeInterval;
		private MTime _minTimeInterval;

		private IList<MTime> _sceneList;

		private string _sceneListFilePath;

		private bool _redetect;
	}
}
