/*
 * Hosts the multi-camera editor: a media browser and a track control sit side by side in MainGrid,
 * and the track control is reached as MainGrid.Children[1]. Mouse-down handlers record whether the
 * last press was on a bin thumbnail or on the track area, and the Delete key acts on that choice.
 * On OK, the track contents are read from the track control and written as XML to a file in the
 * TEMP folder, with frame-rate settings first and then one Track element per video and audio
 * track. The file is checked in a dialog and reported through OnResultEvent with the highest used
 * video track and the shared import tags. Cancel reports a false result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using System.IO;
using System.Xml;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using System.Windows.Controls.Primitives;

namespace Braveren.RenroTia.Editors.MultiCamEditor
{
    /// <summary>
    /// Interaction logic for MultiCamEditorControl.xaml
    /// </summary>
    ///

    public partial class MultiCamEditorControl : UserControl, IMultiCamEditorControl
    {
        /// <summary>
        /// Selects what the Delete key acts on: 0 means nothing has been chosen yet and Delete does
        /// nothing, 1 means the media bin selection, and 2 means the track selection. The
        /// mouse-down handlers set it and Grid_KeyDown reads it.
        /// </summary>
        private int nDeleteType = 0;

        /// <summary>
        /// These values are defaults only, because GetDefaultTrackNum overwrites them in both
        /// constructors. Tracks are indexed video first (0 to nVideoTrackNum-1) and then audio, and
        /// nTotalTrackNum is kept equal to the sum.
        /// </summary>
        private int nVideoTrackNum = 4;
        private int nAudioTrackNum = 2;
        private int nTotalTrackNum = 6;

        /// <summary>
        /// Frames per second passed to the time-string converter. WriteSetting sets it, so it must
        /// run before any clip time is formatted.
        /// </summary>
        private double FrameLenth;

        /// <summary>
        /// Snapshot of the track control's contents, refreshed at the start of OnButtonOk. The XML
        /// writers and result helpers index it by track number, so it must hold at least
        /// nTotalTrackNum entries when they run.
        /// </summary>
        private IList<TrackInfo> tTrackInfo;

        private ValueConverterSecondsToTime s_t_conv = new ValueConverterSecondsToTime();
        

        public delegate void ResultEventDelege(ResultEventParam result);

        /// <summary>
        /// Payload for OnResultEvent. On OK, Result is true and the other fields describe the
        /// written project. On Cancel, Result is false, UsedVideoTrack is 0, both strings are empty
        /// and the import locations are null.
        /// </summary>
        public class ResultEventParam
        {
            public bool Result;
            public Dispatcher Dispatcher;
            public int UsedVideoTrack;
            public string ProjectName;
            public string MultiCamInputXml;
            public string[] MultiCamImportLocation;
            
            public ResultEventParam(Dispatcher dispatcher, bool result, int usedVideoTrack, string projectName, string multiCamInputXml, string[] multiCamImportLocation = null)
            {                
                Dispatcher = dispatcher;
                Result = result;
                UsedVideoTrack = usedVideoTrack;
                ProjectName = projectName;
                MultiCamInputXml = multiCamInputXml;
                MultiCamImportLocation = multiCamImportLocation;
            }
        }

        /// <summary>
        /// One callback serves both OK and Cancel. When it is null, OK still writes the XML file
        /// and shows the check dialog, but nothing is reported.
        /// </summary>
        public ResultEventDelege OnResultEvent = null;
        public MultiCamEditorControl()
        {
            GetDefaultTrackNum();
            this.InitializeComponent();

        }

        /// <summary>
        /// The XAML layout must keep the track control at index 1 of MainGrid, because every member
        /// reaches it through this property or that same index. If the child does not implement the
        /// interface, this returns null.
        /// </summary>
        public IMultiCamTrackControl MultiCamTrackControl
        {
            get
            {
               return MainGrid.Children[1] as IMultiCamTrackControl;
            }
        }

        public MultiCamEditorControl(object objectData)
        {
            GetDefaultTrackNum();
            this.InitializeComponent();
        }

        /// <summary>
        /// Starts from the parent of i_dp, so i_dp itself is never tested. It recurses one level
        /// per call and returns the nearest ancestor of type T, or null once the tree root is
        /// passed.
        /// </summary>
        public T FindFatherElement<T>(DependencyObject i_dp) where T : DependencyObject
        {
            DependencyObject depObj = VisualTreeHelper.GetParent(i_dp);
            if (depObj != null)
            {
                if (depObj is T)
                {
                    return depObj as T;
                }

                depObj = FindFatherElement<T>(depObj) as DependencyObject;

                if (depObj != null && depObj is T)
                {
                    return depObj as T;
                }
            }

            return default(T);
        }

        /// <summary>
        /// find the parent elemnet with certain type 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="element"></param>
        /// <returns></returns>
        public T FindVisualParent<T>(UIElement element)
            where T : UIElement
        {
            // Unlike FindFatherElement, the starting element is tested first. The walk ends with
            // null as soon as an ancestor is not a UIElement.
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }
                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        /// <summary>
        /// get the element which under mouse cursor
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetElementUnderMouse<T>() where T : UIElement
        {
            // If Mouse.DirectlyOver is null or not a UIElement, the walk starts from null and the
            // result is null.
            return FindVisualParent<T>(Mouse.DirectlyOver as UIElement);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // 38 units of height are left outside MainGrid and both panes. The width is split so
            // the browser gets half minus 10 and the track pane gets half plus 10, which together
            // fill the control; at width 1000 this gives 490 and 510.
            MainGrid.Height = this.RenderSize.Height - 38;
            MainGrid.Width = this.RenderSize.Width;

            BrowserBorder.Width = this.RenderSize.Width / 2 - 10;
            BrowserBorder.Height = this.RenderSize.Height - 38;

            FrameworkElement fue = MainGrid.Children[1] as FrameworkElement;
            fue.Width = this.RenderSize.Width / 2 + 10;
            fue.Height = this.RenderSize.Height - 38;

            IMultiCamTrackControl mtc = MultiCamTrackControl;
            // Runs after the new width and height are assigned, so the track control lays itself
            // out against the new size.
            mtc.ResetSize();
        }

        protected override void OnInitialized(EventArgs e)
        {
            // Both buttons get one width: the largest of OkButton's current width and each label's
            // measured width plus CancelButton's left and right padding. For example, OkButton 80,
            // OK text 30, Cancel text 55 and padding 10+10 give max(80, 50, 75) = 80.
            double thickness = CancelButton.Padding.Left + CancelButton.Padding.Right;

            double maxtextwidth = Math.Max(OkButton.Width, Math.Max(GetFixedTextWidth(OkText) + thickness, GetFixedTextWidth(CancelText) + thickness));

            OkButton.Width = CancelButton.Width = maxtextwidth;

            base.OnInitialized(e);
        }

        private int GetFixedTextWidth(TextBlock textblock)
        {
            var text = textblock.Text;
            var fontSize = textblock.FontSize;
            var fontFamily = textblock.FontFamily.Source;

            var ft = new FormattedText(text, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(fontFamily.ToString()), fontSize, Brushes.Black);

            // Measures the text with the TextBlock's font family and size in the invariant
            // culture, then truncates the width to an int and adds 3, so 52.7 becomes 55.
            return (int)(ft.WidthIncludingTrailingWhitespace) + 3;
        }

        public void OnTrackMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press on the track area switches Delete to the track selection and puts the
            // library model in multi-cam mode.
            nDeleteType = 2;
            MultiCamEditorModel multicameditormodel = DataContext as MultiCamEditorModel;
            if (multicameditormodel != null)
            {
                multicameditormodel.CompactLibraryModel.IsMultiCam = true;
            }
        }
        public void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IMultiCamTrackControl mtc = MultiCamTrackControl;
            // IsDrag stays true until Grid_MouseUp clears it.
            mtc.IsDrag = true;
            UserControl control = GetElementUnderMouse<UserControl>();

            if (control != null)
            {
                // The control under the cursor is matched by a substring of its type's full name.
                // Any other UserControl, or no control at all, leaves nDeleteType and the library
                // mode unchanged.
                string strname = control.GetType().ToString();
                if (strname.Contains("BrowserItemThumbnailControl"))
                {
                    nDeleteType = 1;
                    MultiCamEditorModel multicameditormodel = DataContext as MultiCamEditorModel;
                    if (multicameditormodel != null)
                    {
                        multicameditormodel.CompactLibraryModel.IsMultiCam = false;
                    }
                }
                else if (strname.Contains("BrowserItemMultiCamTrackThumbnailControl"))
                {
                    nDeleteType = 2;
                    MultiCamEditorModel multicameditormodel = DataContext as MultiCamEditorModel;
                    if (multicameditormodel != null)
                    {
                        multicameditormodel.CompactLibraryModel.IsMultiCam = true;
                    }
                }
            }
            // Passes the event on to this control's own OnMouseDown after the bookkeeping above.
            OnMouseDown(e);
        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IMultiCamTrackControl mtc = MultiCamTrackControl;
            mtc.IsDrag = false;
            OnMouseUp(e);
        }

        public void OnLibDeleteSelectItems(object deleteItem)
        {
            IMultiCamTrackControl mtc = MultiCamTrackControl;
            mtc.OnLibDeleteItems(deleteItem);
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Delete is handled. Which list loses items depends on the most recent
            // mouse-down, as recorded in nDeleteType.
            if (e.Key == Key.Delete)
            {
                if (nDeleteType == 1) //delete items from bin
                {
                    MultiCamEditorModel multicameditormodel = DataContext as MultiCamEditorModel;
                    if (multicameditormodel != null)
                    {
                        multicameditormodel.CompactLibraryModel.OnDeleteSelectItems();
                    }
                }
                else if (nDeleteType == 2) //delete items from track
                {
                    IMultiCamTrackControl mtc = MultiCamTrackControl;
                    // Hands the key event to the track control, which applies its own deletion to
                    // the selected track items.
                    mtc.OnKeyDownEvent(e);
                    IMediaLibraryView medialibrary_view = MainGrid.Children[0] as IMediaLibraryView;
                }
            }
        }

        /// <summary>
        /// Returns the name of the first track that has clips, searching audio tracks before video
        /// tracks. Names are 1-based within their kind: with 4 video tracks, if tTrackInfo[4] is
        /// empty and tTrackInfo[5] has clips, the result is "Audio_Track_2". It returns an empty
        /// string when no track has clips or tTrackInfo has fewer than nTotalTrackNum entries.
        /// </summary>
        private string FindAudioSource()
        {
            if (tTrackInfo == null || tTrackInfo.Count < nTotalTrackNum)
            {
                return string.Empty;
            }

            //1 find audio track with clips
            for (int i = 0; i < nAudioTrackNum; i++)
            {
                if (tTrackInfo[nVideoTrackNum + i].ClipList.Count != 0)
                {
                    return string.Format("Audio_Track_{0}", i+1);
                }
            }

            //2 find video track with clips
            for (int i = 0; i < nVideoTrackNum; i++)
            {
                if (tTrackInfo[i].ClipList.Count != 0)
                {
                    return string.Format("Video_Track_{0}", i+1);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Derives frames per second from the video format's frame length and matches it, within a
        /// small tolerance, to a TV system name. For 29.97 the name is NTSC but FrameLenth is set
        /// to 30, whereas 59.94 keeps its own rate. Any unlisted rate falls back to NTSC at 30.
        /// Example: a frame length of 0.04 s gives 25, which writes PAL and sets FrameLenth to 25.
        /// </summary>
        private void WriteSetting(XmlDocument doc, ref XmlElement root)
        {
            XmlElement tv = doc.CreateElement("TVSystem");
            string format = "NTSC";
            FrameLenth = 30;

            double videoframelenth = (double)((MTime)1.0 / Braveren.RenroTia.ElromexTools.JalreVia.VideoFormat.FrameLength);
            if (videoframelenth >= 23.9999 && videoframelenth <= 24.0001)
            {
                FrameLenth = videoframelenth;
                format = "FILM";
            }
            else if (videoframelenth >= 24.9999 && videoframelenth <= 25.0001)
            {
                FrameLenth = videoframelenth;
                format = "PAL";
            }
            else if (videoframelenth >= 29.9699 && videoframelenth <= 29.9701)
            {
                FrameLenth = 30;
                format = "NTSC";
            }
            else if (videoframelenth >= 29.9999 && videoframelenth <= 30.0001)
            {
                FrameLenth = videoframelenth;
                format = "NTSC";
            }
            else if (videoframelenth >= 49.9999 && videoframelenth <= 50.0001)
            {
                FrameLenth = videoframelenth;
                format = "PAL_DOUBLE";
            }
            else if (videoframelenth >= 59.9399 && videoframelenth <= 59.9401)
            {
                FrameLenth = videoframelenth;
                format = "NTSC_DOUBLE";
            }
            else if (videoframelenth >= 59.9999 && videoframelenth <= 60.0001)
            {
                FrameLenth = videoframelenth;
                format = "NTSC_DOUBLE";
            }
            
            tv.SetAttribute("Type", format);

            root.AppendChild(tv);
        }

        /// <summary>
        /// Both conversions pass FrameLenth as the converter parameter, so their results depend on
        /// the last WriteSetting call.
        /// </summary>
        private string GetTimeStringFromDouble(double tTime)
        {
            object s = s_t_conv.Convert(tTime, typeof(string), FrameLenth, null);
            return s.ToString();
        }

        /// <summary>
        /// Inverse of GetTimeStringFromDouble; it returns the seconds value the converter reads
        /// back from the string.
        /// </summary>
        private double GetDoubleFromTimeString(string TimeStr)
        {
            object d = s_t_conv.ConvertBack(TimeStr, typeof(double), FrameLenth, null);
            return (double)d;
        }

        /// <summary>
        /// Expects a display name with two bracketed parts, each holding a label, one space and a
        /// time whose first 11 characters are parsed as a time of day. Example: "Name[A
        /// 00:00:05.00][B 00:00:10.00]" gives pos 5 and dur 10. On any other shape, including a
        /// space after a closing bracket, pos and dur are left unchanged. A time that cannot be
        /// parsed throws.
        /// </summary>
        private void GetDoubleTimeFromDisplayName(string displayname, ref double pos, ref double dur)
        {
            string[] splitstr1 = displayname.Split('[');

            if (splitstr1.Length != 3)
            {
                return;
            }

            string[] splitstr2 = splitstr1[1].Split(' ');

            if (splitstr2.Length != 2)
            {
                return;
            }

            if (splitstr2[1].Length < 11)
            {
                return;
            }

            string tStr1 = splitstr2[1].Substring(0, 11);



            string[] splitstr3 = splitstr1[2].Split(' ');

            if (splitstr3.Length != 2)
            {
                return;
            }

            if (splitstr3[1].Length < 11)
            {
                return;
            }

            string tStr2 = splitstr3[1].Substring(0, 11);

            DateTime pos_t = DateTime.Parse(tStr1);
            pos = pos_t.TimeOfDay.TotalSeconds;

            DateTime dur_t = DateTime.Parse(tStr2);
            dur = dur_t.TimeOfDay.TotalSeconds;
        }

        /// <summary>
        /// Writes one Clip element per clip on the track. File records use their whole duration
        /// from mark-in 0. Sub-records use their parent file's path, with mark-in and duration
        /// taken from the display name. If a display name fails to parse, both stay at 0.
        /// </summary>
        private void WriteTrack(XmlDocument doc, ref XmlElement root, int nIndex)
        {
            try {
                IAssetTypeRegistry assettyperegistry = PublicInterface.Get<IAssetTypeRegistry>();
                int count = tTrackInfo[nIndex].ClipList.Count();
                double startpos = 0;

                for (int i = 0; i < count; i++)
                {
                    XmlElement clp = doc.CreateElement("Clip");

                    DbFileRecord dbFilerecord = null;
                    double dMarkInTime = 0;
                    double duration = 0;

                    if (tTrackInfo[nIndex].ClipList[i] is DbFileRecord)
                    {
                        dbFilerecord = tTrackInfo[nIndex].ClipList[i] as DbFileRecord;
                        duration = (double)(tTrackInfo[nIndex].ClipList[i].Duration);
                        dMarkInTime = 0;
                    }
                    else if (tTrackInfo[nIndex].ClipList[i] is DbSubRecord)
                    {
                        dbFilerecord = (tTrackInfo[nIndex].ClipList[i] as DbSubRecord).SuperRecord as DbFileRecord;
                        GetDoubleTimeFromDisplayName(tTrackInfo[nIndex].ClipList[i].DisplayName, ref dMarkInTime, ref duration);
                    }

                    // Throws when the clip is neither a file record nor a sub-record whose super
                    // record is a file record, and DateTime.Parse can throw above. The catch logs
                    // the error, keeps the clips already appended and skips the rest of this
                    // track.
                    string fullpath = dbFilerecord.FullPath.Replace('/', '\\');

                    // The duration is round-tripped through its time string, so startpos advances
                    // by exactly the value written. This keeps each BeginTime consistent with the
                    // earlier Durations.
                    string tStrDur = GetTimeStringFromDouble(duration);
                    duration = GetDoubleFromTimeString(tStrDur);

                    clp.SetAttribute("Duration", tStrDur);
                    clp.SetAttribute("MarkInTime", GetTimeStringFromDouble(dMarkInTime));
                    // Clips are laid end to end from 0, and BeginTime is the sum of the earlier
                    // durations. Durations of 2.5 and 4 seconds give BeginTime values of 0 and
                    // 2.5, written as time strings.
                    clp.SetAttribute("BeginTime", GetTimeStringFromDouble(startpos));
                    clp.SetAttribute("Type", nIndex >= nVideoTrackNum ? "Audio" : "Video");
                    clp.SetAttribute("SourcePath", fullpath.ToString());

                    root.AppendChild(clp);

                    startpos += duration;
                }
            }
            catch (Exception e)
            {
                DebugLog.Traceln(
                  (uint)DebugUser.Dali.MultiCamera.Error.user,
                  (uint)DebugUser.Dali.MultiCamera.Error.level,
                  "MultiCamEditorControl.WriteTrack error {0}", e);
            }
        }

        /// <summary>
        /// Writes one Track element per track in index order, each unlocked; empty tracks become
        /// elements with no clips. Names are 1-based per kind, so with 4 video tracks, index 4
        /// becomes Audio_Track_1.
        /// </summary>
        private void WriteSourceStreams(XmlDocument doc, ref XmlElement root)
        {
            for(int i = 0; i < nTotalTrackNum; i++)
            {
                XmlElement trk = doc.CreateElement("Track");
                trk.SetAttribute("IsTrackLocked", "0");
                trk.SetAttribute("TrackName", i < nVideoTrackNum ? "Video_Track_" + (i+1).ToString() : "Audio_Track_" + ((i- nVideoTrackNum)+1).ToString() );

                WriteTrack(doc, ref trk, i);
                root.AppendChild(trk);
            }
        }

        // For multicam, there two possible import locations, both need to be in all included source bin's
        // 1. None of the tags (including an empty list) - if the source isn't tagged used this location.
        // 2. Only one of the available tags - if the source has multiple tags only import if all sources selected have a tag in common.
        private string[] GetMultiCamImportLocation()
        {
            // Get a common list of source tags
            int nclipcount = 0;
            // Counts each tag over the clips on video tracks only. For each clip, only the tag
            // list of its first system tag class is read.
            Dictionary<string, int> tagcount = new Dictionary<string, int>();
            for (int i = 0; i < nVideoTrackNum; ++i) //omitted audio clips
            {
                int count = tTrackInfo[i].ClipList.Count();
                nclipcount += count;
                for (int j = 0; j < count; j++)
                {
                    DbRecord clip = tTrackInfo[i].ClipList[j];
                    if (clip.HasSystemTags)
                    {
                        IList<string> cliptags = clip.GetSystemTagList(clip.SystemTagClassIds.ToList()[0]);
                        foreach (string tag in cliptags)
                        {
                            if (!tagcount.ContainsKey(tag))
                            {
                                tagcount.Add(tag, 1);
                            }
                            else
                            {
                                ++tagcount[tag];
                            }
                        }
                    }
                }
            }

            // Setup the locations we can be imported into.
            int nNumItems = 0;
            // A tag qualifies only when its count equals the number of video clips, meaning every
            // clip carries it. The array has one slot per distinct tag, and slots after the
            // qualifying tags stay null. Example: 3 clips with X on all three and Y on two give
            // [X, null]. With no video clips the array is empty.
            string[] multiCamImportLocation = new string[tagcount.Keys.Count];
            foreach (KeyValuePair<string, int> tc in tagcount)
            {
                if (tc.Value == nclipcount)
                {
                    multiCamImportLocation[nNumItems] = tc.Key;
                    ++nNumItems;
                }
            }
            return multiCamImportLocation;
        }
        
        /// <summary>
        /// Returns the 1-based number of the highest video track that holds clips, or -1 when none
        /// does. Empty tracks below it still count, so clips on tracks 0 and 2 give 3.
        /// </summary>
        private int GetMultiCamMaxUsedVideoTrackIndex()
        {
            int nUsedVideoTrackNum = -1;
            for (int i = 0; i < nVideoTrackNum; ++i)
            {
                if (tTrackInfo[i].ClipList.Count() != 0)
                {
                    nUsedVideoTrackNum = i + 1;
                }
            }

            return nUsedVideoTrackNum;
        }

        private void OnButtonOk(object sender, RoutedEventArgs e)
        {
            // Takes a fresh snapshot here, because every helper called below reads tTrackInfo.
            tTrackInfo = MultiCamTrackControl.GetTrackInfo();

            string name = MultiCamTrackControl.GetProjectName();

            XmlDocument xdoc = new XmlDocument();

            XmlElement rt = xdoc.CreateElement("MultiCamEditing");

            XmlElement setting = xdoc.CreateElement("Settings");
            // Settings must be written before the tracks, because WriteSetting sets FrameLenth and
            // the clip time strings are formatted with it.
            WriteSetting(xdoc, ref setting);
            rt.AppendChild(setting);

            XmlElement sourstream = xdoc.CreateElement("SourceStreams");
            WriteSourceStreams(xdoc, ref sourstream);
            rt.AppendChild(sourstream);

            xdoc.AppendChild(rt);

            // Uses a fixed file name in the TEMP folder and replaces any existing file. A failure
            // to write is only shown in a message box, and the check dialog still opens with that
            // path.
            string multicamxmlpath = Environment.GetEnvironmentVariable("TEMP") + @"\" + "TXVsdGlDYW1TREtUZW1w.xml";

            try
            {
                if (File.Exists(multicamxmlpath))
                {
                    File.Delete(multicamxmlpath);
                }

                xdoc.Save(multicamxmlpath);
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.ToString());
            }

            CheckMultiCameraCorrectionsDialog check = new CheckMultiCameraCorrectionsDialog();
            // If the check dialog returns false, the operation ends here and no result is
            // reported.
            if (!check.ShowDialog(multicamxmlpath))
            {
                return;
            }

            if (OnResultEvent != null)
            {
                // The track index and import tags are computed only when someone is listening for
                // the result.
                int nUsedVideoTrackNum = GetMultiCamMaxUsedVideoTrackIndex();

                // Get a valid set of import locations now and pass them.
                string[] importLocations = GetMultiCamImportLocation();

                OnResultEvent(new ResultEventParam(this.Dispatcher, true, nUsedVideoTrackNum, name, multicamxmlpath, importLocations));
            }
        }

        private void OnButtonCancel(object sender, RoutedEventArgs e)
        {
            if (OnResultEvent != null)
            {
                OnResultEvent(new ResultEventParam(this.Dispatcher, false, 0, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Sets the track counts by SKU code and then the total: MXF gives 4 video and 2 audio,
        /// MXFPro gives 6 and 2, and any other code gives 2 and 2. For example, MXFPro yields 8
        /// tracks.
        /// </summary>
        void GetDefaultTrackNum()
        {
            IPixieHandler ixh = PublicInterface.Get<IPixieHandler>();

            switch (ixh.SKU)
            {
                case PixieSKUCode.MXF:
                    {
                        nVideoTrackNum = 4;
                        nAudioTrackNum = 2;
                        break;
                    }

                case PixieSKUCode.MXFPro:
                    {
                        nVideoTrackNum = 6;
                        nAudioTrackNum = 2;
                        break;
                    }

                default:
                    {
                        nVideoTrackNum = 2;
                        nAudioTrackNum = 2;
                        break;
                    }
            }
            nTotalTrackNum = nVideoTrackNum + nAudioTrackNum;
        }

        public bool OnUndoRedo(MultiCamTrackParam para, bool IsUndo)
        {
            // If the call arrives off the UI thread, the work is queued on the dispatcher and true
            // is returned before the track control has run it. On the UI thread, the track
            // control's own result is returned.
            if (!this.CheckAccess())
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    this.MultiCamTrackControl.OnUndoRedo(para, IsUndo);
                }));
                return true;
            }

            return this.MultiCamTrackControl.OnUndoRedo(para, IsUndo);
        }
    }
}
