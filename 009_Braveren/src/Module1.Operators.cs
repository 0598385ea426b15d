/*
 * Static helpers that connect managed operator and parameter objects to native objects. Native
 * construct and destroy entry points sit behind thin wrappers that cast typed handles to a common
 * base pointer. Raw array allocators guard the byte size against overflow and choose an allocation
 * routine by size. Builders produce interpolation actions, and keyframe routines align or delete
 * keys through RTFx2Wrapper. A video-format picker relaxes its match criteria step by step. The
 * class holds no state; methods meet only through forwarding overloads, recursion and the native
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using vfcore;

internal static partial class Module1
{
	/// <summary>
	/// SetLastError lets callers read the native error through Marshal.GetLastWin32Error right
	/// after the call, and SuppressUnmanagedCodeSecurity skips the unmanaged-code permission stack
	/// walk on each call.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CPNGObject* ConstructNGObject(CPNGObject* target, CPNGObject* source);

	/// <summary>
	/// Same name as the overloads above and below; the only difference is the source pointer type,
	/// so the caller's pointer type picks the entry point.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CPNGObject* ConstructNGObject(CPNGObject* target, CPRTObject* source);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyRTObject(CPRTObject* obj);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyNGObject(CPNGObject* obj);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyObjectMemory(CPObjectMemory* obj);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CPNGObject* ConstructNGObject(CPNGObject* obj);

	/// <summary>
	/// The two delete overloads differ only in the second argument: a byte size here, an allocator
	/// pointer in the next one.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* obj, ulong size);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* obj, Inewdelete* allocator);

	/// <summary>
	/// Builds a single keyframe at the given time in global time, with no interpolation and a null
	/// second keyframe argument. The ID and action type are stored beside the key; the int, double
	/// and byte[] builders differ only in the value type.
	/// </summary>
	internal static OperatorInterpolationAction CreateIntInterpolationAction(int value, int parameterID, ParameterType parameterType, OperatorInterpolationActionType actionType, MTime time)
	{
		OperatorInterpolationAction result = default(OperatorInterpolationAction);
		TypedParameterValue<int> typedParameterValue = new TypedParameterValue<int>(parameterType, value);
		ParameterPoint parameterPoint = new ParameterPoint(typedParameterValue, time);
		parameterPoint.ParameterPointTimeType = ParameterPointTimeTypes.PINParameterPointTimeTypeGlobalTime;
		Keyframe keyframe = new Keyframe(parameterPoint, null, InterpolationTypes.PINInterpolationNone, default(TimeInterpolation));
		result.key = keyframe;
		result.ParameterID = parameterID;
		result.type = actionType;
		return result;
	}

	internal static OperatorInterpolationAction CreateDoubleInterpolationAction(double value, int parameterID, ParameterType parameterType, OperatorInterpolationActionType actionType, MTime time)
	{
		OperatorInterpolationAction result = default(OperatorInterpolationAction);
		TypedParameterValue<double> typedParameterValue = new TypedParameterValue<double>(parameterType, value);
		ParameterPoint parameterPoint = new ParameterPoint(typedParameterValue, time);
		parameterPoint.ParameterPointTimeType = ParameterPointTimeTypes.PINParameterPointTimeTypeGlobalTime;
		Keyframe keyframe = new Keyframe(parameterPoint, null, InterpolationTypes.PINInterpolationNone, default(TimeInterpolation));
		result.key = keyframe;
		result.ParameterID = parameterID;
		result.type = actionType;
		return result;
	}

	internal static OperatorInterpolationAction CreateBytesInterpolationAction(byte[] value, int parameterID, ParameterType parameterType, OperatorInterpolationActionType actionType, MTime time)
	{
		OperatorInterpolationAction result = default(OperatorInterpolationAction);
		TypedParameterValue<byte[]> typedParameterValue = new TypedParameterValue<byte[]>(parameterType, value);
		ParameterPoint parameterPoint = new ParameterPoint(typedParameterValue, time);
		parameterPoint.ParameterPointTimeType = ParameterPointTimeTypes.PINParameterPointTimeTypeGlobalTime;
		Keyframe keyframe = new Keyframe(parameterPoint, null, InterpolationTypes.PINInterpolationNone, default(TimeInterpolation));
		result.key = keyframe;
		result.ParameterID = parameterID;
		result.type = actionType;
		return result;
	}

	/// <summary>
	/// Each Destroy…Handle wrapper casts its handle to CPRTObject* and passes it to
	/// DestroyRTObject, so the handle types are all destroyed the same way.
	/// </summary>
	internal unsafe static void DestroyResolverHandle(ResolverHandle* handle)
	{
		DestroyRTObject((CPRTObject*)handle);
	}

	internal unsafe static void DestroyThemeHandle(ThemeHandle* handle)
	{
		DestroyRTObject((CPRTObject*)handle);
	}

	internal unsafe static void DestroyJobHandle(JobHandle* handle)
	{
		DestroyRTObject((CPRTObject*)handle);
	}

	internal unsafe static void DestroySelectionList(std.xi* list)
	{
		jgf(list);
	}

	internal unsafe static std.xj* GetSelectionAllocator(std.xi* list)
	{
		return (std.xj*)list;
	}

	internal unsafe static void DestroySelectionRange(std.xi* list, MotionKeyframeSelectionParameter* _First, MotionKeyframeSelectionParameter* _Last)
	{
	}

	internal unsafe static int* AllocateInts(std.xb* allocator, ulong _Count)
	{
		if (_Count > 4611686018427387903uL)
		{
			hyy();
		}
		ulong num = _Count * 4;
		void* result;
		if (num >= 4096)
		{
			result = hyz(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}
		return (int*)result;
	}

	internal unsafe static void DestroyStorage(std.xk* storage)
	{
	}

	internal unsafe static MotionKeyframeSelectionParameter* AllocateSelectionParameters(std.xj* allocator, ulong _Count)
	{
		// 768614336404564650 is ulong.MaxValue / 24 rounded down, the largest element count whose
		// 24-byte-per-element size still fits in ulong.
		if (_Count > 768614336404564650uL)
		{
			hyy();
		}
		ulong num = _Count * 24;
		void* result;
		if (num >= 4096)
		{
			result = hyz(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}
		return (MotionKeyframeSelectionParameter*)result;
	}

	/// <summary>
	/// Sorts in ascending order of combined. If either value is NaN, neither test holds, so the
	/// result is -1.
	/// </summary>
	internal static int CompareCoefficients(videoFormatMatchingCoeff x, videoFormatMatchingCoeff y)
	{
		double combined = x.combined;
		double combined2 = y.combined;
		if (combined == combined2)
		{
			return 0;
		}
		if (combined > combined2)
		{
			return 1;
		}
		return -1;
	}

	/// <summary>
	/// Returns the index of the first coefficient, in list order, whose first compParametersCount
	/// criteria all score exactly 1.0, or within 0.001 of 1.0 for frame length and aspect ratio. If
	/// none match, it relaxes the criteria as below.
	/// </summary>
	internal unsafe static uint FindBestVideoFormatIndex(VideoFormatMatcher* matcher, List<videoFormatMatchingCoeff> coeffs, uint compParametersCount)
	{
		for (int i = 0; i < coeffs.Count; i++)
		{
			videoFormatMatchingCoeff coeff = coeffs[i];
			if ((compParametersCount < 1u || coeff.stereoscopic == 1.0)
				&& (compParametersCount < 2u || Math.Abs(coeff.framelength - 1.0) < 0.001)
				&& (compParametersCount < 3u || Math.Abs(coeff.AspectRatio - 1.0) < 0.001)
				&& (compParametersCount < 4u || coeff.width == 1.0)
				&& (compParametersCount < 5u || coeff.height == 1.0)
				&& (compParametersCount < 6u || coeff.interlacedGroup == 1.0)
				&& (compParametersCount < 7u || coeff.interlaced == 1.0))
			{
				return coeff.index;
			}
		}
		// With only the stereoscopic criterion left and no match, it falls back to the first
		// entry. An empty list makes coeffs[0] throw.
		if (compParametersCount == 1)
		{
			return coeffs[0].index;
		}
		if (compParametersCount == 2)
		{
			// Widens only the frame-length tolerance, from 0.002 at step 1 to 0.010 at step 9,
			// before dropping to one criterion. Stereoscopic must still be exactly 1.0.
			for (int step = 1; step < 10; step++)
			{
				double tolerance = (double)step * 0.001 + 0.001;
				foreach (videoFormatMatchingCoeff coeff in coeffs)
				{
					if (coeff.stereoscopic == 1.0 && Math.Abs(coeff.framelength - 1.0) < tolerance)
					{
						return coeff.index;
					}
				}
			}
			return FindBestVideoFormatIndex(matcher, coeffs, 1u);
		}
		if (compParametersCount == 3)
		{
			// Frame length stays strict at 0.001 while the aspect tolerance widens. Example: an
			// aspect of 1.0045 fails at tolerances 0.002, 0.003 and 0.004 and passes at step 4
			// (0.005). If nothing passes, the search repeats with two criteria.
			for (int step = 1; step < 10; step++)
			{
				double tolerance = (double)step * 0.001 + 0.001;
				foreach (videoFormatMatchingCoeff coeff in coeffs)
				{
					if (coeff.stereoscopic == 1.0 && Math.Abs(coeff.framelength - 1.0) < 0.001 && Math.Abs(coeff.AspectRatio - 1.0) < tolerance)
					{
						return coeff.index;
					}
				}
			}
			return FindBestVideoFormatIndex(matcher, coeffs, 2u);
		}
		// Four or more criteria get no widened pass; the last criterion is simply dropped and the
		// search repeats, so seven criteria can step down through six, five and four to three.
		return FindBestVideoFormatIndex(matcher, coeffs, compParametersCount - 1);
	}

	internal unsafe static void DestroyClipHandle(ClipHandle* handle)
	{
		DestroyRTObject((CPRTObject*)handle);
	}

	internal unsafe static void DestroyMixerHandle(MixerHandle* handle)
	{
		DestroyRTObject((CPRTObject*)handle);
	}

	internal unsafe static void DestroyFontHandle(FontHandle* handle)
	{
		DestroyRTObject((CPRTObject*)handle);
	}

	/// <summary>
	/// The value comes from a translated resource string, so a deployment can set the height. If
	/// the string does not parse as a double in the current culture, the height is 28.0.
	/// </summary>
	internal unsafe static double GetClipMaskTrackDefaultHeight(am.__l2.xt* owner)
	{
		if (!double.TryParse(StringTranslator.GetString("Timeline.ClipMaskTrackDefaultHeight"), out double result))
		{
			result = 28.0;
		}
		return result;
	}

	/// <summary>
	/// Channel tokens and block links go through DestroyObjectMemory instead of DestroyRTObject.
	/// </summary>
	internal unsafe static void DestroyChannelToken(ChannelToken* token)
	{
		DestroyObjectMemory((CPObjectMemory*)token);
	}

	internal unsafe static void ReleaseObject(void* pObject, ulong sSizeObject)
	{
	}

	internal unsafe static void DestroyNotifierHandle(NotifierHandle* handle)
	{
		DestroyRTObject((CPRTObject*)handle);
	}

	internal unsafe static void DestroySessionKey(SessionKey* key)
	{
		DestroyRTObject((CPRTObject*)key);
	}

	internal unsafe static void DestroyEnvelopeHandle(EnvelopeHandle* handle)
	{
		DestroyRTObject((CPRTObject*)handle);
	}

	internal unsafe static void DestroyNativeObject(yj* obj)
	{
		DestroyNGObject((CPNGObject*)obj);
	}

	internal unsafe static void DestroyNativeObject(yk* obj)
	{
		DestroyNGObject((CPNGObject*)obj);
	}

	/// <summary>
	/// The pointer passed in is returned as is; the pointer that ConstructNGObject returns is
	/// discarded.
	/// </summary>
	internal unsafe static yk* ConstructNativeObject(yk* obj)
	{
		ConstructNGObject((CPNGObject*)obj);
		return obj;
	}

	internal unsafe static void DestroyEventBinding(EventBinding* binding)
	{
		DestroyRTObject((CPRTObject*)binding);
	}

	internal unsafe static void DestroyNativeObject(yl* obj)
	{
		DestroyNGObject((CPNGObject*)obj);
	}

	internal unsafe static yl* ConstructNativeObject(yl* obj)
	{
		ConstructNGObject((CPNGObject*)obj);
		return obj;
	}

	internal unsafe static void DestroyTransportHandle(TransportHandle* handle)
	{
		DestroyRTObject((CPRTObject*)handle);
	}

	internal unsafe static void DestroyScriptHandle(ScriptHandle* handle)
	{
		DestroyRTObject((CPRTObject*)handle);
	}

	internal unsafe static void AppendValue(std.yo* list, uint* _Val)
	{
		jiq(list, _Val);
	}

	internal unsafe static void DestroyValueList(std.yo* list)
	{
		jis(list);
	}

	internal unsafe static void DestroyValueRange(std.yo* list, uint* _First, uint* _Last)
	{
	}

	/// <summary>
	/// Same guard and size routing as AllocateInts; only the element type of the returned pointer
	/// differs.
	/// </summary>
	internal unsafe static uint* AllocateUInts(std.yp* allocator, ulong _Count)
	{
		if (_Count > 4611686018427387903uL)
		{
			hyy();
		}
		ulong num = _Count * 4;
		void* result;
		if (num >= 4096)
		{
			result = hyz(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}
		return (uint*)result;
	}

	internal unsafe static void DestroySignalSlot(SignalSlot* slot)
	{
		DestroyRTObject((CPRTObject*)slot);
	}

	internal unsafe static void DestroyBlockLink(BlockLink* link)
	{
		DestroyObjectMemory((CPObjectMemory*)link);
	}

	internal unsafe static void ReleaseBlock(void* pObject, ulong sSizeObject)
	{
	}

	/// <summary>
	/// A Usage of zero and GenerateMatte give the same pair of results. SplitMatte and OperatorMask
	/// each have their own pair, chosen by Graphic versus Vector. Any other usage or source
	/// category returns 0.
	/// </summary>
	internal static uint GetdwVFType(OperatorUsage Usage, Braveren.TaltaNia.SourceCategories SupportedSourceCategories)
	{
		uint num = 0u;
		if (Usage != 0)
		{
			if (Usage != OperatorUsage.GenerateMatte)
			{
				if (Usage == OperatorUsage.SplitMatte)
				{
					if (SupportedSourceCategories != SourceCategories.Graphic)
					{
						if (SupportedSourceCategories != SourceCategories.Vector)
						{
							return num;
						}
						return 131082u;
					}
					return 65546u;
				}
				if (Usage != OperatorUsage.OperatorMask)
				{
					return num;
				}
				if (SupportedSourceCategories != SourceCategories.Graphic)
				{
					if (SupportedSourceCategories != SourceCategories.Vector)
					{
						return num;
					}
					return 131106u;
				}
				return 65570u;
			}
			if (SupportedSourceCategories != SourceCategories.Graphic)
			{
				if (SupportedSourceCategories != SourceCategories.Vector)
				{
					return num;
				}
				return 131074u;
			}
			return 65538u;
		}
		if (SupportedSourceCategories != SourceCategories.Graphic)
		{
			if (SupportedSourceCategories != SourceCategories.Vector)
			{
				return num;
			}
			return 131074u;
		}
		return 65538u;
	}

	/// <summary>
	/// The two FillCPProperty overloads fill the same CPXMLProperty call. One passes the parameters
	/// and the other the inputs, with the unused slot and the last argument set to null.
	/// </summary>
	internal unsafe static bool FillCPProperty(CPProperty* cpProp, XMLPropData* propdata, IOperatorProperty newParameters)
	{
		return FillCPXMLProperty((CPXMLProperty*)cpProp, propdata, newParameters, null, null);
	}

	internal unsafe static bool FillCPProperty(CPProperty* cpProp, XMLPropData* propdata, IOperatorInputs newInputs)
	{
		return FillCPXMLProperty((CPXMLProperty*)cpProp, propdata, null, newInputs, null);
	}

	internal unsafe static bool CreateCPProperty(OperatorId EffectID, int PresetID, CPProperty* cpProp, bool forcetranslate)
	{
		return CreateCPXMLProperty(EffectID, PresetID, (CPXMLProperty*)cpProp, forcetranslate);
	}

	/// <summary>
	/// Makes every other eligible parameter have keyframes at exactly the master's times.
	/// Parameters that are ignored, have keyframes disabled, or support no interpolation type are
	/// skipped. If iEP is null or the master ID is not found, nothing happens.
	/// </summary>
	internal static void SyncOperatorKeyframes(IOperatorProperty iEP, int iMasterParamID, IList<int> ignoreList)
	{
		if (iEP != null)
		{
			IList<IParameter> parameters = iEP.Parameters;
			IParameter parameter = iEP.GetParameter(iMasterParamID);
			if (parameter != null)
			{
				IList<Keyframe> list = parameter.Keyframes;
				if (list == null)
				{
					list = new List<Keyframe>();
				}
				RTFx2Wrapper rTFx2Wrapper = new RTFx2Wrapper();
				for (int i = 0; i < parameters.Count; i++)
				{
					IParameter parameter2 = parameters[i];
					if (parameter2.ID != parameter.ID && (ignoreList == null || !ignoreList.Contains(parameter2.ID)) && parameter2.KeyframesEnabled && parameter2.SupportedInterpolationTypes != 0)
					{
						IList<Keyframe> list2 = parameter2.Keyframes;
						if (list2 == null)
						{
							list2 = new List<Keyframe>();
						}
						if (list.Count != 0 && list2.Count != 0)
						{
							List<MTime> list3 = new List<MTime>();
							List<MTime> list4 = new List<MTime>();
							if (list.Count > 0 && list2.Count == 0)
							{
								foreach (Keyframe current in list)
								{
									list3.Add(current.key.Time);
								}
								continue;
							}
							if (list.Count == 0 && list2.Count > 0)
							{
								foreach (Keyframe current2 in list2)
								{
									list4.Add(current2.key.Time);
								}
								continue;
							}
							// A merge walk over the two time lists, which needs both in ascending
							// time order. Times only in the master go to list3 to be added; times
							// only in the slave go to list4 to be removed; shared times stay.
							// Example: master 0,10,20 and slave 0,15 give list3 10,20 and list4
							// 15, so the slave ends at 0,10,20.
							int num = 0;
							int num2 = 0;
							if (0 < list.Count)
							{
								while (num2 < list2.Count)
								{
									MTime mTime = list[num].key.Time;
									MTime mTime2 = list2[num2].key.Time;
									if (mTime < mTime2)
									{
										list3.Add(mTime);
										num++;
									}
									else if (mTime == mTime2)
									{
										num++;
										num2++;
									}
									else if (mTime > mTime2)
									{
										list4.Add(mTime2);
										num2++;
									}
									if (num >= list.Count)
									{
										break;
									}
								}
							}
							// Drains whatever is left of either list after the walk ends; these
							// tails hold times the other list lacks.
							while (num < list.Count)
							{
								list3.Add(list[num].key.Time);
								num++;
							}
							while (num2 < list2.Count)
							{
								list4.Add(list2[num2].key.Time);
								num2++;
							}
							// Removals are made before additions.
							foreach (MTime time in list4)
							{
								rTFx2Wrapper.Parameter_RemoveKeyframe(parameter2, time);
							}
							foreach (MTime current3 in list3)
							{
								ParameterPoint point = new ParameterPoint(parameter2.InterpolatedValue(current3), current3);
								Keyframe value = new Keyframe(point, null, InterpolationTypes.PINInterpolationNone, default(TimeInterpolation));
								rTFx2Wrapper.Parameter_SetValue(parameter2, value);
							}
						}
					}
				}
			}
		}
	}

	internal static void SyncOperatorKeyframes(IOperatorProperty iEP, int iMasterParamID)
	{
		SyncOperatorKeyframes(iEP, iMasterParamID, null);
	}

	/// <summary>
	/// Removes keys strictly between the Trunc result and that result plus tol; keys exactly on
	/// either bound are kept. iP.Keyframes must not be null, because Count is read on it directly.
	/// </summary>
	internal static void DeleteKeysWithinTol(RTFx2Wrapper RT, IParameter iP, MTime pos, MTime tol)
	{
		MTime value = pos.Trunc((double)tol);
		MTime value2 = value + tol;
		IList<Keyframe> keyframes = iP.Keyframes;
		if (0 < keyframes.Count)
		{
			int num = 0;
			MTime mTime;
			while (true)
			{
				mTime = keyframes[num].key.Time;
				if (mTime > value && mTime < value2)
				{
					RT.Parameter_RemoveKeyframe(iP, mTime);
				}
				num++;
				if (num >= keyframes.Count)
				{
					break;
				}
			}
		}
	}

	internal unsafe static void ModifyOperatorInterpolation(IOperatorProperty* iEP, OperatorInterpolationAction[] _actions, MTime keysnaptolerance)
	{
		// These overloads forward with justAddCurPosWhenEnableKeyframe false and a default point
		// time type, unless the caller passes the flag.
		ModifyOperatorInterpolation(iEP, _actions, keysnaptolerance, false);
	}

	internal unsafe static void ModifyOperatorParameter(IOperatorProperty* iEP, OperatorParameterAction action, int[] IDs, ValueType pos)
	{
		ModifyOperatorParameter(iEP, action, IDs, pos, false, default(ParameterPointTimeTypes));
	}

	internal unsafe static void ModifyOperatorParameter(IOperatorProperty* iEP, OperatorParameterAction action, int[] IDs, ValueType pos, bool justAddCurPosWhenEnableKeyframe)
	{
		ModifyOperatorParameter(iEP, action, IDs, pos, justAddCurPosWhenEnableKeyframe, default(ParameterPointTimeTypes));
	}

	/// <summary>
	/// True for the twelve mask-shape IDs listed, Face included; false for any other ID.
	/// </summary>
	internal static bool IsMaskShapeOperatorID(OperatorId id)
	{
		if (!(id == OperatorIDs.MaskShapeOperatorID_Rectangle) && !(id == OperatorIDs.MaskShapeOperatorID_Circle) && !(id == OperatorIDs.MaskShapeOperatorID_Vector) && !(id == OperatorIDs.MaskShapeOperatorID_Gradient) && !(id == OperatorIDs.MaskShapeOperatorID_Brush) && !(id == OperatorIDs.MaskShapeOperatorID_Dropper) && !(id == OperatorIDs.MaskShapeOperatorID_MultiPolygon) && !(id == OperatorIDs.MaskShapeOperatorID_Freehand) && !(id == OperatorIDs.MaskShapeOperatorID_Text) && !(id == OperatorIDs.MaskShapeOperatorID_Import) && !(id == OperatorIDs.MaskShapeOperatorID_ObejectMask))
		{
			return id == OperatorIDs.MaskShapeOperatorID_Face;
		}
		return true;
	}

	/// <summary>
	/// Produces four actions at time zero with linear interpolation: add points for parameters 1000
	/// and 1001 with pixelX and pixelY, then set values for the same pair. The three arrays are
	/// read in parallel by index, so they must keep the same length and order.
	/// </summary>
	internal static OperatorInterpolationAction[] GetPanoramaSetFormatActions(int pixelX, int pixelY)
	{
		List<OperatorInterpolationAction> list = new List<OperatorInterpolationAction>();
		int[] values = new int[] { pixelX, pixelY, pixelX, pixelY };
		int[] parameterIDs = new int[] { 1000, 1001, 1000, 1001 };
		OperatorInterpolationActionType[] actionTypes = new OperatorInterpolationActionType[]
		{
			OperatorInterpolationActionType.PINOperatorInterpolationActionTypeAddPoint,
			OperatorInterpolationActionType.PINOperatorInterpolationActionTypeAddPoint,
			OperatorInterpolationActionType.PINOperatorInterpolationActionTypeSetValue,
			OperatorInterpolationActionType.PINOperatorInterpolationActionTypeSetValue
		};
		for (int i = 0; i < values.Length; i++)
		{
			OperatorInterpolationAction item = default(OperatorInterpolationAction);
			TypedParameterValue<int> typedParameterValue = new TypedParameterValue<int>(ParameterType.PINParameterTypeInt, values[i]);
			ParameterPoint parameterPoint = new ParameterPoint(typedParameterValue, (MTime)0.0);
			item.key = new Keyframe(parameterPoint, null, InterpolationTypes.PINInterpolationLinear, default(TimeInterpolation));
			item.ParameterID = parameterIDs[i];
			item.type = actionTypes[i];
			list.Add(item);
		}
		return list.ToArray();
	}
}
