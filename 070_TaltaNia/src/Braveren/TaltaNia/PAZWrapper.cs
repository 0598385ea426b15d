/*
 * Edits the keyframes of four parameters (zoom, X position, Y position and rotation) taken from
 * one operator property, through a single shared instance. SetProperty must run first: it caches
 * the parameters by index 0–3 and creates the RTFx2Wrapper through which each edit is written.
 * Copy and paste keep a list of constant-value actions between calls. A keyframe drag snapshots
 * all keyframes on its first MoveKeyframe call, limits the shift with GetDragRange against that
 * snapshot, and drops the snapshot once a non-simulated move commits. Edits raise Changed with a
 * null sender unless a BeginSetValue/EndSetValue pair has cleared the static notify flag;
 * NotifyChanged raises it even then.
 */
using System;
using System.Collections.Generic;

using Braveren;
using Braveren.AppFramework;

using Braveren.TaltaNia;

namespace Braveren.TaltaNia
{
    public partial class PAZWrapper
    {

        #region Events

        /// <summary>
        /// A public delegate field rather than an event, so callers can also assign or invoke it
        /// directly; every raise passes a null sender and empty EventArgs.
        /// </summary>
        public EventHandler<EventArgs> Changed;

        #endregion

        #region Public Functions 

        public void SetProperty( IOperatorProperty prop )
        {
            // A null prop clears only _prop; the cached parameters and _rt from the previous
            // property stay as they were.
            _prop = prop;
            if ( prop != null )
            {
                _zoom = prop.GetParameter( 0 );
                _positionX = _prop.GetParameter( 1 );
                _positionY = _prop.GetParameter( 2 );
                _rotation = _prop.GetParameter( 3 );
                _rt = new RTFx2Wrapper();
                // A new property discards any drag snapshot, so the next MoveKeyframe snapshots
                // this property's keyframes.
                _startMoveKeyframeDictionary = null; //init when move first keyframe
            }
        }

        public void RemoveKeyframe( double position )
        {
            IParameter param;
            int i;

            if ( _prop != null )
            {
                var actionList = new List<OperatorInterpolationAction>();
                // Only parameters with keyframes enabled and at least one keyframe get an action,
                // each naming its first keyframe as a placeholder for the helper to adjust.
                for ( i = 0; i < 4; ++i )
                {
                    param = getParameter( i );
                    if ( param.KeyframesEnabled &&
                         param.Keyframes.Count > 0 )
                    {
                        var action = new OperatorInterpolationAction();
                        action.ParameterID = i;
                        action.type = OperatorInterpolationActionType.RemoveKeyframe;
                        action.key = param.Keyframes[0];
                        actionList.Add( action );
                    }
                }
                var actions = actionList.ToArray();

                IPAZHelper helper = Braveren.AppFramework.PublicInterface.Get<IPAZHelper>();
                // The helper rewrites the action array by reference for the removal at position;
                // it may change types, keys and the array itself.
                helper.ChangeOperatorInterpolationActionsForRemoveKeyframe( (MTime)position, _prop, ref actions );
                // Actions still marked RemoveKeyframe are not applied here; only those the helper
                // turned into another type are written as keyframe modifications.
                foreach ( var action in actions )
                {
                    param = getParameter( action.ParameterID );
                    if ( param != null && action.type != OperatorInterpolationActionType.RemoveKeyframe )
                    {
                        _rt.Parameter_ModifyKeyframe( param, action.key, action.ModifiedKey );
                    }
                }

                if ( Changed != null && __CanPAZWrapperNotify__ )
                {
                    Changed( null, new EventArgs() );
                }
            }
        }

        public void CopyKeyframe( double position )
        {
            // Each copy replaces the previous one completely, always holding four actions, one per
            // parameter index.
            pasteActions.Clear();
            OperatorInterpolationAction action;
            action = GetCopyAction( 0, position );
            pasteActions.Add( action );
            action = GetCopyAction( 1, position );
            pasteActions.Add( action );
            action = GetCopyAction( 2, position );
            pasteActions.Add( action );
            action = GetCopyAction( 3, position );
            pasteActions.Add( action );
        }

        public bool CanPasteKeyframe()
        {
            // Pasting also needs a current property, so a copy made earlier cannot be pasted after
            // SetProperty(null).
            return pasteActions.Count > 0 && _prop != null;
        }

        public void EnableKeyframes( bool bEnable )
        {
            // Does nothing before SetProperty has created _rt.
            if ( _rt != null )
            {
                _rt.Properties_EnableKeyframes( _prop, bEnable );
            }
        }

