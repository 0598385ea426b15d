// Stand-in for WIC image metadata: named queries ("/xmp/dc:title", ...) with their values. Metadata read
// from a decoder is frozen; a clone can be changed.
using System.Collections.Generic;
using System.Globalization;

namespace System.Windows.Media.Imaging
{
	public class BitmapMetadata : ImageMetadata
	{
		internal const string TitleQuery = "/xmp/dc:title";
		internal const string CommentQuery = "/xmp/exif:UserComment";
		internal const string RatingQuery = "/xmp/xmp:Rating";
		internal const string DateTakenQuery = "/xmp/exif:DateTimeOriginal";
		internal const string PaddingSuffix = "PaddingSchema:Padding";

		internal SortedDictionary<string, string> Queries;
		internal bool Frozen;

		/// <summary>
		/// This stub ignores containerFormat, unlike WPF, which builds metadata laid out for that
		/// image format.
		/// </summary>
		public BitmapMetadata(string containerFormat)
		{
			Queries = new SortedDictionary<string, string>();
		}

		internal BitmapMetadata(SortedDictionary<string, string> queries, bool frozen)
		{
			Queries = queries;
			Frozen = frozen;
		}

		public string Title
		{
			get { return Get(TitleQuery); }
			set { SetQuery(TitleQuery, value); }
		}

		public string Comment
		{
			get { return Get(CommentQuery); }
			set { SetQuery(CommentQuery, value); }
		}

		public int Rating
		{
			get
			{
				string value = Get(RatingQuery);
				return value == null ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
			}
			set { SetQuery(RatingQuery, value); }
		}

		public string DateTaken
		{
			get { return Get(DateTakenQuery); }
			set { SetQuery(DateTakenQuery, value); }
		}

		private string Get(string query)
		{
			string value;
			return Queries.TryGetValue(query, out value) ? value : null;
		}

		public object GetQuery(string query)
		{
			return Get(query);
		}

		public virtual void SetQuery(string query, object value)
		{
			if (Frozen)
				throw new InvalidOperationException("Metadata is frozen.");
			// This stub stores every value as an invariant-culture string, so GetQuery gives back
			// a string, unlike WPF, which keeps the value's own type.
			Queries[query] = Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The blank space kept after the packet: the largest padding query.
		/// </summary>
		internal int Padding
		{
			get
			{
				int padding = 0;
				foreach (KeyValuePair<string, string> query in Queries)
					if (query.Key.EndsWith(PaddingSuffix))
						padding = Math.Max(padding, int.Parse(query.Value, CultureInfo.InvariantCulture));
				return padding;
			}
		}

		public override ImageMetadata Clone()
		{
			return new BitmapMetadata(new SortedDictionary<string, string>(Queries), false);
		}
	}
}
