namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Defines the interaface for inserting text
    /// </summary>
    public interface ITitleInsert
    {
        /// <summary>
        /// Insert a new title clip
        /// </summary>
        /// <param name="objData">the label database object</param>
        /// <param name="is3DTitle">is this a 2D or 3D title</param>
        /// <returns>true if successful; false otherwise</returns>
        bool InsertNewTitle(object objData, bool is3DTitle);
    }
}
