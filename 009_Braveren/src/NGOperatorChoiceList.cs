/*
 * Converts a native speed object's speed type and option bits into the managed enums, and hands
 * back its keyframes and time conversions. CISpeedKeyframe is a plain serializable keyframe with
 * settable timeline position, source position and speed. CIColors resolves the color filter list
 * ID through the document into an effect collection. Both proxies follow the same lifecycle as the
 * other proxies, dropping the native reference on invalidation or deletion, but they write no
 * trace lines.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Braveren.AppFramework;
using Braveren.TaltaNia;

class CISpeed : CProxyObjectSnapshot, ISpeed
{
	private rtiSpeed _rtiSpeed;

	public CISpeed(CObjectSnapshot master)
		: base(master)
	{
		bool success = false;
		try
		{
			_rtiSpeed = MasterObject().As<rtiSpeed>();
			success = true;
		}
		finally
		{
			if (!success)
				this.Dispose(true);
		}
	}

	// This method is where this object must react to notifications about the
	// object it represents.
	protected override void OnNGObjectChanged()
	{
		if (_rtiSpeed.IsValid() == false)
		{
			_rtiSpeed = null;
			Invalidate();
		}

		base.OnNGObjectChanged();
	}

	protected override void OnNGObjectDeleted()
	{
		_rtiSpeed = null;
	}

	#region ISpeed

	public virtual bool Reverse
	{
		get
		{
			CheckState();

			return _rtiSpeed.GetReverse();
		}
	}

	public virtual bool Stretch
	{
		get
		{
			CheckState();

			// True only when the native type is SpeedFit. Constant and SpeedDuration, and any
			// unlisted value, give false.
			return SpeedType == SpeedTypes.FitToFill;
		}
	}

	public virtual SpeedTypes SpeedType
	{
		get
		{
			CheckState();

			// Constant is the default, so any native value not listed in the switch maps to it.
			SpeedTypes speedType = SpeedTypes.Constant;

			// SpeedFit maps to FitToFill and SpeedDuration keeps its name. SpeedSpeed and every
			// other value end as Constant.
			eSpeedType eType = _rtiSpeed.GetSpeedType();
			switch (eType)
			{
				case eSpeedType.SpeedFit:
					speedType = SpeedTypes.FitToFill;
					break;

				case eSpeedType.SpeedSpeed:
					speedType = SpeedTypes.Constant;
					break;

				case eSpeedType.SpeedDuration:
					speedType = SpeedTypes.SpeedDuration;
					break;
			}

			return speedType;
		}
	}

	public virtual SpeedOptions SpeedOption
	{
		get
		{
			CheckState();

			// Bit 0 maps to Smooth and bit 1 to HoldPitch. Any higher bits are dropped. For
			// example, 3 gives Smooth and HoldPitch, and 2 gives HoldPitch alone.
			SpeedOptions result = SpeedOptions.None;
			uint option = _rtiSpeed.GetSpeedOption();
			result = ((option & 1) != 0) ? SpeedOptions.Smooth : SpeedOptions.None;
			result |= ((option & 2) != 0) ? SpeedOptions.HoldPitch : SpeedOptions.None;

			return result;
		}
	}

	public virtual IList<ISpeedKeyframe> Keyframes
	{
		get
		{
			CheckState();

			return _rtiSpeed.GetKeyframeList();
		}
	}

	[return: MarshalAs(UnmanagedType.Bool)]
	public virtual bool IsValidNearKeyPos(double frame)
	{
		CheckState();

		return _rtiSpeed.IsValidNearKeyPos(frame);
	}

	public virtual IList<double> GetNearKeyPosRange(double frame)
	{
		CheckState();

		double kfPos1 = 0, kfPos2 = 0;

		// When the native call succeeds, returns a two-item list with the first and then the
		// second keyframe position. Otherwise it returns null, not an empty list.
		if (_rtiSpeed.GetNearKeyPosRange(frame, ref kfPos1, ref kfPos2))
		{
			List<double> list = new List<double>(2);
			list.Add(kfPos1);
			list.Add(kfPos2);
			list.TrimExcess();

			return list;
		}

		return null;
	}

	public virtual double ConstSpeed
	{
		get
		{
			CheckState();
			return _rtiSpeed.GetConstSpeed();
		}
	}

	public virtual bool GetOffsetAndDuration(double tSourceStart, double tSourceEnd, ref double offset, ref double duration)
	{
		CheckState();
		return _rtiSpeed.GetOffsetAndDuration(tSourceStart, tSourceEnd, ref offset, ref duration);
	}

	public virtual double Anchor
	{
		get
		{
			CheckState();
			return _rtiSpeed.GetAnchor();
		}
	}

	public virtual double OMarkIn
	{
		get
		{
			CheckState();
			return _rtiSpeed.Getm_OMarkIn();
		}
	}

	public virtual double OMarkOut
	{
		get
		{
			CheckState();
			return _rtiSpeed.Getm_OMarkOut();
		}
	}

	/// <summary>
	/// Converts without calling CheckState first, unlike the other members of this region.
	/// </summary>
	public virtual double SourceTimeToTimelineTime(double sourceTime, double tSourceStart)
	{
		return _rtiSpeed.SourceTimeToTimelineTime(sourceTime, tSourceStart);
	}
	#endregion

	/// <summary>
	/// The factory registered for this proxy's interface: built when the object offers rtiSpeed.
	/// </summary>
	internal static void FactoryMethod(CFactoryArgs args)
	{
		CreateProxy<rtiSpeed>(args, master => new CISpeed(master));
	}
}

/// <summary>
/// All three fields are plain doubles, so the keyframe serializes as just these values.
/// </summary>
[SerializableAttribute]
class CISpeedKeyframe : ISpeedKeyframe
{
	private double _tlPos;
	private double _srcPos;
	private double _speed;

	/// <summary>
	/// A new keyframe starts with timeline position, source position and speed all at 0.
	/// </summary>
	public CISpeedKeyframe()
	{
		_tlPos = 0;
		_srcPos = 0;
		_speed = 0;
	}

	public virtual double TLPos
	{
		get { return _tlPos; }
		set { _tlPos = value; }
	}

	public virtual double SrcPos
	{
		get { return _srcPos; }
		set { _srcPos = value; }
	}

	public virtual double Speed
	{
		get { return _speed; }
		set { _speed = value; }
	}
}

class CIColors : CProxyObjectSnapshot, IColors
{
	private rtiColors _rtiColors;

	public CIColors(CObjectSnapshot master)
		: base(master)
	{
		bool success = false;
		try
		{
			_rtiColors = MasterObject().As<rtiColors>();
			success = true;
		}
		finally
		{
			if (!success)
				this.Dispose(true);
		}
	}

	public virtual IEffectCollection Colors
	{
		get
		{
			if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				Braveren.AppFramework.DebugLog.LogFunc(341, 4, "CIColors::Colors::get", new object[] { });
			else if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				Braveren.AppFramework.DebugLog.LogFunc(341, 3, "CIColors::Colors::get", new object[] { });
			CheckState();

			// An invalid filter list ID returns null before the document lookup. A valid ID is
			// resolved and cast with As, which can also yield null.
			NGID filterListId = _rtiColors.GetFilterListId(ObjectId);
			if (filterListId.IsInvalid())
				return null;

			return GetDocument().GetObject(filterListId).As<IEffectCollection>();
		}
	}

	/// <summary>
	/// This member and GetColorsClipboard go to the native object without CheckState.
	/// </summary>
	public virtual bool HasColor
	{
		get
		{
			return _rtiColors.HasColor();
		}
	}

	public virtual IClipboardObject GetColorsClipboard(double duration)
	{
		return _rtiColors.GetColorsClipboard(duration);
	}

	protected override void OnNGObjectChanged()
	{
		// No trace line here, unlike the proxies that log validity changes. The reference is still
		// cleared before Invalidate.
		if (_rtiColors.IsValid() == false)
		{
			_rtiColors = null;
			Invalidate();
		}

		base.OnNGObjectChanged();
	}

	protected override void OnNGObjectDeleted()
	{
		_rtiColors = null;
	}


	/// <summary>
	/// The factory registered for this proxy's interface: built when the object offers rtiColors.
	/// </summary>
	internal static void FactoryMethod(CFactoryArgs args)
	{
		CreateProxy<rtiColors>(args, master => new CIColors(master));
	}
}
