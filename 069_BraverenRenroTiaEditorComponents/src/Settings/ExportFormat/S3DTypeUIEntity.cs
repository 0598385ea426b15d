/*
 * Display wrapper around a required S3DType that shows its Name and compares by that name.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
    public class S3DTypeUIEntity
    {
        S3DType _S3DType;
        public S3DTypeUIEntity(S3DType type)
        {
            // Null types are refused, so Name and ToString can dereference _S3DType freely.
            if (type == null)
            {
                throw new System.InvalidOperationException("type is null");
            }
            _S3DType = type;
        }

        public S3DType Type
        {
            get
            {
                return _S3DType;
            }
        }

        public string Name
        {
            get
            {
                return _S3DType.Name;
            }
        }

        public override string ToString()
        {
            string value = _S3DType.Name;
            if (!string.IsNullOrEmpty(value))
                return value;
            else
                return base.ToString();
        }

        /// <summary>
        /// Two entities are equal when their displayed text matches ignoring case, e.g. names
        /// "None" and "NONE"; for any other object, including null, the base reference equality
        /// applies.
        /// </summary>
        public override bool Equals(object obj)
        {
            S3DTypeUIEntity other = obj as S3DTypeUIEntity;
            if (other != null)
                return string.Equals(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);
            else
                return base.Equals(obj);
        }
    }
}
