/*
 * Registers the error handler at startup. Init adds its view factory, takes the ErrorHandler
 * singleton, adds that handler's model to the control panel when one is published, and publishes
 * the handler as IErrorHandler. GetDependencies lists IControlPanel and IPixieHandler as needed
 * first.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.ElromexTools
{
    public class ErrorHandlerRegistration : ExtenderRegistration
    {
        static string[] dependon = { "IControlPanel", "IPixieHandler" };
        static string[] publish = { "IErrorHandler" };

        /// <summary>
        /// Holds the same object as ErrorHandler.Instance.
        /// </summary>
        static ErrorHandler _errorHandler;

        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return Error.Ok;
        }

        public override Error Init()
        {
            ModelViewManager.RegisterView(new ErrorHandlerViewFactory());

            _errorHandler = ErrorHandler.Instance;

            IControlPanel controlPanel = PublicInterface.Get<IControlPanel>();
            // Without a control panel the handler is still published, only without a control panel
            // entry.
            if (controlPanel != null)
            {
                string ctrlHeader = StringTranslator.GetString("ElromexTools.ErrorHandling");
                controlPanel.Register(100, ctrlHeader, "", 0, _errorHandler.Model, "", null);
            }
            PublicInterface.Publish<IErrorHandler>(_errorHandler);

            return Error.Ok;
        }

        public override Error PostInit()
        {
            return Error.Ok;
        }

        public override Error ShutDown()
        {
            return base.ShutDown();
        }
    }
}
