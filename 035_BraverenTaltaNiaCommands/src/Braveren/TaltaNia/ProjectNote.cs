using System;

namespace Braveren.TaltaNia
{
	/// <summary>
	/// One note of the project as ISetProjectNoteCommand carries it: its number, whether it is done
	/// and its text.
	/// </summary>
	[Serializable]
	public class ProjectNote
	{
		public uint ProjectNoteID { get; set; }
		public bool ProjectNoteIsDone { get; set; }
		public string ProjectNoteDetail { get; set; }
	}
}
