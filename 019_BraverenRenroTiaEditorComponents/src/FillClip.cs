/*
 * Describes a clip used as a fill: which clip, which input of it, a mark-in time, the owning
 * document and a source reference number. ClipId, InputId and MarkIn raise PropertyChanged only
 * when the value really changes, while Document and SourceRefId are plain properties that notify
 * nothing. IsClipEqual is the comparison ValuePropertyFill uses when both fills carry a clip.
 */
using System;
using System.ComponentModel;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    [Serializable]
    public class FillClip : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propname)
        {
            // The null-conditional call skips raising when nobody has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propname));
        }
        #endregion

        public IDocument Document { get; set; }

        public ID ClipId
        {
            get
            {
                return _clipId;
            }

            set
            {
                if(_clipId != value)
                {
                    _clipId = value;
                    OnPropertyChanged(nameof(ClipId));
                }
            }
        }

        private ID _clipId;

        public uint InputId
        {
            get
            {
                return _inputId;
            }

            set
            {
                if(_inputId != value)
                {
                    _inputId = value;
                    OnPropertyChanged(nameof(InputId));
                }
            }
        }

        private uint _inputId;

        public MTime MarkIn
        {
            get
            {
                return _markIn;
            }

            set
            {
                if(_markIn != value)
                {
                    _markIn = value;
                    OnPropertyChanged(nameof(MarkIn));
                }
            }
        }

        /// <summary>
        /// A new clip starts marking in at time zero.
        /// </summary>
        private MTime _markIn = new MTime(0d);

        public int SourceRefId { get; set; }

        /// <summary>
        /// Two nulls count as equal and a single null as unequal. Otherwise all five values must
        /// match, and Document, being typed as an interface, must be the same instance.
        /// </summary>
        public static bool IsClipEqual(FillClip value1, FillClip value2)
        {
            if(value1 == null && value2 == null)
            {
                return true;
            }
            else if(value1 == null)
            {
                return false;
            }
            else if(value2 == null)
            {
                return false;
            }

            if(value1.MarkIn == value2.MarkIn
                && value1.Document == value2.Document
                && value1.ClipId == value2.ClipId
                && value1.InputId == value2.InputId
                && value1.SourceRefId == value2.SourceRefId)
            {
                return true;
            }

            return false;
        }
    }
}
