/*
 * Abstract event data for document changes and saves. Subclasses supply the change kind and the
 * document version, and for each changed object its id, its change kind and any custom details.
 */
using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public class ObjectChangedInfo
    {
        public ID ObjectId;

        public ObjectChangeType ChangeType;

        public List<Object> CustomChangeInfo;
    }

    public abstract class DocumentChangedEventArgs : EventArgs
    {
        public abstract DocumentChangeType ChangeType { get; }

        public abstract UInt32 DocumentVersion { get; }

        public abstract IList<ObjectChangedInfo> ChangedObjectIds { get; }
    }

    public abstract class DocumentStoredEventArgs : EventArgs
    {
        public abstract UInt32 DocumentVersion { get; }
    }
}
