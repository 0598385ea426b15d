/*
 * Edits one panorama operator property through static state, shared by every caller in the
 * process. SetPanoramaProperty must be called first. It stores the property, creates an
 * RTFx2Wrapper and caches each parameter by its CamIdx number. The getters interpolate a cached
 * parameter at a time position and write the result through a caller's pointer. The setters and
 * keyframe methods build keyframes and pass them to the RTFx2Wrapper. When no property is set, or
 * a parameter is missing, every call skips that parameter.
 */
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using System.Runtime.ExceptionServices;

namespace Braveren.TaltaNia
{
	public class PanoramaWrapper
	{
		/// <summary>
		/// All parameter fields come from this property, so they are null together when it is null.
		/// </summary>
		static IOperatorProperty _prop=null;
		static IParameter _pan = null, _tilt = null, _fov = null;
		static RTFx2Wrapper _rt = null;
		static IParameter _leftCenterX = null, _leftCenterY = null, _rightCenterX = null, _rightCenterY = null, _radius = null;

		static double _frameLen;

		/// <summary>
		/// Each pointer is written only if its parameter was found; otherwise the caller's value
		/// stays unchanged, so callers should initialise the targets. The cast assumes double
		/// values and throws InvalidCastException for any other type.
		/// </summary>
		unsafe public static void GetPanoramaAngle(double position, double* pan, double* tilt, double* fov)
		{
			if (_pan != null)
			{
				*pan = ((TypedParameterValue<double>)_pan.InterpolatedValue((MTime)position)).Value;
			}

			if (_tilt != null)
			{
				*tilt = ((TypedParameterValue<double>)_tilt.InterpolatedValue((MTime)position)).Value;
			}

			if (_fov != null)
			{
				*fov = ((TypedParameterValue<double>)_fov.InterpolatedValue((MTime)position)).Value;
			}

		}

		unsafe public static void GetPanoramaPan(double position, double* pan, double* tilt)
		{
			if (_pan != null)
			{
				*pan = ((TypedParameterValue<double>)_pan.InterpolatedValue((MTime)position)).Value;
			}

			if (_tilt != null)
			{
				*tilt = ((TypedParameterValue<double>)_tilt.InterpolatedValue((MTime)position)).Value;
			}
		}

		unsafe public static void GetPanoramaZoom(double position, double* fov)
		{
			if (_fov != null)
			{
				*fov = ((TypedParameterValue<double>)_fov.InterpolatedValue((MTime)position)).Value;
			}
		}

		/// <summary>
		/// _rt is non-null whenever any parameter is non-null, because SetPanoramaProperty derives
		/// both from the same property, so no separate check is needed.
		/// </summary>
		public static void RemoveKeyframe(double position)
		{
			if (_pan != null)
			{
				_rt.Parameter_RemoveKeyframe(_pan, (MTime)position);
			}

			if (_tilt != null)
			{
				_rt.Parameter_RemoveKeyframe(_tilt, (MTime)position);
			}

			if (_fov != null)
			{
				_rt.Parameter_RemoveKeyframe(_fov, (MTime)position);
			}

		}

