/*
 * A mutable project note record holding a numeric ID, a done flag and detail text.
 */
namespace Braveren.TaltaNia
{

    public interface IProjectNoteInfo
    {
        uint ProjectNoteID { get; set; }
        bool ProjectNoteIsDone { get; set; }
        string ProjectNoteDetail { get; set; }
    }
}
