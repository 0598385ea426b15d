/*
 * Reports that a document was stored, carrying only the version number passed to the constructor,
 * which DocumentVersion returns unchanged.
 */
using Braveren.TaltaNia;

public class CDocumentStoredEventArgs : DocumentStoredEventArgs
{
    #region Declarations and Potentially Important Constructors

    private uint _documentVersion;

    public CDocumentStoredEventArgs(uint version)
    {
        _documentVersion = version;
    }
    #endregion

    #region Vigil Methods

    public override uint DocumentVersion
    {
        get
        {
            return _documentVersion;
        }
    }
    #endregion
}
