/*
 * Saves a DVD project, given its path, as a sequence project.
 */
using System;

using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    public interface IConvertDVDToSequence : IPublicInterface
    {
        String SaveAsSequenceProject(String dvdProjectPath);
    }
}
