/*
 * Imports a project from filePath and writes the result to savePath, returning a bool.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{

    public interface IProjectImporter : IPublicInterface
    {
        bool Import(string filePath, string savePath);
    }
}
