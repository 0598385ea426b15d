/*
 * Runs a native 3D camera tracker over a clip, stores what it finds on a track-point effect, reads
 * that data back and uses it to place a layer. ObjectAnalyze decodes each frame in the analyze
 * range on a worker thread and feeds it to the tracker, solves the cameras, and reads back
 * per-frame points and a 16-float matrix. Motion3DTrackAnalyze passes that list to
 * Update3DMotionTrackPoint, which writes it to the effect. GetCurMotion3DPoints parses it back for
 * the GetCurTime lookups and for AddLayerPath, which reprojects a quadrilateral through each
 * frame's matrix into keyframes. The native calls must run in this order: Init, AddTrackingImage,
 * SolveAllCameras, the per-frame reads, then ShutDown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.LocalizationTools;
using MediaEditor;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Motion3DTrackEditor
{
	internal partial class Motion3DTrackEditorModel : EditorModel, IMotion3DTrackEditorModel, IPublicInterface
	{
		/// <summary>
		/// nPos is set from GetMotionEffectIndex before the identity check, so the caller gets the
		/// position even when a later step returns early. The method returns silently if the sender
		/// is not an FxStackEffectItem or the object is not an IEffect.
		/// </summary>
		private void OnDeleteEffectPreview(Object sender, ref int nPos)
		{
			FxStackEffectItem fsei = sender as FxStackEffectItem;
			if (null == fsei)
				return;

			IEffect effect = ((IQueryInterface)_document.GetObject(fsei.ObjectID)).As<IEffect>();
			if (null == effect)
				return;

			// 设置预览效果移除的位置
			nPos = GetMotionEffectIndex(fsei.ObjectID, null);

			String projectId = null;
			if (false == GetEffectIdentify(effect, ref projectId, true))
				return;

			// Slave effects are found through the project id from GetEffectIdentify(…, true), and
			// a deletion preview runs for each one in turn.
			IEffect[] slaveEffects = FindSlaveEffects(projectId);
			if (null == slaveEffects || 0 == slaveEffects.Length)
				return;

			foreach (IEffect eff in slaveEffects)
				PreviewDeleteSlaveEffect(eff);
		}

		/// <summary>
		/// 删除子效果，不同于正常删除，内部不再删除子效果，这是为了解决undo、redo时操作异常的bug
		/// </summary>
		private void PreviewDeleteSlaveEffect(IEffect effect)
		{
			// Deletes the slave as a secondary-list subcommand at position 0, then removes its
			// keys through PreviewDeleteEffect, using the project id from GetEffectIdentify(…,
			// false).
			ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
			IDeleteClipEffectCommand command = registry.CreateCommand<IDeleteClipEffectCommand>();
			command.SourceId = effect.ObjectId;
			command.Position = 0;
			command.ListType = EffectUsage.kSecondaryEffect;
			command.SubCommand = true;

			// 不能使用M_CommandSequence，是预览命令，使用M_CommandSequence会同步到插件
			CommandSequence.Execute(command);

			// If the identity lookup fails here, the delete command has already run and only the
			// key removal is skipped.
			String projectId = null;
			if (false == GetEffectIdentify(effect, ref projectId, false))
				return;
		
			// 移除键值
			PreviewDeleteEffect(projectId);
		}

		/// <summary>
		/// Returns the 2D point list (Item3) of the entry whose time equals PreviewModel.Position
		/// exactly. Each call parses the stored effect data again. Entries exist only at AnalyzeIn
		/// plus whole frames, and frames without points have none, so a position between frames or
		/// on such a frame returns null.
		/// </summary>
		public List<Motion2DTrackPoint> GetCurTime3DPoints()
		{
			List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> data = GetCurMotion3DPoints();
			if (null == data)
				return null;

			foreach (Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]> tuple in data)
			{
				if (tuple.Item1 == PreviewModel.Position)
					return tuple.Item3;
			}
			return null;
		}

		/// <summary>
		/// Same exact-time lookup as above, returning the 3D points (Item2).
		/// </summary>
		public List<Motion3DTrackPoint> GetCurTimeOf3DPoints()
		{
			List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> data = GetCurMotion3DPoints();
			if (null == data)
				return null;

			foreach (Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]> tuple in data)
			{
				if (tuple.Item1 == PreviewModel.Position)
					return tuple.Item2;
			}
			return null;
		}

		/// <summary>
		/// Same exact-time lookup, returning the matrix (Item4), which ObjectAnalyze fills with 16
		/// floats from GetCamera.
		/// </summary>
		public float[] GetCurTimeTrackMat()
		{
			List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> data = GetCurMotion3DPoints();
			if (null == data)
				return null;

			foreach (Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]> tuple in data)
			{
				if (tuple.Item1 == PreviewModel.Position)
					return tuple.Item4;
			}

			return null;
		}

		/// <summary>
		/// IsAddLayer is set true by Motion3DTrackAnalyze after a successful analysis and cleared
		/// here once the layer effect is added.
		/// </summary>
		public void AddLayer()
		{
			AddMotion3DLayerEffect();
			IsAddLayer = false;
		}

		/// <summary>
		/// Seeks to the clip-relative position, then busy-polls until a sample arrives whose
		/// display tick count differs from the previous one. This keeps the same frame from being
		/// fed to the tracker twice. The new tick count goes back through ref for the next call,
		/// and each stale sample is released before the next fetch.
		/// </summary>
		private byte[] GetImageRGBData(IBasePlayerModel M_Player, MTime position, ref uint displayTickCount)
		{
			M_Player.Player.Seek(GetPosInClip(position), false, 0, true);
			Braveren.RenroTia.EditorComponents.ClipEditorComponents.InlaySample sample = Braveren.RenroTia.EditorComponents.ClipEditorComponents.InlayConnector.GetCurrentMediaSample(M_Player.hWnd);

			//判断是否获取到了正确的帧
			while (null == sample || sample.GetDisplayTickCount() == displayTickCount)
			{
				if (null != sample)
					sample.Release();
				sample = Braveren.RenroTia.EditorComponents.ClipEditorComponents.InlayConnector.GetCurrentMediaSample(M_Player.hWnd);
			}

			displayTickCount = sample.GetDisplayTickCount();

			// The RGBA bytes are copied out before the sample is released.
			byte[] imageRGB = ConvertSampleToRGBA(sample);
			sample.Release();

			return imageRGB;
		}

		/// <summary>
		/// Unpacks flat native arrays, with 3D points as xyz triples and 2D points as xy pairs. For
		/// example, pointCount 2 and six 3D floats give points (0,1,2) and (3,4,5). If an array's
		/// length does not match pointCount, that list is left empty and no exception is thrown.
		/// </summary>
		private Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]> Get3DTrackTuple(MTime position, float[] _3DPoints, float[] _2dPoints, float[] _trackMat, int pointCount)
		{
			List<Motion3DTrackPoint> _3DPointList = new List<Motion3DTrackPoint>();
			List<Motion2DTrackPoint> _2DPointList = new List<Motion2DTrackPoint>();

			if (null != _3DPoints && _3DPoints.Length == pointCount * 3)
			{
				for (int i = 0; i < pointCount; i++)
				{
					Motion3DTrackPoint _3DPoint = new Motion3DTrackPoint();
					_3DPoint.X = _3DPoints[i * 3];
					_3DPoint.Y = _3DPoints[i * 3 + 1];
					_3DPoint.Z = _3DPoints[i * 3 + 2];
					_3DPointList.Add(_3DPoint);
				}
			}

			if (null != _2dPoints && _2dPoints.Length == pointCount * 2)
			{
				for (int i = 0; i < pointCount; i++)
				{
					Motion2DTrackPoint _2DPoint = new Motion2DTrackPoint();
					_2DPoint.X = _2dPoints[i * 2];
					_2DPoint.Y = _2dPoints[i * 2 + 1];
					_2DPointList.Add(_2DPoint);
				}
			}

			return new Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>(position, _3DPointList, _2DPointList, _trackMat);
		}

		/// <summary>
		/// Returns null if the user cancelled, otherwise one tuple per frame that had points, which
		/// may be an empty list. The worker starts from the dialog's Load handler, and the calling
		/// thread waits in ShowDialog and then joins it.
		/// </summary>
		private List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> ObjectAnalyze(ITrack track, IBaseClip clip)
		{
			List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> motionPathList = new List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>>();

			ProgressWindow pw = new ProgressWindow(StringTranslator.GetString("ProgressWindow.MotionTrackTitle"), StringTranslator.GetString("ProgressWindow.MotionTrack3DTaskDescription"));
			Dispatcher dispatcher = pw.Dispatcher;
			bool isClosed = false;
			MTime analzyeInTime = AnalyzeIn;
			MTime analzyeOutTime = AnalyzeOut;
			IntPtr _trackIntPtr = IntPtr.Zero;

			Thread motionParseThrad = new Thread(new ThreadStart(delegate()
			{
				// The player is created on the worker thread, but SetClip is marshalled to the
				// dialog's dispatcher thread at Send, the highest priority.
				IBasePlayerModel _M_Player = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
				if (_M_Player == null)
					return;

				_M_Player.ForceCPUDisplay = true;
				_M_Player.PlaybackDisplayMode = PlaybackDisplayMode.PS_Default;
				_M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Preview;

				dispatcher.Invoke(DispatcherPriority.Send, (Action)delegate()
				{
					_M_Player.SetClip(clip);
				});

				// 目前的解法是先解一帧，直到解出一帧能用的图像
				_M_Player.Player.Seek(GetPosInClip(PreviewModel.Position), false, 0, true);
				Braveren.RenroTia.EditorComponents.ClipEditorComponents.InlaySample sample = Braveren.RenroTia.EditorComponents.ClipEditorComponents.InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
				while (null == sample)
					sample = Braveren.RenroTia.EditorComponents.ClipEditorComponents.InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);

				uint width = sample.GetWidth();
				uint hight = sample.GetHeight();

				uint displayTickCount = sample.GetDisplayTickCount();

				// The tracker's data file path is built from the application base directory and
				// passed to native code as bytes in the system default ANSI code page.
				String executablePath = AppDomain.CurrentDomain.BaseDirectory + @"GraphCalculate\Motion3DTrack.dat";
				byte[] pathStr = Encoding.Default.GetBytes(executablePath);

				GraphCalculate_3DMotionTrack_Init((int)width, (int)hight, pathStr);

				byte[] imageRGB= ConvertSampleToRGBA(sample);
				sample.Release();

				float[] _2dPoints = new float[1] { 0 };
				float[] _3dPoints = new float[1] { 0 };
				float[] _trackMat = new float[1] { 0 };

				Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]> tuple = null;

				MTime curTime = AnalyzeIn;

				// Counts whole frames in the range. With AnalyzeIn at 0 and AnalyzeOut at 10
				// frames, the loop below handles frames 0 through 9, so totalProgress is 10.
				int totalProgress = (int)(double)((AnalyzeOut - AnalyzeIn) / VideoFormat.FrameLength);
				int curProgress = 0;

				ProgressBarVisible = Visibility.Visible;
				while (AnalyzeOut - curTime >= VideoFormat.FrameLength && !isClosed)
				{
					ProgressStatus = string.Format(LocalizationHelper.GetString("Motion3DTrackEditor.ProgressMessage"), curProgress, totalProgress);
					AnalyzeProgress = 100 * curProgress / (double)totalProgress;

					imageRGB = GetImageRGBData(_M_Player, curTime, ref displayTickCount);

					curTime += VideoFormat.FrameLength;
					curProgress++;

					// The row stride is width * 4 because the image is RGBA. If the tracker
					// rejects an image, feeding stops and solving uses the frames added so far.
					if (false == GraphCalculate_3DMotionTrack_AddTrackingImage((int)width, (int)hight, (int)width * 4, imageRGB))
						break;
				}

				// Solving runs even after a cancel, but the results are read only when isClosed is
				// still false.
				GraphCalculate_3DMotionTrack_SolveAllCameras();

				if (false == isClosed)
				{
					curTime = AnalyzeIn;
					curProgress = 0;

					// curProgress is the tracker's frame index, counted in the order frames were
					// added, so index k is time AnalyzeIn + k frames. Skipped frames still advance
					// both counters, which keeps that alignment.
					while (AnalyzeOut - curTime >= VideoFormat.FrameLength && !isClosed)
					{
						int pointCount = 0;

						pointCount = GraphCalculate_3DMotionTrack_GetPointsCount(curProgress);
			
						if (0 == pointCount)
						{
							curTime += VideoFormat.FrameLength;
							curProgress++;
							continue;
						}

						// The native call fills the arrays through a ref to element 0: 2 floats
						// per 2D point, 3 per 3D point and 16 for the matrix.
						float[] _2dPointsValue = new float[pointCount * 2];
						float[] _3dPointsValue = new float[pointCount * 3];
						_trackMat = new float[16];
						GraphCalculate_3DMotionTrack_GetCamera(curProgress, ref _2dPointsValue[0], ref _3dPointsValue[0], ref _trackMat[0]);

						// Replaces pointCount with the screened count and returns a native handle.
						// GetScreenedPoints then uses that handle to copy the screened points into
						// arrays sized from the new count.
						_trackIntPtr = GraphCalculate_3DMotionTrack_GetScreenedPointsCount((int)width, (int)hight, ref pointCount, _3dPointsValue, _trackMat, _2dPointsValue);

						if (0 == pointCount)
						{
							curTime += VideoFormat.FrameLength;
							curProgress++;
							continue;
						}

						_2dPoints = new float[pointCount * 2];
						_3dPoints = new float[pointCount * 3];
						GraphCalculate_3DMotionTrack_GetScreenedPoints(_trackIntPtr, _3dPointsValue, _2dPointsValue, ref _3dPoints[0], ref _2dPoints[0]);

						// Converts pixel coordinates to fractions of the frame. For example, x =
						// 960 at width 1920 becomes 0.5. The 3D points are left unchanged.
						for (int i = 0; i < pointCount; i++)
						{
							_2dPoints[i * 2] = _2dPoints[i * 2] / width;
							_2dPoints[i * 2 + 1] = _2dPoints[i * 2 + 1] / hight;
						}

						tuple = Get3DTrackTuple(curTime, _3dPoints, _2dPoints, _trackMat, pointCount);

						motionPathList.Add(tuple);

						curTime += VideoFormat.FrameLength;
						curProgress++;
					}
				}

				// If not cancelled, the worker closes the dialog on its own thread, which makes
				// ShowDialog return. isClosed is checked again inside the invoke in case Cancel
				// fired in the meantime.
				ProgressBarVisible = Visibility.Collapsed;
				_M_Player.Shutdown();

				if (!isClosed)
				{
					dispatcher.Invoke((Action)delegate()
					{
						if (!isClosed)
						{
							pw.Close();
							isClosed = false;
						}
					});
				}
			}));

			// Cancel only sets the flag. The worker loops check it on each pass, and after the
			// join it turns the result into null.
			pw.Cancel += delegate(object s, EventArgs args)
			{
				isClosed = true;
			};

			// Starting the worker in Load means the dialog is already pumping messages when the
			// worker's blocking SetClip invoke arrives.
			pw.Load += delegate(object s, EventArgs args)
			{
				motionParseThrad.Start();
			};

			Window window = Application.Current.MainWindow;
			pw.Owner = window;
			pw.ShowDialog();

			// ShowDialog returns when the dialog closes; Join then waits for the worker before the
			// native tracker is shut down, so shutdown never races with the worker. The dispatcher
			// keeps running while waiting, so calls the worker marshals onto it can complete.
			while (!motionParseThrad.Join(10))
			{
				dispatcher.Invoke(DispatcherPriority.Background, (Action)delegate() { });
			}

			// Runs only after the join, so the tracker is not shut down while the worker is still
			// using it.
			GraphCalculate_3DMotionTrack_ShutDown();
			if ( isClosed )
				motionPathList = null;

			return motionPathList;
		}

		/// <summary>
		/// Returns [width, height] of the frame at the preview position. It returns null if no
		/// player can be created or no sample arrives within about 5 seconds, retrying the seek and
		/// fetch every 100 ms. pw is created on the calling thread, so its Dispatcher belongs to
		/// that thread and Invoke runs SetClip inline.
		/// </summary>
		public List<int> GetSampleSize()
		{
			IBasePlayerModel _M_Player = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
			if (_M_Player == null)
				return null;

			ProgressWindow pw = new ProgressWindow(StringTranslator.GetString("ProgressWindow.MotionTrackTitle"), StringTranslator.GetString("ProgressWindow.MotionTrack3DTaskDescription"));
			Dispatcher dispatcher = pw.Dispatcher;

			_M_Player.ForceCPUDisplay = true;
			_M_Player.PlaybackDisplayMode = PlaybackDisplayMode.PS_Default;
			_M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Preview;

			_M_Player.ForceCPUDisplay = true;
			_M_Player.PlaybackDisplayMode = PlaybackDisplayMode.PS_Default;
			_M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Preview;

			dispatcher.Invoke(DispatcherPriority.Send, (Action)delegate()
			{
				_M_Player.SetClip(_parentTrack.GetClip(_clipIndex).As<IBaseClip>());
			});

			// 目前的解法是先解一帧，直到解出一帧能用的图像
			_M_Player.Player.Seek(GetPosInClip(PreviewModel.Position), false, 0, true);
			Braveren.RenroTia.EditorComponents.ClipEditorComponents.InlaySample sample = Braveren.RenroTia.EditorComponents.ClipEditorComponents.InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);

			DateTime startTime = DateTime.Now;
			TimeSpan maxTimeSpan = new TimeSpan(0, 0, 5);

			// 循环超时时间
			while (null == sample && (DateTime.Now - startTime) <= maxTimeSpan)
			{
				// 增设一次尝试，解决速度太快导致第二次尝试仍没有获取到Sample的问题
				_M_Player.Player.Seek(GetPosInClip(PreviewModel.Position), false, 0, true);
				sample = Braveren.RenroTia.EditorComponents.ClipEditorComponents.InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
				Thread.Sleep(100);
			}

			if (null == sample)
				return null;

			List<int> widthWithHeightList = new List<int>();
			widthWithHeightList.Add((int)sample.GetWidth());
			widthWithHeightList.Add((int)sample.GetHeight());

			_M_Player.Shutdown();

			return widthWithHeightList;
		}

		/// <summary>
		/// Adds the effect identified by Motion3DTrackPointID to the clip at _clipIndex on the
		/// parent track, as a full-edit, non-simulated subcommand.
		/// </summary>
		public void Add3DMotionTrackPoint()
		{
			var g = PublicInterface.Get<ICommandRegistry>();
			var iface = g.CreateCommand<IMotionTrackEffectAddCommand>();
			iface.SetSequence(_parentSequence.ObjectId);
			iface.SetEditMode(SequenceEditMode.kSequenceEditFull);
			iface.TrackIndex = _parentSequence.GetTrackIndex(_parentTrack);
			iface.ClipIndex = _clipIndex;
			iface.EffectID = Motion3DTrackPointID;
			iface.PresetID = 0;
			iface.Simulate = false;
			iface.EffectName = "Motion3DTrackPoint";
			iface.SubCommand = true;
			CommandSequence.Execute(iface);
		}

		/// <summary>
		/// Builds a single action from the whole analysis list with BuildMotion3DTrackPointAction,
		/// using the clip-relative preview position and the effect duration. The action is written
		/// to the track-point parameter with keys snapping within one frame. The method returns
		/// silently if the effect or the registry is missing.
		/// </summary>
		private void Update3DMotionTrackPoint(List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> motinPathList)
		{
			IEffect motionTrackPointEffect = GetMotion3DTrackPointEffect();
			if (null == motionTrackPointEffect)
				return;

			OperatorInterpolationAction action1 = BuildMotion3DTrackPointAction(motinPathList, GetPosInClipRel(PreviewModel.Position), TlRecOut - TlRecIn);
			action1.ParameterID = Motion3DTrackPointParameterID;

			List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
			actions.Add(action1);

			var g = PublicInterface.Get<ICommandRegistry>();
			if (null == g)
				return;

			var updateCommand = g.CreateCommand<IMotionTrackEffectUpdateCommand>();
			updateCommand.SetSequence(_rootSequence.ObjectId);
			updateCommand.SetEditMode(SequenceEditMode.kEffectEditRecordIn);
			updateCommand.SetEffectIds(new ID[] { motionTrackPointEffect.ObjectId });
			updateCommand.SetActions(actions.ToArray());
			updateCommand.KeySnapTolerance = VideoFormat.FrameLength;
			updateCommand.Simulate = false;
			updateCommand.EffectDuration = TlRecOut - TlRecIn;
			updateCommand.Subcommand = false;
			CommandSequence.Execute(updateCommand);
		}

		/// <summary>
		/// Returns false when analysis was cancelled or the empty-result dialog returns true; any
		/// other outcome returns true. On a non-empty result it stores the data, enables AddLayer,
		/// leaves in/out mode and sets IsNeedReAnalyze.
		/// </summary>
		private bool Motion3DTrackAnalyze()
		{
			List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> motionPathList = ObjectAnalyze(_parentTrack, _parentTrack.GetClip(_clipIndex).As<IBaseClip>());

			if (null != motionPathList)
			{
				if (motionPathList.Count == 0)
				{
					AnalyzeFailedDialog saveDialog = new AnalyzeFailedDialog();
					Window window = Application.Current.MainWindow;
					saveDialog.Owner = window;
					saveDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
					bool? result = saveDialog.ShowDialog();
					if (result == true)
						return false;
				}
				else
				{
					Update3DMotionTrackPoint(motionPathList);
					IsAddLayer = true;
					IsAnalyzeInOutMode = false;
					IsNeedReAnalyze = true;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// A NaN argument leaves that bound unchanged. In is capped at TlRecOut minus one frame,
		/// and Out is floored at TlRecIn plus one frame. For example, with a frame length of 1,
		/// TlRecOut 100 and AnalyzeOut 50, the call (150, NaN) gives In 99 and pushes Out to 100.
		/// When both arguments are given, each is clamped only against the record bounds, not
		/// against the other.
		/// </summary>
		public void SetAnalyzeInOut(double arg1, double arg2)
		{
			if (false == Double.IsNaN(arg1))
			{
				MTime analyzeIn = (MTime)Math.Min(arg1, (double)(TlRecOut - VideoFormat.FrameLength));

				if (Double.IsNaN(arg2) && AnalyzeOut < analyzeIn + VideoFormat.FrameLength)
					AnalyzeOut = analyzeIn + VideoFormat.FrameLength;

				AnalyzeIn = analyzeIn;
			}

			// 设置预览退出时间
			if (false == Double.IsNaN(arg2))
			{
				MTime analyzeOut = (MTime)Math.Max(arg2, (double)(TlRecIn + VideoFormat.FrameLength));
				if (Double.IsNaN(arg1) && AnalyzeIn > analyzeOut - VideoFormat.FrameLength)
					AnalyzeIn = analyzeOut - VideoFormat.FrameLength;

				AnalyzeOut = analyzeOut;
			}
		}

		private List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> GetCurMotion3DPoints()
		{
			IEffect effect = GetMotion3DTrackPointEffect();
			IOperatorProperty property = (null == effect) ? null : ((IAccessProperty) effect).GetProperty(SourceCategories.Effect);

			// kMotion track point represent
			int kMotion3DTrackData = 0;

			// Parameter 0 holds the whole analysis as one byte blob, read by interpolating at time
			// 0 and not per frame. If the effect, property, parameter or blob is missing, the
			// method returns null.
			IParameter parameter = (null == property) ? null : property.GetParameter(kMotion3DTrackData);
			TypedParameterValue<byte[]> tpv = (null == parameter) ? null : parameter.InterpolatedValue((MTime)0d) as TypedParameterValue<byte[]>;
			if (null == tpv)
				return null;

			return ParseMotion3DTrackPointInfo(tpv.Value);
		}

		// 捕捉图层小矩形，投影到3D空间
		private void AddLayerPath(IEffect effect)
		{
			// Reprojects _polygonPoint3D through each stored frame's matrix to get four 2D corners
			// and four 3D corners. Both paths are then written as keyframes on the given effect.
			List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> motionPathList = GetCurMotion3DPoints();
			if (null == motionPathList)
				return;

			// The player is used only to learn the frame size and is shut down before the
			// reprojection starts.
			IBasePlayerModel _M_Player = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
			if (_M_Player == null)
				return;

			ProgressWindow pw = new ProgressWindow(StringTranslator.GetString("ProgressWindow.MotionTrackTitle"), StringTranslator.GetString("ProgressWindow.MotionTrack3DTaskDescription"));
			Dispatcher dispatcher = pw.Dispatcher;

			_M_Player.ForceCPUDisplay = true;
			_M_Player.PlaybackDisplayMode = PlaybackDisplayMode.PS_Default;
			_M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Preview;

			dispatcher.Invoke(DispatcherPriority.Send, (Action)delegate()
			{
				_M_Player.SetClip(_parentTrack.GetClip(_clipIndex).As<IBaseClip>());
			});

			// 目前的解法是先解一帧，直到解出一帧能用的图像
			_M_Player.Player.Seek(GetPosInClip(PreviewModel.Position), false, 0, true);
			Braveren.RenroTia.EditorComponents.ClipEditorComponents.InlaySample sample = Braveren.RenroTia.EditorComponents.ClipEditorComponents.InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
			while (null == sample)
				sample = Braveren.RenroTia.EditorComponents.ClipEditorComponents.InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);

			uint width = sample.GetWidth();
			uint hight = sample.GetHeight();

			_M_Player.Shutdown();

			List<Tuple<List<Point>, MTime>> pointPathlist = new List<Tuple<List<Point>, MTime>>();
			List<Tuple<List<Motion3DTrackPoint>, MTime>> movePath3DList = new List<Tuple<List<Motion3DTrackPoint>, MTime>>();

			float[] xyList = new float[8];
			float[] xyzList = new float[12];

			for (int i = 0; i < motionPathList.Count; i++)
			{
				// The native call writes 8 floats (four xy corners) and 12 floats (four xyz
				// corners). The buffers are reused on every pass, so their values are copied into
				// new lists each time.
				GraphCalculate_3DMotionTrack_ReprojectQuardrangle((int)width, (int)hight, motionPathList[i].Item4, _polygonPoint3D, ref xyList[0], ref xyzList[0]);

				List<Point> point2DList = new List<Point>();
				List<Motion3DTrackPoint> point3DList = new List<Motion3DTrackPoint>();

				for (int j = 0; j < 4; j++)
				{
					Motion3DTrackPoint _3DPoint = new Motion3DTrackPoint();
					_3DPoint.X = xyzList[j * 3];
					_3DPoint.Y = xyzList[j * 3 + 1];
					_3DPoint.Z = xyzList[j * 3 + 2];

					point3DList.Add(_3DPoint);
					point2DList.Add(new Point(xyList[j * 2], xyList[j * 2 + 1]));
				}

				// Times are stored as a fraction of the effect duration. For example, a frame at
				// 50 in an effect 200 long gives 0.25.
				movePath3DList.Add(new Tuple<List<Motion3DTrackPoint>, MTime>(point3DList, motionPathList[i].Item1 / (TlRecOut - TlRecIn)));
				pointPathlist.Add(new Tuple<List<Point>, MTime>(point2DList, motionPathList[i].Item1 / (TlRecOut - TlRecIn)));
			}

			// Each path is encoded as a byte blob and inserted as a linear keyframe at the preview
			// position. The 3D path and 2D path go to two parameters in one top-level command.
			byte[] motion3DDatas = BuildMotionTrack3DInfo(movePath3DList);
			var registry = PublicInterface.Get<ICommandRegistry>();
			var interpolationCommand = registry.CreateCommand<IEffectInterpolationCommand>();
			interpolationCommand.EffectId = effect.ObjectId;
			List<OperatorInterpolationAction> acitons = new List<OperatorInterpolationAction>();

			OperatorInterpolationAction action1 = new OperatorInterpolationAction();
			action1.type = OperatorInterpolationActionType.InsertKeyFrame;
			action1.ParameterID = Motion3DObject3DPathID;
			action1.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Unknown, motion3DDatas), PreviewModel.Position), null, InterpolationTypes.linear, TimeInterpolation.linear);

			acitons.Add(action1);

			byte[] motionTrackData = BuildMotionTrackInfo(pointPathlist);
			OperatorInterpolationAction action2 = new OperatorInterpolationAction();
			action2.type = OperatorInterpolationActionType.InsertKeyFrame;
			action2.ParameterID = Motion3DObjectPathID;
			action2.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Unknown, motionTrackData), PreviewModel.Position), null, InterpolationTypes.linear, TimeInterpolation.linear);

			acitons.Add(action2);

			interpolationCommand.SubCommand = false;
			interpolationCommand.SetActions(acitons.ToArray());
			interpolationCommand.Simulate = false;
			interpolationCommand.EffectDuration = TlRecOut - TlRecIn;
			interpolationCommand.KeySnapTolerance = VideoFormat.FrameLength;
			CommandSequence.Execute(interpolationCommand);
		}

		/// <summary>
		/// On a SelectIndex change, sets Select2DIndex to the _inputPropList index whose ObjectId
		/// matches the selected sub-object. It is set to -1 when the selection is out of range, the
		/// list is null or empty, or nothing matches. Other property changes are ignored.
		/// </summary>
		private void OnFx3DObjectsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "SelectIndex")
			{
				if (Fx3DObjects.SelectIndex < 0 || Fx3DObjects.SelectIndex >= Fx3DObjects.SubFxObjects.Count || null == _inputPropList || 0 == _inputPropList.Count)
				{
					Select2DIndex = -1;
					return;
				}
				
				for (int i = 0; i < _inputPropList.Count; i++)
				{
					if (_inputPropList[i].ObjectId == Fx3DObjects.SubFxObjects[Fx3DObjects.SelectIndex].ObjectID)
					{
						Select2DIndex = i;
						return;
					}
				}

				Select2DIndex = -1;
			}
		}

		private void OnAddObjectSlave(IEffect effect)
		{
		}
	}
}
