/*
 * Identifies an audio input by its name alone. Equality, hash and text all come from the name, so
 * two instances with the same name count as one source in sets and lookups.
 */
using System;

namespace CyriRel
{
    /// <summary>
    /// An audio input of a capture device, known by its name.
    /// </summary>
    public class AudioSourceInfo
    {
        private String _name;

        public AudioSourceInfo(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public override Boolean Equals(Object obj)
        {
            AudioSourceInfo anotherSource = obj as AudioSourceInfo;
            // Uses ordinal string comparison. Two sources whose names are both null are equal.
            return anotherSource != null && anotherSource._name == _name;
        }

        public override Int32 GetHashCode()
        {
            // A null name hashes to 0, which keeps the hash consistent with Equals treating null
            // names as equal.
            return _name == null ? 0 : _name.GetHashCode();
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
