using ISequenceToSnapshot = Braveren.TaltaNia.ISequenceToSnapshot;

namespace Braveren.TaltaNia
{
    /// <summary> CISequenceToSnapshot </summary>
    public class CISequenceToSnapshot : ISequenceToSnapshot
    {
        /// <summary> Description </summary>
        public virtual string Description
        {
            // Fixed description, the same for every call.
            get { return "ISequenceToSnapshot"; }
        }


        /// <summary> _instance </summary>
        private static CISequenceToSnapshot _instance;


        /// <summary> Instance </summary>
        public static CISequenceToSnapshot Instance()
        {
            // Created on the first call, and every later call returns the same object. The private
            // constructor keeps it the only instance.
            if(_instance == null)
            {
                _instance = new CISequenceToSnapshot();
            }

            return _instance;
        }


        /// <summary> Constructor </summary>
        private CISequenceToSnapshot() { }


        /// <summary>
        /// Writes the frame of sequence seqID at pos (seconds) to filePath through the engine's
        /// renderer; false for no sequence id or no path, or when no frame was written.
        /// </summary>
        public virtual bool CreateSnapshot(ID seqID, double pos, string filePath)
        {
            NGID id = seqID as NGID;
            if (id == null || string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            return NativeSnapshot.WriteSequenceFrame(id, pos, filePath);
        }
    }
}
