/*
 * Base for object ids that compare through subclass Equals and share one invalid-id sentinel.
 * InvalidId starts as a private MyInvalidId, which equals any other MyInvalidId and returns the
 * current sentinel as its parent. Subclasses may swap the sentinel through SetInvalidId. The ==
 * and != operators treat two nulls as equal, and an implicit bool conversion is true for a valid
 * id.
 */
using System;

namespace Braveren.TaltaNia
{
    [Serializable]
    public abstract class ID
    {
        /// <summary>
        /// Return true if the object is invalid.
        /// </summary>
        public abstract bool IsInvalid();

        public abstract override bool Equals(Object obj);

        public abstract override int GetHashCode();

        public abstract ID GetParentID();

        /// <summary>
        /// Replaces the sentinel for every ID type at once; passing null makes InvalidId throw.
        /// </summary>
        protected static ID SetInvalidId(ID invalidId)
        {
            _invalidId = invalidId;
            return _invalidId;
        }

        #region Private class definition.

        class MyInvalidId : ID
        {
            public override bool Equals(Object obj) { return obj is MyInvalidId; }

            public override int GetHashCode() { return 0; }

            public override bool IsInvalid() { return true; }

            public override ID GetParentID()
            {
                return _invalidId;
            }
        }
        #endregion

        //
        // operators and implicit definitions to handle invalid IDs.
        //
        #region Implicit and operators definitions.

        public static ID InvalidId
        {
            get
            {
                if (_invalidId == null)
                    throw new InvalidOperationException("Error: Must initialize first!");
                return _invalidId;
            }
        }


        //
        // Data
        //
        static private ID _invalidId = new MyInvalidId();


        public static bool operator ==(ID id1, ID id2)
        {
            // Casting to object keeps this null check from recursing into the operator itself.
            if ((object)id1 == null)
            {
                return (object)id2 == null;
            }
            return id1.Equals(id2);
        }

        public static bool operator !=(ID id1, ID id2)
        {
            if ((object)id1 == null)
            {
                return (object)id2 != null;
            }
            return !id1.Equals(id2);
        }

        /// <summary>
        /// The id must be non-null; for example, if (id) runs its body only for a valid id.
        /// </summary>
        public static implicit operator bool(ID id)
        {
            return !id.IsInvalid();
        }

        #endregion
    }
}
