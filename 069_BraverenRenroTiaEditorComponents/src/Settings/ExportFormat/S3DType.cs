/*
 * Immutable named pair of an integer mask and value, with two shared instances, Default and
 * Anaglyph, whose names come from localized resources; ToString shows the name or falls back to
 * the type name.
 */
using Braveren.LocalizationTools;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
    public class S3DType
    {
        int _mask;
        int _value;
        private string _name;
        /// <summary>
        /// Both static instances are built once during type initialization, so their localized
        /// names are fixed at that point; Default has mask 0 and value 0, Anaglyph mask 1 and value
        /// 1.
        /// </summary>
        static S3DType _default = new S3DType(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat.S3DType.None"), 0, 0);
        static S3DType _anaglyph = new S3DType(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat.S3DType.Anaglyph"), 1, 1);
        public S3DType(string name, int mask, int value)
        {
            // Only null is refused; an empty name is allowed.
            if (name == null)
            {
                throw new System.InvalidOperationException("name is null");
            }
            _name = name;
            _mask = mask;
            _value = value;
        }

        public static S3DType Default
        {
            get
            {
                return _default;
            }
        }
        public static S3DType Anaglyph
        {
            get
            {
                return _anaglyph;
            }
        }
        public int Value
        {
            get
            {
                return _value;
            }
        }
        public int Mask
        {
            get
            {
                return _mask;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
        }
        public override string ToString()
        {
            string value = _name;
            if (!string.IsNullOrEmpty(value))
                return value;
            else
                return base.ToString();
        }
    }
}
