/*
 * Creates object snapshots; Create always returns a new CMasterObjectSnapshot for the given
 * document and object.
 */
using Braveren.TaltaNia;

public abstract class ObjectSnapshotFactory
{
    public static IObjectSnapshot Create(IDocumentInstance document, ngObject obj)
    {
        return new CMasterObjectSnapshot(document, obj);
    }

    public ObjectSnapshotFactory()
    {
    }
}
