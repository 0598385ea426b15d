namespace Braveren.TaltaNia
{
    /// <summary>
    /// Versioned view of a document object; Valid tells whether it can still be used.
    /// </summary>
    public interface IObjectSnapshot : IQueryInterface
    {
        /// <summary>
        /// Whether this object takes part in document versioning.
        /// </summary>
        bool IsVersioned { get; }
        ID ObjectId { get; }
        /// <summary>
        /// Compare with an older value to tell whether the object changed.
        /// </summary>
        ChangeCount ObjectVersion { get; }
        /// <summary>
        /// InstanceID of the source document
        /// </summary>
        uint DocumentInstanceId { get; }
        /// <summary>
        /// Owning thread of the source document
        /// </summary>
        int OwningThreadId { get; }
        /// <summary>
        /// Check before use; false means the object is not usable.
        /// </summary>
        bool Valid { get; }
        string Name { get; }
        string UniqueName { get; }
        ObjectType ObjectType { get; }


        //Tags
        /// <summary>
        /// Get metat tag data keyed by tag name
        /// </summary>
        string GetMetadata(string tagName);

        //markers
        uint GetNumberOfMarkers();
        /// <summary>
        /// Markers are addressed by index from 0 to GetNumberOfMarkers minus 1.
        /// </summary>
        MTime GetMarkerPosition(uint index);
        MTime GetMarkerDuration(uint index);
        /// <summary>
        /// Returns a tag value stored on the marker at index.
        /// </summary>
        string GetMarkerProperty(uint index, string tagName);
    }
}
