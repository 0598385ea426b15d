using System;
using System.Collections;
using System.Collections.Generic;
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
	/// Native interpolation bit flags; value 8 has no constant and is dropped by both conversions.
	/// </summary>
	const uint RT_LINEAR = 1;
	const uint RT_EASEIN = 2;
	const uint RT_EASEOUT = 4;
	const uint RT_BSPLINE = 16;
	const uint RT_CUSTOM = 32;

	unsafe RTFxV2.IParameter* _iP = null;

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
	bool _needRefreshKeyframe;
	List<Keyframe> _keyframe = null;


	unsafe RTFxV2.ParameterSubPropertyProperty* _subProp = null;
	ParameterValue _subValue = null;
	ParameterValue _defaultValue = null;

	GroupParameter[] _groupParameters = null;

	/// <summary>
	/// Frees the native parameter and sub-property, then keeps this alive so the finalizer cannot
	/// run while native calls are still in progress.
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
			}
		}
		_subValue = null;
		// Guards against early collection while the native release calls above are running.
		GC.KeepAlive(this);
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Lets a native access violation raised during release be caught instead of tearing down the
	/// process.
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
	/// Finds the first contiguous run of keyframes with pathId and returns its first and last
	/// times. Example: paths A(0) A(5) B(9) with pathId A give from=0, to=5. A run of one keyframe
	/// at the end returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool DeterminePathRange(int pathId, ref double from, ref double to)
	{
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
				// lastframe is the previous item here, i.e. the last keyframe of the run.
				from = (double)firstframe.Value.key.Time;
				to = (double)lastframe.Value.key.Time;
				return true;
			}
			lastframe = item;
		}

		// Reached only when the run goes to the end of the list; a single-keyframe run yields
		// first == last and fails.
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
			// Only a real change marks values and keyframes for refresh.
			if (_Duration != value)
			{
				_needRefresh = true;
				_needRefreshKeyframe = true;
				_Duration = value;
			}
		}
	}

	public void Refresh()
	{
		Init();
	}

	/// <summary>
	/// Custom interpolation maps to no managed types at all, regardless of other bits. Example: 1|2
	/// gives kLinear|kEaseIn; 32|1 gives 0.
	/// </summary>
	public static InterpolationTypes InterpolationTypeToInterpolationTypes(uint RT)
	{
		InterpolationTypes man = (InterpolationTypes)0;
		if ((RT & RT_CUSTOM) != 0)
		{
			return 0;
		}
		man = ((RT & RT_LINEAR) != 0) ? (InterpolationTypes.kLinear) : ((InterpolationTypes)man);
		if ((RT & RT_EASEIN) != 0)
		{
			man |= InterpolationTypes.kEaseIn;
		}
		if ((RT & RT_EASEOUT) != 0)
		{
			man |= InterpolationTypes.kEaseOut;
		}
		if ((RT & RT_BSPLINE) != 0)
		{
			man |= InterpolationTypes.kBSpline;
		}
		return man;
	}

	public static uint InterpolationTypesToInterpolationType(InterpolationTypes man)
	{
		uint RT = 0;
		RT = (man & InterpolationTypes.kLinear) != 0 ? RT_LINEAR : RT;
		if ((man & InterpolationTypes.kEaseIn) != 0)
		{
			RT |= RT_EASEIN;
		}
		if ((man & InterpolationTypes.kEaseOut) != 0)
		{
			RT |= RT_EASEOUT;
		}
		if ((man & InterpolationTypes.kBSpline) != 0)
		{
			RT |= RT_BSPLINE;
		}
		return RT;
	}

	/// <summary>
	/// Passes only zero or a single bit up to 64; combined bits or higher values become 0.
	/// </summary>
	public static uint TimeInterpolationToTimeTranslationType(TimeInterpolation man)
	{
		uint RT = 0;
		uint value = (uint)man;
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
	/// Masks out modes this parameter does not support before converting.
	/// </summary>
	uint ConvertManagedInterpolation(InterpolationTypes man)
	{
		man &= _Interpolationtypes;
		return InterpolationTypesToInterpolationType(man);
	}


}