        public void SetFrameLenth( double frameLenth )
        {
            // Used as the snap grid for moved anchor times and as the minimum gap in GetDragRange;
            // it stays 0 until set.
            _frameLenth = frameLenth;
        }

        public void NotifyChanged()
        {
            if ( Changed != null )
            {
                Changed( null, new EventArgs() ) ;
            }
        }

        public void BeginSetValue()
        {
            __CanPAZWrapperNotify__ = false;
        }

        public void EndSetValue()
        {
            __CanPAZWrapperNotify__ = true;
        }

        public void MoveKeyframe( double position, double timeOffset, bool simulate )
        {
            // The snapshot must exist before GetDragRange, which reads it; it is taken once per
            // drag so repeated simulated calls measure from the same keyframes.
            if ( _startMoveKeyframeDictionary == null )
            {
                initStartMoveKeyframeDictionary();
            }

            //adjust timeOffset for limit
            DragRange margin = GetDragRange( position );
            // Clamps the offset into the allowed range; e.g. a MaxShift of 2 turns a requested
            // offset of 3 into 2.
            double maxShift = margin.MaxShift;
            if ( maxShift < timeOffset )
            {
                timeOffset = maxShift;
            }
            double minShift = margin.MinShift;
            if ( minShift > timeOffset )
            {
                timeOffset = minShift;
            }

            var actionList = new List<OperatorInterpolationAction>();
            IParameter param;
            bool anyChange;
            for ( int i = 0; i <= 3; ++i )
            {
                param = getParameter( i );
                // Only parameters with exactly two keyframes, the first carrying anchor points,
                // are moved.
                if ( IsParameterValid( param ) )
                {
                    var keys = _startMoveKeyframeDictionary[i];
                    for ( int j = 0; j < param.Keyframes.Count; ++j )
                    {
                        var paramKey = param.Keyframes[j];
                        // Assumes the snapshot still has as many keyframes as the parameter has
                        // now.
                        var startKey = keys[j];
                        anyChange = false;
                        if ( null != startKey.AnchorPoints )
                        {
                            for ( int k = 0; k < startKey.AnchorPoints.Length; ++k )
                            {
                                // Anchors are matched against the snapshot times within 1e-6, not
                                // the current ones, so a point already shifted by a simulated call
                                // is still found at its starting position.
                                if ( Math.Abs( (double)startKey.AnchorPoints[k].Time - position ) < 0.000001 )
                                {
                                    // The new time is always measured from position, not
                                    // accumulated; e.g. position 10 and offset 3 give 13, then
                                    // aligned to the frame length.
                                    var mt = new MTime( position + timeOffset );
                                    var aligned = mt.Align( _frameLenth );
                                    ParameterPoint newPointTime = new ParameterPoint( paramKey.AnchorPoints[k].Value, aligned );
                                    paramKey.AnchorPoints[k] = newPointTime;
                                    anyChange = true;
                                }
                            }
                            if ( anyChange )
                            {
                                var action = new OperatorInterpolationAction();
                                action.ParameterID = i;
                                action.type = OperatorInterpolationActionType.ModifyKeyframe;
                                action.key = param.Keyframes[ j ];
                                action.ModifiedKey = paramKey;
                                actionList.Add( action );
                            }
                        }
                    }
                }
            }
            foreach ( var action in actionList )
            {
                param = getParameter( action.ParameterID );
                if ( param != null )
                {
                    _rt.Parameter_ModifyKeyframe( param, action.key, action.ModifiedKey );
                }
            }
            if ( Changed != null && __CanPAZWrapperNotify__ )
            {
                // Simulated calls update the keyframes but neither notify listeners nor end the
                // drag.
                if ( ! simulate )
                {
                    Changed( null, new EventArgs() );
                }
            }
            //clear start move keyframe dictionary
            if ( !simulate )
            {
                // Dropping the snapshot ends the drag; the next MoveKeyframe starts a new one.
                _startMoveKeyframeDictionary = null;
            }
        }

