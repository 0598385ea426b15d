/*
 * Provides the shared base for the view models: it keeps the application controller passed to the
 * constructor and wraps its string-resource lookup.
 */
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Utility;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public abstract class ViewModelBase : BindableBase
    {
        protected readonly IApplicationController _AppController;

        protected ViewModelBase(IApplicationController appController)
        {
            _AppController = appController;
        }

        /// <summary>
        /// Returns an empty string instead of calling the controller when no controller was
        /// supplied.
        /// </summary>
        public string GetStringResourceFromApplicationController(string strStringKey)
        {
            if (_AppController != null)
            {
                return _AppController.GetStringResource(strStringKey);
            }
            else
                return string.Empty;
        }

    }
}
