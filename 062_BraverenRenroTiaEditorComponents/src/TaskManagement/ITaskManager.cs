/*
 * Contract for a task that can be started and stopped. It reports whether the task is running and
 * raises StateChanged on transitions.
 */
using System;

using Braveren.AppFramework;


namespace Braveren.RenroTia.EditorComponents.Import.TaskManagement
{
    public interface ITaskManager : IPublicInterface
    {
        void Start();
        void Stop();

        bool IsRunning { get; }

        event EventHandler StateChanged;
    }
}
