/*
 * Tracks user-picked points through a clip's frames and turns the result into a motion path. It
 * also holds the editor model's selection, edit-mode, source and split-graph accessors.
 * MotionTrackObjectAnalysis drives the tracking chain. ObjectObjectAnalysis decodes frames on a
 * worker thread behind a modal progress window and records one time-stamped path per point.
 * ModifyPathList fills lost frames by interpolation and trims ends that are never recovered, and
 * ConvertPathListToPointList regroups the paths into per-frame point lists for
 * ExecuteMotionPathChanged. The other members read and change shared model state such as
 * SelectIndex, the selected graph and the current source, and raise property-change notifications.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using AppFramework = Braveren.AppFramework;
using JalreVia = Braveren.RenroTia.ElromexTools.JalreVia;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.TaltaNia.AssetDb;
using System.Windows.Documents;
using System.Xml.Linq;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using System.Runtime.InteropServices;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace MontageTemplateEditor
{
    /// <summary>
    /// Model for the Montage Template editor.
    /// </summary>
    public partial class MontageTemplateEditorModel : EditorModel, IMontageTemplateEditorModel
    {
        #region Public Custom Properties

        /// <summary>
        /// Runs the native tracker frame by frame from the preview position and returns one list
        /// per input point, each holding (position, time) pairs in ascending time order. A frame
        /// where a point was not found is recorded with the placeholder point (2.0, 2.0), which
        /// ModifyPathList later recognises. The list is filled on a worker thread and returned only
        /// after that thread has been joined.
        /// </summary>
        private List<List<Tuple<System.Windows.Point, MTime>>> ObjectObjectAnalysis(ITrack track, IBaseClip clip, MotionTrackParaseMode motionParseMode, List<System.Windows.Point> pointList, int missedPointLimited)
        {
            // Entry i of this list is the path of pointList[i]. The start entry is added by the
            // worker thread, backward results are inserted in front and forward results are
            // appended.
            List<List<Tuple<System.Windows.Point, MTime>>> motionPathList = new List<List<Tuple<System.Windows.Point, MTime>>>();

            // With no points there is nothing to track, so the caller gets an empty list rather
            // than null.
            if (null == pointList || pointList.Count <= 0)
                return motionPathList;

            // sampleCount caps how many frames each pass may visit. The continuous modes use
            // UInt32.MaxValue, so those passes end only at the clip bound, the miss limit or a
            // cancel.
            UInt32 sampleCount = 0;
            switch (motionParseMode)
            {
                case MotionTrackParaseMode.Backward:
                    {
                        sampleCount = UInt32.MaxValue;
                        break;
                    }
                case MotionTrackParaseMode.BackwareStep:
                    {
                        // A single step back that would land before the transport range start does
                        // nothing and returns the empty list before any window or thread is
                        // created.
                        if ((PreviewModel.Position - VideoFormat.FrameLength).Aligned((double)VideoFormat.FrameLength) < PreviewModel.M_Transport.Range_Start)
                            return motionPathList;

                        sampleCount = 1;
                        break;
                    }
                case MotionTrackParaseMode.Both:
                    {
                        sampleCount = UInt32.MaxValue;
                        break;
                    }
                case MotionTrackParaseMode.ForwardStep:
                    {
                        // Mirror of the backward-step check: a step past the transport range end
                        // returns the empty list.
                        if ((PreviewModel.Position + VideoFormat.FrameLength).Aligned((double)VideoFormat.FrameLength) > PreviewModel.M_Transport.Range_End)
                            return motionPathList;

                        sampleCount = 1;
                        break;
                    }
                case MotionTrackParaseMode.Forward:
                    {
                        sampleCount = UInt32.MaxValue;
                        break;
                    }
            }
            // The progress window is shown modally below; its Load event starts the worker and its
            // Cancel event sets isClosed, which both tracking loops poll.
            ProgressWindow pw = new ProgressWindow(StringTranslator.GetString("ProgressWindow.MotionTrackTitle"), StringTranslator.GetString("ProgressWindow.MotionTrackTaskDescription"));
            var dispatcher = pw.Dispatcher;
            bool isClosed = false;
            // The clip's times at selectors 0 and 1 bound the backward and forward passes; frames
            // outside them are never sampled.
            MTime tStart = (MTime)track.GetClipTime(track.GetClipIndex(clip.ObjectId), 0);
            MTime tEnd = (MTime)track.GetClipTime(track.GetClipIndex(clip.ObjectId), 1);

            // thePtr is created on the worker thread and destroyed on the calling thread after
            // Join, so the native manager outlives every tracker call.
            IntPtr thePtr = IntPtr.Zero;
            // Counts consecutive frames in which no point was found; each pass resets it and stops
            // once it has reached missedPointLimited.
            int MissedPtCnt = 0;

            IDbObject dbObject = SequenceHelper.GetClipDbObject(clip);
            // Without a database object for the clip there is no document to play, so null is
            // returned; the caller treats null as nothing to apply.
            if (dbObject == null) return null;
            Thread motionParseThrad = new Thread(() =>
            {
                // The worker opens its own read-only document and player so decoding does not move
                // the editor's preview player.
                IDocumentManager documentManager = AppFramework.PublicInterface.Get<IDocumentManager>();
                IDocument doc = documentManager.OpenReadOnlyDocument(dbObject.Record.Guid);

                IBasePlayerModel playerModel = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();

                if ( null == playerModel ) return;

                // CPU display and preview quality are set before SetDocument so the samples read
                // back through InlayConnector come from this configuration.
                playerModel.ForceCPUDisplay = true;
                playerModel.PlaybackDisplayMode = PlaybackDisplayMode.PS_Default;
                playerModel.PlaybackQualityMode = PlaybackQuality.PQ_Preview;

                playerModel.SetDocument(doc, null);
                playerModel.Player.Seek(PreviewModel.Position, false);

                // Polls until the player has produced a first sample at the preview position; that
                // frame is the reference the tracker starts from.
                InlaySample currentSample = InlayConnector.GetCurrentMediaSample(playerModel.hWnd);

                while ( null == currentSample )
                {
                    currentSample = InlayConnector.GetCurrentMediaSample(playerModel.hWnd);
                }

                uint nWidth = currentSample.GetWidth();
                uint nHeight = currentSample.GetHeight();
                uint theDisplayTick = currentSample.GetDisplayTickCount();
                // The frame size and its RGBA buffer feed the tracker setup below; theDisplayTick
                // remembers which displayed sample was last consumed.
                Byte[] theBuffer = ConvertSampleToRGBA(currentSample);
                List<TrackPoint> thePoints = new List<TrackPoint>();
                int nCount = pointList.Count;
                int[] trackpointResultNumbers = new int[nCount];
                // Builds the native point array and seeds each path with the user's point at the
                // preview position, so every path contains the start time that ModifyPathList
                // searches for.
                for (int i = 0; i < pointList.Count; i++)
                {
                    TrackPoint oneTrackPoint = new TrackPoint();
                    oneTrackPoint.x = (float)pointList[i].X;
                    oneTrackPoint.y = (float)pointList[i].Y;
                    thePoints.Add(oneTrackPoint);
                    motionPathList.Add(new List<Tuple<System.Windows.Point, MTime>>());
                    motionPathList[i].Add(new Tuple<System.Windows.Point, MTime>(pointList[i], PreviewModel.Position));
                }

                // The row stride passed is width * 4 because the buffer holds four bytes per RGBA
                // pixel.
                thePtr = GraphCalculate_MotionTrack_InitTrackingManager((int)nWidth, (int)nHeight, (int)nWidth * 4, pointList.Count);
                // Passing the first element of a freshly made array by reference hands the native
                // call the contiguous block of all points.
                GraphCalculate_MotionTrack_StartTracker(thePtr, theBuffer, ref thePoints.ToArray()[0], pointList.Count);

                // Backward pass for Backward, BackwareStep and Both; it walks frames i = 1, 2, …
                // before the preview position.
                if ( motionParseMode == MotionTrackParaseMode.Backward || motionParseMode == MotionTrackParaseMode.BackwareStep || motionParseMode == MotionTrackParaseMode.Both)
                {
                    MissedPtCnt = 0;
                    for (int i = 1; i <= sampleCount && !isClosed; i++)
                    {
                        // Example with a 40 ms frame and position 1000 ms: i = 1 gives 960 ms, i =
                        // 2 gives 920 ms, each aligned to a frame boundary before it is compared
                        // with tStart.
                        MTime nextPosition = new MTime(-i * VideoFormat.FrameLength) + PreviewModel.Position;
                        nextPosition = nextPosition.Aligned(VideoFormat.FrameLength);
                        if (nextPosition < tStart)
                        {
                            break;
                        }
                        int trackpointCount = nCount;
                        // trackpointCount is reset to nCount before each call. ParseSample writes
                        // back how many points it found and which indices they are in
                        // trackpointResultNumbers, and it updates theDisplayTick.
                        List<System.Windows.Point> trackpoints = ParseSample(playerModel, nextPosition, thePtr, ref theDisplayTick, ref trackpointResultNumbers, ref trackpointCount);
                        // A frame with no found points counts as a miss. With a limit of 30,
                        // thirty consecutive misses are still recorded as placeholders and the
                        // thirty-first ends the pass, while any hit resets the count.
                        if (trackpointCount <= 0)
                        {
                            if (MissedPtCnt >= missedPointLimited)
                                break;
                            MissedPtCnt++;
                        }
                        else
                        {
                            MissedPtCnt = 0;
                        }
                        // Merges the found points back by index: a walks every point and b walks
                        // the found list, so the lists line up only when trackpointResultNumbers
                        // is ascending. Example: nCount 3 with found indices [0, 2] gives point 0
                        // trackpoints[0], point 1 the placeholder and point 2 trackpoints[1].
                        int a = 0, b = 0;
                        for (; a < nCount; a++)
                        {
                            System.Windows.Point insertedPt = new System.Windows.Point(2.0, 2.0);
                            if (b < trackpointCount && a == trackpointResultNumbers[b])
                            {
                                insertedPt = trackpoints[b];
                                b++;
                            }
                            // Inserting at index 0 keeps each path in ascending time order while
                            // the pass moves backward; the stored time equals nextPosition.
                            motionPathList[a].Insert(0, new Tuple<System.Windows.Point, MTime>(insertedPt, PreviewModel.Position - PreviewModel.Position + nextPosition));
                        }
                    }
                    // In Both mode the forward pass must start from the user's points at the
                    // preview position, not from where the backward pass ended. The player is
                    // seeked back and the tracker is restarted with the original points.
                    if (motionParseMode == MotionTrackParaseMode.Both)
                    {
                        playerModel.Player.Seek(PreviewModel.Position, false);
                        currentSample = InlayConnector.GetCurrentMediaSample(playerModel.hWnd);
                        // Waits for a sample whose display tick differs from the last one
                        // consumed, so a stale frame from the backward pass is not fed to the
                        // tracker. Each stale sample is released before polling again.
                        while ( currentSample == null || currentSample.GetDisplayTickCount() == theDisplayTick )
                        {
                            if ( currentSample != null )
                                currentSample.Release();
                            currentSample = InlayConnector.GetCurrentMediaSample(playerModel.hWnd);
                        }
                        theDisplayTick = currentSample.GetDisplayTickCount();
                        theBuffer = ConvertSampleToRGBA(currentSample);
                        GraphCalculate_MotionTrack_StartTracker(thePtr, theBuffer, ref thePoints.ToArray()[0], pointList.Count);
                    }
                }

                // Forward pass for Forward, ForwardStep and Both, following the same miss and
                // merge rules as the backward pass but bounded by tEnd.
                if (motionParseMode == MotionTrackParaseMode.Forward || motionParseMode == MotionTrackParaseMode.ForwardStep || motionParseMode == MotionTrackParaseMode.Both)
                {
                    MissedPtCnt = 0;
                    for (int i = 1; i <= sampleCount && !isClosed; i++)
                    {
                        MTime nextPosition = new MTime(i * VideoFormat.FrameLength) + PreviewModel.Position;
                        nextPosition = nextPosition.Aligned(VideoFormat.FrameLength);
                        if (nextPosition > tEnd)
                        {
                            break;
                        }
                        int trackpointCount = nCount;
                        List<System.Windows.Point> trackpoints = ParseSample(playerModel, nextPosition, thePtr, ref theDisplayTick, ref trackpointResultNumbers, ref trackpointCount);
                        if (trackpointCount <= 0)
                        {
                            if (MissedPtCnt >= missedPointLimited)
                                break;
                            MissedPtCnt++;
                        }
                        else
                        {
                            MissedPtCnt = 0;
                        }
                        int a = 0, b = 0;
                        for (; a < nCount; a++)
                        {
                            System.Windows.Point insertedPt = new System.Windows.Point(2.0, 2.0);
                            if (a == trackpointResultNumbers[b] && b < trackpointCount)
                            {
                                insertedPt = trackpoints[b];
                                b++;
                            }
                            // Appending keeps forward results after the start entry; the stored
                            // time equals nextPosition.
                            motionPathList[a].Add(new Tuple<System.Windows.Point, MTime>(insertedPt, nextPosition - PreviewModel.Position + PreviewModel.Position));
                        }
                    }
                }
                // The worker's document and player are released before the window is closed,
                // whether or not the user cancelled.
                documentManager.CloseDocument(doc.DocumentId);
                playerModel.Shutdown();

                // When the user cancelled, the window is already closing, so the worker only
                // closes it on normal completion. The call is marshalled through the window's
                // dispatcher because the worker thread does not own it.
                if (isClosed == false)
                {
                    dispatcher.Invoke(() => { pw.Close(); });
                }
                return;
            });
            pw.Cancel += (s, args) =>
            {
                isClosed = true;
            };
            // Starting the worker on Load ensures the window exists before the worker can try to
            // close it.
            pw.Load += (s, args) =>
            {
                motionParseThrad.Start();
            };
            Window window = System.Windows.Application.Current.MainWindow;
            pw.Owner = window;
            // ShowDialog blocks here until the window closes, either by the worker at the end or
            // by the user's cancel.
            pw.ShowDialog();
            // Join makes sure motionPathList and thePtr are no longer used by the worker before
            // the result is returned and the manager is destroyed.
            motionParseThrad.Join();

            // After a single-step run the transport moves one frame in the stepped direction, so
            // repeated steps walk through the clip.
            switch (motionParseMode)
            {
                case MotionTrackParaseMode.BackwareStep:
                    PreviewModel.M_Transport.Seek(PreviewModel.Position - VideoFormat.FrameLength, 0, false);
                    break;
                case MotionTrackParaseMode.ForwardStep:
                    PreviewModel.M_Transport.Seek(PreviewModel.Position + VideoFormat.FrameLength, 0, false);
                    break;
            }
            GraphCalculate_MotionTrack_DestroyTrackingManager(thePtr);
            return motionPathList;
        }

        /// <summary>
        /// Repairs each point's path in place around the entry whose time equals the preview
        /// position. Moving outward in each direction, every run of placeholder points that ends in
        /// a real point is replaced by straight-line interpolation. A run that reaches the path's
        /// end without recovering is cut off together with everything beyond it.
        /// </summary>
        private void ModifyPathList(ref List<List<Tuple<System.Windows.Point, MTime>>> motionPathList, int pointCnt, int maxDuration)
        {
            // Placeholder entries are recognised by an X within 1e-7 of 2.0 instead of by exact
            // equality.
            const double precsrv = 1e-7;
            int CombineBeginIdx = 0;

            int[] trackpointPathLength = new int[pointCnt];
            int maxPointPathLength = 0;

            for (int i = 0; i < pointCnt; i++)
            {
                MTime startTime = PreviewModel.Position;

                int thisPathCnt = motionPathList[i].Count;

                if (maxPointPathLength < thisPathCnt) maxPointPathLength = thisPathCnt;

                // Advances to the entry stamped with the preview position, the seed added by
                // ObjectObjectAnalysis; the forward scan starts just after it.
                while (CombineBeginIdx < thisPathCnt && !motionPathList[i][CombineBeginIdx].Item2.Equals(startTime))
                    CombineBeginIdx++;

                bool b_ContinueTrackResultFound = false;
                int j = CombineBeginIdx + 1;

                // handle the part after the start time: fill missed points, cut off the tail that is never recovered
                while (!b_ContinueTrackResultFound && j < thisPathCnt)
                {
                    double pointX = motionPathList[i][j].Item1.X;

                    // On a placeholder at j, sampleInterval counts forward to the first real
                    // point. If none remains before the end, the flag stops the scan and leaves j
                    // at the start of the unrecovered tail.
                    if (Math.Abs(pointX - 2.0) < precsrv)
                    {
                        int remainPoints = (thisPathCnt - 1 - j);
                        int sampleCount = remainPoints;
                        int sampleInterval = 1;
                        for (; sampleInterval <= sampleCount; sampleInterval++)
                        {
                            double val = motionPathList[i][j + sampleInterval].Item1.X;

                            if (!(Math.Abs(val - 2.0) < precsrv))
                                break;
                        }
                        if (sampleInterval > sampleCount)
                        {
                            b_ContinueTrackResultFound = true;
                        }
                        else
                        {
                            for (int k = 0; k < sampleInterval; k++)
                            {
                                // Spreads the run evenly between the point before it and the first
                                // real point after it. Example: (10,10) at j-1, two placeholders,
                                // (40,40) at j+2 gives sampleInterval 2, pval 2/3 then 1/3, so the
                                // fills are (20,20) and (30,30).
                                double pval = (double)(sampleInterval - k) / (sampleInterval + 1);
                                System.Windows.Point newval = new System.Windows.Point();
                                newval.X = pval * (motionPathList[i][j - 1].Item1.X) + (1.0 - pval) * (motionPathList[i][j + sampleInterval].Item1.X);
                                newval.Y = pval * (motionPathList[i][j - 1].Item1.Y) + (1.0 - pval) * (motionPathList[i][j + sampleInterval].Item1.Y);
                                MTime newstime = motionPathList[i][j + k].Item2;
                                Tuple<System.Windows.Point, MTime> newITuple;
                                newITuple = new Tuple<System.Windows.Point, MTime>(newval, newstime);
                                motionPathList[i][j + k] = (newITuple);
                            }
                        }
                    }
                    // j moves one step at a time even after a fill; the filled entries are no
                    // longer placeholders, so the scan simply passes over them.
                    if (!b_ContinueTrackResultFound)
                    {
                        j++;
                    }
                }

                // Removes the unrecovered tail; when every run was filled, j already equals Count
                // and nothing is removed.
                while (j < motionPathList[i].Count)
                {
                    motionPathList[i].RemoveAt(j);
                }
                b_ContinueTrackResultFound = false;
                j = CombineBeginIdx - 1;
                // handle the part before the start time: fill missed points, cut off the head that is never recovered
                while (!b_ContinueTrackResultFound && j >= 0)
                {
                    double pointX = motionPathList[i][j].Item1.X;

                    // Mirror of the forward repair for entries before the start: the run is
                    // counted toward index 0, and interpolation runs between j+1 and the first
                    // real point below the run.
                    if (Math.Abs(pointX - 2.0) < precsrv)
                    {
                        int pointCount = j;
                        int sampleCount = pointCount;
                        int sampleInterval = 1;
                        for (; sampleInterval <= sampleCount; sampleInterval++)
                        {
                            double val = motionPathList[i][j - sampleInterval].Item1.X;

                            if (!(Math.Abs(val - 2.0) < precsrv))
                                break;
                        }
                        if (sampleInterval > sampleCount)
                        {
                            b_ContinueTrackResultFound = true;
                        }
                        else
                        {
                            for (int k = 0; k < sampleInterval; k++)
                            {
                                double pval = (double)(sampleInterval - k) / (sampleInterval + 1);
                                System.Windows.Point newval = new System.Windows.Point();
                                newval.X = pval * (motionPathList[i][j + 1].Item1.X) + (1.0 - pval) * (motionPathList[i][j - sampleInterval].Item1.X);
                                newval.Y = pval * (motionPathList[i][j + 1].Item1.Y) + (1.0 - pval) * (motionPathList[i][j - sampleInterval].Item1.Y);
                                MTime newstime = motionPathList[i][j - k].Item2;
                                Tuple<System.Windows.Point, MTime> newITuple;
                                newITuple = new Tuple<System.Windows.Point, MTime>(newval, newstime);
                                motionPathList[i][j - k] = (newITuple);
                            }
                        }
                    }
                    if (!b_ContinueTrackResultFound)
                    {
                        j--;
                    }
                }
                // If the head was unrecovered, j is the last index of that head, and the loop
                // below removes j+1 entries from the front. Example: j = 2 removes indices 0 to 2.
                // If the scan passed index 0, j is -1 and nothing is removed.
                trackpointPathLength[i] = j + 1;
                while (j-- >= 0)
                {
                    motionPathList[i].RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Regroups per-point paths into a time-ordered list of frames, each holding the points
        /// recorded at that time, in path order. Example: paths [(a,t1),(b,t2)] and [(c,t2),(d,t3)]
        /// give t1:[a], t2:[b,c], t3:[d]. Because trimmed paths can differ in length, frames near
        /// the ends may hold fewer points than there are paths.
        /// </summary>
        private List<Tuple<List<System.Windows.Point>, MTime>> ConvertPathListToPointList(List<List<Tuple<System.Windows.Point, MTime>>> motionPathList)
        {
            List<Tuple<List<System.Windows.Point>, MTime>> newPathList = new List<Tuple<List<System.Windows.Point>, MTime>>();
            int pointCnt = motionPathList.Count;
            for (int i = 0; i < pointCnt; i++)
            {
                int pathLength = motionPathList[i].Count;
                int j = 0;
                while (j < pathLength)
                {
                    MTime stime = motionPathList[i][j].Item2;
                    int k = 0;
                    while (k < newPathList.Count && newPathList[k].Item2 < stime) k++;
                    // Once the scan passes the last frame, every remaining entry of this
                    // time-ordered path is later still, so they are appended by the loop below.
                    if (k == newPathList.Count)
                    {
                        break;
                    }

                    // A matching time joins the existing frame; otherwise a new frame is inserted
                    // at k to keep the list sorted.
                    if (newPathList[k].Item2 == stime)
                    {
                        System.Windows.Point pt = motionPathList[i][j].Item1;
                        newPathList[k].Item1.Add(pt);
                    }
                    else
                    {
                        List<System.Windows.Point> newPtVector = new List<System.Windows.Point>();
                        newPtVector.Add(motionPathList[i][j].Item1);
                        newPathList.Insert(k, new Tuple<List<System.Windows.Point>, MTime>(newPtVector, motionPathList[i][j].Item2));
                    }
                    j++;
                }

                while (j < pathLength)
                {
                    List<System.Windows.Point> newPtVector = new List<System.Windows.Point>();
                    newPtVector.Add(motionPathList[i][j].Item1);
                    newPathList.Add(new Tuple<List<System.Windows.Point>, MTime>(newPtVector, motionPathList[i][j].Item2));
                    j++;
                }
            }
            return newPathList;
        }

        /// <summary>
        /// Tracks the points of MotionTrackPath on the selected track's first clip and applies the
        /// repaired result through ExecuteMotionPathChanged, with the given mode and the current
        /// MotionTrackModeValue. Both the miss limit and the duration argument are 30.
        /// </summary>
        public void MotionTrackObjectAnalysis(MotionTrackParaseMode motionParseMode)
        {
            if (null == MotionTrackPath || MotionTrackPath.Count <= 0) return;
            // A negative selected index becomes a large unsigned value here, so it fails the
            // track-count check below and the method returns.
            uint index = (uint)GetSelectedTrackIndex();

            uint trackCount = Sequence.GetTrackCount();

            if (index >= trackCount) return;

            ITrack track = Sequence.GetTrack(index);
            IBaseClip clip = track?.GetClip(0);

            List<System.Windows.Point> pathList = MotionTrackPath;

            int pointCount = pathList.Count;

            var motionPathList = ObjectObjectAnalysis(track, clip, motionParseMode, pathList, 30);

            // An empty result from a step at the transport edge, or a null result, is caught here
            // because its count is below pointCount, so nothing is changed.
            if (null == motionPathList || motionPathList.Count < pointCount) return;

            ModifyPathList(ref motionPathList, pointCount, 30);

            var newPathList = ConvertPathListToPointList(motionPathList);

            ExecuteMotionPathChanged(index, newPathList, MotionTrackModeValue, false, true, motionParseMode);
        }

        /// <summary>
        /// Get SplitGraph Items that not in current sequence and has no self referenced
        /// This feature is used for merge crossed SplitGraph.
        /// </summary>
        public List<SplitGraph> GetExternSplitGraphItem()
        {
            // Requests each split graph other than the selected one at the preview position, over
            // the frame-aligned duration, and keeps only those the command reports as external. A
            // new command is created for each index.
            List<SplitGraph> Items = new List<SplitGraph>();
            uint count = _sequence.GetSplitGraphCount();

            for (int i = 0; i < count; i++)
            {
                if (SelectIndex != i)
                {
                    IReCalcSplitGraphCommand command = CreateCommand<IReCalcSplitGraphCommand>();
                    SplitGraph graph = null;
                    command.GetSplitGraphAtCurrentTime(
                        Document,
                        _sequence.ObjectId,
                        i,
                        PreviewModel.Position,
                        _duration.Align(VideoFormat.FrameLength),
                        ref graph);

                    if ((null != graph) && command.IsExternSplitGraph(Document, _sequence.ObjectId, graph))
                    {
                        Items.Add(graph);
                    }
                }
            }
            return Items;
        }

        /// <summary>
        /// Get the split graph items other than the selected one
        /// </summary>
        public List<SplitGraph> GetSplitGraphItem()
        {
            // Same walk as GetExternSplitGraphItem but without the external filter; only indices
            // that produce no graph are left out.
            List<SplitGraph> Items = new List<SplitGraph>();

            uint movingPIPGraphCount = _sequence.GetSplitGraphCount();

            for (int i = 0; i < movingPIPGraphCount; i++)
            {
                if (SelectIndex != i)
                {
                    IReCalcSplitGraphCommand command = CreateCommand<IReCalcSplitGraphCommand>();
                    SplitGraph graph = null;
                    command.GetSplitGraphAtCurrentTime(
                        Document,
                        _sequence.ObjectId,
                        i,
                        PreviewModel.Position,
                        _duration.Align(VideoFormat.FrameLength),
                        ref graph);

                    if (null != graph)
                    {
                        Items.Add(graph);
                    }
                }
            }
            return Items;
        }
        #endregion
        #region Public Member

        public MontageTemplateEditMode MontageTemplateEditModeValue
        {
            // The mode is derived from PipEditEnable, which this setter does not assign.
            get
            {
                if ( PipEditEnable )
                    return MontageTemplateEditMode.ClipPropertyEditMode;
                else
                    return MontageTemplateEditMode.SplitGraphEditMode;
            }
            set
            {
                // Setting the current mode again, or having no valid selected track, leaves
                // everything unchanged.
                if (MontageTemplateEditModeValue != value)
                {
                    int trackIndex = GetSelectedTrackIndex();
                    if (trackIndex < 0 || trackIndex >= _sequence.GetTrackCount() )
                        return;
                    if (value == MontageTemplateEditMode.SplitGraphEditMode)
                    {
                        // Entering split-graph mode clears the inspector selection and runs a
                        // key-frame select command for the selected track. The command spans the
                        // placeholder record over the frame-aligned duration at the preview
                        // position. If the command cannot be created, only the inspector is
                        // cleared.
                        Inspector_SelectedIndex = -1;

                        ICommandRegistry registry = AppFramework.PublicInterface.Get<ICommandRegistry>();
                        ISplitGraphSelectCommand command = registry.CreateCommand<ISplitGraphSelectCommand>();
                        RecordInsertInfo insertInfo = new RecordInsertInfo(_placeHolderRecord.Guid, 0, _duration.Align(VideoFormat.FrameLength));

                        if ( null != command )
                        {
                            command.SetSequence(_sequence.ObjectId);
                            command.SetEditMode(SequenceEditMode.KeyFrame);
                            command.AddInsertInfo(insertInfo);
                            command.SelectedSplitShapeTrackIndex = trackIndex;
                            command.CurrentTime = PreviewModel.Position;
                            command.Duration = _duration.Align(VideoFormat.FrameLength);
                            CommandSequence.Execute(command);
                        }
                    }
                    else if (value == MontageTemplateEditMode.ClipPropertyEditMode)
                    {
                        // Entering clip-property mode selects the inspector entry whose
                        // _trackIndexList value equals the selected track; if none matches, the
                        // inspector selection stays as it was.
                        if (trackIndex >= 0)
                        {
                            for ( var i = 0; i < _trackIndexList.Count; i++ )
                            {
                                if ( trackIndex == _trackIndexList[ i ] )
                                {
                                    Inspector_SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        public SourceCategories EffectCategories { get { return SourceCategories.Video; } }

        protected IImageSource ThumbSource { get; set; }

        public ISource Source
        {
            get { return __iSource; }
            set
            {
                // ThumbSource is cleared first and set again only when the source exposes a video
                // media object with an image source, so a stale thumbnail never survives a source
                // change. No notification is raised here; SetClip raises it.
                __iSource = value;
                ThumbSource = null;
                if (__iSource != null)
                {
                    IMediaExtern IMediaExtern = Source.As<IMediaExtern>();
                    if (IMediaExtern != null)
                    {
                        IMediaObject IMediaObject = IMediaExtern.GetMediaObject(SourceCategories.Video);
                        if (IMediaObject != null)
                        {
                            ThumbSource = IMediaObject.As<IImageSource>();
                        }
                    }
                }
            }
        }

        public void SetClip( IBaseClip clip )
        {
            // The work runs inside a GBMess scope that is disposed when SetClip finishes.
            using ( new GBMess( DebugUser.Perf.Misc.OpenEditor, "MontageTemplateEditorModel.SetClip()" ) )
            {
                _iClip = clip;
                Source = (_iClip != null) ? _iClip.As<ISource>() : null;
                OnPropertyChanged( "Source" );
                OnPropertyChanged( "IsVideo" );
                OnPropertyChanged( "HasAudio" );
                OnPropertyChanged( "AudioSourceInfo" );
                OnPropertyChanged( "ShowChannelMixer" );
                // Both monitors default to enabled and are narrowed only when the source is found
                // on a track of the parent sequence.
                _IsVideoMonEnabled = true;
                _IsAudioMonEnabled = true;
                uint uIndex, uInpoint;
                if ( _parentSequence != null && Source != null &&
                    _parentSequence.GetTrackAndIndex( Source.ObjectId, out uIndex, out uInpoint ) )
                {
                    // Split graphs only overlay multiple video tracks so mute all others
                    SourceCategories ecTrackSourceCategories = _parentSequence.GetTrackSourceCategories( uIndex );
                    // Video monitoring stays on for AV, Video and VideoSubtitle tracks; audio
                    // monitoring stays on for AV and Audio tracks.
                    _IsVideoMonEnabled = (ecTrackSourceCategories == SourceCategories.AV)
                                        || (ecTrackSourceCategories == SourceCategories.Video)
                                        || (ecTrackSourceCategories == SourceCategories.VideoSubtitle);
                    _IsAudioMonEnabled = (ecTrackSourceCategories == SourceCategories.AV)
                        || (ecTrackSourceCategories == SourceCategories.Audio);
                }
                OnPropertyChanged( "IsMonitoringDisabled" );
            }
        }

        /// <summary>
        /// With colorspace "img", in any letter case, the inputs are treated as 0 to 1 and scaled
        /// to 0 to 255; otherwise they are used as given. Without alpha the color is opaque. Values
        /// are truncated, then clamped: "img" with r 0.5 gives 127.5 and then 127, and alpha 1.2
        /// gives 306 and then 255.
        /// </summary>
        public System.Drawing.Color ParamsToColor(string colorspace, bool bHasAlpha, double alpha, double r, double g, double b)
        {
            if (!string.IsNullOrEmpty(colorspace) && colorspace.ToLower() == "img")
            {
                alpha *= 255.0;
                r *= 255.0;
                g *= 255.0;
                b *= 255.0;
            }

            if (!bHasAlpha)
            {
                alpha = 255.0;
            }

            return System.Drawing.Color.FromArgb(ClampToByte((int)alpha), ClampToByte((int)r), ClampToByte((int)g), ClampToByte((int)b));
        }

        /// <summary>
        /// Limits n to the byte range 0 to 255 required by Color.FromArgb.
        /// </summary>
        private int ClampToByte(int n)
        {
            return Math.Min(255, Math.Max(0, n));
        }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                // Notifies only on a real change.
                if (isExpanded != value)
                {
                    isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }
            }
        }

        public string MediaFilename
        {
            // Prefers the upper-cased file name of the source's video media object and falls back
            // to Source.Name when that is empty. Without a source or an ICategories view of it,
            // the result is an empty string.
            get
            {
                string filename = string.Empty;
                if (Source != null)
                {
                    ICategories categories = Source.As<ICategories>();
                    IMediaObject imo = null;
                    if (categories != null)
                    {
                        IMediaExtern mediaExtern = Source.As<IMediaExtern>();
                        if (mediaExtern != null)
                        {
                            if ((categories.Categories & SourceCategories.Video) > 0)
                            {
                                imo = mediaExtern.GetMediaObject(SourceCategories.Video);
                            }
                            if (imo != null)
                            {
                                filename = Path.GetFileName(imo.TargetPath).ToUpper();
                            }
                        }
                        if (string.IsNullOrEmpty(filename)) filename = Source.Name;
                    }
                }
                return filename;
            }
        }

        public ShapeToolType ToolSelector
        {
            get { return _toolSelector; }
            set
            {
                if (_toolSelector != value)
                {
                    _toolSelector = value;
                    this.OnPropertyChanged("ToolSelector");
                }
            }
        }

        public void OnSelectObjectPathChanged(SplitGraph graphObject, GraphControl c, bool IsSimulate)
        {
            // The graph is stored before dispatch, so other GraphControl values only record it.
            // Move also passes the simulate flag and the current SelectIndex.
            _graphObject = graphObject;

            switch (c)
            {
                case GraphControl.Add:
                    AddGraphCommand(_graphObject);
                    break;
                case GraphControl.Move:
                    MoveGraphCommand(_graphObject, IsSimulate, SelectIndex);
                    break;
                case GraphControl.Delete:
                    DeleteGraphCommand();
                    break;
            }
        }

        public void OnDoubleClickSelectObject(TGPoint point)
        {
            SelectGraphCommand(point);
        }

        public int SelectIndex
        {
            get
            {
                return selectIndex;
            }
            set
            {
                if (selectIndex != value)
                {
                    // Changing the selection discards any key-frame copy time recorded for the
                    // previous selection.
                    selectIndex = value;
                    this.OnPropertyChanged("SelectIndex");
                    _keyFrameCopyTime = MTime.Unassigned;
                }
            }
        }
        #endregion
        #region Private Member
        /// <summary>
        /// Returns the first track whose geometry mask graph ID equals graphID, or -1 when no track
        /// matches.
        /// </summary>
        private int GetSplitShapeTrackIndex(int graphID)
        {
            for (uint i = 0; i < _sequence.GetTrackCount(); i++)
            {
                if (GetGeometryMaskGraphID(i) == graphID)
                    return (int)i;
            }
            return -1;
        }

        /// <summary>
        /// Reads parameter 5 of the track's geometry mask operator at time 0 as an int. It returns
        /// -2 when the operator or parameter is missing, which is distinct from the -1 not-found
        /// result of GetSplitShapeTrackIndex.
        /// </summary>
        private int GetGeometryMaskGraphID(uint uTrackIndex)
        {
            IOperatorProperty opProp = SequenceHelper.GetEffectProperty(_sequence, uTrackIndex, JalreVia.GeometryMaskOperatorID.Operator);
            if ( null == opProp )
            {
                return -2;
            }
            IParameter param = opProp.GetParameter(5);
            if (null == param)
            {
                return -2;
            }
            return ((param.InterpolatedValue((MTime)0) as TypedParameterValue<int>).Value);
        }

        public SplitGraph SelectedGraph
        {
            get
            {
                return _selectedGraph;
            }
            set
            {
                if (_selectedGraph != value)
                {
                    _selectedGraph = value;
                    // Null selections and line or curve graphs get no shape track (-1); other
                    // graphs are looked up by their GraphID. Each dependent property is then
                    // re-notified because its value follows the selection.
                    if (null == _selectedGraph || _selectedGraph.IsLineOrCurve())
                    {
                        _selectedShapeTrackIndex = -1;
                    }
                    else
                    {
                        _selectedShapeTrackIndex = GetSplitShapeTrackIndex(_selectedGraph.GraphID);
                    }
                    this.OnPropertyChanged("SelectedGraph");
                    this.OnPropertyChanged("CanEditKeyFrames");
                    this.OnPropertyChanged("IsSplitGraphPropertyBagVisible");
                    this.OnPropertyChanged("IsClipPropertyBagVisible");
                    this.OnPropertyChanged("IsShapeVideoEditModeBtnVisible");
                    this.OnPropertyChanged("IsMotionTrackEnable");
                }
            }
        }
        #endregion
    }
}
