/*
 * Holds the active IMode with a settable cursor, a read-only adapter and command sequence, and a
 * generic factory for class-typed title commands.
 */
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IModeManger
    {
        Cursor Cursor
        { 
            get; 
            set;
        }

        IIMGAdapterModel Adapter
        {
            get;
        }

        IMode Mode
        {
            get;
            set;
        }

        T CreateTitleCommand<T>() where T : class, ITitleCommand;

        ICommandSequence CommandSequence
        {
            get;
        }
    }
}
