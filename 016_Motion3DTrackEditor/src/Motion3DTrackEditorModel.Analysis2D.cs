/*
 * Tracks chosen points through a clip's frames and manages the motion-tracking effects in the
 * effect stack. ObjectObjectAnalysis runs a worker thread that decodes frames with its own player
 * and hands each RGBA frame to the GraphCalculate_MotionTrack_* calls through a tracking-manager
 * handle. It builds one path per point, with times relative to the clip, while a modal progress
 * window stays open. ModifyPathList fills the (2,2) marker gaps in those paths by interpolation
 * and trims ends it cannot fill. ConvertPathListToPointList regroups the paths by time. _inputList
 * and _inputPropList are parallel lists and are always pruned at the same index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using MediaEditor;
using Motion3DTrackEditor.DrawTools;
using ToolType = Braveren.RenroTia.EditorComponents.Util.DrawCanvas.ShapeToolType;
using SourceCategories = Braveren.TaltaNia.SourceCategories;
namespace Motion3DTrackEditor
{
	internal partial class Motion3DTrackEditorModel : EditorModel, IMotion3DTrackEditorModel, IPublicInterface
		{

		/// <summary>
		/// Point pair passed by ref, as the first element of an array, to the tracking calls, which
		/// read or fill consecutive x/y float pairs.
		/// </summary>
		public struct TrackPoint
		{
			public float x;
			public float y;
		}

		/// <summary>
		/// Does nothing for a null effect. ResetCollectionModel receives Count - 1, the index of
		/// the item just added, so it must run after collection.Add.
		/// </summary>
		private void OnAddObject(IEffect effect, FxStackEffectsCollection collection, IEffectModel model)
		{
			if (effect != null)
			{
				model.AllowKeyframes = EffectModelKeyframeMode.Allow;
				model.ExtendedParameters = true;
				model.Duration = _previewModel.Duration;
				model.FrameLength = VideoFormat.FrameLength;
				model.Environment = new ConditionEnvironment();
				model.TheEffect = effect;
				model.ParentSequence = _parentSequence;
				model.ParentTrack = _parentTrack;
				model.ParentClip = _document.GetObject(_sourceID).As<IBaseClip>();
				IOperatorProperty motionObjProperty = effect.GetProperty(SourceCategories.Effect);
				FxStackMotion3DEffectItem effectItem = new FxStackMotion3DEffectItem(collection, _document.GetObject(SourceID).As<ISource>(), _parentSequence, _parentTrack, _document.GetObject(SourceID).As<IBaseClip>(), effect.ObjectId, base.CommandSequence, motionObjProperty.ID, EffectUsage.Arbitrary, SourceCategories.Effect, effect.Name, false, true, true, false, null);
				// Hooks the item's delete-preview event so that deleting the effect reaches
				// OnDeleteEffectPreview.
				effectItem.DeleteEffectPreviewEvent += OnDeleteEffectPreview;
				effectItem.IsMotionTrackEffect = true;
				collection.Add(effectItem);
				ResetCollectionModel(collection, collection.Count - 1, model);
			}
		}

		protected delegate void OnDocumentChangedDelegate(IDocument Document, DocumentChangedEventArgs changedArgs);

		/// <summary>
		/// Removes only the first entry whose ObjectId matches, at the same index in both lists, to
		/// keep them aligned.
		/// </summary>
		private void OnDeleteEffect(ID objectId)
		{
			for (int i = 0; i < _inputPropList.Count; i++)
			{
				if (_inputPropList[i].ObjectId == objectId)
				{
					_inputList.RemoveAt(i);
					_inputPropList.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Matches on the ID string rather than ObjectId. The dependent-track lookup runs whether
		/// or not a list entry was found, and the document is refreshed only when a track was
		/// deleted.
		/// </summary>
		public void PreviewDeleteEffect(string identify)
		{
			uint trackIndex = 0u, clipIndex = 0u;

			for (int i = 0; i < _inputPropList.Count; i++)
			{
				if (_inputPropList[i].ID == identify)
				{
					_inputList.RemoveAt(i);
					_inputPropList.RemoveAt(i);
					MotionBtnVis = ToolType.None;
					break;
				}
			}

			if (FindDependTrackClip(identify, ref trackIndex, ref clipIndex) == true)
			{
				DeleteTrackByIndex(trackIndex);
				Document.Refresh();
			}
		}

		/// <summary>
		/// Returns silently when the command cannot be created. Otherwise it deletes the one track
		/// as a sub-command of the parent sequence through the shared command sequence.
		/// </summary>
		private void DeleteTrackByIndex(uint nIndex)
		{
			ISequenceDeleteTracksCommand trackCommand = CreateCommand<ISequenceDeleteTracksCommand>();
			if (null == trackCommand)
			{
				return;
			}

			trackCommand.SubCommand = true;
			trackCommand.AddTrackIndex(nIndex);
			trackCommand.SetSequence(_parentSequence.ObjectId);
			trackCommand.SetEditMode(SequenceEditMode.Enable);
			CommandSequence.Execute(trackCommand);
		}

		/// <summary>
		/// The parameter holding the identifier depends on the property. Motion3DLayerID uses
		/// parameter 100; Motion3DObjectSlaveID uses 4, or 100 when isLayerIdentify is set. Any
		/// other property, a missing parameter or a non-string value returns false and leaves
		/// identify unchanged.
		/// </summary>
		private bool GetEffectIdentify(IEffect iE,ref string identify, bool isLayerIdentify = false)
		{
			int id = 0;
			var opParam = iE.GetProperty(iE.Categories);
			if (opParam == null)
			{
				return false;
			}

			if (opParam.ID == Motion3DLayerID)
			{
				id = 100;
			}
			else if (opParam.ID == Motion3DObjectSlaveID)
			{
				id = isLayerIdentify ? 100 : 4;
			}
			else
			{
				return false;
			}

			
			IParameter parameter = opParam.GetParameter(id);
			if (parameter == null)
			{
				return false;
			}
			TypedParameterValue<string> typeVal = parameter.InterpolatedValue(0) as TypedParameterValue<string>;
			if (typeVal == null)
			{
				return false;
			}
			identify = typeVal.Value;
			return true;
		}

		private void OnAdd2DLayer(object sender, System.Windows.RoutedEventArgs e)
		{
			Add2DLayerSlaveEffect();
		}


		/// <summary>
		/// Returns one path per entry of pointList, in the same order. Each path is a
		/// time-ascending list of (point, clip-relative time) seeded with the given point at the
		/// current preview position. Null or empty input and step modes that would leave the
		/// transport range return an empty list.
		/// </summary>
		private List<List<Tuple<System.Windows.Point, MTime>>> ObjectObjectAnalysis(ITrack track, IBaseClip clip, MotionParseMode motionParseMode, List<System.Windows.Point> pointList, int missedPointLimited)
		{
			var motionPathList = new List<List<Tuple<System.Windows.Point, MTime>>>();
			if (pointList == null || pointList.Count <= 0)
			{
				return motionPathList;
			}
			uint sampleCount = 0;

			switch (motionParseMode)
			{
				// uint.MaxValue makes the continuous modes run until a clip edge, the miss limit
				// or cancellation stops them. The step modes sample exactly one frame.
				case MotionParseMode.Backward: { sampleCount = uint.MaxValue; break; }
				case MotionParseMode.BackwardStep: {
						// Example: at position P with frame length F, P - F aligned to F is
						// compared with Range_Start. If it is earlier, nothing is tracked.
						if ((PreviewModel.Position - VideoFormat.FrameLength).Aligned(VideoFormat.FrameLength) < _previewModel.M_Transport.Range_Start)
						{
							return motionPathList;
						}
						sampleCount = 1; break; }
				case MotionParseMode.Both: {  sampleCount = uint.MaxValue; break; }
				case MotionParseMode.ForwardStep: {
						if ((PreviewModel.Position + VideoFormat.FrameLength).Aligned(VideoFormat.FrameLength) > _previewModel.M_Transport.Range_End)
						{
							return motionPathList;
						}
						sampleCount = 1; break;
					}
				case MotionParseMode.Forward: { sampleCount = uint.MaxValue; break; }
			}

			// The worker starts on the window's Load event. Cancel only sets isClosed, which both
			// sampling loops check before each frame.
			var pw = new ProgressWindow(StringTranslator.GetString("ProgressWindow.MotionTrackTitle"), StringTranslator.GetString("ProgressWindow.MotionTrackTaskDescription"));
			var pwDispatcher = pw.Dispatcher;
			bool isClosed = false;
			// Clip boundaries at indices 0 and 1. The loops convert them with GetPosInClip before
			// comparing them with sample positions.
			MTime tStart = (MTime)track.GetClipTime(track.GetClipIndex(clip.ObjectId), 0);
			MTime tEnd = (MTime)track.GetClipTime(track.GetClipIndex(clip.ObjectId), 1);
			IntPtr ptr = IntPtr.Zero;
			int MissedPtCnt = 0;
			// The worker uses a private player with CPU display. SetClip is marshalled onto the
			// progress window's dispatcher with Send priority, and every other player call stays
			// on this thread.
			Thread motionParseThrad = new Thread(() =>
			{
			var _M_Player = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();

			if (_M_Player == null)
			{
				return;
			}

			_M_Player.ForceCPUDisplay = true;
			
			_M_Player.PlaybackDisplayMode = PlaybackDisplayMode.PS_Default;
			_M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Editing;
			pwDispatcher.Invoke(DispatcherPriority.Send,new Action(() =>
			{
				_M_Player.SetClip(clip);
			}));

			

			// The first frame at the current position is the tracker's reference. Its tick count
			// is kept so later reads can tell when a new frame has arrived.
			_M_Player.Player.Seek(GetPosInClip(PreviewModel.Position), false, 0, true);
			var inlaySample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
			while (inlaySample == null)
			{
				inlaySample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
			}
			uint width = inlaySample.GetWidth();
			uint height = inlaySample.GetHeight();
			uint displayTickCount = inlaySample.GetDisplayTickCount();
			byte[] refData = ConvertSampleToRGBA(inlaySample);
			inlaySample.Release();

			var refPointList = new List<TrackPoint>();
			int size = pointList.Count;
			int[] pointIdx = new int[size];
			for (int i = 0; i < pointList.Count; i++)
			{
				TrackPoint p = new TrackPoint();
				p.x = (float)pointList[i].X;
				p.y = (float)pointList[i].Y;
				refPointList.Add(p);
				motionPathList.Add(new List<Tuple<System.Windows.Point, MTime>>());
				motionPathList[i].Add(new Tuple<System.Windows.Point, MTime>(pointList[i], GetPosInClipRel(PreviewModel.Position)));
			}

			// The row stride of width * 4 matches the 4-byte-per-pixel buffer built by
			// ConvertSampleToRGBA. The array from ToArray is a temporary copy whose first element
			// is passed by ref.
			ptr = GraphCalculate_MotionTrack_InitTrackingManager((int)width,(int)height,(int)width * 4,pointList.Count);
			GraphCalculate_MotionTrack_StartTracker(ptr, refData,ref refPointList.ToArray()[0], pointList.Count);
			if (motionParseMode == MotionParseMode.Backward || motionParseMode == MotionParseMode.BackwardStep || motionParseMode == MotionParseMode.Both)
			{
				MissedPtCnt = 0;
				// The i-th frame before the current position. With frame length F and position P,
				// i = 1 gives P - F aligned to F. A position before the clip start ends the pass.
				for (int i = 1; i <= sampleCount && !isClosed; i++)
				{
					MTime tPos = new MTime(-i * (double)VideoFormat.FrameLength) + GetPosInClip(PreviewModel.Position);
					tPos = tPos.Aligned(VideoFormat.FrameLength);
					if (tPos < GetPosInClip(tStart))
					{
						break;
					}

					//Parse Sample
					int nSize = size;
					List<System.Windows.Point> _points = ParseSample(_M_Player, tPos ,ptr , ref displayTickCount, ref pointIdx, ref nSize);
					// A frame where no point was tracked counts as a miss, and any frame with a
					// tracked point resets the count. With missedPointLimited = 2, two misses are
					// recorded and the third ends the pass.
					if (nSize <= 0)
					{
						if (MissedPtCnt >= missedPointLimited)
						{
							break;
						}
						MissedPtCnt++;
					}
					else
					{
						MissedPtCnt = 0;
					}
					// Merges the tracker's result back into all paths. pointIdx lists the indices
					// that were tracked and is walked in step with j. Untracked points get the
					// (2,2) marker that ModifyPathList looks for. Inserting at the front keeps
					// each path in ascending time.
					for (int j = 0, curIdx = 0; j < size; j++)
					{
						var p = new System.Windows.Point(2, 2);
						if (curIdx < nSize && j == pointIdx[curIdx])
						{
							p = _points[curIdx];
							curIdx++;
						}
						// The time is the clip-relative current position shifted by the offset of
						// tPos from the in-clip current position.
						motionPathList[j].Insert(0, new Tuple<System.Windows.Point, MTime>(p, GetPosInClipRel(PreviewModel.Position) - GetPosInClip(PreviewModel.Position) + tPos));
					}
				}

				//Seek to the Start Position
				if (motionParseMode == MotionParseMode.Both)
				{
					_M_Player.Player.Seek(GetPosInClip(PreviewModel.Position), false, 0, true);
					inlaySample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
					while (inlaySample == null || inlaySample.GetDisplayTickCount() == displayTickCount)
					{
						if (inlaySample != null)
						{
							inlaySample.Release();
						}
						inlaySample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
					}
					displayTickCount = inlaySample.GetDisplayTickCount();
					refData = ConvertSampleToRGBA(inlaySample);
					inlaySample.Release();
					GraphCalculate_MotionTrack_StartTracker(ptr, refData,ref refPointList.ToArray()[0], pointList.Count);
				}
			}
			// The same logic as the backward pass, moving forward one frame at a time up to the
			// clip end and appending to the paths.
			if (motionParseMode == MotionParseMode.Forward || motionParseMode == MotionParseMode.ForwardStep || motionParseMode == MotionParseMode.Both)
			{
				MissedPtCnt = 0;
				for (int i = 1; i <= sampleCount && !isClosed; i++)
				{
					MTime tPos = new MTime(i * (double)VideoFormat.FrameLength) + GetPosInClip(PreviewModel.Position);
					tPos = tPos.Aligned(VideoFormat.FrameLength);
					if (tPos > GetPosInClip(tEnd))
					{
						break;
					}
					
					//Parse Sample
					int nSize = size;
					List<System.Windows.Point> _points = ParseSample(_M_Player, tPos, ptr , ref displayTickCount ,ref pointIdx, ref nSize);
					if (nSize <= 0)
					{
						if (MissedPtCnt >= missedPointLimited)
						{
							break;
						}
						MissedPtCnt++;
					}
					else
					{
						MissedPtCnt = 0;
					}
					for (int j = 0, curIdx = 0; j < size; j++)
					{
						var p = new System.Windows.Point(2, 2);
						if (j == pointIdx[curIdx] && curIdx < nSize)
						{
							p = _points[curIdx];
							curIdx += 1;
						}
						motionPathList[j].Add(new Tuple<System.Windows.Point, MTime>(p, tPos - GetPosInClip(PreviewModel.Position) + GetPosInClipRel(PreviewModel.Position)));
					}
				}
			}
			// isClosed is tested again on the dispatcher because Cancel can fire between the outer
			// check and the marshalled call.
			_M_Player.Shutdown();
			if (isClosed == false)
			{
				pwDispatcher.Invoke(new Action(() =>
				{
					if (isClosed == false)
					{
						pw.Close();
					}
				}));
			}
			return;
			});
			// ShowDialog blocks until the worker closes the window or the user cancels it.
			pw.Cancel += new EventHandler((object s, EventArgs args) => { isClosed = true; });
			pw.Load += new EventHandler((object s, EventArgs args) => { motionParseThrad.Start(); });
			Window mw = Application.Current.MainWindow;
			pw.Owner = mw;
			pw.ShowDialog();
			// Keeps the dispatcher running while waiting, so calls the worker marshals onto it can complete.
			while (!motionParseThrad.Join(10))
			{
				pwDispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
			}
			//reset
			switch (motionParseMode)
			{
				case MotionParseMode.BackwardStep: { _previewModel.M_Transport.Seek(PreviewModel.Position - VideoFormat.FrameLength, 0, false); break; }
				case MotionParseMode.ForwardStep: { _previewModel.M_Transport.Seek(PreviewModel.Position + VideoFormat.FrameLength, 0, false); break; }
			}
			GraphCalculate_MotionTrack_DestroyTrackingManager(ptr);
			return motionPathList;
		}

		/// <summary>
		/// The bitmap reads the sample through its stride, then Height * Width * 4 bytes are copied
		/// from the start of its raw data into a managed array, which outlives the disposed bitmap.
		/// </summary>
		private byte[] ConvertSampleToRGBA(InlaySample sample)
		{
			uint width = sample.GetWidth();
			uint height = sample.GetHeight();
			IopBitmap bmp = new IopBitmap((int)width, (int)height, false);
			sample.ReadBuffer(bmp.RawData, bmp.Width, bmp.Height, bmp.Stride);
			byte[] magDataARGB = new byte[bmp.Height * bmp.Width * 4];
			Marshal.Copy(bmp.RawData, magDataARGB, 0, bmp.Height * bmp.Width * 4);
			bmp.Dispose();
			return magDataARGB;
		}

		/// <summary>
		/// On input, pointCount is the number of points. On return it is the number tracked in this
		/// frame, and pointIdx holds their indices.
		/// </summary>
		private List<System.Windows.Point> ParseSample(IBasePlayerModel _M_Player, MTime position, IntPtr ptr, ref uint displayTickCount,ref int[] pointIdx,ref int pointCount)
		{
			_M_Player.Player.Seek(position, false, 0, false);
			var sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
			// Waits until the tick count changes, so a frame left over from before the seek is
			// never tracked twice.
			while (sample == null || sample.GetDisplayTickCount() == displayTickCount)
			{
				if (sample != null)
				{
					sample.Release();
				}
				sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
			}
			displayTickCount = sample.GetDisplayTickCount();
			byte[] magDataARGB = ConvertSampleToRGBA(sample);
			sample.Release();

			//Get Motion Point from Dll
			TrackPoint[] _points = new TrackPoint[pointCount];
			// Resets pointIdx to 0..pointCount-1 before each call, because GoTracker may overwrite
			// it with only the tracked indices.
			for(int i = 0; i < pointCount;i++)
			{
				pointIdx[i] = i;
			}
			GraphCalculate_MotionTrack_GoTracker(ptr, magDataARGB,position, ref _points[0],ref pointIdx[0],ref pointCount);
			var retPoints = new List<System.Windows.Point>();
			for (int i = 0; i < pointCount; i++)
			{
				retPoints.Add(new System.Windows.Point(_points[i].x,_points[i].y));
			}
			return retPoints;
		}

		//Interpolate missed samples and remove the ones that cannot be interpolated
		private void ModifyPathList(ref List<List<Tuple<System.Windows.Point, MTime>>> motionPathList, int pointCnt, int maxDuration)
		{
			// The mark is the sample whose time equals the current clip-relative position.
			// initialIdx is declared outside the loop, so the search for each path starts where
			// the previous path's search ended.
			int initialIdx = 0;
			int[] modifiedIndex = new int[pointCnt];
			int maxCount = 0;
			for (int i = 0; i < pointCnt; i++)
			{
				MTime currentTimeMark = GetPosInClipRel(PreviewModel.Position);
				int maxSize = motionPathList[i].Count;
				if (maxCount < maxSize)
				{
					maxCount = maxSize;
				}
				while (initialIdx < maxSize && !motionPathList[i][initialIdx].Item2.Equals(currentTimeMark)) { initialIdx++; }
				//Interpolate missed samples after the mark point
				bool finished = false;
				int j = initialIdx + 1;
				while (!finished && j < maxSize)
				{
					var x = motionPathList[i][j].Item1.X;
					// A marker run of length n between valid samples is filled linearly from both
					// ends. Example: with n = 2, k = 0 has scale 2/3 and k = 1 has scale 1/3,
					// placing the samples one third and two thirds of the way from the earlier
					// valid point to the later one.
					if (Math.Abs(x - 2) < 0.0000001)
					{
						int range = maxSize - 1 - j;
						int n = 1;
						for (; n <= range; n++)
						{
							var nx = motionPathList[i][j + n].Item1.X;
							if (Math.Abs(nx - 2) >= 0.0000001)
							{
								break;
							}
						}
						// A marker run that reaches the path's end cannot be bracketed. The pass
						// stops with j at the run's first sample, and everything from there on is
						// removed.
						if (n > range)
						{
							finished = true;
							break;
						}
						else
						{
							for (int k = 0; k < n; k++)
							{
								var p = new System.Windows.Point();
								double scale = (double)(n - k) / (double)(n + 1);
								p.X = scale * motionPathList[i][j - 1].Item1.X + (1 - scale) * motionPathList[i][j + n].Item1.X;
								p.Y = scale * motionPathList[i][j - 1].Item1.Y + (1 - scale) * motionPathList[i][j + n].Item1.Y;
								MTime mark = motionPathList[i][j + k].Item2;
								var tup = new Tuple<System.Windows.Point, MTime>(p, mark);
								motionPathList[i][j + k] = tup;
							}
						}
					}
					if (!finished)
					{
						j++;
					}
				}
				//Remove trailing samples that could not be interpolated
				while (j < motionPathList[i].Count) { motionPathList[i].RemoveAt(j); }
				
				//Interpolate missed samples before the mark point
				finished = false;
				j = initialIdx - 1;
				while (!finished && j >= 0)
				{
					var x = motionPathList[i][j].Item1.X;
					if (Math.Abs(x - 2) < 0.0000001)
					{
						// This mirrors the forward case. Here j + 1 is the newer valid sample and
						// j - n the older one, so k counts back from j.
						int range = j;
						int n = 1;
						for (; n <= range; n++)
						{
							var nx = motionPathList[i][j - n].Item1.X;
							if (Math.Abs(nx - 2) >= 0.0000001)
							{
								break;
							}
						}
						if (n > range)
						{
							finished = true;
							break;
						}
						else
						{
							for (int k = 0; k < n; k++)
							{
								var p = new System.Windows.Point();
								double scale = (double)(n - k) / (double)(n + 1);
								p.X = scale * motionPathList[i][j + 1].Item1.X + (1 - scale) * motionPathList[i][j - n].Item1.X;
								p.Y = scale * motionPathList[i][j + 1].Item1.Y + (1 - scale) * motionPathList[i][j - n].Item1.Y;
								MTime mark = motionPathList[i][j - k].Item2;
								var tup = new Tuple<Point, MTime>(p, mark);
								motionPathList[i][j - k] = tup;
							}
						}
					}
					if (!finished)
					{
						j-=1;
					}
				}
				//Remove leading samples that could not be interpolated
				modifiedIndex[i] = j + 1;
				// Removes j + 1 samples from the front, which are indices 0..j. When the backward
				// pass ran out with j = -1, nothing is removed.
				while (j-- >= 0)
				{
					motionPathList[i].RemoveAt(0);
				}
			}
		}

		//Convert Motion List[in clip relevent Mtime] to Point List[in clip relevent Mtime]
		private List<Tuple<List<System.Windows.Point>, MTime>> ConvertPathListToPointList(List<List<Tuple<System.Windows.Point, MTime>>> motionPathList)
		{
			var pointList = new List<Tuple<List<System.Windows.Point>, MTime>>();
			for (int i = 0, iSize = motionPathList.Count; i < iSize; i++)
			{
				int jSize = motionPathList[i].Count;
				int j = 0, k = 0;
				while (j < jSize)
				{
					MTime curMTime = motionPathList[i][j].Item2;
					for (; k < pointList.Count; k++)
					{
						if (pointList[k].Item2 < curMTime)
						{
							continue;
						}
						break;
					}
					if (k == pointList.Count)
					{
						break;
					}
					if (pointList[k].Item2 == curMTime)
					{
						var cur = motionPathList[i][j].Item1;
						pointList[k].Item1.Add(cur);
					}
					else
					{
						List<System.Windows.Point> curPts = new List<System.Windows.Point>();
						curPts.Add(motionPathList[i][j].Item1);
						pointList.Insert(k, new Tuple<List<System.Windows.Point>, MTime>(curPts, motionPathList[i][j].Item2));
					}
					j++;
				}
				while (j < jSize)
				{
					List<System.Windows.Point> curPts = new List<System.Windows.Point>();
					curPts.Add(motionPathList[i][j].Item1);
					pointList.Add(new Tuple<List<System.Windows.Point>, MTime>(curPts, motionPathList[i][j].Item2));
					j++;
				}
			}
			return pointList;
		}

	}
}
