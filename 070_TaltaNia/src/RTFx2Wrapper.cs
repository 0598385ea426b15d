/*
 * Bridges a native RTFxV2 parameter collection to the managed IOperatorProperty and IParameter
 * interfaces. CXMLEffectProperty builds the native collection from XML and wraps each native
 * parameter in a CXMLEffectParameter. It maps each parameter ID to the parameter's list index. A
 * parameter reads its description once in Init, keeps its keyframes in a list it reads only when
 * needed, and turns the engine's value text into typed values. Writes go back as time-sorted
 * string rows and mark the cached list stale. Disposing the property disposes its parameters
 * before releasing the collection. Serialization stores the ID XML and the collection XML and
 * rebuilds both through the normal constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using System.Runtime.ExceptionServices;

partial class CXMLEffectParameter : IParameter, IDisposable
{
	/// <summary>
	/// Interpolation bits as the engine reports them under "Interpolation"; RT_CUSTOM makes the
	/// managed mapping give none.
	/// </summary>
	const uint RT_LINEAR = 1;
	const uint RT_EASEIN = 2;
	const uint RT_EASEOUT = 4;
	const uint RT_BSPLINE = 16;
	const uint RT_CUSTOM = 32;

	/// <summary>
	/// Native parameter owned by this wrapper; once Release_iP sets it to null, members that read
	/// engine data fall back to defaults or do nothing.
	/// </summary>
	unsafe RTFxV2.IParameter* _iP = null;

	/// <summary>
	/// Read in Init and handed out only by GetNumericParameterInfo.
	/// </summary>
	double _dmin, _dmax, _ddefault, _dgranularity;

	ParameterType _ValueType;
	int _ParamID;
	string _name;

	bool _bCanDeactivate;
	InterpolationTypes _Interpolationtypes;
	bool _hasCustomInterpolation;
	MTime _Duration;

	bool _bWritable;
	bool _needRefresh;
	/// <summary>
	/// When true, the next Keyframes read fetches from the engine again; Init, a Duration change
	/// and WriteKeyframes set it.
	/// </summary>
	bool _needRefreshKeyframe;
	List<Keyframe> _keyframe = null;


	unsafe RTFxV2.ParameterSubPropertyProperty* _subProp = null;
	ParameterValue _subValue = null;
	ParameterValue _defaultValue = null;

	GroupParameter[] _groupParameters = null;

	/// <summary>
	/// Releases the native parameter first, then the sub-property. GC.KeepAlive keeps this object
	/// reachable until the native calls have finished.
	/// </summary>
	unsafe void ReleaseResources()
	{
		Release_iP();

		if (_subProp != null)
		{
			ParameterSubPropertyProperty_Clear(_subProp);
			if (_subProp != null)
			{
				ParameterSubPropertyProperty_Clear(_subProp);
				delete(_subProp);
				_subProp = null;
			}
		}
		_subValue = null;
		GC.KeepAlive(this);
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Releases native resources whatever disposing is, so the same path serves both calls.
	/// </summary>
	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		ReleaseResources();
	}

	public virtual int ID
	{
		get
		{
			return _ParamID;
		}
	}


	public virtual string name
	{
		get
		{
			return _name;
		}
	}

	public virtual ParameterType ValueType
	{
		get
		{
			return _ValueType;
		}
	}


	public virtual InterpolationTypes SupportedInterpolationTypes
	{
		get
		{
			return _Interpolationtypes;
		}
	}

	public virtual GroupParameter[] GroupParameter
	{
		get
		{
			return _groupParameters;
		}
		set
		{
			_groupParameters = value;
		}
	}

	public virtual bool CanDeactivate
	{
		[return:MarshalAs(UnmanagedType.U1)]
		get
		{
			return _bCanDeactivate;
		}
	}

	public virtual ParameterValue GetDefaultParameterValue()
	{
		return _defaultValue;
	}

	public virtual bool Writable
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return _bWritable;
		}
	}


	/// <summary>
	/// Finds the first contiguous run of keyframes with pathId. Example with paths [1,2,2,3] and
	/// pathId 2: the run starts at index 1, the 3 at index 3 ends it, and from/to are the times of
	/// indexes 1 and 2. A run ending at index 3 returns true even for a single keyframe. A run
	/// reaching the end of the list needs a first and last keyframe that differ, so a lone matching
	/// final keyframe gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool DeterminePathRange(int pathId, out double from, out double to)
	{
		from = 0;
		to = 0;
		IList<Keyframe> kf = Keyframes;
		if (kf == null)
		{
			return false;
		}
		Keyframe? firstframe = null;
		Keyframe? lastframe = null;
		foreach (Keyframe item in kf)
		{
			if (item.PathID == pathId)
			{
				if (!firstframe.HasValue)
				{
					firstframe = item;
				}
			}
			else if (firstframe.HasValue)
			{
				from = (double)firstframe.Value.key.Time;
				to = (double)lastframe.Value.key.Time;
				return true;
			}
			lastframe = item;
		}

		if (firstframe.HasValue && lastframe.HasValue && firstframe.Value != lastframe.Value)
		{
			from = (double)firstframe.Value.key.Time;
			to = (double)lastframe.Value.key.Time;
			return true;
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool SetValue(Keyframe key)
	{
		return SetValue(key, false);
	}

	public void SetWritable([MarshalAs(UnmanagedType.U1)] bool bWritable)
	{
		_bWritable = bWritable;
	}

	public bool HasCustomInterpolation
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return _hasCustomInterpolation;
		}
	}

	public MTime Duration
	{
		get
		{
			return _Duration;
		}
		set
		{
			// Only a real change marks the caches stale.
			if (_Duration != value)
			{
				_needRefresh = true;
				_needRefreshKeyframe = true;
				_Duration = value;
			}
		}
	}

	/// <summary>
	/// Rereads the description from the same native pointer and marks the value and keyframes
	/// stale.
	/// </summary>
	public void Refresh()
	{
		Init();
	}

	/// <summary>
	/// Custom interpolation maps to no managed types at all, regardless of other bits. Example: 1|2
	/// gives kLinear|easeIn; 32|1 gives 0.
	/// </summary>
	public static InterpolationTypes InterpolationTypeToInterpolationTypes(uint RT)
	{
		InterpolationTypes man = InterpolationTypes.none;
		if ((RT & RT_CUSTOM) != 0)
		{
			return InterpolationTypes.none;
		}
		man = ((RT & RT_LINEAR) != 0) ? (InterpolationTypes.kLinear) : man;
		if ((RT & RT_EASEIN) != 0)
		{
			man |= InterpolationTypes.easeIn;
		}
		if ((RT & RT_EASEOUT) != 0)
		{
			man |= InterpolationTypes.easeOut;
		}
		if ((RT & RT_BSPLINE) != 0)
		{
			man |= InterpolationTypes.spline;
		}
		return man;
	}

	/// <summary>
	/// Custom is never produced. Example: easeIn|spline gives 2|16 = 18.
	/// </summary>
	public static uint InterpolationTypesToInterpolationType(InterpolationTypes man)
	{
		uint RT = 0;
		RT = (man & InterpolationTypes.kLinear) != 0 ? RT_LINEAR : RT;
		if ((man & InterpolationTypes.easeIn) != 0)
		{
			RT |= RT_EASEIN;
		}
		if ((man & InterpolationTypes.easeOut) != 0)
		{
			RT |= RT_EASEOUT;
		}
		if ((man & InterpolationTypes.spline) != 0)
		{
			RT |= RT_BSPLINE;
		}
		return RT;
	}

	public static uint TimeInterpolationToTimeTranslationType(TimeInterpolation man)
	{
		uint RT = 0;
		uint value = (uint)man;
		// Only 0 and single bits up to 64 pass through; any other value, e.g. 3, becomes 0.
		switch (value)
		{
			case 0:
			case 1:
			case 2:
			case 4:
			case 8:
			case 16:
			case 32:
			case 64:
				RT = value;
				break;
		}
		return RT;
	}

	unsafe public static RTFxV2.ParameterValueProperty* CreateTypedParameterValueProperty(ParameterType pt)
	{
		return CreateNativeParameterValueProperty(pt);
	}

	unsafe public static void ReleaseParameterValueProperty(RTFxV2.ParameterValueProperty* vp)
	{
		ParameterValueProperty_Release(vp);
	}

	/// <summary>
	/// Drops kinds the parameter does not support before converting. Example: with only kLinear
	/// supported, kLinear|easeIn gives 1.
	/// </summary>
	uint ConvertManagedInterpolation(InterpolationTypes man)
	{
		man &= _Interpolationtypes;
		return InterpolationTypesToInterpolationType(man);
	}

	/// <summary>
	/// Wraps one native parameter of a property; the wrapper owns it from here on.
	/// </summary>
	unsafe internal CXMLEffectParameter(RTFxV2.IParameter* iP, MTime duration)
	{
		// Init reads through _iP, so the pointer must be stored first.
		_iP = iP;
		_Duration = duration;
		Init();
	}

	/// <summary>
	/// Reads the parameter's description from the engine and marks value and keyframes for reading.
	/// </summary>
	unsafe void Init()
	{
		if (_iP == null)
			return;
		_ParamID = (int)RTFxV2.IParameter.GetNumber(_iP, "ID", 0);
		_name = RTFxV2.IParameter.Get(_iP, "Name", string.Empty);
		ParameterType type;
		// The type text is matched against ParameterType names; unknown or missing text gives
		// Double.
		_ValueType = Enum.TryParse(RTFxV2.IParameter.Get(_iP, "Type", "Double"), out type) ? type : ParameterType.Double;
		_dmin = RTFxV2.IParameter.GetNumber(_iP, "Min", 0);
		_dmax = RTFxV2.IParameter.GetNumber(_iP, "Max", 0);
		_ddefault = RTFxV2.IParameter.GetNumber(_iP, "Default", 0);
		_dgranularity = RTFxV2.IParameter.GetNumber(_iP, "Granularity", 0);
		// A missing entry counts as linear.
		uint rt = (uint)RTFxV2.IParameter.GetNumber(_iP, "Interpolation", RT_LINEAR);
		_Interpolationtypes = InterpolationTypeToInterpolationTypes(rt);
		// Kept apart because the mapping above turns custom into none and would lose it.
		_hasCustomInterpolation = (rt & RT_CUSTOM) != 0;
		_bCanDeactivate = RTFxV2.IParameter.Get(_iP, "CanDeactivate", "0") == "1";
		_defaultValue = ToParameterValue(RTFxV2.IParameter.Get(_iP, "Default", string.Empty));
		_needRefresh = true;
		_needRefreshKeyframe = true;
	}

	unsafe void Release_iP()
	{
		RTFxV2.IParameter.Release(_iP);
		_iP = null;
	}

	unsafe static void ParameterSubPropertyProperty_Clear(RTFxV2.ParameterSubPropertyProperty* subProp)
	{
		RTFxV2.ParameterSubPropertyProperty.Clear(subProp);
	}

	unsafe static void delete(RTFxV2.ParameterSubPropertyProperty* subProp)
	{
		RTFxV2.ParameterSubPropertyProperty.Delete(subProp);
	}

	unsafe static RTFxV2.ParameterValueProperty* CreateNativeParameterValueProperty(ParameterType pt)
	{
		return RTFxV2.ParameterValueProperty.Create((int)pt);
	}

	unsafe static void ParameterValueProperty_Release(RTFxV2.ParameterValueProperty* vp)
	{
		RTFxV2.ParameterValueProperty.Release(vp);
	}

	/// <summary>
	/// The engine keeps values as text; this gives the typed value of this parameter's type.
	/// </summary>
	ParameterValue ToParameterValue(string text)
	{
		CultureInfo c = CultureInfo.InvariantCulture;
		switch (_ValueType)
		{
			// Only "1", "true" and "True" give true; anything else is false.
			case ParameterType.Boolean: return new TypedParameterValue<bool>(_ValueType, text == "1" || text == "true" || text == "True");
			// Empty text gives 0. Other text is parsed with the invariant culture, so bad text
			// throws, e.g. "300" overflows a byte.
			case ParameterType.Byte: return new TypedParameterValue<byte>(_ValueType, text.Length == 0 ? (byte)0 : byte.Parse(text, c));
			case ParameterType.Int32:
			case ParameterType.Enumeration: return new TypedParameterValue<int>(_ValueType, text.Length == 0 ? 0 : int.Parse(text, c));
			case ParameterType.Double: return new TypedParameterValue<double>(_ValueType, text.Length == 0 ? 0.0 : double.Parse(text, c));
			// Empty text gives an empty array.
			case ParameterType.Binary: return new TypedParameterValue<byte[]>(_ValueType, Convert.FromBase64String(text));
		}
		// Any other type keeps the raw text as a string value.
		return new TypedParameterValue<string>(_ValueType, text);
	}

	/// <summary>
	/// Inverse of ToParameterValue: bool becomes "1"/"0" and byte[] becomes Base64. Any other type
	/// is read through its Value property and formatted with the invariant culture.
	/// </summary>
	static string ToText(ParameterValue pv)
	{
		if (pv is TypedParameterValue<byte[]>)
			return Convert.ToBase64String(((TypedParameterValue<byte[]>)pv).Value);
		if (pv is TypedParameterValue<bool>)
			return ((TypedParameterValue<bool>)pv).Value ? "1" : "0";
		object value = pv.GetType().GetProperty("Value").GetValue(pv, null);
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Returns the cached list itself; the write paths below copy it before changing anything.
	/// </summary>
	public virtual IList<Keyframe> Keyframes
	{
		get
		{
			if (_needRefreshKeyframe || _keyframe == null)
				ReadKeyframes();
			return _keyframe;
		}
	}

	unsafe void ReadKeyframes()
	{
		_keyframe = new List<Keyframe>();
		if (_iP != null)
		{
			// Each row is [time, value text, interpolation bits, time interpolation]. Empty bits
			// mean linear, and empty time interpolation means 0. Anchor points are always null.
			foreach (string[] k in RTFxV2.IParameter.GetKeyframes(_iP))
			{
				MTime time = (MTime)double.Parse(k[0], CultureInfo.InvariantCulture);
				uint rt = k[2].Length == 0 ? RT_LINEAR : uint.Parse(k[2], CultureInfo.InvariantCulture);
				uint ti = k[3].Length == 0 ? 0 : uint.Parse(k[3], CultureInfo.InvariantCulture);
				_keyframe.Add(new Keyframe(new ParameterPoint(ToParameterValue(k[1]), time), null, InterpolationTypeToInterpolationTypes(rt), (TimeInterpolation)ti));
			}
		}
		_needRefreshKeyframe = false;
	}

	unsafe void WriteKeyframes(List<Keyframe> keys)
	{
		// Sorts the caller's list in place. InterpolatedValue and GetNumericValuePositions read
		// the list in order.
		keys.Sort((a, b) => ((double)a.key.Time).CompareTo((double)b.key.Time));
		List<string[]> native = new List<string[]>();
		foreach (Keyframe k in keys)
		{
			// "R" formatting lets the time read back as the same double.
			native.Add(new string[] { ((double)k.key.Time).ToString("R", CultureInfo.InvariantCulture), ToText(k.key.Value),
				ConvertManagedInterpolation(k.Interpolation).ToString(CultureInfo.InvariantCulture), TimeInterpolationToTimeTranslationType(k.TimeInterpolation).ToString(CultureInfo.InvariantCulture) });
		}
		RTFxV2.IParameter.SetKeyframes(_iP, native);
		// The engine's copy is the reference, so the next read fetches it again instead of
		// trusting the list written.
		_needRefreshKeyframe = true;
		_needRefresh = true;
	}

	public virtual bool KeyframesEnabled
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { unsafe { return _iP != null && RTFxV2.IParameter.Get(_iP, "Keyframes", "0") == "1"; } }
	}

	public virtual bool EaseInOutEnabled
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { unsafe { return _iP != null && RTFxV2.IParameter.Get(_iP, "EaseInOut", "0") == "1"; } }
	}

	public virtual bool IsActivated
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { unsafe { return _iP == null || RTFxV2.IParameter.Get(_iP, "Active", "1") != "0"; } }
	}

	/// <summary>
	/// Without keyframes the constant value; with them a double is interpolated linearly between the
	/// two keyframes around position, and other types take the last keyframe at or before it.
	/// </summary>
	public virtual ParameterValue InterpolatedValue(MTime position)
	{
		IList<Keyframe> keys = Keyframes;
		if (!KeyframesEnabled || keys.Count == 0)
		{
			unsafe
			{
				string text = _iP == null ? null : RTFxV2.IParameter.Get(_iP, "Value", null);
				// Without keyframes the engine's "Value" text is used, and the default value when
				// the engine has none.
				return text == null ? _defaultValue : ToParameterValue(text);
			}
		}
		double t = (double)position;
		// Positions at or before the first keyframe take its value; positions at or after the last
		// keyframe take the last value, below.
		if (t <= (double)keys[0].key.Time)
			return keys[0].key.Value;
		for (int i = 1; i < keys.Count; i++)
		{
			double t1 = (double)keys[i].key.Time;
			if (t < t1)
			{
				double t0 = (double)keys[i - 1].key.Time;
				TypedParameterValue<double> v0 = keys[i - 1].key.Value as TypedParameterValue<double>;
				TypedParameterValue<double> v1 = keys[i].key.Value as TypedParameterValue<double>;
				// Holds the earlier value when either side is not a double or the earlier keyframe
				// lacks kLinear, e.g. easeIn alone.
				if (v0 == null || v1 == null || (keys[i - 1].Interpolation & InterpolationTypes.kLinear) == 0)
					return keys[i - 1].key.Value;
				// Example: keys (0, 10) and (4, 20), position 1 gives 10 + 10·1/4 = 12.5. At a
				// keyframe's exact time the next segment starts with fraction 0.
				return new TypedParameterValue<double>(_ValueType, v0.Value + (v1.Value - v0.Value) * (t - t0) / (t1 - t0));
			}
		}
		return keys[keys.Count - 1].key.Value;
	}

	/// <summary>
	/// Samples at start + i·step. Example: start 0, step 0.5, samples 3 gives times 0, 0.5 and 1.0.
	/// Non-double values give 0.
	/// </summary>
	public virtual double[] InterpolatedValues(MTime start, MTime step, int samples)
	{
		double[] values = new double[samples];
		for (int i = 0; i < samples; i++)
		{
			TypedParameterValue<double> v = InterpolatedValue((MTime)((double)start + i * (double)step)) as TypedParameterValue<double>;
			values[i] = v == null ? 0.0 : v.Value;
		}
		return values;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool SetConstantValue(ParameterValue pv)
	{
		if (!_bWritable || pv == null)
			return false;
		SetConstantText(ToText(pv));
		return true;
	}

	/// <summary>
	/// Has no writable check; SetConstantValue checks first, ApplyPreset does not.
	/// </summary>
	unsafe internal void SetConstantText(string text)
	{
		if (_iP == null)
			return;
		RTFxV2.IParameter.Set(_iP, "Value", text);
		_needRefresh = true;
	}

	/// <summary>
	/// With keyframes (or when asked to add one) the key replaces any keyframe at its time; without
	/// keyframes it sets the constant value, also when the key is added.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool SetValue(Keyframe key, [MarshalAs(UnmanagedType.U1)] bool bAddKeyframe)
	{
		unsafe
		{
			if (!_bWritable || _iP == null)
				return false;
		}
		// Without keyframes and with bAddKeyframe true, the constant is set and a keyframe is also
		// written.
		if (!KeyframesEnabled)
		{
			SetConstantText(ToText(key.key.Value));
			if (!bAddKeyframe)
				return true;
		}
		List<Keyframe> keys = new List<Keyframe>(Keyframes);
		// Times within 1E-08 count as the same, so a keyframe at 1.000000001 is replaced by one at
		// 1.0.
		keys.RemoveAll(k => Math.Abs((double)k.key.Time - (double)key.key.Time) < 1E-08);
		keys.Add(key);
		WriteKeyframes(keys);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal bool ModifyKeyframe(Keyframe oldKey, Keyframe newKey)
	{
		List<Keyframe> keys = new List<Keyframe>(Keyframes);
		// Only the first keyframe near the old time is replaced; newKey may carry a new time, and
		// WriteKeyframes re-sorts.
		int index = keys.FindIndex(k => Math.Abs((double)k.key.Time - (double)oldKey.key.Time) < 1E-08);
		if (!_bWritable || index < 0)
			return false;
		keys[index] = newKey;
		WriteKeyframes(keys);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal bool RemoveKeyframe(MTime position)
	{
		List<Keyframe> keys = new List<Keyframe>(Keyframes);
		// Nothing is written when not writable or when no keyframe lies within 1E-08 of position.
		if (!_bWritable || keys.RemoveAll(k => Math.Abs((double)k.key.Time - (double)position) < 1E-08) == 0)
			return false;
		WriteKeyframes(keys);
		return true;
	}

	/// <summary>
	/// No writable check and no cache change; KeyframesEnabled reads the engine live, so it sees
	/// the new state at once.
	/// </summary>
	unsafe internal void EnableKeyframes(bool bEnable)
	{
		if (_iP != null)
			RTFxV2.IParameter.Set(_iP, "Keyframes", bEnable ? "1" : "0");
	}

	/// <summary>
	/// Range of a numeric parameter; false, with the zeros already set, for other types.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool GetNumericParameterInfo(ref double dmin, ref double dmax, ref double ddefault, ref double dgranularity)
	{
		// Only Double, Int32 and Byte count as numeric.
		if (_ValueType != ParameterType.Double && _ValueType != ParameterType.Int32 && _ValueType != ParameterType.Byte)
			return false;
		dmin = _dmin;
		dmax = _dmax;
		ddefault = _ddefault;
		dgranularity = _dgranularity;
		return true;
	}

	/// <summary>
	/// The times, from the keyframe Start on, at which the interpolated value reaches value.
	/// </summary>
	public double[] GetNumericValuePositions(Keyframe Start, double value)
	{
		List<double> positions = new List<double>();
		IList<Keyframe> keys = Keyframes;
		for (int i = 1; i < keys.Count; i++)
		{
			// Segments whose start time lies before Start's time are skipped.
			if ((double)keys[i - 1].key.Time < (double)Start.key.Time)
				continue;
			TypedParameterValue<double> v0 = keys[i - 1].key.Value as TypedParameterValue<double>;
			TypedParameterValue<double> v1 = keys[i].key.Value as TypedParameterValue<double>;
			// Flat segments have no single crossing and are skipped.
			if (v0 == null || v1 == null || v0.Value == v1.Value)
				continue;
			double f = (value - v0.Value) / (v1.Value - v0.Value);
			// Each segment is treated as linear whatever its interpolation. Example: 0→10 over t
			// 2→4, value 5 gives f = 0.5, t = 3. Both ends are inclusive, so a value met exactly
			// at a shared keyframe is listed twice.
			if (f >= 0.0 && f <= 1.0)
				positions.Add((double)keys[i - 1].key.Time + f * ((double)keys[i].key.Time - (double)keys[i - 1].key.Time));
		}
		return positions.ToArray();
	}
}


[Serializable]
partial class CXMLEffectProperty : IOperatorProperty, ISerializable, IDisposable
{
	/// <summary>
	/// Native collection owned by this property, released in ReleaseRT.
	/// </summary>
	unsafe RTFxV2.IParameterCollection* _iPCW = null;
	OperatorId _ID;

	/// <summary>
	/// Maps parameter ID to index in _params; with duplicate IDs the later parameter wins and the
	/// earlier one is reachable only through Parameters.
	/// </summary>
	System.Collections.Generic.Dictionary<int, int> _parammapper = null;
	List<IParameter> _params = null;

	bool _bWritable;
	System.WeakReference _MyWeakReference;

	private Braveren.TaltaNia.MTime _lockTime;
	private Braveren.TaltaNia.MTime _curTime;

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		ReleaseRT();
	}

	public virtual OperatorId ID
	{
		get
		{
			return _ID;
		}
		set
		{
			_ID = value;
		}
	}

	unsafe public virtual XmlDocument XML
	{
		get
		{
			ResDebug.wPrintfEx(0xC9, 10, "CXMLEffectProperty::XML::get" + "\n");
			XmlDocument lEffects = new XmlDocument();

			// A released collection gives an empty document without a native string to destroy.
			ushort* pStr = GetString();
			if (pStr == null) return lEffects;
			try
			{
				string outputString = new string((char*)pStr);
				lEffects.LoadXml(outputString);
			}
			catch (Exception e)
			{
				ResDebug.wPrintfEx(0xC9, 0, "***" + "CXMLEffectProperty::XML::get Exception  " + e.Message + "\n");
			}
			// Reached after both success and a caught parse error, which leaves the document
			// empty, so the native string is always destroyed.
			OperatorDestroyString((void*)pStr);

			ResDebug.wPrintfEx(0xC9, 10, "CXMLEffectProperty::XML::get performed successfully." + "\n");
			GC.KeepAlive(this);
			return lEffects;
		}
	}

	public virtual IList<IParameter> Parameters
	{
		get
		{
			List<IParameter> ip = _params;
			if (ip == null)
			{
				return null;
			}
			// A read-only view over the live list, not a copy.
			return ip.AsReadOnly();

		}
	}

	public virtual MTime LockTime
	{
		get { return _lockTime; }
	}
	public virtual MTime CurTime
	{
		get { return _curTime; }
	}

	/// <summary>
	/// Unknown IDs are logged and give null.
	/// </summary>
	public virtual IParameter GetParameter(int ParamID)
	{
		if (_parammapper.ContainsKey(ParamID))
			return _params[_parammapper[ParamID]];
		
		ResDebug.wPrintfEx(0xC9, 0, "***" + "CXMLEffectProperty::GetParameter " + ParamID + " not found!" + "\n");
		return null;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool GetNumericParameterInfo(int ParamID, out double dmin, out double dmax, out double ddefault, out double dgranularity)
	{
		// Zeroed first so the false paths leave zeros behind.
		dmin = 0;
		dmax = 0;
		ddefault = 0;
		dgranularity = 0;
		if (_parammapper != null && _parammapper.ContainsKey(ParamID))
		{
			return ((CXMLEffectParameter)_params[_parammapper[ParamID]]).GetNumericParameterInfo(ref dmin, ref dmax, ref  ddefault, ref dgranularity);
		}

		ResDebug.wPrintfEx(0xC9, 0, "***" + "CXMLEffectProperty::GetNumericParameterInfo " + ParamID + " not found!" + "\n");
		return false;
	}

	/// <summary>
	/// An unknown ID gives null, not an empty array.
	/// </summary>
	public virtual double[] GetNumericValuePositions(int ParamID, Keyframe Start, double value)
	{
		if (_parammapper != null && _parammapper.ContainsKey(ParamID))
		{
			return ((CXMLEffectParameter)_params[_parammapper[ParamID]]).GetNumericValuePositions(Start, value);
		}

		ResDebug.wPrintfEx(0xC9, 0, "***" + "CXMLEffectProperty::GetNumericParameterInfo " + ParamID + " not found!" + "\n");
		return null;
	}

	/// <summary>
	/// defaultV also serves as the value when the parameter is missing.
	/// </summary>
	public virtual T InterpolatePositions<T>(int pID, MTime pos, T defaultV)
	{
		return InterpolatePositions<T>(pID, pos, defaultV, defaultV);
	}

	public virtual bool Writable
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return _bWritable;
		}
	}

	public virtual bool IsActive
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return true;
		}
	}

	public virtual bool GeneratesAlpha
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Static means no parameter can change over time: none has custom interpolation or enabled,
	/// non-empty keyframes. Parameters with none are skipped even if they have keyframes.
	/// </summary>
	public virtual bool IsStatic
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// go true if there are no parameters at all
			if (_params.Count == 0) return true;
			foreach (CXMLEffectParameter t in _params)
			{
				if (t != null)
				{
					// Checked before the none test below, because custom interpolation maps to
					// none and would otherwise be skipped.
					if (t.HasCustomInterpolation == true) return false;
					if (t.SupportedInterpolationTypes == InterpolationTypes.none) continue;
					if (t.KeyframesEnabled == true && t.Keyframes.Count != 0)
					{
						return false;
					}
				}
			}
			return true;

		}
	}

	/// <summary>
	/// Only this property's parameters drive the loop, so extra parameters in other are not
	/// compared. IDs in Ignore are skipped. Each remaining parameter must match in type,
	/// interpolation, flags and either constant value or keyframes in order, anchor points
	/// included.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe public virtual bool Equals(IOperatorProperty other, int[] Ignore)
	{
		if (other == this) return true;

		if (other == null) return false;
		if (other.ID != ID) return false;
		MTime otherlen = other.Duration;
		if (Duration != otherlen) return false;

		// A released property never equals another one, except itself.
		if (_iPCW == null) return false;

		for (int i = 0; i < _params.Count; ++i)
		{
			IParameter p1 = (IParameter)_params[i];
			bool ignored = false;
			if (Ignore != null)
			{
				for (int j = 0; j < Ignore.Length; ++j)
				{
					if (ignored) break;
					ignored = p1.ID == Ignore[j] ? true : false;
				}
				if (ignored) continue;
			}
			IParameter p2 = other.GetParameter(p1.ID);
			if (p2 == null) return false;
			if (p2.ValueType != p1.ValueType) return false;
			if (p2.SupportedInterpolationTypes != p1.SupportedInterpolationTypes) return false;
			if (p2.KeyframesEnabled != p1.KeyframesEnabled) return false;
			if (p2.EaseInOutEnabled != p1.EaseInOutEnabled) return false;
			if (p2.CanDeactivate != p1.CanDeactivate) return false;
			if (p2.IsActivated != p1.IsActivated) return false;
			if (p1.KeyframesEnabled == false)
			{
				// For this class a value without keyframes does not depend on position, so time 0
				// is used.
				MTime otherTime = (MTime)0d;

				if (!p1.InterpolatedValue(otherTime).EqualValues(p2.InterpolatedValue(otherTime)))
					return false;
				continue;
			}
			IList<Keyframe> kf1 = p1.Keyframes;
			IList<Keyframe> kf2 = p2.Keyframes;
			if (kf1 == null)
			{
				if (kf2 != null) { return false; }
			}
			else
			{
				if (kf2 == null)
				{
					return false;
				}
				if (kf1.Count != kf2.Count)
				{
					return false;
				}
				for (int k = 0; k < kf1.Count; ++k)
				{
					if (kf1[k].Interpolation != kf2[k].Interpolation || kf1[k].TimeInterpolation != kf2[k].TimeInterpolation)
					{
						return false;
					}
					if (kf2[k].key.Time != kf1[k].key.Time)
					{
						return false;
					}
					if (!kf1[k].key.Value.EqualValues(kf2[k].key.Value))
					{
						return false;
					}
					ParameterPoint[] ap1 = kf1[k].AnchorPoints;
					ParameterPoint[] ap2 = kf2[k].AnchorPoints;
					if (ap1 == null)
					{
						if (ap2 != null) { return false; }
					}
					else
					{
						if (ap2 == null) { return false; }
						int apc = ap1.Length;
						if (apc != ap2.Length) { return false; }
						for (int f = 0; f < apc; ++f)
						{
							if (ap1[f].Time != ap2[f].Time || !ap1[f].Value.EqualValues(ap2[f].Value))
							{
								return false;
							}
						}
					}
				} // for all kf
			}
		}
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool Equals(IOperatorProperty other)
	{
		return Equals(other, null);
	}

	public void SetWritable([MarshalAs(UnmanagedType.U1)] bool bWritable)
	{
		_bWritable = bWritable;
		// Passes the flag down, because each parameter checks its own copy when writing.
		foreach (CXMLEffectParameter f in _params)
		{
			if (f != null)
			{
				f.SetWritable(bWritable);
			}
		}
	}


	/// <summary>
	/// Only the ID and collection XML are stored. Writable state and duration are not, so a
	/// deserialized property starts read-only with the default duration.
	/// </summary>
	[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
	public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		OperatorId oid = ID;
		info.AddValue("ID", oid.XML.OuterXml);
		info.AddValue("XML", XML.OuterXml);
	}

	/// <summary>
	/// Still default while the constructor wraps parameters, so each starts with the default
	/// duration until the Duration setter runs.
	/// </summary>
	private MTime _duration;

	/// <summary>
	/// Builds the property from its XML through the engine's parameter collection.
	/// </summary>
	unsafe internal CXMLEffectProperty(XmlElement xml, OperatorId id)
	{
		_ID = id;
		_MyWeakReference = new System.WeakReference(this);
		_iPCW = RTFxV2.IParameterCollection.Create(xml);
		_params = new List<IParameter>();
		_parammapper = new System.Collections.Generic.Dictionary<int, int>();
		int count = RTFxV2.IParameterCollection.Count(_iPCW);
		for (int i = 0; i < count; i++)
		{
			// Each wrapper takes ownership of the native parameter it is given.
			CXMLEffectParameter p = new CXMLEffectParameter(RTFxV2.IParameterCollection.GetParameter(_iPCW, i), _duration);
			// The index is taken before Add, so it is the new element's position.
			_parammapper[p.ID] = _params.Count;
			_params.Add(p);
		}
	}

	protected CXMLEffectProperty(SerializationInfo info, StreamingContext context)
		: this(Load(info.GetString("XML")), new OperatorId(Load(info.GetString("ID"))))
	{
	}

	/// <summary>
	/// Malformed XML throws from LoadXml.
	/// </summary>
	static XmlElement Load(string xml)
	{
		XmlDocument document = new XmlDocument();
		document.LoadXml(xml);
		return document.DocumentElement;
	}

	/// <summary>
	/// Parameters from the collection are released before the collection itself. The null pointer
	/// then makes GetString return null and XML return an empty document.
	/// </summary>
	unsafe void ReleaseRT()
	{
		if (_params != null)
		{
			foreach (CXMLEffectParameter p in _params)
				p.Dispose();
		}
		RTFxV2.IParameterCollection.Release(_iPCW);
		_iPCW = null;
	}

	unsafe ushort* GetString()
	{
		return _iPCW == null ? null : RTFxV2.IParameterCollection.GetString(_iPCW);
	}

	unsafe static void OperatorDestroyString(void* pStr)
	{
		RTFxV2.IParameterCollection.DestroyString(pStr);
	}

	/// <summary>
	/// Each parameter marks its caches stale only if the value changed.
	/// </summary>
	public virtual MTime Duration
	{
		get { return _duration; }
		set
		{
			_duration = value;
			foreach (CXMLEffectParameter p in _params)
				p.Duration = value;
		}
	}

	/// <summary>
	/// Sets each parameter the preset gives a value for.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool ApplyPreset(IOperatorPreset iEP)
	{
		// Preset values are raw engine text, written without parsing or a writable check. A null
		// value means the preset has none for that ID. The result is true even when nothing was
		// set.
		if (iEP == null)
			return false;
		foreach (CXMLEffectParameter p in _params)
		{
			string value = iEP.GetParameterValue(p.ID);
			if (value != null)
				p.SetConstantText(value);
		}
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool InterpolatePositions(int ParamIDX, int ParamIDY, MTime start, MTime step, int samples, double[] PosX, double[] PosY)
	{
		IParameter x = GetParameter(ParamIDX);
		IParameter y = GetParameter(ParamIDY);
		// On false the caller's arrays are untouched; on true only the first samples entries are
		// overwritten.
		if (x == null || y == null || PosX == null || PosY == null || PosX.Length < samples || PosY.Length < samples)
			return false;
		Array.Copy(x.InterpolatedValues(start, step, samples), PosX, samples);
		Array.Copy(y.InterpolatedValues(start, step, samples), PosY, samples);
		return true;
	}

	/// <summary>
	/// noparameterV when there is no such parameter, defaultV when its value is of another type.
	/// </summary>
	public virtual T InterpolatePositions<T>(int pID, MTime pos, T defaultV, T noparameterV)
	{
		IParameter p = (_parammapper != null && _parammapper.ContainsKey(pID)) ? _params[_parammapper[pID]] : null;
		if (p == null)
			return noparameterV;
		// A type mismatch gives null here; e.g. a double parameter read as int returns defaultV.
		TypedParameterValue<T> value = p.InterpolatedValue(pos) as TypedParameterValue<T>;
		return value == null ? defaultV : value.Value;
	}

	/// <summary>
	/// Exposes the native pointer without handing over ownership; it is null after Dispose.
	/// </summary>
	unsafe public static RTFxV2.IParameterCollection* GetIPC(CXMLEffectProperty cep)
	{
		if (cep == null) return null;
		return cep._iPCW;
	}
}
