/*
 * Converts a multi-camera editing XML file into a .mcam project through an IXMLToProject
 * conversion engine, and can then import the result into the media library. AnalyzeXmlInfo and its
 * helpers fill the shared MultiSettings, MediaList and TrackList, adding a virtual track for each
 * video source. CreateMultiCamera then reshapes the clips in place: transitions become fades,
 * audio, virtual and PIP clips are cut to the MultiCam_Track's span and gaps, and the gaps are
 * closed. These timing steps run in a fixed order because each relies on indexes and times left by
 * the one before. Finally every track, clip and media entry is passed to the engine, which writes
 * the file beside the source XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows;
using System.Windows.Forms;
using System.Globalization;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

using Braveren.RenroTia.Api;

using Cyrofen.TaltaNia.MultiCam;
using TrackInfo = Cyrofen.TaltaNia.MultiCam.TrackInfo;

namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>
    /// One instance keeps its lists and settings between calls, and each CreateMultiCamera call
    /// refills them through AnalyzeXmlInfo, so two conversions run on one instance at the same time
    /// would overwrite each other's state.
    /// </summary>
    public class MultiCameraConversion
    {
        /// <summary>
        /// Used by TimeSpanConvert to turn the XML's time strings into seconds, with the frame rate
        /// passed as the converter parameter.
        /// </summary>
        private Braveren.AppFramework.WPF.ValueConverterSecondsToTime s_t_conv = new Braveren.AppFramework.WPF.ValueConverterSecondsToTime();
        /// <summary>
        /// Tracks in the order they are sent to the engine, and CreateMultiCamera sets each
        /// trackIndex from this position. PIP_Track is always put at the front, and virtual tracks
        /// are inserted right after the track that created them.
        /// </summary>
        public List<TrackInfo> TrackList = new List<TrackInfo>();
        /// <summary>
        /// Holds every media entry from SourceStreams, plus the fade-to-black picture when a color
        /// clip was read. Clips resolve their name, id, guid and duration against these entries
        /// through CheckMedia.
        /// </summary>
        public List<MediaInfo> MediaList = new List<MediaInfo>();
        /// <summary>
        /// Sent to the engine with SetSettings. GetSettings, GetMediaClipInfo and
        /// CalcVideoPixelInfo fill it in.
        /// </summary>
        public ConvertSetttings MultiSettings = new ConvertSetttings();
        /// <summary>
        /// Bounds for GetMediaID. Random.Next excludes the upper bound, so IDs run from 1000 to
        /// 4999.
        /// </summary>
        private const int MEDIAIDMIN = 1000;
        private const int MEDIAIDMAX = 5000;       
        /// <summary>
        /// Zero-based position of the source stream being read. It serves both as the bit number in
        /// trackLockedState and as the trackIndex given to that stream's video media.
        /// </summary>
        private uint VirtualTrackIndex = 0;
        /// <summary>
        /// Every media ID and GUID string handed out so far. IDs and GUIDs share this one list, and
        /// both generators retry until they produce a value that is not in it.
        /// </summary>
        private List<string> HashMap = new List<string>();
        /// <summary>
        /// Length of one frame in seconds, for example 1/25 = 0.04 for PAL.
        /// </summary>
        private double FpsFixed = 0.0;
        /// <summary>
        /// Tolerance in seconds for treating two times as equal. A hole between MultiCam clips
        /// counts as a blank only if it is wider than this.
        /// </summary>
        private double DOUBLEEPSILON = 0.001;
        /// <summary>
        /// Set by GetClipInfo when any COLOR clip is read. It tells GetTrackInfo to append the
        /// fade-to-black picture to MediaList so that CheckMedia can resolve color clips.
        /// </summary>
        private bool needBackground = false;
        /// <summary>
        /// Resolved relative to the process's current directory. It is the source path of every
        /// color clip and of the background media entry.
        /// </summary>
        private FileInfo FadeToBlack = new FileInfo(Environment.CurrentDirectory + "\\..\\plugins\\RTFXV2\\Color\\FxImageCorrection\\Fade to Black.png");        
        /// <summary>
        /// Converts each XML file in turn. Each one produces its own .mcam file beside it, and with
        /// needImport set each is imported to the same location.
        /// </summary>
        public void CreateMultiCamera(List<string> multiXmlPaths, bool needImport = true, string importLocation = "")
        {
            foreach( string str in multiXmlPaths)
            {
                CreateMultiCamera(str, needImport, importLocation);
            }
        }
        /// <summary>
        /// The steps below must keep this order. Parsing fills the lists, pixel info needs
        /// MediaList, settings reach the engine before any track does, and transitions are resolved
        /// while clip indexes still match list positions. Blanks are also measured before any clip
        /// is moved.
        /// </summary>
        public void CreateMultiCamera(string multiXmlPath, bool needImport = true, string importLocation = "")
        {
            AnalyzeXmlInfo(multiXmlPath);
            IXMLToProject process = PublicInterface.Get<IXMLToProject>();

            // This engine handle is passed to every later engine call and released by
            // DestoryConvertEngine once Conversion has finished.
            IntPtr engine = process.CreateConvertEngine();

            // Needs the MediaList built by parsing, and must run before SetSettings so that the
            // chosen frame size reaches the engine.
            CalcVideoPixelInfo();
            
            process.SetSettings(engine, MultiSettings);

            // Runs before any clip is removed or inserted, because it finds each transition's
            // neighbours by the index stored when the clip was parsed.
            FixedClipsByTxClip();

            List<double> clipBeginTimeList = new List<double>();
            List<double> clipEndTimeList = new List<double>();
            List<BlankNode> exceptionCut = new List<BlankNode>();

            // Only MultiCam_Track clips contribute times. The two lists are sorted independently,
            // so position k holds the k-th earliest start and the k-th earliest end.
            FecthClipsBeginAndEndTimeList(clipBeginTimeList, clipEndTimeList);
            clipBeginTimeList.Sort();
            clipEndTimeList.Sort();

            // Cuts audio, virtual and PIP clips to the span running from the earliest MultiCam
            // start to the latest MultiCam end.
            if (clipBeginTimeList.Count > 0 && clipEndTimeList.Count > 0)
                FixedAudioAndVirtualTrackByBeginAndEndTime(clipBeginTimeList[0], clipEndTimeList[clipEndTimeList.Count - 1]);

            // Pairs the i-th sorted start with the (i-1)-th sorted end to find holes between
            // MultiCam clips. For example, clips 0–5 and 8–10 give starts [0,8] and ends [5,10],
            // and 8 − 5 = 3 > 0.001 yields a blank from 5 to 8. Touching clips such as 0–5 and
            // 5–10 give no blank.
            for (int i = 1, j = 0; i < clipBeginTimeList.Count && j < clipEndTimeList.Count; i++, j++)
            {
                if (clipBeginTimeList[i] - clipEndTimeList[j] > DOUBLEEPSILON)
                {
                    exceptionCut.Add(new BlankNode(clipEndTimeList[j], clipBeginTimeList[i]));
                }
            }

            // Removes, splits or trims audio, virtual and PIP clips so that none of them plays
            // inside a hole of the MultiCam track.
            if (exceptionCut.Count > 0)
                FixedAudioTrackAndVirtualTrackByBlankList(exceptionCut);

            if (clipBeginTimeList.Count > 0)
            {
                // The leading blank from 0 to the first start is added only after the trimming
                // above. CloseTracksAllGaps then also pulls the whole timeline back to 0; for
                // example, a first clip at 2 s gives blank (0,2) and every clip moves 2 s earlier.
                exceptionCut.Insert(0, new BlankNode(0, clipBeginTimeList[0]));
                // Runs before CloseTracksAllGaps because it compares clip times with the blank
                // positions in the timeline as it was before any shifting.
                CalcIgnoreTrimPos(exceptionCut, clipEndTimeList[clipEndTimeList.Count - 1]);
                CloseTracksAllGaps(exceptionCut);
            }

            // Counts each track's position in TrackList, which becomes the trackIndex sent to the
            // engine.
            int index = 0;
            foreach (TrackInfo ti in TrackList)
            {
                ti.trackIndex = index;
                process.SetTrackInfo(engine, ti);

                // On non-virtual tracks, the first and the last clip whose id is not "FADE" are
                // flagged as the track's outer edges. This check runs before the loop below
                // replaces each clip's id with its media ID.
                if (ti.Clips.Count > 0 && ti.Virtual == false)
                {
                    for (int i = 0; i < ti.Clips.Count; i++)
                    {
                        if (ti.Clips[i].id != "FADE")
                        {
                            ti.Clips[i].ignoreTrimIn = true;
                            break;
                        }
                    }

                    for (int i = ti.Clips.Count - 1; i >= 0; i--)
                    {
                        if (ti.Clips[i].id != "FADE")
                        {
                            ti.Clips[i].ignoreTrimOut = true;
                            break;
                        }
                    }


                }
                // Rounds each clip's times up onto the frame grid and looks up its source in
                // MediaList. It then replaces name, id, guid, clipOut and fullPath from that entry
                // before sending the clip. Clips that match none of the four type checks are not
                // sent.
                foreach (BaseClip bc in ti.Clips)
                {
                    // ColorClip is tested before VideoClip because a color clip is also handled
                    // through its VideoClip members.
                    if (bc is ColorClip)
                    {
                        ColorClip cc = bc as ColorClip;
                        // A color clip whose markInTime equals its duration, for example both 0,
                        // is not sent to the engine.
                        if (cc.markInTime != cc.duration)
                        {
                            cc.markInTime = TimeSpanFixed(cc.markInTime);
                            cc.duration = TimeSpanFixed(cc.duration);
                            cc.beginTime = TimeSpanFixed(cc.beginTime);
                            cc.fadeInTime = TimeSpanFixed(cc.fadeInTime);
                            cc.fadeOutTime = TimeSpanFixed(cc.fadeOutTime);
                            // Resolves to the fade-to-black entry added by AddBackgroundData.
                            // CheckMedia throws if that entry is absent.
                            MediaInfo mi = CheckMedia(cc.sourcePath,"");
                            bc.name = mi.fileNameWithoutExtension;
                            bc.id = mi.fileID;
                            bc.guid = mi.fileGuid;
                            bc.clipOut = TimeSpanFixed(mi.fileDuration);
                            bc.fullPath = mi.fileFullPath;
                            process.SetClipInfo(engine, "Color", cc);
                        }
                    }
                    else if (bc is VideoClip)
                    {
                        VideoClip vc = bc as VideoClip;
                        vc.markInTime = TimeSpanFixed(vc.markInTime);
                        vc.duration = TimeSpanFixed(vc.duration);
                        vc.beginTime = TimeSpanFixed(vc.beginTime);
                        vc.fadeInTime = TimeSpanFixed(vc.fadeInTime);
                        vc.fadeOutTime = TimeSpanFixed(vc.fadeOutTime);
                        MediaInfo mi = CheckMedia(vc.sourcePath, vc.sourceTrack);
                        // The engine's track number is one-based: media from the first source
                        // stream (trackIndex 0) gives indexTrack 1.
                        vc.indexTrack = (uint)(mi.trackIndex + 1);
                        bc.name = mi.fileNameWithoutExtension;
                        bc.id = mi.fileID;
                        bc.guid = mi.fileGuid;
                        bc.clipOut = TimeSpanFixed(mi.fileDuration);
                        bc.fullPath = mi.fileFullPath;
                        process.SetClipInfo(engine, "Video", vc);
                    }
                    else if (bc is VirtualClip)
                    {
                        VirtualClip vc = bc as VirtualClip;
                        vc.duration = TimeSpanFixed(vc.duration);
                        vc.beginTime = TimeSpanFixed(vc.beginTime);
                        // Passing sourceBeginTime picks this clip's own media entry when a stream
                        // holds the same file more than once. A value of 0 or less matches the
                        // first entry for the path and track.
                        MediaInfo mi = CheckMedia(vc.sourcePath, vc.sourceTrack, vc.sourceBeginTime);
                        vc.indexTrack = (uint)(mi.trackIndex + 1);
                        bc.name = mi.fileNameWithoutExtension;
                        bc.id = mi.fileID;
                        bc.guid = mi.fileGuid;
                        bc.clipOut = TimeSpanFixed(mi.fileDuration);
                        bc.fullPath = mi.fileFullPath;
                        process.SetClipInfo(engine, "Virtual", vc);
                    }
                    else if (bc is AudioClip)
                    {
                        AudioClip ac = bc as AudioClip;
                        // Audio clips are matched by path alone, because the empty track name
                        // accepts any trackName.
                        MediaInfo mi = CheckMedia(ac.sourcePath, "");
                        bc.name = mi.fileNameWithoutExtension;
                        bc.id = mi.fileID;
                        bc.guid = mi.fileGuid;
                        // Audio clips always reference the file from its start to its full
                        // frame-aligned length. Their begin and duration are not rounded here.
                        bc.clipIn = 0;
                        bc.clipOut = TimeSpanFixed(mi.fileDuration);
                        bc.fullPath = mi.fileFullPath;
                        process.SetClipInfo(engine, "Audio", ac);
                    }
                }

                ++index;
            }

            // Every media entry is sent, whether or not a clip refers to it.
            foreach (MediaInfo mi in MediaList)
            {
                process.SetMediaInfo(engine, mi);
            }
            FileInfo fi = new FileInfo(multiXmlPath);
            // The output keeps the XML's folder and base name, so day1.xml becomes day1.mcam in
            // the same folder.
            string outputMulticam = fi.DirectoryName + "\\" + Path.GetFileNameWithoutExtension(multiXmlPath) + ".mcam";

            process.Conversion(engine, outputMulticam);

            process.DestoryConvertEngine(engine);

            // An empty importLocation imports into the latest import collection only. A non-empty
            // one also files the result under that project bin collection.
            if(needImport)
                ImportMultiCameraAxp(outputMulticam, importLocation);
        }

        /// <summary>
        /// Handles the root's sections in document order, and that order matters. Settings sets the
        /// frame rate used by TimeSpanConvert, and SourceStreams must come before TimelineStreams
        /// because virtual tracks are built from MediaList. An ArgumentException ends only the
        /// section where it occurs; other exceptions propagate to the caller.
        /// </summary>
        private void AnalyzeXmlInfo(string filePath)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(filePath);

            // The whole XML text travels to the engine inside the settings.
            MultiSettings.multiXML = xml.OuterXml;

            XmlNodeList nodeList = xml.SelectSingleNode("MultiCamEditing").ChildNodes;
            // The lists and the ID/GUID record are cleared so that each file starts with fresh
            // media IDs and tracks.
            TrackList.Clear();
            MediaList.Clear();
            HashMap.Clear();
            // Lock bits are rebuilt from scratch by GetMediaClipInfo for each file.
            MultiSettings.trackLockedState = 0;
            foreach (XmlNode xn in nodeList)
            {
                try
                {
                    if (xn.Name == "Settings")
                    {
                        GetSettings(xn);
                    }
                    else if (xn.Name == "SourceStreams")
                    {
                        GetMediaInfo(xn);
                    }
                    else if (xn.Name == "TimelineStreams")
                    {
                        GetTrackInfo(xn);
                    }
                }
                catch (ArgumentException) { }
                
            }
        }

        /// <summary>
        /// Runs a one-file import job: BeginJob, PrepareFileImport, ImportFile, then EndJob. A
        /// MediaImportException is absorbed when an IErrorHandler is registered. Without one,
        /// InvalidOperationException is thrown and EndJob is not reached.
        /// </summary>
        public void ImportMultiCameraAxp(string filePath, string location)
        {
            IMediaImportAccess mi = PublicInterface.Get<IMediaImportAccess>();
            if (mi == null) return;

            MediaImportJobSummary jobSummary = new MediaImportJobSummary();
            jobSummary.TotalFileCount = 1;
            jobSummary.KeepLatestImportCollection = true;
            jobSummary.AddToLatestImportCollection = true;
            MediaImportFilePostMetaData updateMetaData = null;
            // With a location, the file is filed under a project bin collection of that name
            // instead of the view switching to the latest import collection.
            if(location.Length != 0)
            {
                jobSummary.SwitchToLatestImportCollection = false;
                jobSummary.SystemTagsClassType = Braveren.TaltaNia.AssetDb.SystemTagsClass.ProjectBin;
                updateMetaData = new MediaImportFilePostMetaData();
                List<string> strList = new List<string>();
                strList.Add(location);
                updateMetaData.Collections = strList;
                updateMetaData.SystemTagsClassType = Braveren.TaltaNia.AssetDb.SystemTagsClass.ProjectBin;
            }
            mi.BeginJob(jobSummary);
            mi.PrepareFileImport(filePath, null);
            try
            {
                mi.ImportFile(updateMetaData);
            }
            catch (MediaImportException)
            {
                if (Braveren.AppFramework.PublicInterface.Get<IErrorHandler>() == null)
                {
                    throw new InvalidOperationException("IErrorHandler implementation is not found");
                }
            }
            mi.EndJob(false, null, false);
        }

        /// <summary>
        /// Chooses the rate from MultiSettings.tvSystemType rather than from the argument; every
        /// caller passes that same field. NTSC_DROP gives 29.97, and an unknown or unset type falls
        /// back to 24.
        /// </summary>
        private double GetFPSAsTvSystem(string tvSystem)
        {
            if (MultiSettings.tvSystemType == "NTSC")
            {
                return 30.0;
            }
            else if (MultiSettings.tvSystemType == "NTSC_DROP")
            {
                return 29.97;
            }
            else if (MultiSettings.tvSystemType == "NTSC_DOUBLE")
            {
                return 60.0;
            }
            else if (MultiSettings.tvSystemType == "PAL")
            {
                return 25.0;
            }
            else if (MultiSettings.tvSystemType == "PAL_DOUBLE")
            {
                return 50.0;
            }
            else
            {
                return 24;
            }
        }
        /// <summary>
        /// Each of the three child elements is optional, and a missing one leaves the earlier
        /// values in MultiSettings unchanged. The attributes inside an element that is present are
        /// required: a missing one makes .Value throw NullReferenceException.
        /// </summary>
        private void GetSettings(XmlNode xmlParents)
        {
            XmlElement eleTVSystem = xmlParents["TVSystem"];
            if (eleTVSystem != null)
            {
                MultiSettings.tvSystemType = eleTVSystem.Attributes["Type"].Value;
                // The frame length is stored both here and in the engine settings, for example PAL
                // gives 1/25 = 0.04 s.
                FpsFixed = 1.0 / GetFPSAsTvSystem(MultiSettings.tvSystemType);
                MultiSettings.frameLength = FpsFixed;
            }
            XmlElement eletx = xmlParents["TransitionEffect"];
            if (eletx != null)
            {
                // TxDuration and AutoApply must be integer text. Otherwise Int32.Parse throws
                // FormatException, which is not an ArgumentException and so escapes
                // AnalyzeXmlInfo.
                MultiSettings.txDuration = Int32.Parse(eletx.Attributes["TxDuration"].Value);
                MultiSettings.txName = eletx.Attributes["TxName"].Value;
                MultiSettings.txID = eletx.Attributes["TxID"].Value;
                MultiSettings.autoApply = Int32.Parse(eletx.Attributes["AutoApply"].Value);
            }

            XmlElement eleAudio = xmlParents["AudioSource"];
            if (eleAudio != null)
            {
                MultiSettings.audioSourceName = eleAudio.Attributes["SourceTrackName"].Value;
            }
        }

        /// <summary>
        /// Resets the counter so the first stream is 0. Every child stream, video or not, then
        /// advances it by one.
        /// </summary>
        private void GetMediaInfo(XmlNode xmlParents)
        {
            VirtualTrackIndex = 0;
            foreach (XmlNode xn in xmlParents)
            {
                GetMediaClipInfo(xn);
                ++VirtualTrackIndex;
            }
        }

        /// <summary>
        /// Reads one source stream: its lock flag and one MediaInfo for each child media element,
        /// all tagged with the stream's TrackName.
        /// </summary>
        private void GetMediaClipInfo(XmlNode xmlParents)
        {
            string str = xmlParents.Attributes["TrackName"].Value;
            // A locked stream sets the bit numbered by its position; for example, a locked third
            // stream sets bit 2, which has the value 4.
            if (xmlParents.Attributes["IsTrackLocked"].Value.CompareTo("1") == 0)
            {
                UInt32 locked = 1;
                locked <<= (int)VirtualTrackIndex;
                MultiSettings.trackLockedState |= locked;
            }

            foreach (XmlNode xn in xmlParents)
            {
                MediaInfo info = new MediaInfo();
                string path = xn.Attributes["SourcePath"].Value;
                string duration = xn.Attributes["Duration"].Value;
                string begintime = xn.Attributes["BeginTime"].Value;
                string type = xn.Attributes["Type"].Value.ToUpper();

                // FileInfo normalizes the path. CheckMedia also compares through
                // FileInfo.FullName, so relative and absolute spellings of the same file match.
                FileInfo fi = new FileInfo(path);
                info.type = type.ToUpper();
                info.fileFullPath = fi.FullName;
                FileInfo file = new FileInfo(info.fileFullPath);
                info.filePath = fi.DirectoryName;
                // filePath always ends with a backslash, so a file name can be appended to it
                // directly.
                if (!info.filePath.EndsWith(@"\"))
                    info.filePath += @"\";
                info.fileName = fi.Name;
                // Each entry gets a new ID and two new GUIDs, all kept distinct through HashMap.
                info.fileID = GetMediaID();
                info.fileCRC = GetMediaGuid();
                info.fileGuid = GetMediaGuid();
                info.fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(path);
                info.fileDuration = TimeSpanConvert(duration);
                info.beginTime = TimeSpanConvert(begintime);
                info.trackName = str;

                // Only video media keep their stream position. Other types get UInt32.MaxValue
                // instead of a stream index.
                if (type.CompareTo("VIDEO") == 0)
                {
                    info.trackIndex = VirtualTrackIndex;
                }
                else
                {
                    info.trackIndex = UInt32.MaxValue;
                }
                MediaList.Add(info);
            }
        }
        /// <summary>
        /// Gives color clips a media entry to resolve against. It is typed "Picture" with no stream
        /// index, and no fileDuration or beginTime is set here.
        /// </summary>
        private void AddBackgroundData()
        {
            MediaInfo info = new MediaInfo();
            info.type = "Picture";
            info.fileFullPath = FadeToBlack.FullName;
            info.filePath = FadeToBlack.DirectoryName + "\\";
            info.fileName = FadeToBlack.Name;
            info.fileID = GetMediaID();
            info.fileCRC = GetMediaGuid();
            info.fileGuid = GetMediaGuid();
            // The picture's base name serves as both trackName and fileNameWithoutExtension.
            info.trackName = info.fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(FadeToBlack.Name);
            
            info.trackIndex = UInt32.MaxValue;
            MediaList.Add(info);
        }
        /// <summary>
        /// index equals TrackList.Count at the top of each pass, so it addresses a track just
        /// appended with Add. For example, a MultiCam_Track with two video sources fills positions
        /// 0–2, and the next stream is read at index 3.
        /// </summary>
        private void GetTrackInfo(XmlNode xmlParents)
        {
            int index = 0;
            foreach (XmlNode xn in xmlParents)
            {
                TrackInfo track = new TrackInfo();
                track.trackName = xn.Attributes["TrackName"].Value;
                track.Clips = new List<BaseClip>();
                track.Virtual = false;
                track.Visiable = true;
                track.Audio = false;
                // PIP_Track goes to the front even if it is read later. Its virtual tracks are
                // hidden and are added only when it has clips.
                if (track.trackName.CompareTo("PIP_Track") == 0)
                {
                    TrackList.Insert(0, track);

                    GetClipInfo(0, xn);

                    if (TrackList[0].Clips.Count > 0)
                    {
                        index += AddVirtualTrack(0, false);
                    }
                }
                else if (track.trackName.CompareTo("MultiCam_Track") == 0)
                {
                    // The MultiCam track is followed by one visible virtual track for each video
                    // source.
                    TrackList.Add(track);
                    GetClipInfo(index, xn);
                    index += AddVirtualTrack(index);
                }
                else
                {
                    // Any stream with a name other than PIP_Track or MultiCam_Track is treated as
                    // an audio track.
                    track.Audio = true;
                    TrackList.Add(track);
                    GetClipInfo(index, xn);
                }
                ++index;
            }
            // Runs after all streams, so the picture entry comes after every source media entry in
            // MediaList.
            if(needBackground == true)
            {
                AddBackgroundData();
            }
        }
        /// <summary>
        /// Walks MediaList in order and makes one virtual track for each run of consecutive VIDEO
        /// entries that share a trackName. The tracks are inserted just after trackIndex, with one
        /// VirtualClip per entry, and the method returns how many tracks it inserted. For example,
        /// [camA video, camA video, camB video, mic audio] gives a camA track with two clips and a
        /// camB track with one, and returns 2.
        /// </summary>
        private int AddVirtualTrack(int trackIndex, bool visiable = true)
        {
            int Index = trackIndex;
            for (int i = 0; i < MediaList.Count; ++i)
            {
                MediaInfo mi = MediaList[i];
                if (mi.type.CompareTo("VIDEO") == 0)
                {
                    ++Index;
                    TrackInfo track = new TrackInfo();
                    track.trackName = mi.trackName;
                    track.Clips = new List<BaseClip>();
                    track.Virtual = true;
                    track.Visiable = visiable;
                    // Each insertion shifts the later tracks back, so the virtual tracks end up in
                    // MediaList order.
                    TrackList.Insert(Index, track);
                    for (; i < MediaList.Count; ++i)
                    {
                        mi = MediaList[i];
                        if (track.trackName.CompareTo(mi.trackName) == 0 && mi.type.CompareTo("VIDEO") == 0)
                        {
                            VirtualClip vc = new VirtualClip();
                            vc.index = TrackList[Index].Clips.Count;
                            // Each virtual clip sits at its source's begin time, plays the whole
                            // file from media position 0, and keeps sourceBeginTime so that
                            // CheckMedia finds this exact entry.
                            vc.sourceBeginTime = vc.beginTime = mi.beginTime;
                            vc.duration = mi.fileDuration;
                            vc.markInTime = 0;
                            vc.sourcePath = mi.fileFullPath;
                            vc.sourceTrack = mi.trackName;
                            vc.ignoreTrimIn = vc.ignoreTrimOut = false;
                            vc.ignoreTrimInPos = vc.markInTime;
                            vc.ignoreTrimOutPos = vc.markInTime + vc.duration;
                            TrackList[Index].Clips.Add(vc);
                        }
                        else
                        {
                            // Steps back so that the outer loop's ++i revisits the entry that
                            // ended this run. If the inner loop reaches the end of the list
                            // instead, the outer loop stops.
                            --i;
                            break;
                        }
                    }
                }
            }
            return Index- trackIndex;
        }
        /// <summary>
        /// Reads every clip element of one timeline stream into TrackList[trackIndex]. An unknown
        /// Type throws a plain Exception, which AnalyzeXmlInfo does not catch.
        /// </summary>
        private void GetClipInfo(int trackIndex, XmlNode xmlParents)
        {
            foreach (XmlNode xn in xmlParents)
            {
                string type = xn.Attributes["Type"].Value;
                type = type.ToUpper();
                BaseClip bc;

                // Type was upper-cased above, so the match ignores case.
                if (type.CompareTo("TX") == 0)
                {
                    TxClip tc = new TxClip();
                    tc.id = xn.Attributes["TxID"].Value;
                    // TxName defaults to "DEFAULT". The single-source fields are left unset when
                    // their attributes are missing.
                    XmlAttribute nameNode = xn.Attributes["TxName"];
                    if (nameNode != null)
                    {
                        tc.name = nameNode.Value;
                    }
                    else
                    {
                        tc.name = "DEFAULT";
                    }
                    nameNode = xn.Attributes["SingleSourceTxPosition"];
                    if (nameNode != null)
                    {
                        tc.singleSourceTxPosition = nameNode.Value;
                    }
                    nameNode = xn.Attributes["IsSingleSourceTx"];
                    if (nameNode != null)
                    {
                        tc.isSingleSourceTx = (nameNode.Value.CompareTo("1") == 0);
                    }

                    bc = tc;
                }
                else if (type.CompareTo("VIDEO") == 0)
                {
                    VideoClip vc = new VideoClip();
                    vc.sourcePath = xn.Attributes["SourcePath"].Value;
                    XmlAttribute degree = xn.Attributes["RotateDegree"];
                    if (degree != null)
                    {
                        // Parses with the invariant culture so that "1.5" reads the same on any
                        // system locale. The same applies to the zoom and anchor values below.
                        vc.rotateDegress = Double.Parse(degree.Value, NumberFormatInfo.InvariantInfo);
                    }
                    // Setting fadeInTime equal to markInTime means no fade-in until a transition
                    // sets one in FixedClipsByTxClip.
                    vc.fadeInTime = vc.markInTime = TimeSpanConvert(xn.Attributes["MarkInTime"].Value);
                    vc.sourceTrack = xn.Attributes["SourceTrack"].Value;
                    vc.overlayZoomRatioX = Double.Parse(xn.Attributes["WindowZoomRatioX"].Value, NumberFormatInfo.InvariantInfo);
                    vc.overlayZoomRatioY = Double.Parse(xn.Attributes["WindowZoomRatioY"].Value, NumberFormatInfo.InvariantInfo);
                    vc.overlayAnchorX = Double.Parse(xn.Attributes["OverlayAnchorX"].Value, NumberFormatInfo.InvariantInfo);
                    vc.overlayAnchorY = Double.Parse(xn.Attributes["OverlayAnchorY"].Value, NumberFormatInfo.InvariantInfo);
                    // The WOTX attributes and IsMute are optional; when they are absent, the
                    // fields keep their defaults.
                    degree = xn.Attributes["DurationWOTX"];
                    if(degree != null)
                    {
                        vc.durationWOTX = TimeSpanConvert(degree.Value);
                    }
                    degree = xn.Attributes["MarkInTimeWOTX"];
                    if (degree != null)
                    {
                        vc.markInTimeWOTX = TimeSpanConvert(degree.Value);
                    }
                    degree = xn.Attributes["BeginTimeWOTX"];
                    if (degree != null)
                    {
                        vc.beginTimeWOTX = TimeSpanConvert(degree.Value);
                    }
                    degree = xn.Attributes["IsMute"];
                    if (degree != null)
                    {
                        vc.disableAudio = (degree.Value.CompareTo("1") == 0);
                    }
                    vc.fadeInName = vc.fadeOutName = "DEFAULT";

                    bc = vc;
                }
                else if (type.CompareTo("AUDIO") == 0)
                {
                    AudioClip ac = new AudioClip();
                    ac.sourcePath = xn.Attributes["SourcePath"].Value;
                    ac.markInTime = TimeSpanConvert(xn.Attributes["MarkInTime"].Value);
                    XmlAttribute node = xn.Attributes["IsMute"];
                    if (node != null)
                    {
                        ac.disableAudio = node.Value.CompareTo("1") == 0;
                    }
                    else
                    {
                        ac.disableAudio = false;
                    }
                    bc = ac;
                }
                else if (type.CompareTo("COLOR") == 0)
                {
                    ColorClip cc = new ColorClip();
                    cc.markInTime = 0.0;
                    // Every color clip plays the fade-to-black image. needBackground makes sure
                    // MediaList will contain an entry for it.
                    cc.sourcePath = FadeToBlack.FullName;
                    VideoClip vc = cc as VideoClip;
                    vc.fadeInTime = vc.markInTime = 0;
                    // Color clips read OverlayZoomRatioX/Y, where video clips read
                    // WindowZoomRatioX/Y.
                    vc.overlayZoomRatioX = Double.Parse(xn.Attributes["OverlayZoomRatioX"].Value, NumberFormatInfo.InvariantInfo);
                    vc.overlayZoomRatioY = Double.Parse(xn.Attributes["OverlayZoomRatioY"].Value, NumberFormatInfo.InvariantInfo);
                    vc.overlayAnchorX = Double.Parse(xn.Attributes["OverlayAnchorX"].Value, NumberFormatInfo.InvariantInfo);
                    vc.overlayAnchorY = Double.Parse(xn.Attributes["OverlayAnchorY"].Value, NumberFormatInfo.InvariantInfo);
                    vc.fadeInName = vc.fadeOutName = "DEFAULT";
                    bc = cc;
                    needBackground = true;
                }
                else
                {
                    throw new Exception("Undefine Clip Type!");
                }

                // At this point index equals the clip's position in its track's list, which
                // FixedClipsByTxClip relies on to find neighbours.
                bc.index = TrackList[trackIndex].Clips.Count;
                bc.beginTime = TimeSpanConvert(xn.Attributes["BeginTime"].Value);
                bc.duration = TimeSpanConvert(xn.Attributes["Duration"].Value);
                bc.ignoreTrimIn = bc.ignoreTrimOut = false;
                // The trim positions start equal to the clip's own source range; later steps widen
                // or narrow them.
                bc.ignoreTrimInPos = bc.markInTime;
                bc.ignoreTrimOutPos = bc.markInTime + bc.duration;

                if (bc is VideoClip)
                {
                    VideoClip vc = bc as VideoClip;
                    // A fade-out at the clip's end means no fade-out by default; for example,
                    // markInTime 3 and duration 4 give fadeOutTime 7.
                    vc.fadeOutTime = vc.markInTime + vc.duration;
                }
                TrackList[trackIndex].Clips.Add(bc);
            }
        }
        /// <summary>
        /// Turns each transition clip on a non-audio track into fades on its neighbouring video
        /// clips, looking them up by the TxClip's parse-time index. It throws "Data Error" when a
        /// needed neighbour is missing or is not a video clip.
        /// </summary>
        private void FixedClipsByTxClip()
        {
            foreach (TrackInfo ti in TrackList)
            {
                if (ti.Audio == true)
                    continue;
                foreach (BaseClip bc in ti.Clips)
                {
                    if (bc is TxClip)
                    {
                        TxClip tx = bc as TxClip;
                        // A single-source transition at "Begin" fades the following clip in.
                        if (tx.isSingleSourceTx && tx.singleSourceTxPosition.CompareTo("Begin") == 0)
                        {
                            int index = tx.index + 1;
                            if (index >= ti.Clips.Count || !(ti.Clips[index] is VideoClip))
                            {
                                throw new Exception("Data Error");
                            }
                            VideoClip vc = ti.Clips[index] as VideoClip;
                            // For example, markInTime 2 with a 1 s transition ends the fade-in at
                            // 3.
                            vc.fadeInTime = vc.markInTime + tx.duration;
                            vc.fadeInName = StringTranslator.GetString("ElromexTools.MultiCamEffect." + tx.name.ToUpper());
                        }
                        else if (tx.isSingleSourceTx && tx.singleSourceTxPosition.CompareTo("End") == 0)
                        {
                            int index = tx.index - 1;
                            if (index < 0 || !(ti.Clips[index] is VideoClip))
                            {
                                throw new Exception("Data Error");
                            }
                            VideoClip vc = ti.Clips[index] as VideoClip;
                            // For example, markInTime 0, duration 5 and a 1 s transition start the
                            // fade-out at 4.
                            vc.fadeOutTime = vc.markInTime + vc.duration - tx.duration;
                            vc.fadeOutName = StringTranslator.GetString("ElromexTools.MultiCamEffect." + tx.name.ToUpper());
                        }
                        else
                        {
                            // A transition between two clips needs a video clip on both sides.
                            int preIndex = tx.index - 1;
                            int nextIndex = tx.index + 1;
                            if (preIndex < 0 ||
                                nextIndex >= ti.Clips.Count ||
                                !(ti.Clips[preIndex] is VideoClip) ||
                                !(ti.Clips[nextIndex] is VideoClip))
                            {
                                throw new Exception("Data Error");
                            }
                            VideoClip vc = ti.Clips[preIndex] as VideoClip;
                            // After a color clip, only the following clip gets a fade-in and no
                            // times move.
                            if (vc is ColorClip)
                            {
                                vc = ti.Clips[nextIndex] as VideoClip;
                                vc.fadeInTime = vc.markInTime + tx.duration;
                                vc.fadeInName = StringTranslator.GetString("ElromexTools.MultiCamEffect." + tx.name.ToUpper());
                            }
                            else
                            {
                                // The earlier clip fades out over the last tx.duration seconds.
                                // The later clip is then moved tx.duration later on both the
                                // timeline and in its media: for example, begin 5, markIn 10,
                                // duration 4 with a 1 s transition becomes begin 6, markIn 11,
                                // duration 3, fade-in 11, fade-out 14.
                                vc.fadeOutTime = vc.markInTime + vc.duration - tx.duration;
                                vc.fadeOutName = StringTranslator.GetString("ElromexTools.MultiCamEffect." + tx.name.ToUpper());

                                vc = ti.Clips[nextIndex] as VideoClip;
                                vc.beginTime += tx.duration;
                                vc.markInTime += tx.duration;
                                vc.fadeInTime = vc.markInTime;
                                // A color clip keeps its duration and only moves.
                                if (!(vc is ColorClip))
                                {
                                    vc.duration -= tx.duration;
                                }
                                vc.fadeOutTime = vc.markInTime + vc.duration;
                            }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Collects the start and end times of clips on MultiCam_Track only. Other non-audio tracks
        /// are scanned but add nothing.
        /// </summary>
        private void FecthClipsBeginAndEndTimeList(List<double> beginTime, List<double> endTime)
        {
            beginTime.Clear();
            endTime.Clear();
            foreach (TrackInfo ti in TrackList)
            {
                if (ti.Audio == true)
                    continue;
                foreach (BaseClip bc in ti.Clips)
                {
                    if (bc is ColorClip)
                    {
                        ColorClip cc = bc as ColorClip;
                        // Skips color clips with markInTime equal to duration, the same ones that
                        // CreateMultiCamera does not send.
                        if (cc.markInTime!=cc.duration && ti.trackName.CompareTo("MultiCam_Track") == 0)
                        {                    
                            beginTime.Add(cc.beginTime);
                            endTime.Add(cc.beginTime + cc.duration);
                        }
                    }
                    else if (bc is VideoClip)
                    {
                        VideoClip vc = bc as VideoClip;
                        if (ti.trackName.CompareTo("MultiCam_Track") == 0)
                        {
                            beginTime.Add(vc.beginTime);
                            endTime.Add(vc.beginTime + vc.duration);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Receives the earliest MultiCam start and the latest MultiCam end, and trims audio,
        /// virtual and PIP clips to that span. For example, with span [2,20], a clip at begin 0,
        /// duration 5, markIn 1 becomes begin 2, duration 3, markIn 3.
        /// </summary>
        private void FixedAudioAndVirtualTrackByBeginAndEndTime(double maxAudioBeginTime, double minAudioEndTime)
        {
            foreach (TrackInfo ti in TrackList)
            {
                if (!(ti.Audio == true || ti.Virtual == true || ti.trackName.CompareTo("PIP_Track") == 0))
                    continue;
                foreach (BaseClip bc in ti.Clips)
                {
                    double minOffset = maxAudioBeginTime - bc.beginTime;
                    // The clamp leaves clips that start inside the span untouched at the head.
                    // Moving beginTime and markInTime by the same amount keeps markInTime +
                    // duration fixed, so ignoreTrimOutPos stays valid.
                    minOffset = minOffset < 0 ? 0 : minOffset;
                    bc.duration -= minOffset;
                    bc.beginTime += minOffset;
                    bc.markInTime += minOffset;
                    bc.ignoreTrimInPos = bc.markInTime;

                    // The tail is cut back to the span's end, with the duration floored at 0.
                    if (bc.beginTime + bc.duration > minAudioEndTime)
                    {
                        bc.duration -= bc.beginTime + bc.duration - minAudioEndTime;
                        if (bc.duration < 0)
                            bc.duration = 0;
                        bc.ignoreTrimOutPos = bc.markInTime + bc.duration;
                    }

                    if (bc is VideoClip)
                    {
                        VideoClip vc = bc as VideoClip;
                        // Video clips get their fade-out moved back to their new end.
                        vc.fadeOutTime = vc.markInTime + vc.duration;
                    }
                }
            }
        }
        /// <summary>
        /// Checks every audio, virtual and PIP clip against every blank in four cases: inside the
        /// blank it is dropped, spanning the blank it is split, overlapping the blank's start it is
        /// cut at the tail, and overlapping the blank's end it is cut at the head. The comparisons
        /// are strict, so a clip edge lying exactly on a blank edge matches none of them for that
        /// blank.
        /// </summary>
        private void FixedAudioTrackAndVirtualTrackByBlankList(List<BlankNode> cutList)
        {
            foreach (TrackInfo ti in TrackList)
            {
                if (!(ti.Audio == true || ti.Virtual == true || ti.trackName.CompareTo("PIP_Track") == 0))
                    continue;
                for (int i = 0; i < ti.Clips.Count; ++i)
                {
                    BaseClip bc = ti.Clips[i];
                    foreach (BlankNode blank in cutList)
                    {
                        double endTime = bc.beginTime + bc.duration;
                        if (bc.beginTime > blank.beginTime && endTime < blank.endTime)
                        {
                            // Decrementing i keeps the clip that moved into slot i from being
                            // skipped.
                            ti.Clips.RemoveAt(i);
                            --i;
                            break;
                        }
                        else if (bc.beginTime < blank.beginTime && endTime > blank.endTime)
                        {
                            // For example, a clip at begin 0, duration 10, markIn 3 with blank
                            // (4,6) keeps begin 0 and duration 4. A tail piece is created at begin
                            // 6 with duration 4 and markIn 9.
                            bc.duration -= endTime - blank.beginTime;
                            if (bc is AudioClip)
                            {
                                AudioClip ac = new AudioClip();
                                ac.beginTime = blank.endTime;
                                ac.disableAudio = (bc as AudioClip).disableAudio;
                                ac.duration = endTime - blank.endTime;
                                ac.guid = bc.guid;
                                ac.id = bc.id;
                                ac.index = bc.index;
                                // The tail's markInTime moves by the same amount as its begin
                                // time, so it still shows the same media at the same timeline
                                // moment.
                                ac.markInTime = bc.markInTime - bc.beginTime + blank.endTime;
                                ac.ignoreTrimInPos = ac.markInTime;
                                ac.ignoreTrimOutPos = ac.markInTime + ac.duration;
                                ac.name = bc.name;
                                ac.sourcePath = bc.sourcePath;
                                ti.Clips.Insert(i + 1, ac);
                            }
                            else if (bc is VirtualClip)
                            {
                                // The virtual tail keeps sourceTrack and sourceBeginTime, so
                                // CheckMedia resolves it to the same media entry later. Its id and
                                // guid are filled in then.
                                VirtualClip vc = new VirtualClip();
                                vc.index = bc.index;
                                vc.beginTime = blank.endTime;
                                vc.duration = endTime - blank.endTime;
                                vc.markInTime = bc.markInTime - bc.beginTime + blank.endTime;
                                vc.ignoreTrimInPos = vc.markInTime;
                                vc.ignoreTrimOutPos = vc.markInTime + vc.duration;
                                vc.sourcePath = bc.sourcePath;
                                vc.sourceTrack = (bc as VirtualClip).sourceTrack;
                                vc.sourceBeginTime = (bc as VirtualClip).sourceBeginTime;
                                ti.Clips.Insert(i + 1, vc);
                            }
                            else if (bc is VideoClip)
                            {
                                VideoClip vc = new VideoClip();
                                VideoClip src = bc as VideoClip;
                                vc.index = src.index;
                                vc.beginTime = blank.endTime;
                                vc.fadeInTime = vc.markInTime = bc.markInTime - bc.beginTime + blank.endTime;
                                vc.duration = endTime - blank.endTime;
                                vc.ignoreTrimInPos = vc.markInTime;
                                vc.ignoreTrimOutPos = vc.markInTime + vc.duration;
                                vc.fadeOutTime = vc.markInTime + vc.duration;
                                vc.sourcePath = src.sourcePath;
                                vc.rotateDegress = src.rotateDegress;
                                vc.sourceTrack = src.sourceTrack;
                                vc.overlayZoomRatioX = src.overlayZoomRatioX;
                                vc.overlayZoomRatioY = src.overlayZoomRatioY;
                                vc.overlayAnchorX = src.overlayAnchorX;
                                vc.overlayAnchorY = src.overlayAnchorY;
                                vc.disableAudio = src.disableAudio;
                                ti.Clips.Insert(i + 1, vc);
                            }
                            // The break ends the blank loop for this clip. The tail piece at i + 1
                            // is then checked against every blank on the next pass.
                            bc.ignoreTrimOutPos = bc.markInTime + bc.duration;
                            break;
                        }
                        else if (bc.beginTime < blank.beginTime && endTime < blank.endTime)
                        {
                            // The clip is cut at the blank's start. When the clip already ends
                            // before the blank begins, the clamp leaves it unchanged.
                            double minOffset = endTime - blank.beginTime;
                            minOffset = minOffset < 0 ? 0 : minOffset;
                            bc.duration -= minOffset;
                            bc.ignoreTrimOutPos = bc.markInTime + bc.duration;
                        }
                        else if (bc.beginTime > blank.beginTime && endTime > blank.endTime)
                        {
                            // The clip's start is moved to the blank's end, and its media position
                            // moves with it. When the clip starts after the blank ends, the clamp
                            // leaves it unchanged.
                            double minOffset = blank.endTime - bc.beginTime;
                            minOffset = minOffset < 0 ? 0 : minOffset;
                            bc.beginTime += minOffset;
                            bc.markInTime += minOffset;
                            bc.duration -= minOffset;
                            bc.ignoreTrimInPos = bc.markInTime;
                            bc.ignoreTrimOutPos = bc.markInTime + bc.duration;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For audio and PIP tracks that have clips, works out how much extra media each clip may
        /// use next to the blanks. The clip following a blank has its ignoreTrimInPos pulled back
        /// to the blank's end, and the clip before it has its ignoreTrimOutPos pushed forward to
        /// the blank's start. For example, with blank (5,8), a clip ending at 4 and one starting at
        /// 9 gain 1 s each.
        /// </summary>
        private void CalcIgnoreTrimPos(List<BlankNode> cutList, double maxEndTime)
        {
            foreach (TrackInfo ti in TrackList)
            {
                if (ti.trackName.CompareTo("MultiCam_Track") == 0 || ti.Virtual == true)
                    continue;
                if (ti.Clips.Count == 0)
                    continue;

                for (int i = 0; i < cutList.Count; ++i)
                {
                    for (int j = 0; j < ti.Clips.Count; ++j)
                    {
                        // When the first clip already starts at or after the blank's end, only its
                        // trim-in moves back.
                        if (j == 0 && ti.Clips[j].beginTime - cutList[i].endTime >= 0)
                        {
                            ti.Clips[j].ignoreTrimInPos -= ti.Clips[j].beginTime - cutList[i].endTime;
                            break;
                        }
                        else if (Math.Abs(ti.Clips[j].beginTime - cutList[i].endTime) < DOUBLEEPSILON ||
                            ti.Clips[j].beginTime - cutList[i].endTime >= 0)
                        {
                            // The earlier clip is widened only if it ends at or before the blank's
                            // start.
                            if (Math.Abs(ti.Clips[j - 1].beginTime + ti.Clips[j - 1].duration - cutList[i].beginTime) < DOUBLEEPSILON ||
                                cutList[i].beginTime - ti.Clips[j - 1].beginTime - ti.Clips[j - 1].duration >= 0)
                            {
                                ti.Clips[j].ignoreTrimInPos -= ti.Clips[j].beginTime - cutList[i].endTime;
                                ti.Clips[j - 1].ignoreTrimOutPos += cutList[i].beginTime - ti.Clips[j - 1].beginTime - ti.Clips[j - 1].duration;
                                break;
                            }
                        }
                    }
                }

                // The last clip's ignoreTrimOutPos moves by the distance from its end to
                // maxEndTime; for example, an end of 18 with maxEndTime 20 adds 2.
                if (maxEndTime - ti.Clips[ti.Clips.Count - 1].beginTime + ti.Clips[ti.Clips.Count - 1].duration >= 0)
                {
                    ti.Clips[ti.Clips.Count - 1].ignoreTrimOutPos += maxEndTime - ti.Clips[ti.Clips.Count - 1].beginTime - ti.Clips[ti.Clips.Count - 1].duration;
                    continue;
                }
            }
        }
        /// <summary>
        /// Moves clips earlier by the width of each blank so that every track plays without the
        /// MultiCam holes. Blanks are processed last to first so each shift is measured in the
        /// timeline as it was before shifting, and the shifts add up: with blanks (0,2) and (5,8),
        /// a clip at 9 moves to 6 and then to 4.
        /// </summary>
        private void CloseTracksAllGaps(List<BlankNode> cutList)
        {
            foreach (TrackInfo ti in TrackList)
            {
                for (int i = cutList.Count - 1; i >= 0; --i)
                {
                    bool haveClip = false;
                    for (int j = ti.Clips.Count - 1; j >= 0 ; --j)
                    {
                        // "FADE" clips are neither moved nor treated as the clip before a join.
                        if (ti.Clips[j].id == "FADE")
                            continue;

                        if (Math.Abs(ti.Clips[j].beginTime - cutList[i].endTime) < DOUBLEEPSILON ||
                            ti.Clips[j].beginTime - cutList[i].endTime >= 0)
                        {
                            haveClip = true;
                            // Clips starting at or after the blank's end, within the tolerance,
                            // move back by the blank's width.
                            ti.Clips[j].beginTime -= (cutList[i].endTime - cutList[i].beginTime);
                        }
                        else
                        {
                            // On real tracks, the clips on either side of a closed gap are flagged
                            // as a join, using the first non-FADE clip after it. Virtual tracks
                            // are only shifted.
                            if (haveClip == false || ti.Virtual == true)
                                break;
                            for (int k = j + 1; k < ti.Clips.Count; ++k)
                            {
                                if (ti.Clips[k].id != "FADE")
                                {
                                    ti.Clips[k].ignoreTrimIn = true;
                                    break;
                                }
                            }
                            ti.Clips[j].ignoreTrimOut = true;
                            break;
                        }
                    }

                }
            }
        }
        /// <summary>
        /// The frame rate comes from tvSystemType and is passed to ConvertBack, so the result
        /// depends on Settings having been read first.
        /// </summary>
        private double TimeSpanConvert(string time)
        {
            double fps = GetFPSAsTvSystem(MultiSettings.tvSystemType);
            return (double)s_t_conv.ConvertBack(time, typeof(double), fps, null);
        }
        /// <summary>
        /// Snaps a time onto the frame grid without ever moving it earlier. When the aligned value
        /// falls below the input, one frame is added; for example, at 25 fps, 1.01 s aligned down
        /// to 1.00 s becomes 1.04 s.
        /// </summary>
        private double TimeSpanFixed(double time)
        {
            double fps = GetFPSAsTvSystem(MultiSettings.tvSystemType);
            MTime test = new MTime(time);            
            MTime time1 = new MTime(time).Align(1.0 / fps);
            test = time1 < test ? time1 + (MTime)(1.0 / fps) : time1;
            return test.Seconds;
        }
        /// <summary>
        /// Returns the first MediaList entry with the same normalized full path whose trackName
        /// matches, with an empty trackName accepting any. When begintime is positive, the entry's
        /// beginTime must also lie within 0.001 s of it. It throws "CheckMedia Failed!" when
        /// nothing matches.
        /// </summary>
        private MediaInfo CheckMedia(string filePath, string trackName = "", double begintime = -1)
        {
            MediaInfo fi = new MediaInfo();
            if (!MediaList.Exists(x =>
          {
              FileInfo file = new FileInfo(filePath);
              if (trackName.Length == 0 || x.trackName == trackName)
              {
                  if (x.fileFullPath == file.FullName)
                  {
                      if (begintime <= 0 || Math.Abs(x.beginTime - begintime) < DOUBLEEPSILON)
                      {
                          return true;
                      }
                  }
              }
              return false;
          }))
                throw new Exception("CheckMedia Failed!");
            fi = MediaList.Find(x =>
            {
                FileInfo file = new FileInfo(filePath);
                if (trackName.Length == 0 || x.trackName == trackName)
                {
                    if (x.fileFullPath == file.FullName)
                    {
                        if (begintime <= 0 || Math.Abs(x.beginTime - begintime) < DOUBLEEPSILON)
                        {
                            return true;
                        }
                    }
                }
                return false;
            });
            return fi;
        }
        /// <summary>
        /// Draws random IDs in the range 1000–4999 until it finds one not yet in HashMap, then
        /// records it. The loop ends only when such an unused value exists.
        /// </summary>
        private string GetMediaID()
        {
            Random rd = new Random();
            int id = MEDIAIDMIN;
            while (true)
            {
                id = rd.Next(MEDIAIDMIN, MEDIAIDMAX);
                bool exist = HashMap.Exists(x =>
                {
                    return (x.CompareTo(id.ToString()) == 0);
                });
                if (!exist)
                    break;
            }

            HashMap.Add(id.ToString());
            return id.ToString();
        }
        /// <summary>
        /// Draws new GUIDs until one is not in HashMap, then records its string form.
        /// </summary>
        private string GetMediaGuid()
        {
            Guid outGuid = new Guid();
            while (true)
            {
                outGuid = Guid.NewGuid();

                bool exist = HashMap.Exists(x =>
                {
                    return (x.CompareTo(outGuid.ToString()) == 0);
                });
                if (!exist)
                    break;
            }
            HashMap.Add(outGuid.ToString());
            return outGuid.ToString();
        }
        /// <summary>
        /// Finds the asset-database record for the media at nIndex, importing the file when no
        /// record is found, and reads its video format through GetVideoInfo. It returns false for
        /// an index out of range, a missing service, or a file whose format cannot be read.
        /// </summary>
        private bool GetVideoPixelInfo(int nIndex, out VideoFormat videoFormat)
        {
            videoFormat = new VideoFormat();
            if (MediaList.Count > nIndex)
            {
                IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
                if (assetDbQuery == null)
                {
                    return false;
                }
                DbFileRecordKeyPattern keyPattern = new DbFileRecordKeyPattern(MediaList[nIndex].fileFullPath);
                Guid guid;
                assetDbQuery.FindRecord(keyPattern, out guid);
                IDbObject dbObject = assetDbQuery.GetDbObject(guid);
                DbFileRecord record = null;
                if (dbObject != null && dbObject.Record is DbFileRecord)
                {
                    record = dbObject.Record as DbFileRecord;
                }
                else
                {
                    IAssetDbImport assetDbImport = PublicInterface.Get<IAssetDbImport>();
                    if (assetDbImport == null)
                    {
                        return false;
                    }
                    string filePath = MediaList[nIndex].fileFullPath;
                    // For paths that do not start with two backslashes (UNC paths), doubled
                    // backslashes are collapsed to one before the import.
                    if (!filePath.StartsWith("\\\\"))
                        filePath = filePath.Replace("\\\\", "\\");
                    assetDbImport.ImportFile(filePath, true, ref record);
                }

                if (record != null &&
                    GetVideoInfo(record.Guid, out videoFormat))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Orders formats by width and then height, both descending, so 1920×1080 sorts before
        /// 1280×720.
        /// </summary>
        private int VideoFormatComparer(VideoFormat obj1, VideoFormat obj2)
        {
            if (obj1.PixelX > obj2.PixelX)
            {
                return -1;
            }
            else if (obj1.PixelX < obj2.PixelX)
            {
                return 1;
            }
            if (obj1.PixelY > obj2.PixelY)
            {
                return -1;
            }
            else if (obj1.PixelY < obj2.PixelY)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Tries every MediaList entry and sets the project's pixel size and aspect from the
        /// largest format found. Entries whose format cannot be read or deduced are skipped. With
        /// no matcher or no formats at all, MultiSettings keeps its current pixel values.
        /// </summary>
        private void CalcVideoPixelInfo()
        {
            List<VideoFormat> formatList = new List<VideoFormat>();
            IVideoFormatMatcher matcher = ClassTypeImplementingInterface.CreateInstance<IVideoFormatMatcher>();
            if (matcher == null)
            {
                return;
            }
            for (int i = 0; i < MediaList.Count; ++i)
            {
                VideoFormat info, finalFormat = new VideoFormat();
                if (GetVideoPixelInfo(i, out info) &&
                    matcher.DeduceVideoFormat(info, out finalFormat))
                {
                    formatList.Add(finalFormat);
                }
            }
            if (formatList.Count == 0) return;

            formatList.Sort(VideoFormatComparer);
            MultiSettings.pixelX = Convert.ToUInt32(formatList[0].PixelX);
            MultiSettings.pixelY = Convert.ToUInt32(formatList[0].PixelY);
            MultiSettings.pixelAspect = Convert.ToDouble(formatList[0].PixelAspect);

        }
        /// <summary>
        /// Reads the video format at time zero from the asset's document. Once the document is
        /// opened, the finally block closes it on every path, including the early false returns.
        /// </summary>
        private bool GetVideoInfo(Guid guid, out VideoFormat videoFormat)
        {
            videoFormat = new VideoFormat();
            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
            if (documentManager == null)
            {
                return false;
            }
            IDocument document = documentManager.OpenReadOnlyDocument(guid);
            if (document == null)
            {
                return false;
            }
            try
            {
                IObjectSnapshot objectSnapshot = document.GetObject(document.RootObjectId);
                if (objectSnapshot == null)
                {
                    return false;
                }
                IResolution resolution = objectSnapshot.As<IResolution>();
                if (resolution == null)
                {
                    return false;
                }
                VideoSourceInfo vsi;
                if (!resolution.GetVideoSourceInfo(Braveren.TaltaNia.MTime.Zero, out vsi))
                {
                    return false;
                }
                videoFormat = vsi.VideoFormat;
            }
            finally
            {
                documentManager.CloseDocument(document.DocumentId);
            }
            return true;
        }

        /// <summary>
        /// A hole in the MultiCam timeline, from beginTime to endTime in seconds, in the timeline
        /// as it was before any gap was closed.
        /// </summary>
        private struct BlankNode
        {
            public double beginTime;
            public double endTime;
            public BlankNode(double _beginTime,double _endTime)
            {
                this.beginTime = _beginTime;
                this.endTime = _endTime;
            }
        }
    }

}
