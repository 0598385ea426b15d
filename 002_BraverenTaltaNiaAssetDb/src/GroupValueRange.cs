using System;
using Braveren.TaltaNia;

namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// GroupValueRanges are used to describe group items in chrono and
	/// views.
	/// We provide strongly typed specializations for common AssetDb types e.g int.
	/// </summary>
	public class GroupValueRange
	{
		/// <summary>
		/// Text for the group; the typed subclasses add the start and end of the range.
		/// </summary>
		public string RangeAsString;
	};


	public class GroupValueRange<T> : GroupValueRange
	{
		public T RangeStart;
		public T RangeEnd;
	};

	public class GroupDateValueRange : GroupValueRange<System.DateTime> {}
	public class GroupIntValueRange : GroupValueRange<int> {}
	public class GroupStringValueRange : GroupValueRange<string> {}
}
