using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Creates commands by their public interface, from the command classes registered for it.
    /// </summary>
    public interface ICommandRegistry : IPublicInterface
    {
        bool RegisterCommandClass(Type T);

        bool UnRegisterCommandClass(Type T);

        T CreateCommand<T>() where T : class, ICommand;
    }
}
