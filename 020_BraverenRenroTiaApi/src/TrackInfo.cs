using System.Collections.Generic;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The records placed on one track of the multi-camera track control, left to right.
    /// </summary>
    public class TrackInfo
    {
        public List<DbRecord> ClipList = new List<DbRecord>();
    }
}
