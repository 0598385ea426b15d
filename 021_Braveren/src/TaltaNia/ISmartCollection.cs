/*
 * A snapshot of a collection whose items are reached either by uint index, alongside Count, or by
 * a CollectionIDPath. It also carries a parameter set, a theme operator ID and video settings.
 */
namespace Braveren.TaltaNia
{
    
    /// <summary>
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface ISmartCollection : IObjectSnapshot, IQueryInterface
    {
        uint Count
        {
            get;
        }

        IOperatorProperty ParameterSet
        {
            get;
        }

        OperatorId Theme
        {
            get;
        }

        VideoFormat VideoSettings
        {
            get;
        }
          
        /// <summary>
        /// The index-based and path-based lookups come in matching pairs, each returning either the
        /// ID or the object snapshot.
        /// </summary>
        ID              GetObjectID(uint index);
        IObjectSnapshot GetObject(uint index);

        ID              GetObjectID(CollectionIDPath path);
        IObjectSnapshot GetObject(CollectionIDPath path);

        /// <summary>
        /// Further per-index data: a collection ID, a primary database record ID, and a sub-ID path
        /// as a uint array.
        /// </summary>
        uint GetObjectCollectionID(uint index);
        uint GetPrimaryDbRecordId(uint index);

        uint[] GetSubIdPath(uint index);

    }
}
