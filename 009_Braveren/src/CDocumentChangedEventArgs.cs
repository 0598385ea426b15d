/*
 * Carries a document change notification: version number, change type and changed objects, fixed
 * when the arguments are built and exposed through read-only overrides.
 */
using System.Collections.Generic;
using Braveren.TaltaNia;

public class CDocumentChangedEventArgs : DocumentChangedEventArgs
{
    #region Declarations and Potentially Important Constructors

    private List<ObjectChangedInfo> _changes;
    private uint _documentVersion;
    private DocumentChangeType _changeType;

    public CDocumentChangedEventArgs(uint version,  DocumentChangeType changeType, List<ObjectChangedInfo> changes)
    {
        // Copies the caller's list into a private one, so later edits to the caller's list don't
        // reach the event; a null list makes InsertRange throw.
        _changes = new List<ObjectChangedInfo>();
        _changes.InsertRange(0, changes);
        _changeType = changeType;
        _documentVersion = version;
    }
    #endregion

    #region Vigil Methods
    public override IList<ObjectChangedInfo> ChangedObjectIds
    {
        get
        {
            return _changes.AsReadOnly();
        }
    }

    public override uint DocumentVersion
    {
        get
        {
            return _documentVersion;
        }
    }

    public override DocumentChangeType ChangeType
    {
        get
        {
            return _changeType;
        }
    }
    #endregion
}
