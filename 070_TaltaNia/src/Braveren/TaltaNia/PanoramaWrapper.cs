using System.Runtime.InteropServices;
using Braveren.AppFramework;
using System.Runtime.ExceptionServices;

namespace Braveren.TaltaNia
{
	/// <summary>
	/// Static state shared by every caller; the fields stay null until something outside this file
	/// assigns them, and each getter skips a null parameter.
	/// </summary>
	public class PanoramaWrapper
	{
		static IOperatorProperty _prop=null;
		static IParameter _pan = null, _tilt = null, _fov = null;
		static RTFx2Wrapper _rt = null;
		static IParameter _leftCenterX = null, _leftCenterY = null, _rightCenterX = null, _rightCenterY = null, _radius = null;

		static double _frameLen;

		/// <summary>
		/// Writes the interpolated pan, tilt and field-of-view at position; any output whose
		/// parameter is null is left untouched, so callers must pre-fill defaults.
		/// </summary>
		unsafe public static void GetPanoramaAngle(double position, double* pan, double* tilt, double* fov)
		{
			if (_pan != null)
			{
				MTime position2 = (MTime)position;
				*pan = ((TypedParameterValue<double>)_pan.InterpolatedValue(position2)).Value;
			}

			if (_tilt != null)
			{
				MTime position2 = (MTime)position;
				*tilt = ((TypedParameterValue<double>)_tilt.InterpolatedValue(position2)).Value;
			}

			if (_fov != null)
			{
				MTime position2 = (MTime)position;
				*fov = ((TypedParameterValue<double>)_fov.InterpolatedValue(position2)).Value;
			}

		}

		/// <summary>
		/// Same as GetPanoramaAngle but without the field of view.
		/// </summary>
		unsafe public static void GetPanoramaPan(double position, double* pan, double* tilt)
		{
			if (_pan != null)
			{
				MTime position2 = (MTime)position;
				*pan = ((TypedParameterValue<double>)_pan.InterpolatedValue(position2)).Value;
			}

			if (_tilt != null)
			{
				MTime position2 = (MTime)position;
				*tilt = ((TypedParameterValue<double>)_tilt.InterpolatedValue(position2)).Value;
			}
		}

		unsafe public static void GetPanoramaZoom(double position, double* fov)
		{
			if (_fov != null)
			{
				MTime position2 = (MTime)position;
				*fov = ((TypedParameterValue<double>)_fov.InterpolatedValue(position2)).Value;
			}
		}

		/// <summary>
		/// Removes the keyframe at position from each of pan, tilt and fov that is set; _rt must be
		/// non-null whenever any of them is.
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
		/// Does nothing until _rt is set; _prop is passed as it stands, even if still null.
		/// </summary>
		public static void EnableKeyframes([MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			if (_rt != null)
			{
				_rt.Properties_EnableKeyframes(_prop, bEnable);
			}
		}

		/// <summary>
		/// Leaves *leftCenterX unchanged when the parameter is null; the other center and radius
		/// getters follow the same rule.
		/// </summary>
		unsafe public static void GetPanoramaLeftCenterX(double position, double* leftCenterX)
		{
			if (_leftCenterX != null)
			{
				MTime position2 = (MTime)position;
				*leftCenterX = ((TypedParameterValue<double>)_leftCenterX.InterpolatedValue(position2)).Value;
			}
		}

		unsafe public static void GetPanoramaLeftCenterY(double position, double* leftCenterY)
		{
			if (_leftCenterY != null)
			{
				MTime position2 = (MTime)position;
				*leftCenterY = ((TypedParameterValue<double>)_leftCenterY.InterpolatedValue(position2)).Value;
			}
		}

		unsafe public static void GetPanoramaRightCenterX(double position, double* rightCenterX)
		{
			if (_rightCenterX != null)
			{
				MTime position2 = (MTime)position;
				*rightCenterX = ((TypedParameterValue<double>)_rightCenterX.InterpolatedValue(position2)).Value;
			}
		}

		unsafe public static void GetPanoramaRightCenterY(double position, double* rightCenterY)
		{
			if (_rightCenterY != null)
			{
				MTime position2 = (MTime)position;
				*rightCenterY = ((TypedParameterValue<double>)_rightCenterY.InterpolatedValue(position2)).Value;
			}
		}

		unsafe public static void GetPanoramaRadius(double position, double* radius)
		{
			if (_radius != null)
			{
				MTime position2 = (MTime)position;
				*radius = ((TypedParameterValue<double>)_radius.InterpolatedValue(position2)).Value;
			}
		}

		/// <summary>
		/// Only stored here; no method in this file reads _frameLen.
		/// </summary>
		public static void SetFrameLength(double frameLen)
		{
			_frameLen = frameLen; 
		}
	}
}
