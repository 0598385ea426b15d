/*
 * Static helpers for a morphing transition that take a still frame from a sequence, have a native
 * routine find adjust points in its pixels and turn those points into keyframe actions on the
 * transition. Frames come from the sequence as BitmapSource objects, are copied to raw bytes and
 * passed with their size to GetAdjustPointList. The resulting points become a list of add and
 * remove keyframe actions, one X and one Y parameter per point list, packed into an effect
 * interpolation command. Start and end frame positions are computed from the clip's record times
 * and the transition's duration and centre.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineMediaEditor
{
	class MorphingTransitionHelper
	{
		/// <summary>
		/// Native entry point that receives the packed pixels with their width and height and
		/// returns a pointer plus a count; the managed wrapper reads 2 * size doubles, an x and y
		/// pair for each point.
		/// </summary>
		[DllImport("MorphingTransitionAutoSegment.dll", CharSet = CharSet.Unicode)]
		public static extern void GetAdjustPointList(byte[] pBuffer, int width, int height, ref IntPtr adjustPointListPtr, ref int size);
		
		/// <summary>
		/// Parameter IDs come in X/Y pairs: 1 and 2 hold the start frame points, 3 and 4 the end
		/// frame points.
		/// </summary>
		public static int StartFrameAdjustPointListParameterIDX = 1;
		public static int StartFrameAdjustPointListParameterIDY = 2;
		public static int EndFrameAdjustPointListParameterIDX = 3;
		public static int EndFrameAdjustPointListParameterIDY = 4;
		/// <summary>
		/// Returns null when the sequence is not an IImageSource or when the image request has not
		/// reached AllDataReceived at the moment it is checked.
		/// </summary>
		public static BitmapSource GetFrameFromSeqence(ISequence sequence, uint trackIndex, MTime position)
		{
			IImageSource imagesource = sequence.As<IImageSource>();
			if (imagesource == null)
			{
				return null;
			}

			ImageParameters imageParams = new ImageParameters();
			imageParams.TrackIndex = trackIndex;
			imageParams.Position = position;
			// The frame is requested without the track's effects applied.
			imageParams.IgnoreTrackEffect = true;

			DelayLoadedMrThumbnail thumbnailLoader = new DelayLoadedMrThumbnail();
			ICacheRequest cacheRequest = imagesource.GetImage(thumbnailLoader, imageParams, ThumbnailRequestOptions.hq | ThumbnailRequestOptions.exact | ThumbnailRequestOptions.remote, null);

			BitmapSource bs = null;
			if (cacheRequest.State == CacheRequestState.AllDataReceived)
			{
				bs = thumbnailLoader.BitmapSource;
			}

			return bs;
		}
		/// <summary>
		/// Only the exact pairs (1,2) and (3,4) produce actions; any other pair yields a command
		/// with an empty action array.
		/// </summary>
		public static IEffectInterpolationCommand GetAdjustPointListCmd(List<Point> adjustPointList, ITransition transition,int parameterIDX,int parameterIDY, MTime frameLength)
		{		   
			ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
			IEffectInterpolationCommand segPointsInterpolationCmd = commandRegistry.CreateCommand<IEffectInterpolationCommand>();

			List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
			if (parameterIDX == StartFrameAdjustPointListParameterIDX&& parameterIDY == StartFrameAdjustPointListParameterIDY)
			{
				GetPointListInterpolationAction(adjustPointList, StartFrameAdjustPointListParameterIDX,StartFrameAdjustPointListParameterIDY, transition, ref actions);
			}
			else if(parameterIDX == EndFrameAdjustPointListParameterIDX && parameterIDY == EndFrameAdjustPointListParameterIDY)
			{
				GetPointListInterpolationAction(adjustPointList, EndFrameAdjustPointListParameterIDX, EndFrameAdjustPointListParameterIDY, transition, ref actions);
			}
			segPointsInterpolationCmd.EffectId = transition.ObjectId;
			segPointsInterpolationCmd.SetActions(actions.ToArray());
			segPointsInterpolationCmd.KeySnapTolerance = 0;
			segPointsInterpolationCmd.Simulate = false;
			segPointsInterpolationCmd.SubCommand = false;
			segPointsInterpolationCmd.SyncKeyframes = false;
			// EffectDuration is copied only when the transition has a Transition-category
			// property.
			IOperatorProperty CatProperty0 = transition.GetProperty(SourceCategories.Transition);
			if (CatProperty0 != null)
			{
				segPointsInterpolationCmd.EffectDuration = CatProperty0.Duration;
			}
			return segPointsInterpolationCmd;
		}
		/// <summary>
		/// Builds a RemoveKeyframe action for the key at the given time; the keyframe is created
		/// with the value 0.0.
		/// </summary>
		private static void DeleteDouleValueKeyFrameAction(double time,int parameterID, ref List<OperatorInterpolationAction> actions)
		{
			if (actions == null)
			{
				actions = new List<OperatorInterpolationAction>();
			}
			OperatorInterpolationAction action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.RemoveKeyframe;
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, 0.0), time) { ParameterPointTimeType = ParameterPointTimeTypes.eInterOperatorTime },
							null,
							InterpolationTypes.linear,
							TimeInterpolation.linear);
			action.ParameterID = parameterID;
			actions.Add(action);
		}
		/// <summary>
		/// Builds an AddKeyframe action with linear value and time interpolation, appended to the
		/// caller's list, which is created if null.
		/// </summary>
		private static void AddDouleValueKeyFrameAction(double value, double time, int parameterID,ref List<OperatorInterpolationAction> actions)
		{
			if (actions == null)
			{
				actions = new List<OperatorInterpolationAction>();
			}
			OperatorInterpolationAction action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.AddKeyframe;
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, value), time) { ParameterPointTimeType = ParameterPointTimeTypes.eInterOperatorTime },
							null,
							InterpolationTypes.linear,
							TimeInterpolation.linear);
			action.ParameterID = parameterID;
			actions.Add(action);
		}
		/// <summary>
		/// Point i becomes a key at time i, its X on parameterIDX and its Y on parameterIDY; keys
		/// at indices past the list are then removed. Example: 3 points with 5 existing X keys and
		/// 4 Y keys gives a maximum of 5, so keys at times 3 and 4 are removed on both parameters.
		/// </summary>
		public static void GetPointListInterpolationAction(List<Point> pointList,int parameterIDX,int parameterIDY, ITransition transition, ref List<OperatorInterpolationAction> actions)
		{
			if(actions == null)
			{
				actions = new List<OperatorInterpolationAction>();
			}
			for(int i = 0; i < pointList.Count; i++)
			{
				AddDouleValueKeyFrameAction(pointList[i].X, i, parameterIDX, ref actions);
				AddDouleValueKeyFrameAction(pointList[i].Y, i, parameterIDY, ref actions);
			}
			// Expects the transition to have a Transition-category property, since its result is
			// used without a null check.
			IOperatorProperty CatProperty0 = transition.GetProperty(SourceCategories.Transition);
			int keysPointXCount = CatProperty0.GetParameter(parameterIDX).Keyframes.Count;
			int keysPointYCount = CatProperty0.GetParameter(parameterIDY).Keyframes.Count;
			int maxKeyPointCount = Math.Max(keysPointXCount, keysPointYCount);
			if (maxKeyPointCount > pointList.Count)
			{
				for (int i = pointList.Count; i < maxKeyPointCount; i++)
				{
					DeleteDouleValueKeyFrameAction(i, parameterIDX, ref actions);
					DeleteDouleValueKeyFrameAction(i, parameterIDY, ref actions);
				}
			}
		}
		/// <summary>
		/// For FadeIn the window is centred on recIn + tCT and moved one frame earlier: recIn 100,
		/// tCT 10, tDur 20, frameLength 1 gives start 99 and end 119.
		/// </summary>
		public static void GetStartFrameAndEndFramePosition(TransitionType type, MTime recIn, MTime recOut, MTime tDur, MTime tCT, MTime frameLength, ref MTime startFramePosition, ref MTime endFramePosition)
		{
			if (type == TransitionType.FadeIn)
			{
				startFramePosition = recIn + tCT - tDur / 2 - frameLength;
				endFramePosition = recIn + tCT + tDur / 2 - frameLength;
			}
			else if (type == TransitionType.FadeOut)
			{
				// The transition out measures from recOut and shifts one frame later instead of
				// earlier; other transition types leave both positions unchanged.
				startFramePosition = recOut + tCT - tDur / 2 + frameLength;
				endFramePosition = recOut + tCT + tDur / 2 + frameLength;
			}
		}
		/// <summary>
		/// Makes a frame with the source's size, pixel format and 96 dpi, backed by a zero-filled
		/// byte array and a palette whose only entry is black.
		/// </summary>
		public static BitmapSource GetBlackFrameWithSameFormatAndSize(BitmapSource bitmapSource)
		{
			int height = bitmapSource.PixelHeight;
			int width = bitmapSource.PixelWidth;
			int bitsPerPixel = bitmapSource.Format.BitsPerPixel;
			PixelFormat pixelFormat = bitmapSource.Format;

			List<Color> colors = new List<Color>();
			colors.Add(Colors.Black);
			BitmapPalette redPalette = new BitmapPalette(colors);
			// Stride is width times bits per pixel divided by 8 with no padding, for example 1920
			// × 32 / 8 = 7680 bytes.
			int stride = width * bitsPerPixel / 8;
			byte[] pixels = new byte[height * stride];
			return BitmapSource.Create(width, height, 96, 96, pixelFormat, redPalette, pixels, stride);
		}
		/// <summary>
		/// Pairs the returned doubles in order: size 3 gives six values read as (d0,d1), (d2,d3),
		/// (d4,d5).
		/// </summary>
		public static List<Point> GetAdjustPointList(BitmapSource frame)
		{
			byte[] pixelArray = ConvertBitmapSourceToByteArray(frame);
			int size = 0;
			IntPtr adjustPointListPtr = IntPtr.Zero;
			GetAdjustPointList(pixelArray, frame.PixelWidth, frame.PixelHeight, ref adjustPointListPtr, ref size);
			double[] doubleArray = new double[size * 2];
			Marshal.Copy(adjustPointListPtr, doubleArray, 0, size * 2);
			List<Point> adjustPointList = new List<Point>();
			for (int index = 0; index < doubleArray.Count() / 2; index++)
			{
				adjustPointList.Add(new Point(doubleArray[index *2], doubleArray[index*2 + 1]));
			}
			return adjustPointList;
		}
		/// <summary>
		/// Copies all pixels row by row at an unpadded stride: 640 pixels at 24 bits per pixel
		/// gives 1920 bytes a row, so 480 rows take 921,600 bytes.
		/// </summary>
		static byte[] ConvertBitmapSourceToByteArray(BitmapSource bitmapSource)
		{
			int stride = bitmapSource.PixelWidth * bitmapSource.Format.BitsPerPixel / 8;
			byte[] bits = new byte[bitmapSource.PixelHeight * stride];
			bitmapSource.CopyPixels(bits, stride, 0);
			return bits;
		}
	}
}
