using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;

namespace CrtImplementationDetails
{
  /// <summary>
  /// Provides a pseudo module unload feature by offering a singleton
  /// of a stack of event handlers. These are invoked in the
  /// event of a domain unload or application exit.
  /// </summary>
  internal class ModuleUninitializer : Stack
  {
    #region Fields and constructors
    /// <summary>
    /// Guards the handler stack against concurrent registration and unload.
    /// </summary>
    private static object @lock = new object();
    internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

    [SecuritySafeCritical]
    internal void AddHandler(EventHandler handler)
    {
      lock (@lock)
      {
        // Prepares the handler in advance so it can run during domain unload without JIT work.
        RuntimeHelpers.PrepareDelegate(handler);
        Push(handler);
      }
    }

    [SecurityCritical]
    static ModuleUninitializer()
    { }

    [SecuritySafeCritical]
    private ModuleUninitializer()
    {
      EventHandler singleton = new EventHandler(SingletonDomainUnload);
      // The same handler runs on domain unload and on process exit.
      AppDomain.CurrentDomain.DomainUnload += singleton;
      AppDomain.CurrentDomain.ProcessExit += singleton;
    }
    #endregion

    #region Methods
    [PrePrepareMethod]
    [SecurityCritical]
    private void SingletonDomainUnload(object source, EventArgs arguments)
    {
      lock (@lock)
      {
        // Stack enumeration runs handlers most recently added first.
        foreach (EventHandler handler in this)
        {
          handler(source, arguments);
        }
      }
    }

    #endregion
  }
}