        /// <summary>
        /// Requires the drag snapshot to exist whenever a parameter is valid; MoveKeyframe takes it
        /// before calling here.
        /// </summary>
        public DragRange GetDragRange( double position )
        {
            // Starts at double's smallest positive normal value, so only times above it can become
            // the previous bound.
            double posToPrev = 2.2250738585072014E-308;
            double posToNext = Double.MaxValue; //No less then 0
            // Points within one frame of position, including the dragged point itself, are ignored
            // as neighbours.
            double delta = _frameLenth;

            for ( int id = 0; id <= 3; ++id )
            {
                var param = getParameter( id );
                if ( IsParameterValid( param ) )
                {
                    var keys = _startMoveKeyframeDictionary[id];
                    for ( int i = 0; i < param.Keyframes.Count; ++i )
                    {
                        var keyFrame = keys[i];
                        double pa = (double)keyFrame.key.Time;
                        if ( pa > position + delta && pa < posToNext )
                        {
                            posToNext = pa;
                        }
                        if ( pa < position - delta && pa > posToPrev )
                        {
                            posToPrev = pa;
                        }

                        if ( null != keyFrame.AnchorPoints )
                        {
                            for ( int j = 0; j < keyFrame.AnchorPoints.Length; ++j )
                            {
                                double pap = (double)keyFrame.AnchorPoints[j].Time;
                                if ( pap > position + delta && pap < posToNext )
                                {
                                    posToNext = pap;
                                }
                                if ( pap < position - delta && pap > posToPrev )
                                {
                                    posToPrev = pap;
                                }
                            }
                        }
                    }
                }
            }
            // Keeps the moved point at least one frame from its neighbours. With position 10,
            // frame 1 and neighbours at 4 and 15, the bounds are 4-10+1 = -5 and 15-10-1 = 4, so
            // the point can land from 5 to 14.
            return new DragRange( posToPrev - position + delta, posToNext - position - delta );
        }

        /// <summary>
        /// Adds a keyframe at position to each of the four parameters, holding the values shown
        /// there.
        /// </summary>
        public void AddKeyframe( double position )
        {
            if ( _prop == null )
            {
                return;
            }
            for ( int i = 0; i <= 3; ++i )
            {
                IParameter param = getParameter( i );
                if ( param != null )
                {
                    // Each new keyframe holds the value currently interpolated at position, with
                    // no anchor points, default interpolation and time interpolation 0.
                    Keyframe key = new Keyframe( new ParameterPoint( param.InterpolatedValue( (MTime)position ), (MTime)position ),
                        null,
                        default( InterpolationTypes ),
                        0 );
                    _rt.Parameter_SetValue( param, key );
                }
            }
            RaiseChangedEvent();
        }

        /// <summary>
        /// Sets the copied values at position; nothing happens before CopyKeyframe.
        /// </summary>
        public void PasteKeyframe( double position )
        {
            if ( !CanPasteKeyframe() )
            {
                return;
            }
            // Rebuilds each copied key at the new time, keeping the copied value and both
            // interpolation settings but dropping anchor points.
            var actions = new OperatorInterpolationAction[pasteActions.Count];
            for ( int i = 0; i < actions.Length; ++i )
            {
                actions[i] = pasteActions[i];
                actions[i].key = new Keyframe( new ParameterPoint( pasteActions[i].key.key.Value, (MTime)position ),
                    null,
                    pasteActions[i].key.Interpolation,
                    pasteActions[i].key.TimeInterpolation );
            }
            // Copied actions are all SetConstantValue, so ExecuteCommand writes them with
            // Parameter_SetValue.
            ExecuteCommand( actions );
            RaiseChangedEvent();
        }

        /// <summary>
        /// id is the parameter index of getParameter: 0 zoom, 1 X, 2 Y, 3 rotation.
        /// </summary>
        public void SetDoubleValue( double position, int id, double value )
        {
            IParameter param = getParameter( id );
            // An id outside 0–3 or a call before SetProperty does nothing.
            if ( param == null || _rt == null )
            {
                return;
            }
            Keyframe key = new Keyframe( new ParameterPoint( new TypedParameterValue<double>( ParameterType.Double, value ), (MTime)position ),
                null,
                default( InterpolationTypes ),
                0 );
            _rt.Parameter_SetValue( param, key );
            RaiseChangedEvent();
        }

        /// <summary>
        /// Leaves *value as it is when the parameter is not set.
        /// </summary>
        public unsafe void GetDoubleValue( double position, int id, double* value )
        {
            IParameter param = getParameter( id );
            if ( param == null )
            {
                return;
            }
            // *value also stays unchanged when the interpolated value is not a double-typed value.
            var typed = param.InterpolatedValue( (MTime)position ) as TypedParameterValue<double>;
            if ( typed != null )
            {
                *value = typed.Value;
            }
        }

