namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Defines the interface for inserting graphic and audio objects
    /// </summary>
    public interface IStuffInsert
    {
        /// <summary>
        /// Insert a new graphic object
        /// </summary>
        /// <param name="objData">the object data</param>
        /// <returns>true if successful; false otherwise</returns>
        bool InsertNewObject_GraphStuff(object objData);

        /// <summary>
        /// Insert a new audio object
        /// </summary>
        /// <param name="objData">the object data</param>
        /// <returns>true if successful; false otherwise</returns>
        bool InsertNewObject_AudioStuff(object objData);
    }
}
