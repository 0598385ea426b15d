/*
 * Immutable record that ties an int level and a name to a MemoryStream and an explicit flag; the
 * constructor fixes all four and the properties only read them back.
 */
using System.IO;

using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    class CWindingRecord
    {
        int _level;
        string _name;
        MemoryStream _memoryStream;
        bool _isExplicit;

        public CWindingRecord(int level, string name, MemoryStream memoryStream, bool isExplicit)
        {
            _level = level;
            _name = name;
            _memoryStream = memoryStream;
            _isExplicit = isExplicit;
        }

        public int Level
        {
            get { return _level; }
        }

        public string Name
        {
            get { return _name; }
        }

        public bool IsExplicit
        {
            get { return _isExplicit; }
        }

        /// <summary>
        /// Returns the same stream instance given to the constructor, so its position and contents
        /// are shared with whoever built the record.
        /// </summary>
        public MemoryStream MemoryStream
        {
            get { return _memoryStream; }
        }
    }

}
