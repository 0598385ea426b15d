using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Braveren.TaltaNia
{
	/// <summary>
	/// Singleton wrapper for the ContentAnalysis module.
	/// </summary>
	public class ContentAnalysisService : IContentAnalysisService, IDisposable
	{
		/// <summary>
		/// Singleton instance holder
		/// </summary>
		static private ContentAnalysisService _instance;

		/// <summary>
		/// Obtain access to the ContentAnalysisService
		/// </summary>
		/// <returns>ContentAnalysisService</returns>
		static public ContentAnalysisService Instance()
		{
			// The instance is created under the lock, so concurrent first callers share one
			// instance.
			lock ( typeof( ContentAnalysisService ) )
			{
				if ( _instance == null )
				{
					_instance = new ContentAnalysisService();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Shutdown the singleton instance.
		/// </summary>
		static public void Shutdown()
		{
			lock ( typeof( ContentAnalysisService ) )
			{
				if ( _instance != null )
				{
					_instance.Dispose();
					// Clearing the field lets a later Instance() call build a fresh service.
					_instance = null;
				}
			}
		}

		/// <summary>
		/// Release all resources.
		/// </summary>
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Release all resources.
		/// </summary>
		protected virtual void Dispose( bool destructor )
		{
			if ( destructor )
			{
				// Release analyzers
				if ( _analyzer_list != null )
				{
					foreach (IContentAnalyzer analyzer in _analyzer_list)
					{
						if (analyzer is IDisposable)
							(analyzer as IDisposable).Dispose();
					}
					
					if ( _analyzer_list is IDisposable )
						(_analyzer_list as IDisposable).Dispose();
					
					// Clearing the list makes a repeated Dispose do nothing, and Analyzers then
					// returns null.
					_analyzer_list = null;
				}
			}
		}

		/// <summary>
		/// IContentAnalysisService interface implementation
		/// </summary>
		public virtual IList<IContentAnalyzerDescriptor> Analyzers
		{
			get
			{
				return _analyzer_list;
			}
		}

		/// <summary>
		/// Deletes all smart metadata file cached for the specified source.
		/// </summary>
		/// <returns>true on success, false otherwise.</returns>
		protected bool FlushCache(uint sourceRecordCRC)
		{
			AppFramework.ISettings settings = AppFramework.PublicInterface.Get<AppFramework.ISettings>();
			if (settings == null)
				return false;

			string smartMetaPath = settings.ExpandSymbolicPath("?{UserCompanyScratch}SmartMetadata\\");

			// uint.MaxValue means no source: every file directly in the SmartMetadata folder is
			// deleted, and subfolders are left alone because GetFiles is not recursive.
			if (sourceRecordCRC == uint.MaxValue) // No CRC specified... flush entire cache
			{
				string[] files = null;
				try
				{
					files = Directory.GetFiles(smartMetaPath);
				}
				catch (Exception)
				{
					return false;
				}
				foreach (string file in files)
				{
					try
					{
						File.Delete(file);
					}
					catch (Exception)
					{
						;	// Error(s) shouldn't be fatal
					}
				}
				
				return true;
			}

			// The reference file is named by the CRC in lowercase hex without padding, e.g. 255
			// gives "ff.SPM.xml".
			string smartMetaFile = smartMetaPath + sourceRecordCRC.ToString("x") + ".SPM.xml";
			// Having nothing cached for this source counts as success.
			if (!File.Exists(smartMetaFile))
				return true;	// Success
				
			// Open metadata file and delete associated metadata elements.
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(smartMetaFile);
			}
			catch (XmlException)
			{
				return false;	// Failure
			}
			System.Xml.XmlElement documentElement = doc.DocumentElement;
			if (documentElement == null)
				return false;	// Failure

			string nodeName = "MetadataFile";
			System.Xml.XmlNodeList nodeList = documentElement.GetElementsByTagName(nodeName);
			// A reference file with no MetadataFile elements is reported as a failure and stays on
			// disk.
			if (nodeList.Count == 0)
				return false;	// bogus or empty ... bail out

			foreach (System.Xml.XmlElement node in nodeList)
			{
				string attributeName = "FilePath";
				string nodeFilePath = node.GetAttribute(attributeName);
				try
				{
					// A failed delete leaves that file behind but does not stop the remaining
					// files or the removal of the reference file.
					File.Delete(nodeFilePath);
				}
				catch (Exception)
				{
					;	// Error(s) shouldn't be fatal
				}
			}

			// Now delete our reference file
			try
			{
				// Deleted last so that, until this point, it still lists any metadata files not
				// yet removed.
				File.Delete(smartMetaFile);
			}
			catch (Exception)
			{
				;	// Error(s) shouldn't be fatal
			}

			return true;	// Success
		}

		/// <summary>
		/// IContentAnalysisService interface implementation: a new analyzer, kept for
		/// GetAnalyzerInstance under its instance id.
		/// </summary>
		public virtual IContentAnalyzer GetAnalyzer(ContentAnalyzerIdentifier id)
		{
			IContentAnalyzer analyzer = CreateAnalyzer(id) as IContentAnalyzer;
			if (analyzer != null)
			{
				lock (_instances)
					_instances[analyzer.Uiid] = analyzer;
			}
			return analyzer;
		}

		/// <summary>
		/// IContentAnalysisService interface implementation.
		/// </summary>
		public virtual IContentAnalyzer GetAnalyzerInstance(uint instanceId)
		{
			IContentAnalyzer analyzer;
			lock (_instances)
				_instances.TryGetValue(instanceId, out analyzer);
			return analyzer;
		}

		/// <summary>
		/// IContentAnalysisService interface implementation: the empty id flushes the whole cache.
		/// Records are kept by source, and a database object's source is not known here, so other ids
		/// flush nothing.
		/// </summary>
		public virtual bool FlushCache(Guid dbObjectID)
		{
			if (dbObjectID == Guid.Empty)
				return FlushCache(uint.MaxValue);
			return false;
		}

		#region Load/Unload methods
		/// <summary>
		/// IContentAnalysisService interface implementation.
		/// </summary>
		public virtual string Description
		{
			get
			{
				return "Content Analysis Service";
			}
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// Protected constructor to avoid a direct instantiation.
		/// </summary>
		/// Use Instance() to get the singleton.
		protected ContentAnalysisService()
		{
			// Prime the pump...
			EnumerateAnalyzers();
		}

		/// <summary>
		/// Enumerates all the analyzers available on this platform.
		/// </summary>
		protected void EnumerateAnalyzers()
		{
			// This replaces any earlier list without disposing its analyzers.
			_analyzer_list = new List<IContentAnalyzerDescriptor> ();

			// Manually create a static set of items which
			// represent the built-in analyzers.

			// Scene Detector
			IContentAnalyzerDescriptor sceneAnalyzer = new VideoSceneDetector() as IContentAnalyzerDescriptor;
			_analyzer_list.Add( sceneAnalyzer );

			// Face and ROI detector
			IContentAnalyzerDescriptor ROIAnalyzer = new ImageROIDetector () as IContentAnalyzerDescriptor;
			_analyzer_list.Add ( ROIAnalyzer );
		}

		/// <summary>
		/// Create an analyzer directly.
		/// </summary>
		/// id - The identifier of the analyzer to create.
		/// Returns an IContentAnalyzer instance, else null on failure.
		protected IContentAnalyzerDescriptor CreateAnalyzer (ContentAnalyzerIdentifier id)
		{
			if (id == ContentAnalyzerIdentifier.VideoSceneDetector) 
			{
				return new VideoSceneDetector ();
			}
			else if (id == ContentAnalyzerIdentifier.ImageROIDetector)
			{
				return new ImageROIDetector ();
			}

			// Unknown identifiers return null rather than throwing, so callers must check the
			// result.
			return null;
		}
		#endregion

		#region Members

		private IList<IContentAnalyzerDescriptor>		_analyzer_list;		///< List of available analyzers
		private Dictionary<uint, IContentAnalyzer>		_instances = new Dictionary<uint, IContentAnalyzer>();	///< Analyzers handed out, by instance id

		#endregion
	}
}