		/// <summary>
		/// Acts on the whole property, not on single parameters, and does nothing until a property
		/// has been set.
		/// </summary>
		public static void EnableKeyframes([MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			if (_rt != null)
			{
				_rt.Properties_EnableKeyframes(_prop, bEnable);
			}
		}

		/// <summary>
		/// This getter and the next four follow the pattern of GetPanoramaAngle, each for one
		/// parameter, with the same unchanged-on-missing rule.
		/// </summary>
		unsafe public static void GetPanoramaLeftCenterX(double position, double* leftCenterX)
		{
			if (_leftCenterX != null)
			{
				*leftCenterX = ((TypedParameterValue<double>)_leftCenterX.InterpolatedValue((MTime)position)).Value;
			}
		}

		unsafe public static void GetPanoramaLeftCenterY(double position, double* leftCenterY)
		{
			if (_leftCenterY != null)
			{
				*leftCenterY = ((TypedParameterValue<double>)_leftCenterY.InterpolatedValue((MTime)position)).Value;
			}
		}

		unsafe public static void GetPanoramaRightCenterX(double position, double* rightCenterX)
		{
			if (_rightCenterX != null)
			{
				*rightCenterX = ((TypedParameterValue<double>)_rightCenterX.InterpolatedValue((MTime)position)).Value;
			}
		}

		unsafe public static void GetPanoramaRightCenterY(double position, double* rightCenterY)
		{
			if (_rightCenterY != null)
			{
				*rightCenterY = ((TypedParameterValue<double>)_rightCenterY.InterpolatedValue((MTime)position)).Value;
			}
		}

		unsafe public static void GetPanoramaRadius(double position, double* radius)
		{
			if (_radius != null)
			{
				*radius = ((TypedParameterValue<double>)_radius.InterpolatedValue((MTime)position)).Value;
			}
		}

		/// <summary>
		/// Parameter IDs of the panorama operator.
		/// </summary>
		public enum CamIdx
		{
			CAM_PAN = 0,
			CAM_TILT,
			CAM_FOV,
			CAM_LEFT_CENTER_X,
			CAM_LEFT_CENTER_Y,
			CAM_RIGHT_CENTER_X,
			CAM_RIGHT_CENTER_Y,
			CAM_RADIUS
		}

		/// <summary>
		/// Takes the parameters of the property to edit; a null property clears them.
		/// </summary>
		public static void SetPanoramaProperty(IOperatorProperty prop)
		{
			// Must come before the Parameter calls below, because Parameter reads _prop.
			_prop = prop;
			_rt = prop == null ? null : new RTFx2Wrapper();
			_pan = Parameter(CamIdx.CAM_PAN);
			_tilt = Parameter(CamIdx.CAM_TILT);
			_fov = Parameter(CamIdx.CAM_FOV);
			_leftCenterX = Parameter(CamIdx.CAM_LEFT_CENTER_X);
			_leftCenterY = Parameter(CamIdx.CAM_LEFT_CENTER_Y);
			_rightCenterX = Parameter(CamIdx.CAM_RIGHT_CENTER_X);
			_rightCenterY = Parameter(CamIdx.CAM_RIGHT_CENTER_Y);
			_radius = Parameter(CamIdx.CAM_RADIUS);
		}

		/// <summary>
		/// The enum value is the parameter ID passed on, e.g. CAM_RADIUS gives 7.
		/// </summary>
		static IParameter Parameter(CamIdx idx)
		{
			return _prop == null ? null : _prop.GetParameter((int)idx);
		}

		static void SetValue(IParameter param, double position, double value)
		{
			if (param != null)
			{
				// A single value point at position with no anchor points, default interpolation
				// and time interpolation 0.
				Keyframe key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, value), (MTime)position), null, default(InterpolationTypes), 0);
				_rt.Parameter_SetValue(param, key);
			}
		}

		public static void SetPanoramaAngle(double position, double pan, double tilt, double fov)
		{
			SetValue(_pan, position, pan);
			SetValue(_tilt, position, tilt);
			SetValue(_fov, position, fov);
		}

		public static void SetPanoramaPan(double position, double pan, double tilt)
		{
			SetValue(_pan, position, pan);
			SetValue(_tilt, position, tilt);
		}

		public static void SetPanoramaZoom(double position, double fov)
		{
			SetValue(_fov, position, fov);
		}

		/// <summary>
		/// Adds a keyframe at position to each of pan, tilt and fov that is set, holding the values
		/// shown there.
		/// </summary>
		public static void AddKeyframe(double position)
		{
			// Only pan, tilt and fov get keyframes here; the centre and radius parameters are left
			// as they are.
			foreach (IParameter param in new IParameter[] { _pan, _tilt, _fov })
			{
				if (param != null)
				{
					// The value is read before the keyframe is written, so each parameter keeps
					// the value it already had at that time.
					Keyframe key = new Keyframe(new ParameterPoint(param.InterpolatedValue((MTime)position), (MTime)position), null, default(InterpolationTypes), 0);
					_rt.Parameter_SetValue(param, key);
				}
			}
		}

		public static void SetFrameLength(double frameLen)
		{
			_frameLen = frameLen; 
		}
	}
}
