/*
 * Converts titler color and linear-gradient values to and from brush parameter interfaces,
 * linearly interpolates keyframed values at a time position, and serializes keyframe lists to and
 * from XML. Each conversion returns null for null input, and the list and gradient conversions
 * build on the single-color ones. InterpolatePositions picks between the keyframe list and a
 * constant value, and then delegates to InterpolatePositions_Keyframes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
	internal static class TitlerColorHelper
	{
		/// <summary>
		/// An extension method that copies the four channels and the spread type onto a new
		/// instance of the interface.
		/// </summary>
		public static Braveren.TaltaNia.ISolidColorBrushParameterValue TitlerColorToISCBPV(this Braveren.TaltaNia.TitlerColor color)
		{
			if (color == null) return null;
			Braveren.TaltaNia.ISolidColorBrushParameterValue _result = ClassTypeImplementingInterface.CreateInstance<Braveren.TaltaNia.ISolidColorBrushParameterValue>();
			_result.ColorA = color.ColorA;
			_result.ColorB = color.ColorB;
			_result.ColorG = color.ColorG;
			_result.ColorR = color.ColorR;
			_result.FillSpreadType = color.FillSpreadType;
			return _result;
		}
		public static Braveren.TaltaNia.TitlerColor ISCBPVToTitlerColor(Braveren.TaltaNia.ISolidColorBrushParameterValue color)
		{
			if (color == null) return null;
			return new Braveren.TaltaNia.TitlerColor { ColorA = color.ColorA, ColorB = color.ColorB, ColorG = color.ColorG, ColorR = color.ColorR, FillSpreadType = color.FillSpreadType };
		}

		/// <summary>
		/// Maps element by element, so a null color in the list becomes a null entry rather than
		/// being skipped.
		/// </summary>
		public static IList<Braveren.TaltaNia.ISolidColorBrushParameterValue> TitlerColorListToISCBPVList(IList<Braveren.TaltaNia.TitlerColor> colorList)
		{
			if (colorList == null) return null;
			IList<Braveren.TaltaNia.ISolidColorBrushParameterValue> _result = new List<Braveren.TaltaNia.ISolidColorBrushParameterValue>();
			foreach (Braveren.TaltaNia.TitlerColor color in colorList)
			{
				_result.Add(TitlerColorToISCBPV(color));
			}
			return _result;
		}
		public static IList<Braveren.TaltaNia.TitlerColor> ISCBPVListToTitlerColorList(IList<Braveren.TaltaNia.ISolidColorBrushParameterValue> colorList)
		{
			if (colorList == null) return null;
			IList<Braveren.TaltaNia.TitlerColor> _result = new List<Braveren.TaltaNia.TitlerColor>();
			foreach (Braveren.TaltaNia.ISolidColorBrushParameterValue colors in colorList)
			{
				_result.Add(ISCBPVToTitlerColor(colors));
			}
			return _result;
		}

		/// <summary>
		/// Colors are converted through the list helper, while ColorPositionPercents is assigned as
		/// is, without conversion.
		/// </summary>
		public static Braveren.TaltaNia.ILinearGradientBrushParameterValue TitlerGradientBrushToILGBPV(this Braveren.TaltaNia.TitlerGradientBrush brush)
		{
			if (brush == null) return null;
			Braveren.TaltaNia.ILinearGradientBrushParameterValue _result = ClassTypeImplementingInterface.CreateInstance<Braveren.TaltaNia.ILinearGradientBrushParameterValue>();
			_result.Angle = brush.Angle;
			_result.Colors = TitlerColorListToISCBPVList(brush.Colors);
			_result.ColorPositionPercents = brush.ColorPositionPercents;
			_result.FillSpreadType = brush.FillSpreadType;
			return _result;
		}

		public static Braveren.TaltaNia.TitlerGradientBrush ILGBPVToTitlerGradientBrush(Braveren.TaltaNia.ILinearGradientBrushParameterValue brush)
		{
			if (brush == null) return null;
			return new Braveren.TaltaNia.TitlerGradientBrush
									{
										Angle = brush.Angle,
										Colors = ISCBPVListToTitlerColorList(brush.Colors),
										ColorPositionPercents = brush.ColorPositionPercents,
										FillSpreadType = brush.FillSpreadType
									};
		}
	}

	internal static class TitlerHelper
	{
		/// <summary>
		/// Straight-line interpolation: for prev 0 at time 0, next 255 at time 1 and time 0.5, it
		/// gives 127.5.
		/// </summary>
		private static double GetValue(double prev, double prevTime, double next, double nextTime, double time)
		{
			return (((next - prev) / (nextTime - prevTime)) * (time - prevTime)) + prev;
		}

		/// <summary>
		/// Positions at or before the first keyframe, or at or after the last, return that end
		/// value if it is a T. Otherwise the first segment containing the position is interpolated:
		/// doubles linearly, TitlerColor per channel, and any other T holds the earlier keyframe's
		/// value. With no match the last value is returned, or default(T) if no value is a T.
		/// </summary>
		public static T InterpolatePositions_Keyframes<T>(List<Braveren.TaltaNia.TitlerKeyframe> keyframes, double position)
		{
			T result;
			result = default(T);
			if (keyframes != null && keyframes.Count > 0)
			{
				int count = keyframes.Count;

				if (position <= keyframes[0].Time)
				{
					if (keyframes[0].Value.Value is T)
						return (T)keyframes[0].Value.Value;
				}
				if (position >= keyframes[count - 1].Time)
				{
					if (keyframes[count - 1].Value.Value is T)
						return (T)keyframes[count - 1].Value.Value;
				}

				for (int i = 0; i < count; i++)
				{
					if (i == count - 1)
					{
						if (keyframes[count - 1].Value.Value is T)
							return (T)keyframes[count - 1].Value.Value;
						break;
					}
					// A position exactly on a shared keyframe time matches the earlier segment
					// first.
					if (position >= keyframes[i].Time && position <= keyframes[i + 1].Time)
					{
						double keyframeTime1 = keyframes[i].Time;
						double keyframeTime2 = keyframes[i + 1].Time;
						Braveren.TaltaNia.TitlerValue value1 = keyframes[i].Value;
						Braveren.TaltaNia.TitlerValue value2 = keyframes[i + 1].Value;

						if (value1.Value is T && value2.Value is T)
						{
							if (value1.Value is Double)
							{
								double attribute1 = (double)value1.Value;
								double attribute2 = (double)value2.Value;
								return (T)Convert.ChangeType(attribute1 + ((((attribute2 - attribute1) / (keyframeTime2 - keyframeTime1)) * (position - keyframeTime1))), typeof(T));
							}
							else
							{
								Braveren.TaltaNia.TitlerColor color1 = value1.Value as Braveren.TaltaNia.TitlerColor;
								if (color1 != null)
								{
									Braveren.TaltaNia.TitlerColor color2 = value2.Value as Braveren.TaltaNia.TitlerColor;
									if (color2 != null)
									{
										Braveren.TaltaNia.TitlerColor color = new Braveren.TaltaNia.TitlerColor();
										// Convert.ToByte rounds to the nearest even integer, so
										// the 127.5 midpoint of 0 and 255 becomes 128; the spread
										// type is not interpolated and comes from the earlier
										// color.
										color.ColorA = Convert.ToByte(GetValue(color1.ColorA, keyframeTime1, color2.ColorA, keyframeTime2, position));
										color.ColorR = Convert.ToByte(GetValue(color1.ColorR, keyframeTime1, color2.ColorR, keyframeTime2, position));
										color.ColorG = Convert.ToByte(GetValue(color1.ColorG, keyframeTime1, color2.ColorG, keyframeTime2, position));
										color.ColorB = Convert.ToByte(GetValue(color1.ColorB, keyframeTime1, color2.ColorB, keyframeTime2, position));
										color.FillSpreadType = color1.FillSpreadType;
										return (T)Convert.ChangeType(color, typeof(T));
									}
								}

								return (T)value1.Value;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Keyframes are used only when enabled and non-empty; otherwise the constant value is
		/// returned if it is a T, else default(T).
		/// </summary>
		public static T InterpolatePositions<T>(Braveren.TaltaNia.TitlerKeyframeParamter tp, double position)
		{
			T result;
			result = default(T);
			if (tp.IsKeyframeEnabled == true
				&& tp.KeyframeCollection.Count > 0)
			{
				result = InterpolatePositions_Keyframes<T>(tp.KeyframeCollection, position);
			}
			else
			{
				if (tp.ConstValue.Value is T)
					return (T)tp.ConstValue.Value;
			}
			
			return result;
		}

		/// <summary>
		/// A null list still yields an empty Keyframes wrapper; each keyframe contributes its own
		/// ToXML fragment.
		/// </summary>
		public static string GetTitlerKeyframesXML(List<Braveren.TaltaNia.TitlerKeyframe> keyframes)
		{
			String xmlStr = "<Keyframes>";
			if (keyframes != null)
			{
				foreach (Braveren.TaltaNia.TitlerKeyframe keyframe in keyframes)
				{
					xmlStr += keyframe.ToXML();
				}
			}
			xmlStr += "</Keyframes>";
			return xmlStr;
		}
		/// <summary>
		/// Only element children become keyframes, so text and comment nodes are skipped; a null
		/// element gives an empty list, not null.
		/// </summary>
		public static List<Braveren.TaltaNia.TitlerKeyframe> GetTitlerKeyframesFromXML(XmlElement ele)
		{
			List<Braveren.TaltaNia.TitlerKeyframe> keyframes = new List<Braveren.TaltaNia.TitlerKeyframe>();
			if (ele == null)
				return keyframes;

			foreach (Object childObj in ele)
			{
				XmlElement childEle = childObj as XmlElement;
				if (childEle != null)
				{
					keyframes.Add(new Braveren.TaltaNia.TitlerKeyframe(childEle));
				}
			}
			return keyframes;
		}
	}
}
