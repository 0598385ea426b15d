using System;
using System.Runtime.CompilerServices;
using System.Threading;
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
			_markIn = MTime.Zero;
			_markOut = MTime.PInfinity;
			// Starts signaled so a fresh analyzer is not Busy until Analyze resets the event.
			_analysisDoneEvent = new ManualResetEvent(true);
			_analysisResult = false;
			_sourceProcessorLock = new object();
			_metadataAvailable = false;
			// Each instance takes the current counter value as its id; the increment is not
			// atomic, so concurrent construction can hand out duplicates.
			_uiid = __instanceCount;
			__instanceCount = __instanceCount + 1;
		}

		//---Deconstructors
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The finally ensures the base dispose still runs if releasing the native wrappers
				// throws.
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
			// A zero-timeout wait polls the event: unsignaled means an analysis thread is still
			// running.
			get { return !_analysisDoneEvent.WaitOne(0); }
		}

		public virtual uint Uiid
		{
			get { return _uiid; }
		}

		// Implementing IContentAnalyzer interface
		public virtual event EventHandler<JobEventArgs> JobEvents
		{
			// Synchronized accessors lock the instance so concurrent subscribe/unsubscribe do not
			// lose handlers.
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
			// Copies the delegate first so an unsubscribe on another thread between the check and
			// the call cannot null it.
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
			// Locking the instance serializes Analyze calls and also blocks event subscription
			// while waiting, since the accessors lock the same object.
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
				// Waits 5 s per second of content with a 5 s floor; e.g. 10 s of content gives
				// 50000 ms, 0.5 s gives 5000 ms.
				if (5000 > (uint)(GetContentDuration().Seconds * 5000.0))
					timeout = 5000;
				else
					timeout = (uint)(GetContentDuration().Seconds * 5000.0);

				// On timeout the worker keeps running and stays Busy; the caller just sees
				// failure.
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
				// Changing the metadata type drops the cached source processor so it is rebuilt
				// for the new type.
				if (_metadataType != value)
					ResetSourceProcessor();
				_metadataType = value;
			}
		}

		protected virtual bool CreateReferenceInnerXMLFromFilePath(string mediaFilePath)
		{
			_referenceInnerXML = string.Empty;
			return false;
		}

		protected virtual unsafe bool GetContentWrapper(ContentWrapper** pContentWrapper)
		{
			if (pContentWrapper == null)
				return false;

			// The native content wrapper is created lazily once and reused until ResetContent
			// destroys it.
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
			// Guarded so destroying the wrapper cannot race another reset of the same pointer.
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

		//---Other members
		private void _CleanUp()
		{
			// Only traced, not awaited: native wrappers are destroyed even if the analysis thread
			// still uses them.
			if (Busy)
			{
				DebugLog.Traceln(795, 0, "Analysis Still in Progress while Analyzer is being destroyed!!!\n", new object[0]);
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
	}
}
