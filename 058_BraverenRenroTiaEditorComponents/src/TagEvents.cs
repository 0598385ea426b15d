/*
 * Event argument types carrying tag names for the tag add and tag delete commands; a delete can
 * also name the database objects to take the tags from.
 */
using System;
using System.Collections.Generic;

using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	public class AddTagEventArgs : EventArgs
	{
		private String _tagName;

		public String TagName
		{
			get
			{
				return _tagName;
			}
		}
		

		public AddTagEventArgs(String tagName)
		{
			_tagName = tagName;
		}
	}

	// event to pass along tag deletion
	public class DeleteTagsEventArgs : EventArgs
	{
		private IList<string> _tagNames;
		private IList<IDbObject> _dbRecords;

		public IList<string> TagNames
		{
			get
			{
				return _tagNames;
			}
		}

		public DeleteTagsEventArgs(IList<String> tagNames)
		{
			_tagNames = tagNames;
		}

		public IList<IDbObject> DbRecords
		{
			get
			{
				return _dbRecords;
			}
		}
		/// <summary>
		/// DbRecords stays null when the single-argument constructor is used.
		/// </summary>
		public DeleteTagsEventArgs(IList<String> tagNames, 
			IList<IDbObject> dbRecords) : this(tagNames)
		{
			_dbRecords = dbRecords;
		}
	}
}
