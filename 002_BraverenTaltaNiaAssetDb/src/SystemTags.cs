using Braveren.TaltaNia;

namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// Dettagli Systems tags are defined by this static class.
	/// If new tags are added to a new tag system, it's given and ID string here
	/// as well as its string lookup name.  Also,
	/// the caller must register the new tag with the central catalog at the
	/// PS_STARTUP phase.
	/// </summary>
	/// <remarks>
	/// Intent: to centralize the tag system definitions.  It is unlikely that
	/// this class will ever be moved into a PO.
	/// </remarks>
	public class SystemTags
	{
		///< set Stereoscopic flag
		public static readonly string Stereoscopic = "Stereoscopic";	
	}
}
