/*
 * Creates a snapshot of a sequence at a double position and writes it to filePath.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{

    public interface ISequenceToSnapshot : IPublicInterface
    {
        bool CreateSnapshot(ID seqID, double pos, string filePath);
    }
}
