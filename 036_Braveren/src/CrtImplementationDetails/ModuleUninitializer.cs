/*
 * Keeps a process-wide stack of cleanup handlers and runs them when the app domain unloads or the
 * process exits. The single instance lives in the static field, and its private constructor
 * subscribes SingletonDomainUnload to both events. AddHandler prepares each delegate ahead of time
 * and pushes it under a static lock; SingletonDomainUnload invokes the handlers under the same
 * lock.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Security;

namespace CrtImplementationDetails
{
    class ModuleUninitializer : Stack
    {
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();
        static Object @lock = new Object();

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool tookLock = false;

            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // tookLock records whether the lock was actually taken, so the finally block
                // releases it only in that case.
                System.Threading.Monitor.Enter(@lock, ref tookLock);
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (tookLock)
                    System.Threading.Monitor.Exit(@lock);
            }
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler = new EventHandler(SingletonDomainUnload);

            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [PrePrepareMethod]
        [SecurityCritical]
        void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            bool tookLock = false;

            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter(@lock, ref tookLock);

                // A Stack enumerates from the top, so handlers run in reverse order of
                // registration.
                foreach (EventHandler eh in this)
                {
                    eh(source, arguments);
                }
            }
            finally
            {
                if (tookLock)
                    System.Threading.Monitor.Exit(@lock);
            }
        }
    }
}
