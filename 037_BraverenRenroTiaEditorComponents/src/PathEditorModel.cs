/*
 * Parent model of the path editors. It creates and nests the position and ease editor models,
 * passes the operator property, duration and frame length to them, and records which editor is
 * shown and whether the editor is visible. Child models send their finished keyframe actions back
 * through ApplyActions, which wraps them in an interpolation command for EffectId and runs it
 * through the command sequence.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class PathEditorModel : EditorModel
    {
        private bool _IsPathEditorVisible = false;
        private PathPositionEditorModel _positionEditorModel;
        private EaseEditorModel _easeEditorModel;
        private PathEditorType _type = PathEditorType.PositionEditor;
        private IOperatorProperty _iop;
        private double _frameLength = 0;
        private double _duration = 0;
        private ID _effectId = ID.InvalidId;

        public PathEditorModel()
        {
            this._positionEditorModel = new PathPositionEditorModel();
            this.AddNestedModel(_positionEditorModel);
            this._easeEditorModel = new EaseEditorModel();
            // EaseEditorModel.Apply looks up a PathEditorModel parent, so the ease model has to be
            // nested here.
            this.AddNestedModel(_easeEditorModel);
        }

        public void SetEffectID(ID id)
        {
            if (_effectId != id)
            {
                _effectId = id;
            }
        }

        public void SetOperatorProperty(IOperatorProperty iop, double duration, double frameLength)
        {
            // Children are updated only when one of the three values differs, so passing the same
            // set again does nothing; a null property is still passed on to the children.
            if (_iop != iop || _duration != duration || _frameLength != frameLength)
            {
                _iop = iop;
                _duration = duration;
                _frameLength = frameLength;
                if (_iop != null)
                {
                    // The duration is also written into the operator property itself, not only
                    // kept here.
                    _iop.Duration = duration;
                }
                foreach (IModel m in this.NestedModels)
                {
                    PathEditorModelBase model = m as PathEditorModelBase;
                    if (model != null)
                    {
                        model.SetOperatorProperty(_iop, duration, frameLength);
                    }
                }
            }
        }

        public void SetEaseInfo(int parameterId, int pathId, int keyframeIndex)
        {
            if (_easeEditorModel != null)
            {
                _easeEditorModel.SetEaseInfo(parameterId, pathId, keyframeIndex);
            }
        }

        public void EnablePathVisible()
        {
            IsPathEditorVisible = true;
        }



        public bool IsPathEditorVisible
        {
            get { return _IsPathEditorVisible; }
            set
            {
                if (_IsPathEditorVisible != value)
                {
                    _IsPathEditorVisible = value;
                    OnPropertyChanged("IsPathEditorVisible");
                }
            }
        }

        public PathEditorType PathEditType
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("PathEditType");
                }
            }
        }

        /// <summary>
        /// Nothing runs without a command sequence, or when the context lock cannot be taken. The
        /// frame length becomes the key snap tolerance, and keyframe syncing is turned off.
        /// </summary>
        public void ApplyActions(OperatorInterpolationAction[] actions)
        {
            if (this.CommandSequence == null)
            {
                return;
            }
            Braveren.AppFramework.ICommandRegistry cr = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.ICommandRegistry>();
            IEffectInterpolationCommand command = cr.CreateCommand<IEffectInterpolationCommand>();
            command.EffectId = this.EffectId;
            command.SetActions(actions);
            command.KeySnapTolerance = _frameLength;
            command.SyncKeyframes = false;
            command.EffectDuration = _duration;
            if (this.CommandSequence.TryLockContext(command, 0))
            {
                this.CommandSequence.Execute(command);
            }
        }

        public ID EffectId
        {
            get { return _effectId; }
        }
    }
}
