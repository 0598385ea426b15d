/*
 * Carries a change notification of the file center asset database. Each constructor forwards its
 * arguments unchanged to AssetDbChangedEventArgs, and the overloads differ only in how much record
 * and tag detail they supply.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Event arguments describing a change of the file center asset database.
    /// </summary>
    public class FileCenterAssetDbChangedEventArgs : AssetDbChangedEventArgs
    {
        public FileCenterAssetDbChangedEventArgs(AssetDbChangedAction action, IList<uint> recordIds, string tagName, string sysTagClassId, string oldTagName, string oldSysTagClassId)
            : base(action, recordIds, tagName, sysTagClassId, oldTagName, oldSysTagClassId)
        {
        }

        /// <summary>
        /// Overload that passes old and new tag names but no system tag class ids.
        /// </summary>
        public FileCenterAssetDbChangedEventArgs(AssetDbChangedAction action, IList<uint> recordIds, string tagName, string oldTagName)
            : base(action, recordIds, tagName, oldTagName)
        {
        }

        public FileCenterAssetDbChangedEventArgs(AssetDbChangedAction action, IList<uint> recordIds)
            : base(action, recordIds)
        {
        }

        /// <summary>
        /// Overload carrying only the action, with no record ids or tag names.
        /// </summary>
        public FileCenterAssetDbChangedEventArgs(AssetDbChangedAction action)
            : base(action)
        {
        }
    }
}
