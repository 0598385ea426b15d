/*
 * Holds an analyzer's fixed identity (identifier, name, description and content type) and supplies
 * the dispose pattern for the analyzers built on it. Dispose() runs the virtual Dispose(true) and
 * suppresses finalization, while the finalizer runs Dispose(false). The base Dispose(bool) does
 * nothing, so derived classes put their clean-up in overrides.
 */
using System;

namespace Braveren.TaltaNia
{
	public class ContentAnalyzerDescription : IContentAnalyzerDescriptor, IDisposable
	{
		public virtual ContentAnalyzerIdentifier Id
		{
			get { return _id; }
		}

		public virtual string Name
		{
			get { return _name; }
		}

		public virtual string Description
		{
			get { return _description; }
		}

		public virtual ContentType Content
		{
			get { return _contentType; }
		}

		protected ContentAnalyzerDescription(ContentAnalyzerIdentifier id,
		                                     string name,
		                                     string desc,
		                                     ContentType contentType)
		{
			_id = id;
			_name = name;
			_description = desc;
			_contentType = contentType;
		}

		//---Deconstructors
		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~ContentAnalyzerDescription()
		{
			Dispose(false);
		}

		//---Data Members
		private ContentAnalyzerIdentifier _id;
		private string _name;
		private string _description;
		private ContentType _contentType;
	}
}
