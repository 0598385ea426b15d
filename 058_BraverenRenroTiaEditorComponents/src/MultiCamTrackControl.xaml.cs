/*
 * Shows a stack of video and audio tracks, each a MultiCamTrack that hosts a
 * MultiCamBrowserItemPanel of clip thumbnails, with the track counts chosen from the device SKU.
 * Clips arrive in three ways: an initial batch through AddObject, drops handled by TrackBody_Drop,
 * and replays through AddObjOnDrop. Each user edit (insert, drag, delete, selection change) is
 * reported to the editor model through OnDoEdit as (track, clip) positions, and OnUndoRedo later
 * replays it from those positions. _PanelList order, video tracks first and then audio, is the
 * index space that all of those positions share. _SelectItem holds the selected thumbnails in step
 * with their IsControlSelect flags, and OnRenderSizeChanged recomputes the layout after every
 * change.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public partial class MultiCamTrackControl : UserControl, IMultiCamTrackControl
    {
        /// <summary>
        /// Pairs a panel index with a thumbnail reference. DragClip_Redo collects these before
        /// removing anything, so that each removal goes by object and is not thrown off by the
        /// index shifts that earlier removals cause.
        /// </summary>
        public class UndoRedoBrowserItem
        {
            public int TrackIndex;
            public object item;
            public UndoRedoBrowserItem(int trackIndex, object t)
            {
                TrackIndex = trackIndex;
                item = t;
            }
        }

        /// <summary>
        /// Every branch of the SKU switch in the constructor overwrites these two values, default
        /// included, so these initial values are never used to build tracks.
        /// </summary>
        private int nVideoTrackNum = 2;
        private int nAudioTrackNum = 5;
        /// <summary>
        /// Fixed once the constructor has run. It sizes the track arrays and sets the minimum grid
        /// height at 75 per track.
        /// </summary>
        private int nTotalTrackNum;
        private IMultiCamEditorModel multiCamEditorModel;
        /// <summary>
        /// Turns a drop X coordinate into an insertion index. For example, X = 160 gives (int)(160
        /// / 75) = 2.
        /// </summary>
        private double ControlWidth = 75;
        /// <summary>
        /// Selected thumbnails, kept in insertion order rather than track order. ClearSelect and
        /// the mouse handlers keep this list and each thumbnail's IsControlSelect flag in
        /// agreement.
        /// </summary>
        private List<BrowserItemMultiCamTrackThumbnailControl> _SelectItem = new List<BrowserItemMultiCamTrackThumbnailControl>();
        /// <summary>
        /// Panels in track order. Indices 0 to nVideoTrackNum-1 are video and the rest are audio.
        /// Every ClipItem.TrackIndex and EditPara track index is an index into this list.
        /// </summary>
        private List<MultiCamBrowserItemPanel> _PanelList = new List<MultiCamBrowserItemPanel>();

        /// <summary>
        /// Written by the IsDrag setter. Only setting it to true changes anything on the panels.
        /// </summary>
        private bool isDrag;
        /// <summary>
        /// Keeps the OnDrawRec polling loop alive. The loop clears it itself once the left button
        /// is released.
        /// </summary>
        private bool DrawRec = false;
        /// <summary>
        /// Press position in MainCanvas coordinates. It is the fixed corner of the selection
        /// rectangle while the pointer supplies the opposite corner.
        /// </summary>
        private Point leftbuttondownpoint = new Point();
        /// <summary>
        /// A new rectangle is created for each rubber-band drag, added to MainCanvas, and removed
        /// when the button is released.
        /// </summary>
        private Rectangle rec;
        /// <summary>
        /// Anchor for left-Shift range selection. Plain, Ctrl and right clicks set it, and so does
        /// rubber-band selection, which leaves it on the last hit in track-then-position order.
        /// </summary>
        private BrowserItemMultiCamTrackThumbnailControl _LastItem = null;

        /// <summary>
        /// TrackBody_DragEnter sets this and TrackBody_DragLeave clears it before starting
        /// CheckIfDragEnter. That check reads it 100 ms later on a worker thread to decide whether
        /// the pointer really left the track.
        /// </summary>
        bool IfDragEnter;

        /// <summary>
        /// Walks upward starting from the parent of i_dp, so i_dp itself is never returned. It
        /// recurses one level per call and returns null once it reaches the root without finding a
        /// T.
        /// </summary>
        public T FindFatherElement<T>(DependencyObject i_dp) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(i_dp);
            if (parent != null)
            {
                if (parent is T)
                    return parent as T;

                return FindFatherElement<T>(parent);
            }
            return default(T);
        }

        /// <summary>
        /// Unlike FindFatherElement, this checks element itself first. The walk stops at the first
        /// ancestor that is not a UIElement, because the cast makes it null, and a null element
        /// returns null at once.
        /// </summary>
        public T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                T found = parent as T;
                if (found != null)
                    return found;

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return default(T);
        }

        /// <summary>
        /// Used by the mouse handlers to find the thumbnail and the panel under the pointer. It
        /// returns null over empty space or when Mouse.DirectlyOver is not a UIElement.
        /// </summary>
        public T GetElementUnderMouse<T>() where T : UIElement
        {
            return FindVisualParent<T>(Mouse.DirectlyOver as UIElement);
        }

        public IMultiCamEditorModel MultiCamEditorModel
        {
            get
            {
                return multiCamEditorModel;
            }
            set
            {
                multiCamEditorModel = value;
            }
        }

        public MultiCamTrackControl()
        {
            // The SKU only selects the track counts. For example, Classic_4_Channel gives 4 video
            // + 2 audio = 6 tracks, and any other SKU gives 2 + 2.
            IPixieHandler handler = AppFramework.PublicInterface.Get<IPixieHandler>();
            switch (handler.SKU)
            {
                case PixieSKUCode.Classic_4_Channel:
                    nVideoTrackNum = 4;
                    nAudioTrackNum = 2;
                    break;
                case PixieSKUCode.Classic_2_Channel_HQ:
                    nVideoTrackNum = 6;
                    nAudioTrackNum = 2;
                    break;
                default:
                    nVideoTrackNum = 2;
                    nAudioTrackNum = 2;
                    break;
            }
            nTotalTrackNum = nVideoTrackNum + nAudioTrackNum;

            // MainGrid exists only after InitializeComponent, so the track-building loops must
            // come after this call.
            InitializeComponent();

            // Each track is appended to MainGrid.Children and to _PanelList in the same order.
            // OnRenderSizeChanged and IsDrag treat every MainGrid child as a MultiCamTrack.
            for (int i = 0; i < nVideoTrackNum; i++)
            {
                MultiCamTrack multiCamTrack = new MultiCamTrack();
                MainGrid.Children.Add(multiCamTrack);
                // Panel names are numbered from 1 and run on through the audio loop.
                // ReSetOtherPanel tells panels apart by this Name, so the names must stay
                // distinct.
                multiCamTrack.MyPanel.Name = string.Format("mypanel{0}", i + 1);
                _PanelList.Add(multiCamTrack.MyPanel);

                multiCamTrack.MyPanel.multiCamTrackType = MultiCamBrowserItemPanel.MultiCamTrackType.Video;
                multiCamTrack.SetTrackIcon("Skin_Video_Geometry");
                // All tracks share the same three drag handlers. Each handler works out which
                // panel is involved from the sender.
                multiCamTrack.OnDragEnterEvent += new MultiCamTrack.OnDragDelegate(TrackBody_DragEnter);
                multiCamTrack.OnDragLeaveEvent += new MultiCamTrack.OnDragDelegate(TrackBody_DragLeave);
                multiCamTrack.OnDropEvent += new MultiCamTrack.OnDragDelegate(TrackBody_Drop);
                multiCamTrack.SetTrackNum((i + 1).ToString());
                // The tooltip key carries the 1-based track number, for example
                // "MultiCamTrack.VideoTrackHead1" for the first video track.
                multiCamTrack.TrackHeadTooltip = StringTranslator.GetString("MultiCamTrack.VideoTrackHead" + (i + 1).ToString());
            }

            for (int i = 0; i < nAudioTrackNum; i++)
            {
                MultiCamTrack multiCamTrack = new MultiCamTrack();
                MainGrid.Children.Add(multiCamTrack);
                multiCamTrack.MyPanel.Name = string.Format("mypanel{0}", nVideoTrackNum + i + 1);
                _PanelList.Add(multiCamTrack.MyPanel);

                multiCamTrack.MyPanel.multiCamTrackType = MultiCamBrowserItemPanel.MultiCamTrackType.Audio;
                multiCamTrack.SetTrackIcon("Skin_Music_Geometry");
                multiCamTrack.OnDragEnterEvent += new MultiCamTrack.OnDragDelegate(TrackBody_DragEnter);
                multiCamTrack.OnDragLeaveEvent += new MultiCamTrack.OnDragDelegate(TrackBody_DragLeave);
                multiCamTrack.OnDropEvent += new MultiCamTrack.OnDragDelegate(TrackBody_Drop);
                multiCamTrack.SetTrackNum((i + 1).ToString());
                multiCamTrack.TrackHeadTooltip = StringTranslator.GetString("MultiCamTrack.AudioTrackHead"+(i+1).ToString());
            }
        }

        private void OnInit(object sender, EventArgs e)
        {
            // Fills the project name box with a name that no existing .mcam file in the documents
            // folder uses yet.
            ProjectNameText.Text = GetNewProjectNameText();
        }

        /// <summary>
        /// Tries the translated base name first, then the base name with " (2)", " (3)" and so on,
        /// until "&lt;name&gt;.mcam" does not exist in the folder. For example, if "X.mcam" and "X
        /// (2).mcam" both exist, the result is "X (3)". The folder is created if it is missing.
        /// </summary>
        private string GetNewProjectNameText()
        {
            IFolderSettingsInspectorControlPanelModel folderSettingsModel = AppFramework.PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();

            string folder = string.Empty;
            if (folderSettingsModel != null)
                folder = folderSettingsModel.MCEDocumentsFolder;

            // Forward slashes become backslashes so that a single trailing-separator check covers
            // both styles before file names are appended.
            folder = folder.Replace('/', '\\');

            if (!folder.EndsWith(@"\"))
                folder = folder + @"\";

            if (!System.IO.Directory.Exists(folder))
                System.IO.Directory.CreateDirectory(folder);

            string projectName = string.Empty;
            string filename = string.Empty;

            int nNum = 1;
            bool bFlag = false;

            // The loop ends only when a free name turns up. With nNum = 1 the bare name is used
            // and no suffix is added.
            while(!bFlag)
            {
                if (nNum > 1)
                    projectName = StringTranslator.GetString("MultiCamTrack.NewProjectName") + " (" + nNum.ToString() + ")";
                else
                    projectName = StringTranslator.GetString("MultiCamTrack.NewProjectName");

                filename = projectName + ".mcam";

                if (!System.IO.File.Exists(folder + filename))
                    bFlag = true;
                else
                    nNum++;
            }

            return projectName;
        }

        public string GetProjectName()
        {
            // Returns whatever text is in the box, which the user may have changed from the
            // generated name.
            return ProjectNameText.Text;
        }

        /// <summary>
        /// Rebuilds the selection from each thumbnail's IsControlSelect flag, not from _SelectItem.
        /// Results come in track-then-position order and use the two-argument ClipItem. Each call
        /// returns a new list, so a snapshot taken before a change can be compared with one taken
        /// after it.
        /// </summary>
        public List<ClipItem> CurrentSelectItems
        {
            get
            {
                List<ClipItem> list = new List<ClipItem>();
                for(int i=0; i < _PanelList.Count(); i++)
                {
                    for(int j=0; j < _PanelList[i].Children.Count; j++)
                    {
                        if((_PanelList[i].Children[j] as BrowserItemMultiCamTrackThumbnailControl).IsControlSelect)
                        {
                            list.Add(new ClipItem(i, j));
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Linear search by reference over every panel. It returns the position together with the
        /// record id so that undo can reinsert the clip, or null if the thumbnail is in no panel.
        /// </summary>
        private ClipItem GetClipItemByBrowserItem(BrowserItemMultiCamTrackThumbnailControl t)
        {
            for (int i = 0; i < _PanelList.Count(); i++)
            {
                for (int j = 0; j < _PanelList[i].Children.Count; j++)
                {
                    if (_PanelList[i].Children[j] as BrowserItemMultiCamTrackThumbnailControl == t)
                    {
                        return new ClipItem(i, j, (t.DataContext as BrowserItemModel).RecordId);
                    }
                }
            }
            return null;
        }

        public void ResetSize()
        {
            // Passing null tells OnRenderSizeChanged to skip the base call and only recompute the
            // layout.
            OnRenderSizeChanged(null);
        }

        /// <summary>
        /// Returns the widest panel content, or 0 if there are no panels.
        /// </summary>
        private double GetPanelMaxWidth()
        {
            double width = 0;
            foreach(MultiCamBrowserItemPanel i in _PanelList)
            {
                width = (width >= i.GetItemsWidth()) ? width : i.GetItemsWidth();
            }
            return width;
        }

        /// <summary>
        /// The grid and canvas take the larger of the control width minus 20 and the widest panel
        /// plus 78. Their height is the larger of the control height and 75 per track. For example,
        /// with 7 tracks and a height of 400 the grid becomes 525 high, so the scroll viewer
        /// scrolls. Each track is then refreshed with the grid width minus 100.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Internal callers pass null, and the base implementation must not receive null.
            if (sizeInfo != null)
                base.OnRenderSizeChanged(sizeInfo);

            double maxWidth = GetPanelMaxWidth() + 75 + 3;

            Scroll.Width = this.Width - 17;
            Scroll.Height = this.Height;

            MainGrid.Width = (this.Width - 20) >= maxWidth ? this.Width - 20 : maxWidth;
            MainGrid.Height = this.Height >= (75 * nTotalTrackNum) ? this.Height : (75 * nTotalTrackNum);

            MainCanvas.Width = (this.Width - 20) >= maxWidth ? this.Width - 20 : maxWidth;
            MainCanvas.Height = this.Height >= (75 * nTotalTrackNum) ? this.Height : (75 * nTotalTrackNum);

            // maxWidth is reused here as the width handed to each track's Refresh.
            maxWidth = MainGrid.Width - 100;

            for (int i = 0; i < MainGrid.Children.Count; i++)
            {
                (MainGrid.Children[i] as MultiCamTrack).Refresh(maxWidth);
            }
        }

        private double GetDoubleFromBeginTime(string time)
        {
            string[] t = time.Split(new char[] { '(' });
            if (t.Count() != 2)
                return 0;

            t = t[1].Split(new char[] { ')' });

            if (t.Count() != 2)
                return 0;

            return Convert.ToDouble(t[0]);
        }

        /// <summary>
        /// Loads an .mcam XML file and reads each child of MediaArchive as a folder holding clip
        /// entries. Each clip's file path is resolved to an asset record, and the records are
        /// grouped by the TrackName pattern "Kind_x_N". Panels are filled only after the whole
        /// archive has been parsed, so an exception while parsing leaves every panel unchanged, and
        /// the catch discards the error.
        /// </summary>
        private void InitByMCAMPath(string path)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(path);
                XmlNode mediaArchive = doc.SelectSingleNode("/VFNGDocument/ArchiveData/MediaArchive");
                XmlTrackInfo[] trackItems = new XmlTrackInfo[nTotalTrackNum];

                IAssetDbQuery dbHandler = AppFramework.PublicInterface.Get<IAssetDbQuery>();
                ISettings a = AppFramework.PublicInterface.Get<ISettings>();

                foreach (XmlNode i in mediaArchive.ChildNodes)
                {
                    string subclipAssetsFolderPath = a.ExpandSymbolicPath(i.Attributes.GetNamedItem("Path").Value);
                    foreach (XmlNode t in i.ChildNodes)
                    {
                        string TrackName = t.Attributes.GetNamedItem("TrackName").Value;
                        string BeginTime = t.Attributes.GetNamedItem("BeginTime").Value;
                        string filename = subclipAssetsFolderPath + t.FirstChild.Value;

                        DbFileRecordKeyPattern keys = new DbFileRecordKeyPattern(filename);
                        Guid guid;
                        dbHandler.FindRecord(keys, out guid);
                        IDbObject dbObj = dbHandler.GetDbObject(guid);

                        // Clips whose lookup yields no database object are skipped.
                        if (dbObj != null)
                        {
                            // Only the first and third parts of the track name are used, and the
                            // middle part can be anything.
                            string[] tracktype = TrackName.Split(new char[] { '_' });
                            if (tracktype.Count() == 3)
                            {
                                int trackindex = -1;
                                if (tracktype[0] == "Video")
                                {
                                    // Video_x_N maps to panel N-1. Numbers beyond the device's
                                    // video tracks are dropped.
                                    trackindex = Convert.ToInt32(tracktype[2]) - 1;
                                    if (trackindex >= nVideoTrackNum)
                                        continue;
                                }
                                else if (tracktype[0] == "Audio")
                                {
                                    // Audio_x_N maps to panel nVideoTrackNum+N-1. For example,
                                    // with 4 video tracks "Audio_x_2" goes to index 5. Numbers
                                    // beyond the last audio track are dropped.
                                    trackindex = Convert.ToInt32(tracktype[2]) + nVideoTrackNum - 1;
                                    if (trackindex >= nTotalTrackNum)
                                        continue;
                                }
                                else
                                    continue;

                                // Track buckets are created only when needed. A track with no
                                // clips stays null and the fill loop skips it.
                                if (trackItems[trackindex] == null)
                                    trackItems[trackindex] = new XmlTrackInfo();

                                trackItems[trackindex].AddItem(new XmlClipItem(GetDoubleFromBeginTime(BeginTime), dbObj.Record.Id));
                            }
                        }
                    }
                }

                // Each panel receives its record ids in the order of ClipList. The parsed begin
                // time goes only into XmlClipItem.
                for (int i = 0; i < trackItems.Count(); i++)
                {
                    if(trackItems[i] != null)
                    {
                        for (int j = 0; j < trackItems[i].ClipList.Count; j++ )
                        {
                            _PanelList[i].Add(trackItems[i].ClipList[j].ItemID);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true and adds nothing when the list is a single MultiCameraProject record.
        /// Otherwise it spreads the list over the tracks: type 2 items go one per audio panel and
        /// type 3 items one per video panel, while other types are skipped. It returns false in
        /// every other case, non-list targets included.
        /// </summary>
        public bool AddObject(object target)
        {
            IAssetTypeRegistry typeRegistry = AppFramework.PublicInterface.Get<IAssetTypeRegistry>();

            //初始化
            if (target is List<IDbObject>)
            {
                List<IDbObject> list = target as List<IDbObject>;
                if (list.Count == 1 && list[0].Record.AssetType == typeRegistry.GetTypeIdByName("MultiCameraProject"))
                {
                    return true;
                }

                int ni = list.Count;
                int nVideoCount = 0;
                int nAudioCount = 0;

                for (int i = 0; i < ni; i++)
                {
                    IDbObject obj = list[i];
                    if (obj.Record.AssetType == 2)
                    {
                        MultiCamBrowserItemPanel panel;
                        // Once every audio panel has one item, the rest pile onto the first audio
                        // panel. For example, with 2 audio tracks and 4 type-2 items the panels
                        // used are audio 0, 1, 0, 0.
                        if (nAudioCount > (nAudioTrackNum - 1))
                            panel = _PanelList[nVideoTrackNum];
                        else
                            panel = _PanelList[nVideoTrackNum + nAudioCount];

                        panel.Add(obj.Record.Id);
                        nAudioCount++;
                    }
                    else if (obj.Record.AssetType == 3)
                    {
                        MultiCamBrowserItemPanel panel;
                        // Video overflow works the same way and lands on panel 0.
                        if (nVideoCount > (nVideoTrackNum - 1))
                            panel = _PanelList[0];
                        else
                            panel = _PanelList[nVideoCount];

                        panel.Add(obj.Record.Id);
                        nVideoCount++;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Inserts items one after another starting at nIndex, keeping their order. Library objects
        /// and DbRecords are filtered by track kind: audio tracks take types 2 and 3, video tracks
        /// only type 3. UInt32 and ClipItem lists, which come from undo/redo replay, are inserted
        /// without filtering. Any exception is swallowed, and whatever was inserted before it
        /// stays.
        /// </summary>
        public void AddObjOnDrop(object target, object panelobj, int nIndex)
        {
            try
            {
                MultiCamBrowserItemPanel panel = panelobj as MultiCamBrowserItemPanel;

                //拖拽
                if (target is List<IDbObject>)
                {
                    List<IDbObject> list = target as List<IDbObject>;
                    foreach (var i in list)
                    {
                        if (panel.multiCamTrackType == MultiCamBrowserItemPanel.MultiCamTrackType.Audio)
                        {
                            if (i.Record.AssetType == 2 ||
                                i.Record.AssetType == 3)
                            {
                                // nIndex moves only when something is inserted, so a rejected item
                                // leaves no gap between the accepted ones.
                                panel.Insert(nIndex++, i.Record.Id);
                            }
                        }
                        else if (panel.multiCamTrackType == MultiCamBrowserItemPanel.MultiCamTrackType.Video)
                        {
                            if (i.Record.AssetType == 3)
                            {
                                panel.Insert(nIndex++, i.Record.Id);
                            }
                        }
                    }
                }
                //undo redo
                else if(target is List<UInt32>)
                {
                    List<UInt32> list = target as List<UInt32>;
                    foreach (var i in list)
                    {
                        panel.Insert(nIndex++, i);
                    }
                }
                //undo redo deletingitems
                else if(target is List<ClipItem>)
                {
                    List<ClipItem> list = target as List<ClipItem>;
                    foreach (var i in list)
                    {
                        panel.Insert(nIndex++, i.RecordID);
                    }
                }
                else if (target is IDbObject)
                {
                    IDbObject i = target as IDbObject;
                    if(panel.multiCamTrackType == MultiCamBrowserItemPanel.MultiCamTrackType.Audio)
                    {
                        if (i.Record.AssetType == 2 ||
                            i.Record.AssetType == 3)
                        {
                            panel.Insert(nIndex++, i.Record.Id);
                        }
                    }
                    else if (panel.multiCamTrackType == MultiCamBrowserItemPanel.MultiCamTrackType.Video)
                    {
                        if (i.Record.AssetType == 3)
                        {
                            panel.Insert(nIndex++, i.Record.Id);
                        }
                    }
                }
                else if (target is List<DbRecord>)
                {
                    List<DbRecord> list = target as List<DbRecord>;
                    foreach (var i in list)
                    {
                        if (panel.multiCamTrackType == MultiCamBrowserItemPanel.MultiCamTrackType.Audio)
                        {
                            if (i.AssetType == 2 ||
                                i.AssetType == 3)
                            {
                                panel.Insert(nIndex++, i.Id);
                            }
                        }
                        else if (panel.multiCamTrackType == MultiCamBrowserItemPanel.MultiCamTrackType.Video)
                        {
                            if (i.AssetType == 3)
                            {
                                panel.Insert(nIndex++, i.Id);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void SetMediaLib(object imodel)
        {
            // The same model is also assigned to each panel's DataContext explicitly.
            this.DataContext = imodel;
            foreach (MultiCamBrowserItemPanel i in _PanelList)
            {
                i.DataContext = imodel;
            }
        }

        /// <summary>
        /// Setting this to true enables drops on every panel and track. Setting it to false only
        /// stores the flag and leaves AllowDrop as it was.
        /// </summary>
        public bool IsDrag
        {
            get
            {
                return isDrag;
            }
            set
            {
                isDrag = value;
                if (isDrag)
                {
                    foreach (MultiCamBrowserItemPanel i in _PanelList)
                    {
                        i.AllowDrop = true;
                    }

                    for (int i = 0; i < MainGrid.Children.Count; i++)
                    {
                        (MainGrid.Children[i] as MultiCamTrack).SetAllowDrop(true);
                    }
                }
            }
        }

        private void ClearSelect()
        {
            // Clears each flag first and then the list, so the flags and _SelectItem stay in
            // agreement.
            foreach (BrowserItemMultiCamTrackThumbnailControl i in _SelectItem)
            {
                i.IsControlSelect = false;
            }
            _SelectItem.Clear();
        }

        /// <summary>
        /// Removes each selected thumbnail from whichever panel currently holds it, then empties
        /// the list. RemoveItem finds positions by reference and does not modify _SelectItem, so
        /// the foreach can enumerate the list while the panels change.
        /// </summary>
        private void RemoveSelectItem()
        {
            if (_SelectItem == null || _SelectItem.Count == 0)
                return;

            foreach (var i in _SelectItem)
                RemoveItem(i);

            _SelectItem.Clear();
        }

        private void RemoveItem(BrowserItemMultiCamTrackThumbnailControl t)
        {
            // The owning panel comes from the visual tree, and a thumbnail that is no longer in a
            // panel is ignored. The layout is recomputed after every single removal.
            MultiCamBrowserItemPanel p = this.FindFatherElement<MultiCamBrowserItemPanel>(t);
            if (p != null)
            {
                int nindex = FindClipIndexInPanel(t, p);
                p.RemoveAt(nindex);
                ResetSize();
            }
        }

        /// <summary>
        /// Reference comparison. It returns -1 when the panel is null or does not contain t.
        /// </summary>
        private int FindClipIndexInPanel(BrowserItemMultiCamTrackThumbnailControl t, MultiCamBrowserItemPanel p)
        {
            if(p == null || p.Children == null)
                return -1;

            for (int i = 0; i < p.Children.Count; i++)
            {
                if(p.Children[i] == t)
                {
                    return i;
                }
            }
            return -1;
        }

        #region Drag

        /// <summary>
        /// Returns true when the drag carries an asset of type nType, and false if either drag
        /// format is absent. A non-empty list means the drag came from the library, so those items
        /// are checked. An empty list means the drag started inside the tracks, so the selected
        /// thumbnails are checked instead. For example, dragging one selected type-2 clip finds it
        /// through _SelectItem.
        /// </summary>
        private bool CheckIfContainType(DragEventArgs e, int nType)
        {
            IList<IDbObject> dragitems = DataObjectHelper.GetData(e.Data, DragDropFormats.DbObjectList) as IList<IDbObject>;
            IDbObject item = DataObjectHelper.GetData(e.Data, DragDropFormats.DbObject) as IDbObject;

            bool ret = false;

            if (dragitems == null || item == null)
                return ret;

            if (dragitems.Count != 0)
            {
                foreach (var i in dragitems)
                {
                    if ((UInt32)nType == i.Record.AssetType)
                    {
                        ret = true;
                        break;
                    }
                }
            }
            else
            {
                foreach (var i in _SelectItem)
                {
                    if ((UInt32)nType == (i.DataContext as BrowserItemModel).Record.AssetType)
                    {
                        ret = true;
                        break;
                    }
                }            
            }

            return ret;
        }

        /// <summary>
        /// Clears the insert indicator on every panel except p. Because of the constructor's
        /// numbering, the Name comparison matches only p.
        /// </summary>
        private void ReSetOtherPanel(MultiCamBrowserItemPanel p)
        {
            foreach(var i in _PanelList)
            {
                if (i.Name != p.Name)
                    i.ResetDragIndex();            
            }        
        }

        /// <summary>
        /// The sender is the track body StackPanel, and its first child is the panel. Audio tracks
        /// accept a drag holding any type 2 or type 3 item, and video tracks accept only type 3.
        /// AllowDrop is set on both the body and the panel, and a refusal also clears the panel's
        /// insert indicator. Setting IfDragEnter stops a pending CheckIfDragEnter from resetting
        /// this track.
        /// </summary>
        private void TrackBody_DragEnter(object sender, DragEventArgs e)
        {
            IfDragEnter = true;
            StackPanel panel = sender as StackPanel;

            if(panel == null || panel.Children == null || panel.Children.Count == 0)
            {
                return;
            }
            MultiCamBrowserItemPanel p = panel.Children[0] as MultiCamBrowserItemPanel;
            if (p == null)
            {
                return;
            }

            ReSetOtherPanel(p);

            // Uses the same type numbers as IsAcceptedByPanel, so what DragEnter allows matches
            // what Drop inserts.
            bool bVideo = CheckIfContainType(e, 3);
            bool bAudio = CheckIfContainType(e, 2);

            if (p.multiCamTrackType == MultiCamBrowserItemPanel.MultiCamTrackType.Audio)
            {
                if(bVideo || bAudio)
                {
                    panel.AllowDrop = true;
                    p.AllowDrop = true;
                    return;
                }
                else
                {
                    panel.AllowDrop = false;
                    p.AllowDrop = false;
                    p.ResetDragIndex();
                    return;
                }
            }
            else
            {
                if (bVideo)
                {
                    panel.AllowDrop = true;
                    p.AllowDrop = true;
                }
                else
                {
                    panel.AllowDrop = false;
                    p.AllowDrop = false;
                    p.ResetDragIndex();
                    return;
                }
            }
        }

        /// <summary>
        /// The insertion index is the drop X divided by 75, capped at the child count. For example,
        /// X = 160 over one clip gives 2, which is capped to 1, meaning append. The track index is
        /// the panel's position in _PanelList. A library drop records ClipInsert and inserts the
        /// accepted items. A drag from the tracks records ClipDrag, inserts copies and then removes
        /// the originals.
        /// </summary>
        private void TrackBody_Drop(object sender, DragEventArgs e)
        {
            IList<IDbObject> dragitems = DataObjectHelper.GetData(e.Data, DragDropFormats.DbObjectList) as IList<IDbObject>;
            IDbObject item = DataObjectHelper.GetData(e.Data, DragDropFormats.DbObject) as IDbObject;

            StackPanel p = sender as StackPanel;
            if (p == null || p.Children == null || p.Children.Count == 0)
            {
                return;
            }
            MultiCamBrowserItemPanel panel = p.Children[0] as MultiCamBrowserItemPanel;
            // Both drag formats must be present. Otherwise the drop does nothing.
            if (dragitems == null || item == null || panel == null)
            {
                return;
            }

            ReSetOtherPanel(panel);

            Point pos = e.GetPosition(panel);

            int index = (int)(pos.X / ControlWidth);

            if (index > panel.Children.Count)
                index = panel.Children.Count;

            int nTrackIndex = 0;
            for (; nTrackIndex < _PanelList.Count; nTrackIndex++)
            {
                if (panel == _PanelList[nTrackIndex])
                    break;
            }

            if (dragitems.Count != 0)
            {
                // Only accepted ids are recorded. InserClip_Undo removes as many clips as the
                // count stored here, and AddObjOnDrop applies the same filter, so that count
                // matches what is actually inserted.
                List<UInt32> ids = new List<uint>();
                for (int i = 0; i < dragitems.Count; i++)
                    if (IsAcceptedByPanel(panel, dragitems[i].Record.AssetType))
                        ids.Add(dragitems[i].Record.Id);

                // The edit is recorded before the insert, so the selection snapshot holds
                // positions from before the new clips shift them.
                multiCamEditorModel.OnDoEdit(EditType.ClipInsert, new EditPara_ClipInsert(nTrackIndex, index, ids, CurrentSelectItems));
                AddObjOnDrop(dragitems, panel, index);
                panel.ResetDragIndex();
            }
            else//drag from panel
            {
                // Collects records and original positions for the selected clips that the target
                // track accepts.
                List<DbRecord> list = new List<DbRecord>();
                List<ClipItem> deletelist = new List<ClipItem>();
                List<BrowserItemMultiCamTrackThumbnailControl> rejected = new List<BrowserItemMultiCamTrackThumbnailControl>();

                foreach (var i in _SelectItem)
                {
                    if (!IsAcceptedByPanel(panel, (i.DataContext as BrowserItemModel).Record.AssetType))
                    {
                        rejected.Add(i);
                        continue;
                    }
                    list.Add((i.DataContext as BrowserItemModel).Record);
                    deletelist.Add(GetClipItemByBrowserItem(i));
                }

                // Clips the target track does not accept stay where they are.
                foreach (var i in rejected)
                {
                    // Deselected rejects drop out of _SelectItem, so RemoveSelectItem later
                    // removes only the clips that were copied.
                    i.IsControlSelect = false;
                    _SelectItem.Remove(i);
                }

                // The source positions are captured before the move. The drop inserts copies at
                // the target, and the originals are removed afterwards through RemoveSelectItem.
                // The recorded target index is the position after the originals are removed.
                multiCamEditorModel.OnDoEdit(EditType.ClipDrag, new EditPara_ClipDrag(deletelist, nTrackIndex,
                    index - deletelist.Count(c => c.TrackIndex == nTrackIndex && c.ClipIndex < index)));
                // Worked example: track 0 is [A,B,C,D,E], B and D are selected, and the drop is at
                // 4. The copies give [A,B,C,D,B',D',E]. Removing the originals leaves
                // [A,C,B',D',E], so the copies sit at 2, which is the index recorded above (4 -
                // 2).
                AddObjOnDrop(list, panel, index);
                panel.ResetDragIndex();
                // Originals are removed by reference through their parent panel, so the shift
                // caused by the insert has no effect.
                RemoveSelectItem();
            }

            ResetSize();
        }


        #endregion

        #region MouseKeydown
        /// <summary>
        /// Routes only when the button that changed is the one being held. Any other button or
        /// combination is ignored.
        /// </summary>
        public void OnMouseKeyDownEvent(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Left)
            {
                this.MainGrid_MouseLeftButtonDown(sender, e);
            }
            else if(e.RightButton == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Right)
            {
                this.MainGrid_MouseRightButtonDown(sender,e); 
            }        
        }

        /// <summary>
        /// Writes the track index into pos.X and the clip index into pos.Y. It returns false
        /// without searching while no anchor has been set, and also when Item is in no panel.
        /// </summary>
        private bool GetItemPosition(BrowserItemMultiCamTrackThumbnailControl Item, ref Point pos)
        {
            if (_LastItem == null)
                return false;

            for (int i = 0; i < _PanelList.Count; i++)
            {
                for (int j = 0; j < _PanelList[i].Children.Count; j++)
                {
                    if (_PanelList[i].Children[j] == Item)
                    {
                        pos.X = i;
                        pos.Y = j;
                        return true;
                    }
                }
            }

            return false;
        }

        #region MouseSelect

        /// <summary>
        /// With neither left Shift nor left Ctrl held, releasing over a thumbnail reduces the
        /// selection to that thumbnail. This undoes the press handler's choice to keep a
        /// multi-selection when a selected clip is pressed. Right Shift and right Ctrl count as no
        /// modifier.
        /// </summary>
        private void MainGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BrowserItemMultiCamTrackThumbnailControl des = this.GetElementUnderMouse<BrowserItemMultiCamTrackThumbnailControl>();
            MultiCamBrowserItemPanel panel = this.GetElementUnderMouse<MultiCamBrowserItemPanel>();

            if (panel == null || des == null)
            {
                return;
            }

            if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                List<ClipItem> oldlist = CurrentSelectItems;

                ClearSelect();
                des.IsControlSelect = true;

                _SelectItem.Add(des);
                _LastItem = des;

                List<ClipItem> newlist = CurrentSelectItems;
                // A ClipSelect edit is recorded only when the set of positions has actually
                // changed.
                if (!CompareSelectList(oldlist, newlist))
                {
                    multiCamEditorModel.OnDoEdit(EditType.ClipSelect, new EditPara_ClipSelect(oldlist, newlist));
                }
            }
        }

        private void MainGrid_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Intersection test in canvas coordinates. The overlap runs from the larger left/top to
        /// the smaller right/bottom and counts only when both extents are positive, so rectangles
        /// that merely touch do not select. For example, an item spanning 0–75 and a rectangle at
        /// 70–200 overlap on 70–75, so the item is selected.
        /// </summary>
        private bool CheckItemIsInRec(BrowserItemMultiCamTrackThumbnailControl Item)
        {
            Point p1 = Item.TranslatePoint(new Point(0, 0), MainCanvas);
            Point p2 = rec.TranslatePoint(new Point(0, 0), MainCanvas);

            Point leftTop = new Point();
            Point rightbuttom = new Point();
            leftTop.X = p1.X >= p2.X ? p1.X : p2.X;
            leftTop.Y = p1.Y >= p2.Y ? p1.Y : p2.Y;

            rightbuttom.X = (p1.X + Item.Width) <= (p2.X + rec.Width) ? (p1.X + Item.Width) : (p2.X + rec.Width);
            rightbuttom.Y = (p1.Y + Item.Height) <= (p2.Y + rec.Height) ? (p1.Y + Item.Height) : (p2.Y + rec.Height);

            return (leftTop.X < rightbuttom.X && leftTop.Y < rightbuttom.Y);
        }

        /// <summary>
        /// Replaces the selection with every thumbnail the rectangle overlaps. It runs on the UI
        /// thread because OnDrawRec calls it inside Dispatcher.Invoke. When nothing was selected
        /// before or after, it returns early and skips both the edit record and the repaint.
        /// </summary>
        private void OnRecSelectITem()
        {
            List<ClipItem> oldlist = CurrentSelectItems;

            ClearSelect();

            for (int i = 0; i < _PanelList.Count; i++)
            {
                for (int j = 0; j < _PanelList[i].Children.Count; j++)
                {
                    if (CheckItemIsInRec(_PanelList[i].Children[j] as BrowserItemMultiCamTrackThumbnailControl))
                    {
                        (_PanelList[i].Children[j] as BrowserItemMultiCamTrackThumbnailControl).IsControlSelect = true;
                        _SelectItem.Add(_PanelList[i].Children[j] as BrowserItemMultiCamTrackThumbnailControl);
                        _LastItem = _PanelList[i].Children[j] as BrowserItemMultiCamTrackThumbnailControl;
                    }
                }
            }

            List<ClipItem> newlist = CurrentSelectItems;

            if (oldlist.Count == 0 && newlist.Count == 0)
                return;

            if (!CompareSelectList(oldlist, newlist))
            {
                multiCamEditorModel.OnDoEdit(EditType.ClipSelect, new EditPara_ClipSelect(oldlist, newlist));
            }

            //重绘panel
            try
            {
                // The editor control is looked for three Parent levels up, and OnTrackMouseDown is
                // called with null arguments to repaint. Any exception is shown in a message box
                // and rethrown.
                IMultiCamEditorControl MultiCamEditor = ((this.Parent as FrameworkElement).Parent as FrameworkElement).Parent as IMultiCamEditorControl;
                if (MultiCamEditor != null)
                {
                    MultiCamEditor.OnTrackMouseDown(null, null);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Runs on the worker thread that MainGrid_MouseLeftButtonDown starts and polls every 20
        /// ms, doing all UI work through the synchronous Dispatcher.Invoke. For example, a press at
        /// (100,50) with the pointer at (40,80) gives left 40, top 50, width 60, height 30. On
        /// release, selection is applied and DrawRec is cleared inside the same Invoke, so the loop
        /// sees the change on its next check.
        /// </summary>
        private void OnDrawRec()
        {
            while (DrawRec)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if(Mouse.LeftButton != MouseButtonState.Pressed)
                    {
                        OnRecSelectITem();
                        MainCanvas.Children.Remove(rec);
                        DrawRec = false;
                    }

                    Point currentpoint = Mouse.GetPosition(MainCanvas);

                    Point leftTop = new Point();
                    leftTop.X = currentpoint.X <= leftbuttondownpoint.X ? currentpoint.X : leftbuttondownpoint.X;
                    leftTop.Y = currentpoint.Y <= leftbuttondownpoint.Y ? currentpoint.Y : leftbuttondownpoint.Y;

                    rec.Width = Math.Abs(currentpoint.X - leftbuttondownpoint.X);
                    rec.Height = Math.Abs(currentpoint.Y - leftbuttondownpoint.Y);
                    Canvas.SetLeft(rec, leftTop.X);
                    Canvas.SetTop(rec, leftTop.Y);

                }));

                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// A press on empty space starts a rubber-band selection. A press on a thumbnail changes
        /// the selection according to the modifier: left Shift selects a range from the anchor,
        /// left Ctrl toggles the clip, and a plain press selects only that clip unless it is
        /// already selected. After a thumbnail press, drops are enabled and the editor control is
        /// told to repaint.
        /// </summary>
        private void MainGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BrowserItemMultiCamTrackThumbnailControl des = this.GetElementUnderMouse<BrowserItemMultiCamTrackThumbnailControl>();
            MultiCamBrowserItemPanel panel = this.GetElementUnderMouse<MultiCamBrowserItemPanel>();

            if (panel == null || des == null)
            {
                DrawRec = true;
                leftbuttondownpoint = e.GetPosition(MainCanvas);
                rec = new Rectangle();
                rec.Height = 0;
                rec.Width = 0;

                SolidColorBrush brush = new SolidColorBrush();
                brush.Color = Color.FromArgb(125, 216, 216, 216);
                rec.Fill = brush;
                rec.StrokeThickness = 2;
                SolidColorBrush stroke = new SolidColorBrush();
                stroke.Color = Color.FromArgb(255, 216, 216, 216);
                rec.Stroke = stroke;
                MainCanvas.Children.Add(rec);

                Canvas.SetLeft(rec, leftbuttondownpoint.X);
                Canvas.SetTop(rec, leftbuttondownpoint.Y);

                // The drawing loop gets its own STA thread and reaches the UI only through the
                // dispatcher. The return below means a press on empty space never sets IsDrag.
                System.Threading.Thread thr = new System.Threading.Thread(OnDrawRec);
                thr.SetApartmentState(System.Threading.ApartmentState.STA);
                thr.Start();

                return;
            }

            List<ClipItem> oldlist = CurrentSelectItems;

            // Range example: with the anchor at track 0 clip 2 and a click on track 2 clip 1, the
            // result is track 0 from clip 2 to the end, all of track 1, and clips 0–1 of track 2.
            // Within one track the range is inclusive in either direction. The anchor stays where
            // it is, and if either position cannot be found the selection is left unchanged.
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                Point p1 = new Point();
                Point p2 = new Point();
                if (GetItemPosition(_LastItem, ref p1) && GetItemPosition(des, ref p2))
                {
                    ClearSelect();

                    Point pleft = p1.X <= p2.X ? p1 : p2;
                    Point pright = p1.X > p2.X ? p1 : p2;

                    if ((int)pleft.X == (int)pright.X)
                    {
                        int min = (int)(pleft.Y <= pright.Y ? pleft.Y : pright.Y);
                        int max = (int)(pleft.Y > pright.Y ? pleft.Y : pright.Y);
                        for (int i = min; i <= max; i++)
                        {
                            (_PanelList[(int)pleft.X].Children[i] as
                                BrowserItemMultiCamTrackThumbnailControl).IsControlSelect = true;
                            _SelectItem.Add(_PanelList[(int)pleft.X].
                                Children[i] as BrowserItemMultiCamTrackThumbnailControl);
                        }
                    }
                    else
                    {
                        for (int i = (int)pleft.X; i <= (int)pright.X; i++)
                        {
                            if (i == (int)pleft.X)
                            {
                                for (int j = (int)pleft.Y; j < _PanelList[i].Children.Count; j++)
                                {
                                    (_PanelList[i].Children[j] as
                                        BrowserItemMultiCamTrackThumbnailControl).IsControlSelect = true;
                                    _SelectItem.Add(_PanelList[i].Children[j] as
                                        BrowserItemMultiCamTrackThumbnailControl);
                                }
                            }
                            else if (i == (int)pright.X)
                            {
                                for (int j = 0; j <= (int)pright.Y; j++)
                                {
                                    (_PanelList[i].Children[j] as
                                        BrowserItemMultiCamTrackThumbnailControl).IsControlSelect = true;
                                    _SelectItem.Add(_PanelList[i].Children[j] as
                                        BrowserItemMultiCamTrackThumbnailControl);
                                }
                            }
                            else
                            {
                                for (int j = 0; j < _PanelList[i].Children.Count; j++)
                                {
                                    (_PanelList[i].Children[j] as
                                        BrowserItemMultiCamTrackThumbnailControl).IsControlSelect = true;
                                    _SelectItem.Add(_PanelList[i].Children[j] as
                                        BrowserItemMultiCamTrackThumbnailControl);
                                }
                            }
                        }
                    }
                }

                List<ClipItem> newlist = CurrentSelectItems;
                if (!CompareSelectList(oldlist, newlist))
                {
                    multiCamEditorModel.OnDoEdit(EditType.ClipSelect, new EditPara_ClipSelect(oldlist, newlist));
                }

            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                // Toggles the clicked clip's membership and moves the anchor to it.
                if (des.IsControlSelect)
                {
                    des.IsControlSelect = false;
                    _SelectItem.Remove(des);
                }
                else
                {
                    des.IsControlSelect = true;
                    _SelectItem.Add(des);
                }

                _LastItem = des;

                List<ClipItem> newlist = CurrentSelectItems;
                if (!CompareSelectList(oldlist, newlist))
                {
                    multiCamEditorModel.OnDoEdit(EditType.ClipSelect, new EditPara_ClipSelect(oldlist, newlist));
                }
            }
            else
            {
                // Pressing a clip that is already selected keeps the whole selection so the group
                // can be dragged. Only the anchor moves.
                if (des.IsControlSelect == false)
                {
                    ClearSelect();
                    des.IsControlSelect = true;

                    _SelectItem.Add(des);
                    List<ClipItem> newlist = CurrentSelectItems;
                    if (!CompareSelectList(oldlist, newlist))
                    {
                        multiCamEditorModel.OnDoEdit(EditType.ClipSelect, new EditPara_ClipSelect(oldlist, newlist));
                    }
                }
                _LastItem = des;
            }

            IsDrag = true;

            //重绘panel
            try
            {
                IMultiCamEditorControl MultiCamEditor = ((this.Parent as FrameworkElement).Parent as FrameworkElement).Parent as IMultiCamEditorControl;
                if (MultiCamEditor != null)
                {
                    MultiCamEditor.OnTrackMouseDown(sender, e);                
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// A right click on empty space clears the selection, and an edit is recorded only if
        /// something was selected before. On an unselected thumbnail it selects just that
        /// thumbnail, and on a selected one it keeps the selection. In every case the anchor moves,
        /// while drop enabling and the repaint are left alone.
        /// </summary>
        private void MainGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            List<ClipItem> oldlist = CurrentSelectItems;

            BrowserItemMultiCamTrackThumbnailControl des = this.GetElementUnderMouse<BrowserItemMultiCamTrackThumbnailControl>();
            MultiCamBrowserItemPanel panel = this.GetElementUnderMouse<MultiCamBrowserItemPanel>();

            if (panel == null || des == null)
            {
                ClearSelect();
                if(oldlist.Count != 0)
                {
                    List<ClipItem> newlist = CurrentSelectItems;
                    if (!CompareSelectList(oldlist, newlist))
                    {
                        multiCamEditorModel.OnDoEdit(EditType.ClipSelect, new EditPara_ClipSelect(oldlist, newlist));
                    }                
                }
                return;
            }

            if (des.IsControlSelect == false)
            {
                ClearSelect();
                des.IsControlSelect = true;

                _SelectItem.Add(des);

                List<ClipItem> newlist = CurrentSelectItems;
                if (!CompareSelectList(oldlist, newlist))
                {
                    multiCamEditorModel.OnDoEdit(EditType.ClipSelect, new EditPara_ClipSelect(oldlist, newlist));
                }
            }
            _LastItem = des;
        }

        #endregion

        /// <summary>
        /// Positions are captured before anything is removed so that DeleteClip_Undo can reinsert
        /// the clips. DeleteClip_Undo selects the restored clips, which lets DeleteClip_Redo repeat
        /// the delete simply by removing the current selection.
        /// </summary>
        public void OnRemove()
        {
            if (_SelectItem.Count == 0)
            {
                return;
            }

            List<ClipItem> list = new List<ClipItem>();
            foreach (BrowserItemMultiCamTrackThumbnailControl i in _SelectItem)
            {
                list.Add(GetClipItemByBrowserItem(i));
            }

            multiCamEditorModel.OnDoEdit(EditType.ClipDelete, new EditPara_ClipDelete(list));
            RemoveSelectItem();
        }

        #endregion

        /// <summary>
        /// Runs on a worker thread. After 100 ms, if no DragEnter has set IfDragEnter in the
        /// meantime, it clears the panel's insert indicator on the panel's own dispatcher. This
        /// means moving off one thumbnail straight onto another spot in the same track keeps the
        /// indicator.
        /// </summary>
        private void CheckIfDragEnter(object obj)
        {
            MultiCamBrowserItemPanel panel = obj as MultiCamBrowserItemPanel;
            if (panel == null)
                return;

            System.Threading.Thread.Sleep(100);
            if (!IfDragEnter)
            {
                panel.Dispatcher.BeginInvoke(new Action(panel.ResetDragIndex), new object[] { });
            }
        }

        /// <summary>
        /// Leaves are ignored while the track body refuses drops. A leave raised by a thumbnail
        /// gets the delayed check, and any other leave clears the indicator at once.
        /// </summary>
        private void TrackBody_DragLeave(object sender, DragEventArgs e)
        {
            StackPanel panel = sender as StackPanel;
            if(panel == null || panel.Children == null || panel.Children.Count == 0 || !panel.AllowDrop)
            {
                return;
            }
            MultiCamBrowserItemPanel p = panel.Children[0] as MultiCamBrowserItemPanel;
            if (p == null)
                return;

            ReSetOtherPanel(p);

            if (e.Source is BrowserItemMultiCamTrackThumbnailControl)
            {
                IfDragEnter = false;
                System.Threading.Thread thr = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(CheckIfDragEnter));
                thr.Start(p);
            }
            else
            {
                p.ResetDragIndex();
            }
        }

        #region delete hotkey
        public void OnKeyDownEvent(object e)
        {
            KeyEventArgs k = e as KeyEventArgs;
            if (k == null)
                return;

            // Only the Delete key acts. An argument that is not a KeyEventArgs is ignored.
            if (k.Key == Key.Delete)
            {
                OnRemove();
            }
        }
        #endregion

        /// <summary>
        /// Removes every occurrence of each deleted library record from every track by record id,
        /// then recomputes the layout. Arguments that are not an IDbObject list are ignored.
        /// </summary>
        public void OnLibDeleteItems(object deleteData)
        {
            IList<IDbObject> deleteitems = deleteData as IList<IDbObject>;
            if (deleteitems != null)
            {
                foreach (var i in deleteitems)
                {
                    foreach (var p in _PanelList)
                        p.RemoveItem(i.Record.Id);
                }

                OnRenderSizeChanged(null);
            }
        }

        public IList<TrackInfo> GetTrackInfo()
        {
            List<TrackInfo> list = new List<TrackInfo>();
            // Produces one TrackInfo per track in _PanelList order, video tracks first.
            for (int i = 0; i < nTotalTrackNum; i++)
            {
                list.Add(_PanelList[i].GetTrackInfo());
            }

            return list;
        }

        /// <summary>
        /// Dispatches on the runtime type of para. Unknown types return false, and every handler
        /// called here returns true.
        /// </summary>
        public bool OnUndoRedo(MultiCamTrackParam para, bool IsUndo)
        {
            if (para is EditPara_ClipInsert)
            {
                if (IsUndo)//undo
                    return InserClip_Undo(para as EditPara_ClipInsert);
                else
                    return InserClip_Redo(para as EditPara_ClipInsert);
            }
            else if (para is EditPara_ClipDrag)
            {
                if (IsUndo)//undo
                    return DragClip_Undo(para as EditPara_ClipDrag);
                else
                    return DragClip_Redo(para as EditPara_ClipDrag);
            }
            else if (para is EditPara_ClipDelete)
            {
                if (IsUndo)//undo
                    return DeleteClip_Undo(para as EditPara_ClipDelete);
                else
                    return DeleteClip_Redo(para as EditPara_ClipDelete);
            }
            else if (para is EditPara_ClipSelect)
            {
                if (IsUndo)
                    return SelectClip_Undo(para as EditPara_ClipSelect);
                else
                    return SelectClip_Redo(para as EditPara_ClipSelect);
            }
            return false;
        }

        /// <summary>
        /// Each RemoveAt at ClipIndex pulls the next inserted clip into that slot, so repeating it
        /// removes the contiguous block. For example, 3 ids inserted at 2 are removed by calling
        /// RemoveAt(2) three times.
        /// </summary>
        private bool InserClip_Undo(EditPara_ClipInsert para)
        {
            for (int i = para.InsertObjects.Count; i > 0; i--)
            {
                _PanelList[para.TrackIndex].RemoveAt(para.ClipIndex);
            }

            this.OnRenderSizeChanged(null);
            return true;
        }

        private bool InserClip_Redo(EditPara_ClipInsert para)
        {
            // Feeds the stored insert list through AddObjOnDrop again, starting at the recorded
            // index.
            AddObjOnDrop(para.InsertObjects, _PanelList[para.TrackIndex], para.ClipIndex);
            _PanelList[para.TrackIndex].ResetDragIndex();
            this.OnRenderSizeChanged(null);
            return true;
        }

        /// <summary>
        /// Continuing the drop example, [A,C,B',D',E] with ToClipIndex 2 loses two clips and
        /// becomes [A,C,E]. Reinserting B at 1 and then D at 3 rebuilds [A,B,C,D,E]. Sort reorders
        /// the stored list in place using ClipItem's comparison, and the restored clips become the
        /// selection.
        /// </summary>
        private bool DragClip_Undo(EditPara_ClipDrag para)
        {
            ClearSelect();

            para.DragItems.Sort();

            //delete clips
            for (int i = para.DragItems.Count; i > 0; i--)
            {
                _PanelList[para.ToTrackIndex].RemoveAt(para.ToClipIndex);
            }

            //insert clips
            for (int i = 0; i < para.DragItems.Count; i++)
            {
                _PanelList[para.DragItems[i].TrackIndex].Insert(para.DragItems[i].ClipIndex, para.DragItems[i].RecordID);
                (_PanelList[para.DragItems[i].TrackIndex].Children[para.DragItems[i].ClipIndex] as BrowserItemMultiCamTrackThumbnailControl).IsControlSelect = true;
                _SelectItem.Add(_PanelList[para.DragItems[i].TrackIndex].Children[para.DragItems[i].ClipIndex] as BrowserItemMultiCamTrackThumbnailControl);
            }
            OnRenderSizeChanged(null);
            return true;
        }

        /// <summary>
        /// Thumbnails are captured at their recorded source positions before any removal and then
        /// removed by reference. Insertion at ToClipIndex uses the index recorded for the layout
        /// after removal, so [A,B,C,D,E] with sources 1 and 3 gives [A,C,E] and then [A,C,B,D,E].
        /// </summary>
        private bool DragClip_Redo(EditPara_ClipDrag para)
        {
            List<UndoRedoBrowserItem> undoList = new List<UndoRedoBrowserItem>();
            for (int i = 0; i < para.DragItems.Count; i++)
            {
                undoList.Add(new UndoRedoBrowserItem(para.DragItems[i].TrackIndex, _PanelList[para.DragItems[i].TrackIndex].Children[para.DragItems[i].ClipIndex]));
            }
            foreach(var i in undoList)
            {
                _PanelList[i.TrackIndex].Remove(i.item as BrowserItemMultiCamTrackThumbnailControl);
            }

            AddObjOnDrop(para.DragItems, _PanelList[para.ToTrackIndex], para.ToClipIndex);
            _PanelList[para.ToTrackIndex].ResetDragIndex();
            RemoveSelectItem();
            this.OnRenderSizeChanged(null);
            return true;
        }

        /// <summary>
        /// Inserts every deleted clip first and marks the selection in a second pass, so the
        /// indices are read against the final layout. The stored list is sorted in place before the
        /// inserts.
        /// </summary>
        private bool DeleteClip_Undo(EditPara_ClipDelete para)
        {
            ClearSelect();

            para.DeleteItems.Sort();

            //insert clips
            for (int i = 0; i < para.DeleteItems.Count; i++)
            {
                _PanelList[para.DeleteItems[i].TrackIndex].Insert(para.DeleteItems[i].ClipIndex, para.DeleteItems[i].RecordID);
            }

            for (int i = 0; i < para.DeleteItems.Count; i++)
            {
                (_PanelList[para.DeleteItems[i].TrackIndex].Children[para.DeleteItems[i].ClipIndex] as BrowserItemMultiCamTrackThumbnailControl).IsControlSelect = true;
                _SelectItem.Add(_PanelList[para.DeleteItems[i].TrackIndex].Children[para.DeleteItems[i].ClipIndex] as BrowserItemMultiCamTrackThumbnailControl);
            }

            this.OnRenderSizeChanged(null);
            return true;
        }

        private bool DeleteClip_Redo(EditPara_ClipDelete para)
        {
            // Ignores para and removes the current selection, which DeleteClip_Undo set to exactly
            // the restored clips.
            RemoveSelectItem();
            this.OnRenderSizeChanged(null); 
            return true;
        }

        /// <summary>
        /// Positions refer to the layout at the time the edit was recorded, so they only match
        /// after the later edits have been undone. The anchor _LastItem is not updated.
        /// </summary>
        private bool SelectClip_Undo(EditPara_ClipSelect para)
        {
            ClearSelect();

            for (int i = 0; i < para.OldSelectItems.Count; i++)
            {
                (_PanelList[para.OldSelectItems[i].TrackIndex].Children[para.OldSelectItems[i].ClipIndex] as BrowserItemMultiCamTrackThumbnailControl).IsControlSelect = true;
                _SelectItem.Add(_PanelList[para.OldSelectItems[i].TrackIndex].Children[para.OldSelectItems[i].ClipIndex] as BrowserItemMultiCamTrackThumbnailControl);
            }
            return true;
        }

        private bool SelectClip_Redo(EditPara_ClipSelect para)
        {
            ClearSelect();

            for (int i = 0; i < para.NewSelectItems.Count; i++)
            {
                (_PanelList[para.NewSelectItems[i].TrackIndex].Children[para.NewSelectItems[i].ClipIndex] as BrowserItemMultiCamTrackThumbnailControl).IsControlSelect = true;
                _SelectItem.Add(_PanelList[para.NewSelectItems[i].TrackIndex].Children[para.NewSelectItems[i].ClipIndex] as BrowserItemMultiCamTrackThumbnailControl);
            }
            return true;
        }

        /// <summary>
        /// Holds the same type rule as AddObjOnDrop and TrackBody_DragEnter: audio tracks take
        /// types 2 and 3, video tracks type 3, and any other track kind nothing.
        /// </summary>
        private bool IsAcceptedByPanel(MultiCamBrowserItemPanel panel, long assetType)
        {
            if (panel.multiCamTrackType == MultiCamBrowserItemPanel.MultiCamTrackType.Audio)
                return assetType == 2 || assetType == 3;
            if (panel.multiCamTrackType == MultiCamBrowserItemPanel.MultiCamTrackType.Video)
                return assetType == 3;
            return false;
        }

        /// <summary>
        /// Sorts both lists in place, which reorders the caller's lists, and then compares track
        /// and clip positions pair by pair. RecordID does not take part, and lists of different
        /// lengths differ at once.
        /// </summary>
        private bool CompareSelectList(List<ClipItem> a, List<ClipItem> b)
        {
            if (a.Count != b.Count)
                return false;

            a.Sort();
            b.Sort();

            for (int i = 0; i < a.Count; i++)
            {
                if (a[i].TrackIndex != b[i].TrackIndex || a[i].ClipIndex != b[i].ClipIndex)
                    return false;
            }
            return true;
        }
    }
}
