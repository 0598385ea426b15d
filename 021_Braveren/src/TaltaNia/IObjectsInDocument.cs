/*
 * Groups an object ID with its document, an array of object IDs and a contains-effect flag.
 */
namespace Braveren.TaltaNia
{
    public interface IObjectsInDocument
    {
        IDocument Document { get; }

        ID ObjectID { get; }

        ID[] AllObjects { get; }

        bool ContainsEffect { get; }
    }
}
