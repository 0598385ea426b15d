/*
 * Gets the document ID an object holds, or replaces it with another.
 */
namespace Braveren.TaltaNia
{
    public interface IGetDocumentID
    {
        uint GetDocID();
        void ReplaceDocID(uint docId);
    }
}
