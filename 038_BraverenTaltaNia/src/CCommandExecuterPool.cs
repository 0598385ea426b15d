using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Hands each command sequence its own executer. All executers share one worker, so the
    /// commands of every sequence run one at a time on the same execution thread.
    /// </summary>
    internal class CCommandExecuterPool
    {
        static CCommandExecuterPool _instance;
        static object _instanceLock = new object();

        CCommandExecuterWorker _worker;
        int _count;

        public static CCommandExecuterPool Instance()
        {
            lock (_instanceLock)
            {
                if (_instance == null)
                    _instance = new CCommandExecuterPool();
                return _instance;
            }
        }

        /// <summary>
        /// Returns a new executer for the owner; the worker thread is started with the first one.
        /// </summary>
        public ICommandExecuter Get(object owner)
        {
            lock (_instanceLock)
            {
                CCommandExecuter executer = new CCommandExecuter(String.Format("{0} #{1}", owner.GetType().Name, ++_count));
                if (_worker == null)
                    _worker = new CCommandExecuterWorker(executer);
                executer.SetWorker(_worker);
                return executer;
            }
        }
    }
}