[Serializable]
partial class CXMLEffectProperty : IOperatorProperty, ISerializable, IDisposable
{
	unsafe RTFxV2.IParameterCollection* _iPCW = null;
	OperatorId _ID;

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

	/// <summary>
	/// Returns an empty document when there is no native string; a parse error is logged and also
	/// yields the empty (or partial) document.
	/// </summary>
	unsafe public virtual XmlDocument XML
	{
		get
		{
			ResDebug.wPrintfEx(0xC9, 10, "CXMLEffectProperty::XML::get" + "\n");
			XmlDocument lEffects = new XmlDocument();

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
			// The native string is freed in both the success and error paths.
			OperatorDestroyString((void*)pStr);

			ResDebug.wPrintfEx(0xC9, 10, "CXMLEffectProperty::XML::get performed successfully." + "\n");
			GC.KeepAlive(this);
			return lEffects;
		}
	}

	/// <summary>
	/// Read-only view so callers cannot change the list the ID map indexes into.
	/// </summary>
	public virtual IList<IParameter> Parameters
	{
		get
		{
			List<IParameter> ip = _params;
			if (ip == null)
			{
				return null;
			}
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
	/// Throws if _parammapper is null, unlike the two lookups below.
	/// </summary>
	public virtual IParameter GetParameter(int ParamID)
	{
		if (_parammapper.ContainsKey(ParamID))
			return _params[_parammapper[ParamID]];
		
		ResDebug.wPrintfEx(0xC9, 0, "***" + "CXMLEffectProperty::GetParameter " + ParamID + " not found!" + "\n");
		return null;
	}

	/// <summary>
	/// Outputs are zeroed first so a missing ID still returns defined values.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool GetNumericParameterInfo(int ParamID, ref double dmin, ref double dmax, ref double ddefault, ref double dgranularity)
	{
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

	public virtual double[] GetNumericValuePositions(int ParamID, Keyframe Start, double value)
	{
		if (_parammapper != null && _parammapper.ContainsKey(ParamID))
		{
			return ((CXMLEffectParameter)_params[_parammapper[ParamID]]).GetNumericValuePositions(Start, value);
		}

		ResDebug.wPrintfEx(0xC9, 0, "***" + "CXMLEffectProperty::GetNumericParameterInfo " + ParamID + " not found!" + "\n");
		return null;
	}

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
	/// non-empty keyframes. Parameters with kLinearNone are skipped even if they have keyframes.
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
					if (t.HasCustomInterpolation == true) return false;
					if (t.SupportedInterpolationTypes == InterpolationTypes.kLinearNone) continue;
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
	/// Compares ID, duration and every non-ignored parameter of this object; parameters that exist
	/// only in other are not checked.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe public virtual bool Equals(IOperatorProperty other, int[] Ignore)
	{
		if (other == this) return true;

		if (other == null) return false;
		if (other.ID != ID) return false;
		MTime otherlen = other.Duration;
		if (Duration != otherlen) return false;

		// A property without a native collection never equals another object, even one with the
		// same content.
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
			// Without keyframes only the value at time zero is compared.
			if (p1.KeyframesEnabled == false)
			{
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
				// Keyframes are compared by index, so the same keys in a different order count as
				// unequal.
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

	/// <summary>
	/// Propagates the flag to every parameter so the property and its parameters stay in step.
	/// </summary>
	public void SetWritable([MarshalAs(UnmanagedType.U1)] bool bWritable)
	{
		_bWritable = bWritable;
		foreach (CXMLEffectParameter f in _params)
		{
			if (f != null)
			{
				f.SetWritable(bWritable);
			}
		}
	}


	/// <summary>
	/// Stores only the ID and XML strings; the native collection is not serialized.
	/// </summary>
	[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
	public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		OperatorId oid = ID;
		info.AddValue("ID", oid.XML.OuterXml);
		info.AddValue("XML", XML.OuterXml);
	}

	unsafe public static RTFxV2.IParameterCollection* GetIPC(CXMLEffectProperty cep)
	{
		if (cep == null) return null;
		return cep._iPCW;
	}
}
