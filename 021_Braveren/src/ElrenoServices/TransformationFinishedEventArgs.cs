/*
 * Read-only result of a transformation: whether it succeeded, which transformer operator ran, and
 * the id of any new document. All fields are set once in a constructor and exposed through getters
 * only.
 */
using System;

namespace Braveren.TaltaNia
{
    public class TransformationFinishedEventArgs : EventArgs
    {
        //
        // Data
        //
        private bool _isSucceed;
        private OperatorId _transformerID;
        private UInt32 _newDocumentID;

        //
        // Constructor/Destructor
        //
        public TransformationFinishedEventArgs(bool isSucceed, OperatorId transformerID, UInt32 newDocumentID)
        {
            _isSucceed = isSucceed;
            _transformerID = transformerID;
            _newDocumentID = newDocumentID;
        }

        /// <summary>
        /// For use when no new document id applies; NewDocumentID then reads 0.
        /// </summary>
        public TransformationFinishedEventArgs(bool isSucceed, OperatorId transformerID)
        {
            _isSucceed = isSucceed;
            _transformerID = transformerID;
            _newDocumentID = 0;
        }

        //
        // Public Fields
        //

        public bool IsSucceed
        {
            get { return _isSucceed; }
        }

        public OperatorId TransformerID
        {
            get { return _transformerID; }
        }

        public UInt32 NewDocumentID
        {
            get { return _newDocumentID; }
        }
    }
}
