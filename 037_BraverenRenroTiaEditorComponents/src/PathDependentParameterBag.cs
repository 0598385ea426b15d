/*
 * Plain data holders for path keyframes. A PathDependentParameterBag holds one parameter's
 * keyframes for a path. Each PathKeyframe holds its type, time, value, direction and optional
 * anchors, and a PathKeyframeAnchor holds one anchor's time and value. PathBag fills these objects
 * and the path graphs read them.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class PathKeyframeAnchor
    {
        public double Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
            }
        }
        /// <summary>
        /// Null when the anchor's source value was not a double.
        /// </summary>
        public double? Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        private double _time;
        private double? _value;
    }
    
    internal class PathKeyframe
    {
        public GroupPathType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
        public double Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
            }
        }
        /// <summary>
        /// Null when the source value was not a double. The graphs divide this value by 100 before
        /// mapping it to the screen.
        /// </summary>
        public double? Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
        /// <summary>
        /// Null when the keyframe has no anchors. The Bezier graph draws a segment from this
        /// keyframe only when the keyframe has exactly two anchors.
        /// </summary>
        public List<PathKeyframeAnchor> Anchors
        {
            get
            {
                return _anchors;
            }
            set
            {
                _anchors = value;
            }
        }
        /// <summary>
        /// The graphs read the direction of each parameter's first keyframe only, and use it to
        /// choose the sign of that whole axis.
        /// </summary>
        public KeyframeDirection Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;
            }
        }

        private List<PathKeyframeAnchor> _anchors;
        private GroupPathType _type;
        private double _time;
        private double? _value;
        private KeyframeDirection _direction;
    }

    internal class PathDependentParameterBag
    {
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        public List<PathKeyframe> Keyframes
        {
            get
            {
                return _keyframes;
            }
            set
            {
                _keyframes = value;
            }
        }

        /// <summary>
        /// Stays -1 until PathBag assigns a parameter id.
        /// </summary>
        private int _id = -1;
        /// <summary>
        /// Starts as an empty list, so keyframes can be added straight away.
        /// </summary>
        private List<PathKeyframe> _keyframes = new List<PathKeyframe>();
    }
}
