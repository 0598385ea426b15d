/*
 * Runs one native source processor over one bound media file on a background thread and turns its
 * output into analyzer metadata. _SetContentFile binds a file by opening it in a lazily created
 * ContentWrapper and building the source-list XML. Analyze then starts _Analyze, which creates the
 * SourceProcessorWrapper for MetadataType, calls the virtual Configure and Process, and hands the
 * result to the virtual Infer that derived analyzers override. A manual-reset event tracks whether
 * a run is in progress: Busy reads it, Analyze waits on it with a timeout, and disposal waits on
 * it before destroying the native wrappers. Metadata files made for the content can be listed in a
 * per-source record file named by a CRC-32 of the reference XML.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
	//********************************************************************
	//	class ContentAnalyzer
	//********************************************************************
	public partial class ContentAnalyzer : ContentAnalyzerDescription, IContentAnalyzer
	{
		//---Construction/Destruction
		protected ContentAnalyzer(ContentAnalyzerIdentifier id,
		                          string name,
		                          string desc,
		                          ContentType contentType)
			: base(id, name, desc, contentType)
		{
			// The marks default to the whole content, from zero to positive infinity, and go to
			// the processor in seconds.
			_markIn = MTime.Zero;
			_markOut = MTime.PInfinity;
			// Created signaled, so a fresh analyzer is not Busy; Analyze resets it and the
			// analysis thread sets it again when done.
			_analysisDoneEvent = new ManualResetEvent(true);
			_analysisResult = false;
			_sourceProcessorLock = new object();
			_metadataAvailable = false;
			// Each instance takes the counter's current value before it is incremented, so the
			// first analyzer gets 0, the second 1, and so on.
			_uiid = __instanceCount;
			__instanceCount = __instanceCount + 1;
		}

		//---Deconstructors
		protected override void Dispose(bool disposing)
		{
			// Only the explicit Dispose path waits for the analysis thread and destroys the native
			// wrappers; the finalizer path goes straight to the base, and the finally keeps base
			// disposal running even if clean-up throws.
			if (disposing)
			{
				try
				{
					_CleanUp();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		// Data members
		public static uint __instanceCount = 0;

		// Implementing ContentAnalyzerDefinition interface
		public virtual bool IsMetadataAvailable
		{
			get { return _metadataAvailable; }
			protected set { _metadataAvailable = value; }
		}

		public virtual bool Busy
		{
			// Polls the event without blocking: unsignaled means an analysis thread was started
			// and has not finished.
			get { return !_analysisDoneEvent.WaitOne(0); }
		}

		public virtual uint Uiid
		{
			get { return _uiid; }
		}

		// Implementing IContentAnalyzer interface
		public virtual event EventHandler<JobEventArgs> JobEvents
		{
			// Synchronized locks the instance for each add and remove, so concurrent subscriptions
			// cannot lose a delegate during the combine.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_jobEvent = (EventHandler<JobEventArgs>)Delegate.Combine(_jobEvent, value);
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_jobEvent = (EventHandler<JobEventArgs>)Delegate.Remove(_jobEvent, value);
			}
		}

		protected virtual void raise_JobEvents(object sender, JobEventArgs e)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot leave a null to invoke.
			EventHandler<JobEventArgs> handler = _jobEvent;
			if (handler != null)
				handler(sender, e);
		}

		public virtual void RaiseJobEvent(JobEventArgs args)
		{
			raise_JobEvents(this, args);
		}

		//---Processing a content's duration
		public virtual bool SetContent(string mediaFilePath)
		{
			return false;
		}

		public virtual bool Analyze()
		{
			// The lock serializes Analyze calls on this instance, and Busy refuses a call while an
			// earlier run is still active, even one that outlived its timeout.
			lock (this)
			{
				if (Busy)
					return false;

				_analysisDoneEvent.Reset();
				_analysisResult = false;

				_analysisThread = new Thread(new ThreadStart(_Analyze));
				_analysisThread.Name = "Content Analysis";
				_analysisThread.IsBackground = true;
				_analysisThread.Priority = Thread.CurrentThread.Priority;
				_analysisThread.Start();

				uint timeout;
				// The wait is five seconds per second of content, with a floor of five seconds: a
				// 10 s clip waits 50000 ms, while a 0.5 s clip or unbound content (duration zero)
				// waits 5000 ms.
				if (5000 > (uint)(GetContentDuration().Seconds * 5000.0))
					timeout = 5000;
				else
					timeout = (uint)(GetContentDuration().Seconds * 5000.0);

				// On timeout the thread keeps running and Busy stays true until it finishes, and
				// this call returns false; otherwise it returns what _Analyze stored before
				// setting the event.
				if (!_analysisDoneEvent.WaitOne((int)timeout))
					_analysisResult = false;

				return _analysisResult;
			}
		}

		//---Protected members
		protected virtual MTime MarkIn
		{
			get { return _markIn; }
			set { _markIn = value; }
		}

		protected virtual MTime MarkOut
		{
			get { return _markOut; }
			set { _markOut = value; }
		}

		protected virtual Guid ReferenceType
		{
			get { return _referenceType; }
			set { _referenceType = value; }
		}

		protected virtual Guid MetadataType
		{
			get { return _metadataType; }
			set
			{
				// A different metadata type needs a different processor, so the current one is
				// destroyed and _Analyze creates one for the new type on its next run; setting the
				// same value keeps it.
				if (_metadataType != value)
					ResetSourceProcessor();
				_metadataType = value;
			}
		}

		protected virtual bool CreateReferenceInnerXMLFromFilePath(string mediaFilePath)
		{
			// The base builds no reference, so _SetContentFile leaves the reference XML empty
			// unless a derived class overrides this and returns true.
			_referenceInnerXML = string.Empty;
			return false;
		}

		protected virtual unsafe bool GetContentWrapper(ContentWrapper** pContentWrapper)
		{
			// The wrapper is created on first use and cached, and later calls hand out the same
			// pointer until ResetContent destroys it. False means the out pointer was null or
			// creation failed.
			if (pContentWrapper == null)
				return false;

			if (_contentWrapper == null)
			{
				ContentWrapper* contentWrapper = ContentWrapper.Create();
				if (contentWrapper == null)
					return false;

				_contentWrapper = contentWrapper;
			}

			*pContentWrapper = _contentWrapper;
			return true;
		}

		protected virtual unsafe bool ResetContent()
		{
			ContentWrapper* contentWrapper = _contentWrapper;
			if (contentWrapper != null)
				ContentWrapper.Destroy(contentWrapper);

			_contentWrapper = null;
			return true;
		}

		protected virtual unsafe bool ResetSourceProcessor()
		{
			// Takes the same lock that _Analyze holds around Process, so a reset cannot destroy
			// the processor in the middle of a run.
			lock (_sourceProcessorLock)
			{
				SourceProcessorWrapper* sourceProcessorWrapper = _sourceProcessorWrapper;
				if (sourceProcessorWrapper != null)
					SourceProcessorWrapper.Destroy(sourceProcessorWrapper);

				_sourceProcessorWrapper = null;
			}
			return true;
		}

		protected virtual unsafe bool Configure(IUnknown* pSettings)
		{
			return false;
		}

		protected virtual unsafe bool Infer(IUnknown* pMetadata)
		{
			return false;
		}

		public virtual bool SetContent(ID objectID)
		{
			// Engine objects carry no media file this analyzer could open.
			return false;
		}

		public virtual bool SetContent(Guid dbObjectID)
		{
			// Only the empty id is handled here: it unbinds the current content.
			if (dbObjectID != Guid.Empty)
				return false;
			return _SetContentFile(string.Empty);
		}

		//---Content of the analysis
		protected string GetContentFilePath()
		{
			return _contentFilePath ?? string.Empty;
		}

		protected virtual unsafe MTime GetContentDuration()
		{
			if (_contentWrapper == null)
				return MTime.Zero;
			return (MTime)_contentWrapper->Duration;
		}

		protected virtual unsafe uint GetContentFPS()
		{
			if (_contentWrapper == null)
				return 0;
			return _contentWrapper->FramesPerSecond;
		}

		/// <summary>
		/// Binds a media file: an empty path only unbinds the current one. The file is opened at once,
		/// so a file that cannot be read is refused here.
		/// </summary>
		protected unsafe bool _SetContentFile(string mediaFilePath)
		{
			// Binding is refused during an analysis because the analysis thread is using the
			// current content wrapper.
			if (Busy)
				return false;

			// All state of the previous content is cleared first, so an empty path, or a file that
			// fails to open, leaves nothing bound.
			ResetContent();
			IsMetadataAvailable = false;
			_contentFilePath = string.Empty;
			_referenceInnerXML = string.Empty;
			_referenceXML = string.Empty;
			if (string.IsNullOrEmpty(mediaFilePath))
				return true;

			ContentWrapper* contentWrapper;
			// Either a failed creation or a failed open destroys the wrapper again, so no
			// half-opened content remains.
			if (!GetContentWrapper(&contentWrapper) || !ContentWrapper.Open(contentWrapper, mediaFilePath))
			{
				ResetContent();
				return false;
			}

			_contentFilePath = mediaFilePath;
			// The source-list XML is built only after the path is stored, and only when the
			// derived class produced a reference; without it AddMetadataFile refuses.
			if (CreateReferenceInnerXMLFromFilePath(mediaFilePath))
				_referenceXML = CreateReferenceXML();
			return true;
		}

		/// <summary>
		/// The reference of a media file: one Info element with its path.
		/// </summary>
		protected bool CreateFileReferenceInnerXML(string mediaFilePath)
		{
			XmlDocument document = new XmlDocument();
			XmlElement info = document.CreateElement(SourceList_XMLTags.Info_NodeName);
			info.SetAttribute(SourceList_XMLTags.Info_Path_ParamName, mediaFilePath);
			_referenceInnerXML = info.OuterXml;
			return true;
		}

		/// <summary>
		/// The source list of the current content: one source with the marks, holding the reference.
		/// </summary>
		protected string CreateReferenceXML()
		{
			XmlDocument document = new XmlDocument();
			XmlElement root = document.CreateElement(SourceList_XMLTags.Root_NodeName);
			document.AppendChild(root);
			XmlElement list = document.CreateElement(SourceList_XMLTags.List_NodeName);
			list.SetAttribute(SourceList_XMLTags.List_Name_ParamName, Name);
			root.AppendChild(list);
			XmlElement source = document.CreateElement(SourceList_XMLTags.Source_NodeName);
			// Both values are in seconds with invariant formatting, so the decimal separator is a
			// dot under every culture; the duration is MarkOut minus MarkIn.
			source.SetAttribute(SourceList_XMLTags.Source_MarkIn_ParamName, MarkIn.Seconds.ToString(CultureInfo.InvariantCulture));
			source.SetAttribute(SourceList_XMLTags.Source_Duration_ParamName, (MarkOut - MarkIn).Seconds.ToString(CultureInfo.InvariantCulture));
			list.AppendChild(source);
			XmlElement reference = document.CreateElement(SourceList_XMLTags.Reference_NodeName);
			// Format B writes the GUID as 32 hex digits with hyphens, enclosed in braces.
			reference.SetAttribute(SourceList_XMLTags.Reference_Type_ParamName, ReferenceType.ToString("B"));
			// InnerXml parses the stored fragment into child elements instead of escaping it as
			// text; an empty fragment leaves the reference element empty.
			reference.InnerXml = _referenceInnerXML;
			source.AppendChild(reference);
			return root.OuterXml;
		}

		/// <summary>
		/// The CRC-32 of a source record, which names its file in the metadata cache.
		/// </summary>
		protected static uint SourceRecordCRC(string referenceXML)
		{
			// Reflected CRC-32 over the UTF-8 bytes: start at all ones, shift right eight times
			// per byte, XOR in the polynomial when the low bit was set, and invert at the end. The
			// ASCII text 123456789 gives 0xCBF43926.
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(referenceXML))
			{
				crc ^= b;
				for (int i = 0; i < 8; i++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return ~crc;
		}

		/// <summary>
		/// Lists a metadata file made for the current content in the source's record
		/// (?{UserCompanyScratch}SmartMetadata\crc.SPM.xml), so that flushing the cache deletes it.
		/// </summary>
		protected bool AddMetadataFile(string metadataFilePath)
		{
			if (string.IsNullOrEmpty(metadataFilePath) || string.IsNullOrEmpty(_referenceXML))
				return false;

			ISettings settings = PublicInterface.Get<ISettings>();
			if (settings == null)
				return false;

			string smartMetaPath = settings.ExpandSymbolicPath("?{UserCompanyScratch}SmartMetadata\\");
			// Format x is lowercase hex without leading zeros: a CRC of 0xCBF43926 names
			// cbf43926.SPM.xml, and 0x0000ABCD names abcd.SPM.xml. The same reference XML always
			// maps to the same record.
			string recordPath = smartMetaPath + SourceRecordCRC(_referenceXML).ToString("x") + ".SPM.xml";
			try
			{
				Directory.CreateDirectory(smartMetaPath);
				XmlDocument document = new XmlDocument();
				if (File.Exists(recordPath))
					document.Load(recordPath);
				else
					document.AppendChild(document.CreateElement(SourceRecord_XMLTags.Root_NodeName));

				// Paths are compared exactly, so a file already listed is not added twice, and the
				// call still returns true without saving.
				foreach (XmlElement node in document.DocumentElement.GetElementsByTagName(SourceRecord_XMLTags.MetadataFile_NodeName))
				{
					if (node.GetAttribute(SourceRecord_XMLTags.MetadataFile_FilePath_ParamName) == metadataFilePath)
						return true;
				}

				XmlElement file = document.CreateElement(SourceRecord_XMLTags.MetadataFile_NodeName);
				file.SetAttribute(SourceRecord_XMLTags.MetadataFile_FilePath_ParamName, metadataFilePath);
				document.DocumentElement.AppendChild(file);
				document.Save(recordPath);
			}
			catch (Exception e)
			{
				// Any failure to create the folder or to read, parse or save the record is traced
				// and reported as false.
				DebugLog.Traceln(795, 0, "ContentAnalyzer::AddMetadataFile: Exception ({0}) while writing {1}\n",
					new object[] { e.Message, Path.GetFileName(recordPath) });
				return false;
			}
			return true;
		}

		/// <summary>
		/// Body of the analysis thread: runs the source processor of MetadataType over the content
		/// between the marks and lets Infer read its results.
		/// </summary>
		private unsafe void _Analyze()
		{
			try
			{
				// Started is raised on every run, but the early returns below raise no completion
				// event and leave the result false.
				RaiseJobEvent(new JobEventArgs(JobProgressionState.Started));

				ContentWrapper* contentWrapper;
				if (_contentFilePath == null || _contentFilePath.Length == 0 || !GetContentWrapper(&contentWrapper))
					return;

				IUnknown* metadata = null;
				lock (_sourceProcessorLock)
				{
					// The processor is created for the current MetadataType and reused by later
					// runs until ResetSourceProcessor or a change of MetadataType destroys it.
					if (_sourceProcessorWrapper == null)
						_sourceProcessorWrapper = SourceProcessorWrapper.Create(MetadataType);

					if (!Configure(null))
						return;

					// Process runs under the lock so the processor cannot be reset while in use.
					metadata = SourceProcessorWrapper.Process(_sourceProcessorWrapper, contentWrapper, MarkIn.Seconds, MarkOut.Seconds);
				}

				if (metadata == null)
					return;
				// The metadata is released even when Infer throws, so Infer must copy what it
				// needs before returning.
				try
				{
					_analysisResult = Infer(metadata);
				}
				finally
				{
					IUnknown.Release(metadata);
				}

				// Only a successful inference raises an event here; a false result raises nothing
				// from this thread.
				if (_analysisResult)
					RaiseJobEvent(new JobEventArgs(JobCompletionStatus.Succeeded));
			}
			catch (Exception e)
			{
				DebugLog.Traceln(795, 0, "ContentAnalyzer::_Analyze: Exception ({0})\n", new object[] { e.Message });
				_analysisResult = false;
			}
			finally
			{
				// Set in finally so that every exit, early return or exception, ends Busy and
				// wakes the waiting Analyze.
				_analysisDoneEvent.Set();
			}
		}

		//---Other members
		private void _CleanUp()
		{
			// Traced and awaited: native wrappers are destroyed only after the analysis thread
			// has finished with them.
			if (Busy)
			{
				DebugLog.Traceln(795, 0, "Analysis Still in Progress while Analyzer is being destroyed!!!\n", new object[0]);
				_analysisDoneEvent.WaitOne();
			}

			ResetSourceProcessor();
			ResetContent();
		}

		// Private data members
		private EventHandler<JobEventArgs> _jobEvent;

		private MTime _markIn;
		private MTime _markOut;

		private bool _metadataAvailable;
		private Guid _metadataType;
		private Guid _referenceType;
		private uint _uiid;

		private Thread _analysisThread;
		private ManualResetEvent _analysisDoneEvent;
		private bool _analysisResult;

		private unsafe SourceProcessorWrapper* _sourceProcessorWrapper;
		private object _sourceProcessorLock;

		private unsafe ContentWrapper* _contentWrapper;

		private string _referenceInnerXML;
		private string _referenceXML;
		private string _contentFilePath;
	}
}
