/*
 * Common base of the path editor child models. SetOperatorProperty stores the operator property,
 * duration and frame length, raises Duration and FrameLength changes, then calls
 * OnSetOperatorProperty so subclasses can rebuild.
 */
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    abstract class PathEditorModelBase : EditorModel
    {

        /// <summary>
        /// Frame length is 0.04 until SetOperatorProperty sets it.
        /// </summary>
        protected double _frameLength = 0.04;
        protected double _duration = 0;
        protected IOperatorProperty _iop;


        public virtual void SetOperatorProperty(IOperatorProperty iop, double duration, double frameLength)
        {
            _iop = iop;
            _duration = duration;
            _frameLength = frameLength;
            OnPropertyChanged("Duration");
            OnPropertyChanged("FrameLength");
            OnSetOperatorProperty();
        }

        protected virtual void OnSetOperatorProperty()
        {
        }

        public double Duration
        {
            get { return _duration; }
            // These setters raise no change notification, unlike SetOperatorProperty.
            set { _duration = value; }
        }

        public double FrameLength
        {
            get { return _frameLength; }
            set { _frameLength = value; }
        }
    }
}
