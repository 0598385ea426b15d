/*
 * Event data holding one string: the name of the button whose click asked for a pane to float. The
 * tab control fills it from the clicked button's Name.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class FloatEventArgs : EventArgs
    {
        public string FloatButtonName
        {
            get
            {
                return _floatButtonName;
            }
        }


        #region FloatButtonName
        private string _floatButtonName = string.Empty;
        #endregion
        public FloatEventArgs(string btName)
        {
            _floatButtonName = btName;
        }
    }
}
