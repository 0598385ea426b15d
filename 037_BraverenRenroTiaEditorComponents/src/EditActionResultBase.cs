/*
 * Base edit-action result: a CanDo flag plus a processor factory that subclasses override to
 * supply error handling; the static properties build a fresh success or failure result on each
 * access, so callers never share an instance.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionResultBase : IEditActionResult
    {
        #region Member

        protected bool _canDo;


        #endregion Member

        #region IEditActionResult Members

        public bool CanDo
        {
            get { return _canDo; }
            set { _canDo = value; }
        }

        /// <summary>
        /// Used by results that have no error message; EditActionMessageError overrides this to
        /// return its message processor.
        /// </summary>
        public virtual IEditActionErrorProcessor GetProcessor()
        {
            // do nothing, only return the final resultvalue
            return new EditActionErrorProcessorBase();
        }


        #endregion
        #region IEditActionResult Members

        public static IEditActionResult SuccessResult
        {
            get
            {
                EditActionResultBase me = new EditActionResultBase();
                me._canDo = true;
                return me;
            }
        }

        public static IEditActionResult ErrorResult
        {
            get
            {
                EditActionResultBase me = new EditActionResultBase();
                me._canDo = false;
                return me;
            }
        }

        #endregion
    }
}
