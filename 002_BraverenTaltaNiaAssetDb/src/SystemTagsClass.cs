namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// System tag classes are defined by this static class.
	/// If new tags are added to a new tag system, it's given and ID string here.
	/// </summary>
	/// <remarks>
	/// Intent: to centralize the tag system definitions.  It is unlkely that
	/// this class will ever be moved into a PO.
	/// </remarks>
	public class SystemTagsClass
	{
		/// <summary>
		/// Stored with records, so changing this string would break the link to tags that are
		/// already saved.
		/// </summary>
		public static readonly string Collection = "coll";  // This value is persisted
		public static readonly string SysCollection = "sys";
		public static readonly string ProjectBin = "bin";
	}
}
