/*
 * Plain managed key/value pair, filled by ULParameterEnumerator from the native set's current
 * entry; both parts can be read and replaced, and null is accepted for either part.
 */
namespace Braveren.ULServices
{
    public class ULParameter : IULSParameter
    {
        public ULParameter(string key, string val)
        {
            _key = key;
            _val = val;
        }
        public virtual string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }
        public virtual string Value
        {
            get
            {
                return _val;
            }
            set
            {
                _val = value;
            }
        }

        private string _key;
        private string _val;
    }
}
