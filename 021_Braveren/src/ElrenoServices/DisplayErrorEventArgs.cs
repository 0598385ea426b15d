/*
 * Carries an error message to a handler with either message box flags or an error type, and
 * returns the handler's answer in MBReturn, which starts at 0.
 */
using System;

namespace Braveren.TaltaNia
{
	public class DisplayErrorEventArgs : EventArgs
    {
		private UInt32 _MBFlags;
		private UInt32  _MBReturn = 0;
		private String _text;
        private DisplayErrorType _errorType;

		/// <summary>
		/// Leaves ErrorType at None, its zero value.
		/// </summary>
		public DisplayErrorEventArgs(String text, UInt32 MBFlags)
		{
			_MBFlags = MBFlags;
			_text    = text;
		}

        /// <summary>
        /// Leaves MBFlags at zero.
        /// </summary>
        public DisplayErrorEventArgs(DisplayErrorType errorType, String text)
        {
            _errorType = errorType;
            _text    = text;
        }
		
		public UInt32 MBReturn {
			get { return _MBReturn;}
			set { _MBReturn = value; }
		}

		public String Text {
			get { return _text;}
		}

		public UInt32 MBFlags {
			get { return _MBFlags;}
		}

        public DisplayErrorType ErrorType {
            get { return _errorType; }
        }
    }
}
