/*
 * DVD project bucket that yields a sequence object or its ID.
 */
namespace Braveren.TaltaNia
{
    public interface IDVDBucket : IObjectSnapshot
    {
        ISequence GetSequence();
        ID GetSequenceID();
    }
}
