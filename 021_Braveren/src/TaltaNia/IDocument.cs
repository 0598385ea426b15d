using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Provides access methods and properties to modify the document. 
    /// Access to versioning.
    /// </summary>
    public interface IDocument : ICommandContextObject
    {
        /// <summary>
        /// Raised when document content changes.
        /// </summary>
        event EventHandler<DocumentChangedEventArgs> Changed;

        /// <summary>
        /// Raised after the document is stored.
        /// </summary>
        event EventHandler<DocumentStoredEventArgs> Stored;

        //Properties

        string Name { get; }

        /// <summary>
        /// True while there are changes not yet saved.
        /// </summary>
        bool Modified { get; }

        bool IsReadOnly { get; }

        /// <summary>
        /// Full path-filename if the document was opened with a file, empty otherwise
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// False when the document could not be loaded or is no longer usable.
        /// </summary>
        bool IsValid { get; }
        /// <summary>
        /// Current version number of the document.
        /// </summary>
        uint DocumentVersion { get; }

        /// <summary>
        /// Internal Instance id for combining two document objects
        /// </summary>
        uint InstanceId { get; }
        /// <summary>
        /// Thread that created the document for enforcing owning thread
        /// </summary>
        int OwningThreadId { get; }
        /// <summary>
        /// Id used with IDocumentManager for lookup, save and close.
        /// </summary>
        uint DocumentId { get; }


        //Version methods
        bool IsChangedFromVersion(uint version);

        /// <summary>
        /// Protected versions are kept when versions between others are purged.
        /// </summary>
        bool SetVersionProtection(uint version, bool bProtected);

        uint GetPreviousVersion();

        /// <summary>
        /// Removes versions strictly between the two given version numbers.
        /// </summary>
        bool PurgeBetween(uint purgeAfterVersion, uint purgeBeforeVersion);

        /// <summary>
        /// Moves the document to the given version number.
        /// </summary>
        bool SetVersionAbsolute(uint uVersionID, bool bMatch);

        /// <summary>
        /// Brings snapshots up to date and lists the objects that changed.
        /// </summary>
        List<ObjectChangedInfo> Refresh();

        /// <summary>
        /// Looks up an object of this document by id.
        /// </summary>
        IObjectSnapshot GetObject(ID objectId);

        /// <summary>
        /// Returns the object ID of the root object
        /// </summary>
        ID RootObjectId { get; }

        /// <summary>
        /// True if any content in the document is locked.
        /// </summary>
        bool HasLockedContent();

        /// <summary>
        /// Return the all media data in the document
        /// </summary>
        IMediaContainer GetUsedMedia();

    }
}
