/*
 * Contract giving a document, a command sequence, the context as a sequence, and a way to post
 * commands.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IContext
    {
        IDocument Document { get; }
        ICommandSequence CommandSequence { get; } 
        ISequence AsSequence { get; }
        void PostCommand(ICommandControl command);
    }
}
