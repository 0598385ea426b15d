using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Event arguments for progress events (during transformation) to the application.
    /// </summary>
    public class UpdateEventArgs : System.EventArgs
    {
        private UpdateEventArgsStage _stage;
        private SMARTStage _smartStage;
        private string _text;
        private uint _permille;
        private uint _currentFrame;
        private uint _totalFrames;
        private uint _secondsLeft;
        private string _timecodeText;
        private uint _skipPreviewCount;
        private bool _cancelTransform;
        private BitmapData _bitmapData;

        /// <summary>
        /// Defines the transform stage
        /// </summary>
        public enum UpdateEventArgsStage : int
        {
            Unknown,

            /// <summary>
            /// The transformation is in the initialization stage.
            /// </summary>
            Textual,

            /// <summary>
            /// The transformation is in the preparation stage.
            /// </summary>
            Preparing,

            /// <summary>
            /// The transformation is in the transform stage.
            /// </summary>
            Exporting,

            /// <summary>
            /// The transformation is in the finalizaiton stage.
            /// </summary>
            Finalizing,

            /// <summary>
            /// The Export is in the multiplexing stage
            /// </summary>
            Multiplexing,
            /// <summary>
            /// The write to disc is in the disc image creation stage.
            /// </summary>            
            WritingDiscImage,

            /// <summary>
            /// The write to disc is in the final stage.
            /// </summary>            
            WritingDisc,

            /// <summary>
            /// The write directly to disc is in the final stage.
            /// </summary>  
            WritingDirectToDisc,

            /// <summary>
            /// Disc is currently in the Error state.
            /// </summary>
            DiscStatus_Error,

            /// <summary>
            /// Disc is currently in the Idle state.
            /// </summary>
            DiscStatus_Idle,

            /// <summary>
            /// Disc is currently in the PreparingForWrite state.
            /// </summary>
            DiscStatus_PreparingForWrite,

            /// <summary>
            /// Disc is currently in the ProcessingVolumeContent state.
            /// </summary>
            DiscStatus_ProcessingVolumeContent,

            /// <summary>
            /// Disc is currently in the WritingVolumeContent state.
            /// </summary>
            DiscStatus_WritingVolumeContent,

            /// <summary>
            /// Disc is currently in the WritingLeadIn state.
            /// </summary>
            DiscStatus_WritingLeadIn,

            /// <summary>
            /// Disc is currently in the WritingLeadOut state.
            /// </summary>
            DiscStatus_WritingLeadOut,

            /// <summary>
            /// Disc is currently in the WriteCompleted state.
            /// </summary>
            DiscStatus_WriteCompleted,

            /// <summary>
            /// Disc is currently in the ErasingDisc state.
            /// </summary>
            DiscStatus_ErasingDisc,

            /// <summary>
            /// Disc is currently in the EraseBeforeWrite state.
            /// </summary>
            DiscStatus_EraseBeforeWrite,

            /// <summary>
            /// Disc is currently in the EraseBeforeWriteRetry state.
            /// </summary>
            DiscStatus_EraseBeforeWriteRetry,

            /// <summary>
            /// Disc is currently in the EraseBeforeWriteFull state.
            /// </summary>
            DiscStatus_EraseBeforeWriteFull,

            /// <summary>
            /// Disc is currently in the EraseCompleted state.
            /// </summary>
            DiscStatus_EraseCompleted,

            /// <summary>
            /// Menu is currently in the Preparing state.
            /// </summary>
            PreparingMenu,

            /// <summary>
            /// Menu is currently in the Exporting state.
            /// </summary>
            ExportingMenu,

            /// <summary>
            /// Upload is finished.
            /// </summary>
            UploadCompleted,

            /// <summary>
            /// The upload hands the watch link of the uploaded video.
            /// </summary>
            LinkToUploadVideo
        }

        /// <summary>
        /// Stage of the SMART processing pipeline, reported separately from UpdateEventArgsStage.
        /// </summary>
        public enum SMARTStage
        {
            /// <summary>
            /// Transforming a docuemnt from an edit decision list format suchas EDL, CMX or AAF
            /// into a usable set of commands, regions and placements.
            /// </summary>
            Transforming,
            /// <summary>
            /// Analyzing the media in and around the document that has been transformed
            /// in order to discover the actual placements of the media in order to pass
            /// on valid limits of useable media.
            /// </summary>
            AnalyzingMedia,
            /// <summary>
            /// Creating the initial document as a CMX edit decision list. The document
            /// may need to be flushed by further processing in order to be used safely - 
            /// at the moment this is unnecessary.
            /// </summary>
            EDLCreation,
            /// <summary>
            /// Used to actually stage and "compile" the media which has for the purposes of this
            /// product been reordered into discrete segments. The reassembly of the segments
            /// is handled via filtering in a "staged" edit decision list. The Ukania transform
            /// and Theseus import methods are used to compile this EDL into a sequence of frames.
            /// </summary>
            EDLCompilation, 
            /// <summary>
            /// Closing the "storyboard" or timeline that was used to prepare the media. Breaks
            /// down all of the source tracks used to stage the final EDL and tidies the
            /// meta info.
            /// </summary>
            Completed,
            /// <summary>
            /// Issued in case of a hard cancel. All tracks are closed, commands are discarded. Even
            /// the underlying files on the disk will be affected. 
            /// </summary>
            Canceled,
            /// <summary>
            /// An error has occured.
            /// </summary>
            Failure
        }

        /// <summary>
        /// Convenience overload with no bitmap.
        /// </summary>
        public UpdateEventArgs(UpdateEventArgsStage stage, string text, uint permille, uint currentFrame, uint totalFrames, uint secondsLeft, string timecodeText)
            : this(stage, text, permille, currentFrame, totalFrames, secondsLeft, timecodeText, null)
        {
        }

        /// <summary>
        /// Convenience overload for SMART stages with no bitmap.
        /// </summary>
        public UpdateEventArgs(SMARTStage stage, string text, uint permille, uint currentFrame, uint totalFrames, uint secondsLeft, string timecodeText)
            : this(stage, text, permille, currentFrame, totalFrames, secondsLeft, timecodeText, null)
        {
        }

        /// <summary>
        /// uint.MaxValue marks a value as unknown; that value is skipped and the field stays 0.
        /// </summary>
        public UpdateEventArgs(UpdateEventArgsStage stage, string text, uint permille, uint currentFrame, uint totalFrames, uint secondsLeft, string timecodeText, BitmapData bitmapData)
        {
            this._stage = stage;
            this._text = text;
            // Example: permille 500 is stored as 500 (half done), while uint.MaxValue leaves
            // Permille at 0.
            if (permille != uint.MaxValue)
            {
                this._permille = permille;
            }
            if (currentFrame != uint.MaxValue)
            {
                this._currentFrame = currentFrame;
            }
            if (totalFrames != uint.MaxValue)
            {
                this._totalFrames = totalFrames;
            }
            if (secondsLeft != uint.MaxValue)
            {
                this._secondsLeft = secondsLeft;
            }
            this._timecodeText = timecodeText;
            // Starts false; a handler sets CancelTransform to ask for the transform to stop.
            this._cancelTransform = false;
            this._bitmapData = bitmapData;
        }

        /// <summary>
        /// Only SmartStage is set here, so Stage stays Unknown, its default value.
        /// </summary>
        public UpdateEventArgs(SMARTStage stage, string text, uint permille, uint currentFrame, uint totalFrames, uint secondsLeft, string timecodeText, BitmapData bitmapData)
        {
            this._smartStage = stage;
            this._text = text;
            if (permille != uint.MaxValue)
            {
                this._permille = permille;
            }
            if (currentFrame != uint.MaxValue)
            {
                this._currentFrame = currentFrame;
            }
            if (totalFrames != uint.MaxValue)
            {
                this._totalFrames = totalFrames;
            }
            if (secondsLeft != uint.MaxValue)
            {
                this._secondsLeft = secondsLeft;
            }
            this._timecodeText = timecodeText;
            this._cancelTransform = false;
            this._bitmapData = bitmapData;
        }
        /// <summary>
        /// Holds Unknown when the args were built with a SMARTStage.
        /// </summary>
        public UpdateEventArgsStage Stage
        {
            get
            {
                return this._stage;
            }
        }
        /// <summary>
        /// Holds Transforming, the default value, when the args were built with an
        /// UpdateEventArgsStage, so a 0 here does not prove a SMART stage.
        /// </summary>
        public SMARTStage SmartStage
        {
            get
            {
                return this._smartStage;
            }
        }

        public string Text
        {
            get
            {
                return this._text;
            }
        }

        public uint Permille
        {
            get
            {
                return this._permille;
            }
        }

        public uint CurrentFrame
        {
            get
            {
                return this._currentFrame;
            }
        }

        public uint TotalFrames
        {
            get
            {
                return this._totalFrames;
            }
        }

        public uint SecondsLeft
        {
            get
            {
                return this._secondsLeft;
            }
        }

        public string TimecodeText
        {
            get
            {
                return this._timecodeText;
            }
        }

        /// <summary>
        /// Zero unless a handler sets it; it can be changed after construction.
        /// </summary>
        public uint SkipPreviewCount
        {
            get
            {
                return this._skipPreviewCount;
            }
            set
            {
                this._skipPreviewCount = value;
            }
        }

        public bool CancelTransform
        {
            get
            {
                return this._cancelTransform;
            }

            set
            {
                this._cancelTransform = value;
            }
        }

        public BitmapData BitmapData
        {
            get { return this._bitmapData; }
        }
    }
}
