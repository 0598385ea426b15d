using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Names one cached item: the kind of generator that made it and a hash of its source.
    /// </summary>
    public sealed class CacheKey
    {
        private readonly Type _type;
        private readonly int _hash;

        public CacheKey(Type type, int hash)
        {
            _type = type;
            _hash = hash;
        }

        public override bool Equals(object obj)
        {
            CacheKey other = obj as CacheKey;
            return other != null && other._type == _type && other._hash == _hash;
        }

        public override int GetHashCode()
        {
            return _type.GetHashCode() ^ _hash;
        }

        /// <summary>A name for the item's file in the cache folder.</summary>
        public override string ToString()
        {
            return _type.Name + "_" + _hash.ToString("X8");
        }
    }
}
