using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Base of every extender: the ExtenderManager finds the subclasses in the loaded extender
    /// assemblies, asks each for the names it depends on and publishes, and calls PreInit, Init,
    /// PostInit and ShutDown in that order.
    /// </summary>
    public abstract class ExtenderRegistration
    {
        /// <summary>
        /// Result of a registration step. The extenders name success in many ways; every such name
        /// stands for NoError, and every failure name for its own value.
        /// </summary>
        public enum Error
        {
            NoError = 0,
            Ok = NoError,
            OK = NoError,
            None = NoError,
            NONE = NoError,
            noError = NoError,
            noerror = NoError,
            NO_ERROR = NoError,
            NO_ERROR_CODE = NoError,
            ErrorNone = NoError,
            eNone = NoError,
            eNoErrorOccured = NoError,
            EXTERR_NO_ERROR = NoError,
            Success = NoError,
            SUCCESS = NoError,
            kSuccess = NoError,
            kErrorOK = NoError,

            /// <summary>Succeeded, but the extender published nothing.</summary>
            kErrorOKNotPublishing = 1,

            Failed = 2,
            Fail = Failed,
            FAILURE = Failed,
            Generic = Failed,
            GenericError = Failed,

            InitError = 3,
            INIT_ERROR_CODE = InitError,

            SetupError = 4,

            /// <summary>A service the extender needs is not published.</summary>
            InterfaceNotFound = 5,

            ePublicInterfaceCreationFailed = 6,
        }

        /// <summary>
        /// Names the services this extender needs (depending) and offers (publishing), as their
        /// interface names.
        /// </summary>
        public virtual Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = new string[0];
            publishing = new string[0];
            return Error.NoError;
        }

        /// <summary>
        /// Called before Init with the id of the running application.
        /// </summary>
        public virtual Error PreInit(Guid id)
        {
            return Error.NoError;
        }

        public virtual Error Init()
        {
            return Error.NoError;
        }

        /// <summary>
        /// Called after every extender's Init.
        /// </summary>
        public virtual Error PostInit()
        {
            return Error.NoError;
        }

        public virtual Error ShutDown()
        {
            return Error.NoError;
        }
    }
}
