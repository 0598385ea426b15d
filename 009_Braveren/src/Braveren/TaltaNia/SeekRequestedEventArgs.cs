using System;

namespace Braveren.TaltaNia
{
	/// <summary>
	/// A real-time interface asks its player to seek again: Category tells which media
	/// (video, audio) must be rendered anew.
	/// </summary>
	public class SeekRequestedEventArgs : EventArgs
	{
		private readonly SourceCategories _category;

		public SeekRequestedEventArgs(SourceCategories category)
		{
			_category = category;
		}

		public SourceCategories Category
		{
			get { return _category; }
		}
	}
}
