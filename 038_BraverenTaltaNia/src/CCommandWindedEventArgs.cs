using System;

using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// This class notifies the receiver that an operation has wound and provides information about the work performed.
    /// </summary>
    public class CCommandWindedEventArgs : CommandWindedEventArgs
    {
        /// <summary>
        /// Every member throws on read, so listeners must not read Version, Success or Info from
        /// this class.
        /// </summary>
        public override UInt32 Version 
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override bool Success
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override IWindInfo Info
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }
    }
}
