using System;
using System.Security;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CrtImplementationDetails
{
  /// <summary>
  /// Exception providing information about an exceptions that occurs in
  /// the exception handler of the exception thrown during the loading process
  /// of the C++ module.
  /// </summary>
  [Serializable()]
  internal class ModuleLoadExceptionHandlerException : ModuleLoadException
  {
    #region Fields
    /// <summary>
    /// The format of the string representation of this exception type.
    /// Formats the message, inner exception and nested exception strings.
    /// </summary>
    private const string formatString =
      "\n{0}: {1}\n"
      + "--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n"
      + "--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

    /// <summary>
    /// Holds the nested exception that occurs during exception handling.
    /// </summary>
    private Exception _nestedException;
    #endregion //Fields

    #region Constructors

    /// <summary>
    /// Restores the nested exception that GetObjectData stores under the same key.
    /// </summary>
    protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      this.NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
    }

    /// <summary>
    /// Initializes a new exception with the specified exception
    /// that occur in to be nested with a message.
    /// </summary>
    /// <param name="message">The message to be used to initialize this exception.</param>
    /// <param name="innerException">The exception to be assigned to the <see cref="P:Exception.InnerException"/>.</param>
    /// <param name="nestedException">The exception to be assigned to the <see cref="P:ModuleLoadExceptionHandlerException.NestedException"/>.</param>
    public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
      : base(message, innerException)
    {
      this.NestedException = nestedException;
    }
    #endregion //Constructors

    /// <summary>
    /// Gets or sets the nested exception.
    /// </summary>
    /// <value>The nested exception.</value>
    public Exception NestedException
    {
      get { return this._nestedException; }
      set { this._nestedException = value; }
    }

    /// <summary>
    /// Overridden to add information about the nested exception.
    /// </summary>
    /// <value>The string representation of this instance.</value>
    public override string ToString()
    {
      string innerException =
          this.InnerException != null ? this.InnerException.ToString() : string.Empty;
      string nestedException =
          this.NestedException != null ? this.NestedException.ToString() : string.Empty;

      return string.Format(formatString, this.GetType(),
          this.Message ?? string.Empty,
          innerException ?? string.Empty,
          nestedException ?? string.Empty);
    }

    /// <summary>
    /// Implementd to provide information about the NestedException.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      // The key must match the one read back in the serialization constructor.
      info.AddValue("NestedException", this.NestedException, typeof(Exception));
    }
  }
}
