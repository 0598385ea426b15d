using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CrtImplementationDetails
{
  /// <summary>
  /// Exception providing information when the C++ module fails to load.
  /// </summary>
  /// <remarks>
  /// Holds the inner <see cref="Exception"/> that refers to the
  /// exceptions that caused the C++ module to fail to load.
  /// </remarks>
  [Serializable]
  internal class ModuleLoadException : Exception
  {
    /// <summary>
    /// Message used when a second failure occurs while a module-load failure is being handled.
    /// </summary>
    public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

    #region Constructors

    /// <summary>
    /// Serialization constructor required for a serializable exception.
    /// </summary>
    protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
    { }

    public ModuleLoadException(String message, Exception innerException)
      : base(message, innerException)
    { }

    public ModuleLoadException(String message)
      : base(message)
    { }
    #endregion //Constructors
  }
}
