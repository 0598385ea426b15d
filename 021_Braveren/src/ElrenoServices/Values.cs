/*
 * ParameterValue records only a ParameterType. TypedParameterValue<T> adds a value and compares
 * arrays element by element. ParameterPoint places a value at a time, and Keyframe wraps a point
 * with anchor points and interpolation modes. The == operators chain: Keyframe compares its key
 * and anchors with ParameterPoint ==, which compares values through EqualValues. Equals and
 * GetHashCode on both structs use ValueType's field-wise versions instead.
 */
using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A parameter base value 
    /// </summary>
    [Serializable]
    public class ParameterValue
    {
        public ParameterValue(ParameterType type)
        {
            _ValueType = type;
        }

        public ParameterType ValueType
        {
            get { return _ValueType; }
        }

        /// <summary>
        /// The base comparison looks at the type tag only, and other must be non-null.
        /// </summary>
        public virtual bool EqualValues(ParameterValue other)
        {
            return _ValueType == other.ValueType;
        }

        protected ParameterType _ValueType;
    }
    /// <summary>
    /// A parameter ParameterValue type value. such as numeric, color, and boolean.
    /// </summary>
    [Serializable]
    public class TypedParameterValue<T> : ParameterValue
    {
        public TypedParameterValue(ParameterType type, T InititialValue)
            : base(type)
        {
            _value = InititialValue;
        }

        /// <summary>
        /// Needs the same T: a TypedParameterValue&lt;float&gt; never equals a
        /// TypedParameterValue&lt;int&gt;, even with a shared ParameterType. The tag itself is not
        /// compared here.
        /// </summary>
        public override bool EqualValues(ParameterValue other)
        {
            TypedParameterValue<T> otherValue = other as TypedParameterValue<T>;
            if (otherValue == null)
                return false;

            // A null _value is not an Array, so it takes this path, where object.Equals makes two
            // nulls equal.
            if (!(_value is Array))
                return object.Equals(otherValue.Value, _value);

            Array values = (object)_value as Array;
            Array otherValues = (object)otherValue.Value as Array;
            // Arrays match by content: float[]{1,2} equals a separate float[]{1,2}, but not
            // float[]{1,2,3}. An int[] and a long[] differ even when they hold equal numbers.
            if (values == null || otherValues == null ||
                values.GetType() != otherValues.GetType() ||
                values.Length != otherValues.Length)
                return false;

            for (int i = 0; i < values.Length; i++)
            {
                if (!object.Equals(values.GetValue(i), otherValues.GetValue(i)))
                    return false;
            }

            return true;
        }

        public T Value
        {
            get { return _value; }
        }

        protected T _value;
    }

	/// <summary>
	/// The Keyframe value type.
	/// </summary>
	[Serializable]
	public struct ParameterPoint
	{
		/// <summary>
		/// Sets the defaults: group -1, relative time, and both flags false. As a struct
		/// constructor, it must assign every field here.
		/// </summary>
		public ParameterPoint(ParameterValue value, MTime Time)
        {
            _IsPasteStage = false;
            _IsBlank = false;
            _GroupID = -1;
			_value = value;
			_time = Time;
            _parameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
		}

        /// <summary>
        /// Chains to the first constructor so that every field is assigned before the GroupID
        /// property is used.
        /// </summary>
        public ParameterPoint(ParameterValue value, MTime Time, int groupId)
            : this(value, Time)
        {
            GroupID = groupId;
        }

        public bool IsPasteStage
        {
            get
            {
                return _IsPasteStage;
            }
            set
            {
                _IsPasteStage = value;
            }
        }

	    public bool IsBlank
	    {
	        get
            {
                return _IsBlank; 
            }
            set
            {
                _IsBlank = value;
            }
	    }

	    /// <summary>
	    /// The constructors set -1, while default(ParameterPoint) holds 0.
	    /// </summary>
	    public int GroupID
        {
            get { return _GroupID; }
            set { _GroupID = value; }
        }

		public ParameterValue Value
		{
			get { return _value; }
			set { _value = value; }
		}

        public MTime Time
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

        public ParameterPointTimeTypes ParameterPointTimeType
        {
            get { return _parameterPointTimeType; }
            set { _parameterPointTimeType = value; }
        }

        /// <summary>
        /// Compares time, value and time type only, so two points that differ only in GroupID or
        /// the blank and paste flags are equal. The left Value must be non-null.
        /// </summary>
        public static bool operator ==(ParameterPoint key1, ParameterPoint key2)
        {
            if (key1.Time != key2.Time ||
                !key1.Value.EqualValues(key2.Value) ||
                key1.ParameterPointTimeType != key2.ParameterPointTimeType)
                return false;

            return true;
        }

        public static bool operator !=(ParameterPoint key1, ParameterPoint key2)
        {
            return !(key1 == key2);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Field-wise ValueType comparison, not ==. It includes the group and flags, and because
        /// ParameterValue does not override Equals, values match here only by reference.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

		ParameterValue _value;
		MTime _time;
        ParameterPointTimeTypes _parameterPointTimeType;
        int _GroupID;
        private bool _IsBlank;
        private bool _IsPasteStage;
	}

	/// <summary>
	/// A keyframe structure.
	/// </summary>
	[Serializable]
	public struct Keyframe
	{
		/// <summary>
		/// Full constructor; direction starts positive, with no path (-1) and no ease anchors.
		/// </summary>
		public Keyframe(ParameterPoint Key, ParameterPoint[] AnchorPoints, InterpolationTypes InterpolationType,TimeInterpolation timeInterpolation )
		{
		    _direction = KeyframeDirection.positive;
		    _pathType = GroupPathType.none;
		    _pathID = -1;
			_key = Key;
			_anchorPoints = AnchorPoints;
			_interpolation = InterpolationType;
            _timeInterpolation = timeInterpolation;
            _easeAnchorPoints = null;
		}

		/// <summary>
		/// Linear in value and time unless given.
		/// </summary>
		public Keyframe(ParameterPoint Key)
			: this(Key, null)
		{
		}

		/// <summary>
		/// Sets both interpolations to linear; AnchorPoints may be null.
		/// </summary>
		public Keyframe(ParameterPoint Key, ParameterPoint[] AnchorPoints)
			: this(Key, AnchorPoints, InterpolationTypes.linear, TimeInterpolation.linear)
		{
		}

		public Keyframe(ParameterPoint Key, ParameterPoint[] AnchorPoints, InterpolationTypes InterpolationType)
			: this(Key, AnchorPoints, InterpolationType, TimeInterpolation.linear)
		{
		}

        public KeyframeDirection Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        /// <summary>
        /// This is a value which is used by motion path editor. If this returns -1 then it is not a from/to key
        /// </summary>
		public int PathID
		{
			get { return _pathID; }
			set { _pathID = value; }
		}

        public GroupPathType PathType
        {
            get { return _pathType; }
            set { _pathType = value; }
        }

        public InterpolationTypes Interpolation
        {
            get { return _interpolation; }
        }

        public TimeInterpolation TimeInterpolation
        {
            get { return _timeInterpolation; }
            set { _timeInterpolation = value; }
        }

		public ParameterPoint key
		{
			get { return _key; }
		}

		public ParameterPoint[] AnchorPoints
		{
			get { return _anchorPoints; }
		}

        public ParameterPoint[] EaseAnchorPoints
        {
            get { return _easeAnchorPoints; }
            set { _easeAnchorPoints = value; }
        }

        /// <summary>
        /// Changes the stored key in place, which the copy returned by key cannot do. Call it on a
        /// variable or array element; on a copy taken from a property or readonly field, the copy
        /// would take the change instead.
        /// </summary>
        public void SetGroupID(int groupID)
        {
            _key.GroupID = groupID;
        }

        public void SetIsBlank(bool isBlank)
        {
            _key.IsBlank = isBlank;
        }

        public void SetIsPasteStage(bool isPasteStage)
        {
            _key.IsPasteStage = isPasteStage;
        }

        /// <summary>
        /// Compares the two interpolation modes, the key point and the anchors; direction, path
        /// type, path id and ease anchors are ignored.
        /// </summary>
        public static bool operator ==(Keyframe keyframe1, Keyframe keyframe2)
        {
            if (keyframe1.Interpolation != keyframe2.Interpolation  ||
                keyframe1.TimeInterpolation != keyframe2.TimeInterpolation ||
                keyframe1.key != keyframe2.key)
                return false;


            // The same array, or both null, counts as equal, while a single null fails. Otherwise
            // anchors match by position, and lengths 2 and 3 differ at once.
            if (keyframe1.AnchorPoints == keyframe2.AnchorPoints)
                return true;

            if (keyframe1.AnchorPoints == null || keyframe2.AnchorPoints == null)
                return false;

            if (keyframe1.AnchorPoints.Length != keyframe2.AnchorPoints.Length)
                return false;

            for (int i = 0; i < keyframe1.AnchorPoints.Length; i++)
            {
                if (keyframe1.AnchorPoints[i] != keyframe2.AnchorPoints[i])
                    return false;
            }

            return true;
        }

        public static bool operator !=(Keyframe keyframe1, Keyframe keyframe2)
        {
            return !(keyframe1 == keyframe2);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Field-wise ValueType comparison that includes path and ease data, so it can disagree
        /// with ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

		GroupPathType _pathType;
		int _pathID;
		ParameterPoint _key;
        ParameterPoint[] _anchorPoints;
        ParameterPoint[] _easeAnchorPoints;			// This value is used to store ease anchor times from sequnce effect editor
        InterpolationTypes _interpolation;
        TimeInterpolation _timeInterpolation;
        KeyframeDirection _direction;
	}
}
