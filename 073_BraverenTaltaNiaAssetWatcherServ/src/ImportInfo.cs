/*
 * Holds what an import applies to a file: tags, tag lists per system tag class, an asset type id,
 * display names and grouping. The collections are created on first access, so callers can add to
 * them without checking for null.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public class ImportInfo
    {
        private IList<string> _tags = null;
        /// <summary>
        /// Setting null is allowed; the next read then creates a fresh empty list.
        /// </summary>
        public IList<string> Tags
        {
            get
            {
                if (_tags == null)
                {
                    _tags = new List<string>();
                }
                return _tags;
            }
            set
            {
                _tags = value;
            }
        }
        private Dictionary<string, IList<string>> _systemTags = null;
        /// <summary>
        /// Returns the stored list for the class id, adding an empty one for a new id, so items
        /// added to the result are kept; a null id makes the dictionary throw.
        /// </summary>
        public IList<string> GetSystemTags(string sysTagClassId)
        {
            if (_systemTags == null)
            {
                _systemTags = new Dictionary<string, IList<string>>();
            }
            IList<string> sysTags = null;
            if (!_systemTags.TryGetValue(sysTagClassId, out sysTags))
            {
                sysTags = new List<string>();
                _systemTags.Add(sysTagClassId, sysTags);
            }
            return sysTags;
        }
        /// <summary>
        /// Null until GetSystemTags has run once, then a live view of the class ids.
        /// </summary>
        public ICollection<string> DefinedSystemTagClassIds
        {
            get
            {
                if (_systemTags == null)
                {
                    return null;
                }
                return _systemTags.Keys;
            }
        }
        private uint _assetTypeId = 0;
        public uint AssetTypeId
        {
            get { return _assetTypeId; }
            set { _assetTypeId = value; }
        }
        public string DisplayGroupName { get; set; }
        public string DisplayName { get; set; }
        public bool IsFactoryAsset { get; set; }
        public bool MergeDuplicates { get; set; }
        public string GroupPath { get; set; }
        public MTime ThumbnailTime { get; set; }
    }
}