        public static PAZWrapper Instance()
        {
            // The constructor is private, so this static instance, created with the type, is the
            // only one.
            return _pazWrapper;
        }
        #endregion

        #region Private functions

        private void initStartMoveKeyframeDictionary()
        {
            // Snapshots every parameter, valid for dragging or not, keyed by parameter index 0–3.
            _startMoveKeyframeDictionary = new Dictionary<int,List<Keyframe>>();
            for ( int i = 0; i <= 3; ++i )
            {
                var keyFrameStarList = new List<Keyframe>();
                var param = getParameter( i );
                for ( int j = 0; j < param.Keyframes.Count; ++j )
                {
                    var keyFrame = param.Keyframes[j];
                    keyFrameStarList.Add( keyFrame );
                }
                _startMoveKeyframeDictionary.Add( i, keyFrameStarList );
            }
        }
        /// <summary>
        /// The index order here defines the IDs used by the actions and SetDoubleValue; any other
        /// id gives null.
        /// </summary>
        private IParameter getParameter( int id )
        {
            switch ( id )
            {
                case 0: return _zoom;
                case 1: return _positionX;
                case 2: return _positionY;
                case 3: return _rotation;
            }
            return null;
        }

        private PAZWrapper()
        {
            // The paste list exists from construction, so CanPasteKeyframe can read it before any
            // copy.
            pasteActions = new List<OperatorInterpolationAction>();
        }

        private void ExecuteCommand( OperatorInterpolationAction[] actions )
        {
            for ( int i = 0; i < actions.Length; ++i )
            {
                OperatorInterpolationAction action = actions[i];
                // Action IDs are looked up through getParameter, so an ID outside 0–3 is skipped.
                IParameter param = getParameter( action.ParameterID );
                if ( param != null )
                {
                    // SetConstantValue writes the key as a value; every other type is applied as a
                    // key-to-ModifiedKey modification.
                    if ( action.type == OperatorInterpolationActionType.SetConstantValue )
                    {
                        _rt.Parameter_SetValue( param, action.key );
                    }
                    else
                    {
                        _rt.Parameter_ModifyKeyframe( param, action.key, action.ModifiedKey );
                    }
                }
            }
        }

        private void RaiseChangedEvent()
        {
            // Suppressed while BeginSetValue is in effect.
            if ( Changed != null && __CanPAZWrapperNotify__ )
            {
                Changed( null, new EventArgs() );
            }
        }

        private OperatorInterpolationAction GetCopyAction( int id, double position )
        {
            IParameter param = getParameter( id );

            // A value that is not double-typed gives a null value in the copied point.
            var value = param.InterpolatedValue( (MTime)position ) as TypedParameterValue<double>;
            Keyframe key = new Keyframe( new ParameterPoint( value, (MTime)position ),
                null,
                default( InterpolationTypes ),
                0 );

            OperatorInterpolationAction actionSet = new OperatorInterpolationAction();
            actionSet.key = key;
            actionSet.type = OperatorInterpolationActionType.SetConstantValue;
            // The parameter's own ID is stored, not the index; ExecuteCommand maps it back through
            // getParameter when pasting.
            actionSet.ParameterID = param.ID;


            return actionSet;
        }

        private bool IsParameterValid( IParameter iP )
        {
            if ( null == iP.Keyframes )
            {
                return false;
            }
            // Drag code only handles parameters with exactly two keyframes whose first keyframe
            // has anchor points.
            if ( 2 != iP.Keyframes.Count )
            {
                return false;
            }
            Keyframe kf = iP.Keyframes[0];
            return ( null != kf.AnchorPoints );
        }

        #endregion

        #region Private members

        static private PAZWrapper _pazWrapper = new PAZWrapper();

        // Cleared between BeginSetValue and EndSetValue.
        static internal bool __CanPAZWrapperNotify__ = true;

        /// <summary>
        /// Filled by CopyKeyframe and read by PasteKeyframe; kept across SetProperty calls.
        /// </summary>
        private List<OperatorInterpolationAction> pasteActions = null;

        private IOperatorProperty _prop = null;
        private IParameter _zoom = null;
        private IParameter _positionX = null;
        private IParameter _positionY = null;
        private IParameter _rotation = null;

        /// <summary>
        /// Created anew by each SetProperty with a non-null property; most edits go through it.
        /// </summary>
        private RTFx2Wrapper _rt;
        private double _frameLenth;
        //start keyframe position before start move keyframe
        private Dictionary<int, List<Keyframe>> _startMoveKeyframeDictionary;
        #endregion

    }
}
