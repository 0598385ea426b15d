/*
 * Shows media clips as fixed-size tiles in a virtualizing tile panel and handles drag-and-drop
 * onto them. On drop, its own dragged items list is reordered through the SmartModel. Library
 * database objects are split into video and audio and then added, and audio items dragged from an
 * audio box are refused. During drag-over it auto-scrolls near the edges and places a thin
 * insertion-cursor adorner beside the nearest clip, cropping it to the visible area. Selection
 * logic is switched on and off by the tool's Opening and Closing calls. Finishing a selection
 * without Ctrl clears the audio selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    /// <summary>
    /// Interaction logic for MediaBox.xaml
    /// </summary>
    public partial class MediaBox : BaseSelectionControl, IToolObserver
    {
        public MediaBox()
        {
            InitializeComponent();
            // Field initializers run before the constructor body, so the tiles are 48 by 48 here.
            Panel.ChildSize = new Size(CLIP_WIDTH, CLIP_HEIGHT);

            _dropManager = new DropManager(this);
            _dropManager.CanDrop += OnDropManager_CanDrop;
            _dropManager.Dropped += OnDropManager_Dropped;
            _dropManager.DragOver += OnDropManager_DragOver;
            _dropManager.DragLeave += OnDropManager_DragLeave;

            Init();
        }
        public DropManager DropManager
        {
            get { return _dropManager; }
        }

        public static readonly DependencyProperty ToolTipCaptionProperty =
            DependencyProperty.Register("ToolTipCaption", typeof(string), typeof(MediaBox),
                new FrameworkPropertyMetadata(string.Empty));

        public string ToolTipCaption
        {
            get { return (string)GetValue(ToolTipCaptionProperty); }
            set { SetValue(ToolTipCaptionProperty, value); }
        }

        public static readonly DependencyProperty ToolTipContentProperty =
            DependencyProperty.Register("ToolTipContent", typeof(string), typeof(MediaBox),
                new FrameworkPropertyMetadata(string.Empty));

        public string ToolTipContent
        {
            get { return (string)GetValue(ToolTipContentProperty); }
            set { SetValue(ToolTipContentProperty, value); }
        }
        
        public static readonly DependencyProperty DropFeedBackStyleProperty =
              DependencyProperty.Register("DropFeedBackStyle", typeof(Style), typeof(MediaBox),
              new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
              new PropertyChangedCallback(OnDropFeedBackStyleChanged)));

        public Style DropFeedBackStyle
        {
            get { return (Style)GetValue(DropFeedBackStyleProperty); }
            set { SetValue(DropFeedBackStyleProperty, value); }
        }

        /// <summary>
        /// Forwards the style to the drop manager, which keeps its own copy.
        /// </summary>
        private static void OnDropFeedBackStyleChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            MediaBox control = (MediaBox)d;
            control._dropManager.DropFeedBackStyle = e.NewValue as Style;
        }

        protected override VirtualizingTilePanel Panel
        {
            get { return PART_virtualizingTilePanel; }
        }

        protected override SoftScrollViewer ScrollViwer
        {
            get { return PART_browserScrollViewer; }
        }

        /// <summary>
        /// Chooses audio or video reordering through the inherited IsAudioContainer flag; newIndex
        /// is the position the moved clips should be inserted at.
        /// </summary>
        private void MoveItems(List<uint> items, uint newIndex)
        {
            if (IsAudioContainer)
                SmartModel.MoveAudioClips(items, newIndex);
            else
                SmartModel.MoveVideoClips(items, newIndex);
        }
        #region Dropping Implementation

        /// <summary>
        /// Decides acceptance in priority order. Audio-box data is marked as a self drop with
        /// effect None. This box's own items list is accepted as a Move. Anything else is left to
        /// the SmartModel to judge.
        /// </summary>
        private void OnDropManager_CanDrop(object sender, DropEventArgs e)
        {
            if (IsDroppingFromAudioBox(e))
            {
                e.IsSelfDrop = true;
                e.DragEventArgs.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            if (e.DragEventArgs.Data.GetDataPresent(ItemsListDataName))
            {
                e.DragEventArgs.Effects = DragDropEffects.Move;
                e.Handled = true;
            }
            else
                SmartModel.ProcessDropEventArgs(e);
        }

        private bool IsDroppingFromAudioBox(DropEventArgs e)
        {
            if (e.DragEventArgs.Data.GetDataPresent(
                        TransferingMetadata.AudioItemsListDataName))
                return true;

            return false;
        }

        /// <summary>
        /// The insertion point is the nearest clip's Index, plus one when the drop falls in that
        /// clip's right half. For example, a drop on the right half of clip 3 inserts at 4, and a
        /// drop on an empty panel inserts at 0.
        /// </summary>
        private void OnDropManager_Dropped(object sender, DropEventArgs e)
        {
            RemoveInsertCursorAdorner();

            Point point = e.DragEventArgs.GetPosition(
                PART_virtualPanelBorder);

            bool isInFirstHalf = false;
            int index = GetInsertedClipIndex(point, out isInFirstHalf);
            if (!isInFirstHalf)
                ++index;

            if (e.DragEventArgs.Data.GetDataPresent(ItemsListDataName))
                ProcessInternalDrop(e, index);
            else
                ProcessLibraryDrop(e, index);

            e.Handled = true;
        }

        /// <summary>
        /// The received list is copied into a List&lt;uint&gt; because MoveItems requires that
        /// type. Nothing moves for a negative index or an empty list. The selection is cleared
        /// after a move.
        /// </summary>
        void ProcessInternalDrop(DropEventArgs e, int index)
        {
            IList<uint> items = DataObjectHelper.GetData(e.DragEventArgs.Data,
                                ItemsListDataName) as IList<uint>;

            Dbg.Write(DbgLevel.General,
                       "MediaBox.OnDropManager_Dropped at:", index.ToString());

            if (index >= 0 && items != null && items.Count > 0)
            {
                List<uint> moveItems = new List<uint>(items);
                MoveItems(moveItems, (uint)index);
                SelectedItemsList.Clear();
            }
        }

        /// <summary>
        /// Videos are inserted at the drop index, or appended when the index is -1. Audio objects
        /// are always appended, whatever the index.
        /// </summary>
        private void ProcessLibraryDrop(DropEventArgs e, int index)
        {
            IList<IDbObject> mediaObjects = null;
            IList<IDbObject> audioObjects = null;
            IList<IDbObject> dbObjects = DataObjectHelper.GetData(e.DragEventArgs.Data,
                                            DragDropFormats.DbObjectList) as IList<IDbObject>;
            SmartModel.SeparateMediaObjects(dbObjects, out mediaObjects, out audioObjects);
            if (dbObjects != null)
            {
                Dbg.Write(DbgLevel.General,
                  "MediaBox.OnDropManager_Dropped dbObjects:", dbObjects.Count.ToString());
                if (index == -1)
                {
                    if (mediaObjects.Count > 0)
                        SmartModel.AddDbVideo(mediaObjects);
                    if (audioObjects.Count > 0)
                        SmartModel.AddDbAudio(audioObjects);
                }
                else
                {
                    if (mediaObjects.Count > 0)
                        SmartModel.InsertDbVideo(mediaObjects, index);
                    if (audioObjects.Count > 0)
                        SmartModel.AddDbAudio(audioObjects);

                }
                // The check is queued on the UI dispatcher. It shows the partial-sources message
                // when some dropped objects fit neither list. For example, dropping 5 objects that
                // split into 3 videos and 1 audio gives 5 > 4, so the message is shown.
                SmartModel.UiDispatcher.BeginInvoke(DispatcherPriority.Normal,
                                            (ThreadStart)(() =>
                {
                    if (dbObjects.Count > mediaObjects.Count + audioObjects.Count)
                    {
                        SmartModel.InfoMessage = LocalizationHelper.GetString(
                          "Braveren.RenroTia.EditorComponents.Smart.PartiallyWrongSourcesMessage");
                    }
                }));

            }
        }

        private void OnDropManager_DragLeave(object sender, DropEventArgs e)
        {
            RemoveInsertCursorAdorner();
        }

        /// <summary>
        /// Audio-box data gets no cursor. The same applies when the effect is None, the drag is not
        /// a self drop and a key state is active.
        /// </summary>
        private void OnDropManager_DragOver(object sender, DropEventArgs e)
        {
            if (IsDroppingFromAudioBox(e))
            {
                e.Handled = true;
                return;
            }

            if (e.DragEventArgs.Effects == DragDropEffects.None &&
                !e.IsSelfDrop && e.DragEventArgs.KeyStates != DragDropKeyStates.None)
            {
                e.Handled = true;
                return;
            }

            Point point = e.DragEventArgs.GetPosition(this);
            ScrollIfNeeded(point);
            
                // Hit-testing uses coordinates relative to the panel border, while scrolling above
                // uses coordinates relative to the whole control.
                Point localizedPoint = e.DragEventArgs.GetPosition(
                PART_virtualPanelBorder);

            bool isInFirstHalf = false;
            int index = GetInsertedClipIndex(localizedPoint, out isInFirstHalf);
            Point cursorPoint = GetInsertionCursorPosition(index, isInFirstHalf);

            // The adorner is rebuilt on every drag-over event, so its size and position are set
            // again each time.
            CreateInsertCursorAdorner();

            _insertCursor.Width = 3;
            _insertCursor.Height = CLIP_HEIGHT;
            _insertCursorAdorner.Left = cursorPoint.X;
            _insertCursorAdorner.Top = cursorPoint.Y;

            // Trims the part of the cursor that scrolled above the view. With an offset of 100 and
            // a cursor top of 80, topCropped is 20, so the cursor moves to 100 and shrinks from 48
            // to 28. Nothing is trimmed if the cut would exceed the cursor's height.
            double verticalOffset = PART_browserScrollInfo.VerticalOffset;
            double topCropped = verticalOffset - _insertCursorAdorner.Top;
            if (topCropped > 0 &&
                _insertCursor.Height - topCropped >= 0)
            {
                _insertCursorAdorner.Top += topCropped;
                _insertCursor.Height -= topCropped;
            }
            // Trims whatever extends below the visible bottom, ActualHeight plus the vertical
            // offset, by shortening the adorner's height.
            double bottomCropped = cursorPoint.Y + _insertCursor.Height -
                (ActualHeight + verticalOffset);
            if (bottomCropped > 0)
            {
                _insertCursorAdorner.Height = _insertCursor.Height - bottomCropped;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Clearing both fields makes repeated calls harmless, and lets CreateInsertCursorAdorner
        /// start fresh every time.
        /// </summary>
        void RemoveInsertCursorAdorner()
        {
            if (_insertCursorAdorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(GetTopContainer());
                layer.Remove(_insertCursorAdorner);
                _insertCursorAdorner = null;
                _insertCursor = null;
            }
        }

        /// <summary>
        /// Adorners go on the main window content's layer, not on this control's own layer.
        /// </summary>
        private static UIElement GetTopContainer()
        {
            return Application.Current.MainWindow.Content as UIElement;
        }

        /// <summary>
        /// Removes any previous adorner first, so at most one insertion cursor exists at a time.
        /// </summary>
        void CreateInsertCursorAdorner()
        {
            RemoveInsertCursorAdorner();

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(GetTopContainer());
            layer.ClipToBounds = true;

            _insertCursor = (UserControl)FindResource("insertionCursor");
            _insertCursorAdorner = new DropPreviewAdorner(
                                                _insertCursor,
                                                PART_virtualPanelBorder,
                                                layer);

            layer.Add(_insertCursorAdorner);
        }

        /// <summary>
        /// Returns 0 with isInFirstHalf true for an empty panel. Otherwise it returns the closest
        /// clip's Index and whether the point lies left of that clip's horizontal midpoint.
        /// </summary>
        int GetInsertedClipIndex(Point point, out bool isInFirstHalf)
        {
            int retVal = 0;
            isInFirstHalf = true;
            if (Panel.Items.Count != 0)
            {
                MediaItem hitItem = (MediaItem)Panel.GetItemClosestToPoint(point);
                Rect itemRealm = Panel.GetItemRealm(hitItem);

                retVal = (int)hitItem.Index;

                isInFirstHalf = point.X < itemRealm.Left + itemRealm.Width / 2;
            }
            return retVal;
        }

        /// <summary>
        /// Uses the index as a position in Panel.Items. The cursor sits at the clip's left edge for
        /// the first half and at its right edge otherwise, and at (0,0) when there are no clips or
        /// the index is negative.
        /// </summary>
        Point GetInsertionCursorPosition(int insertIndex, bool isInFirstHalf)
        {
            Point point = new Point(0, 0);
            if (Panel.Items.Count > 0 && insertIndex >= 0)
            {
                Rect hitItemReal = Panel.GetItemRealm(Panel.Items[insertIndex]);
                point = isInFirstHalf ? hitItemReal.TopLeft : hitItemReal.TopRight;
            }
            return point;
        }


        /// <summary>
        /// Scrolls one line per call when the point lies within the inherited ScrollingFields
        /// fraction of an edge, checking each axis on its own. For example, with a fraction of 0.1
        /// and a width of 500, a point at X 40 scrolls left. Because it runs on every drag-over
        /// event, holding near an edge keeps scrolling.
        /// </summary>
        void ScrollIfNeeded(Point pointRelativeThis)
        {
            // horizontal scroll
            if (PART_browserScrollInfo.CanHorizontallyScroll)
            {
                if (pointRelativeThis.X < ActualWidth * ScrollingFields)
                {
                    PART_browserScrollInfo.LineLeft();
                }
                else if (pointRelativeThis.X > ActualWidth * (1 - ScrollingFields))
                {
                    PART_browserScrollInfo.LineRight();
                }
            }

            // vertical scroll
            if (PART_browserScrollInfo.CanVerticallyScroll)
            {
                if (pointRelativeThis.Y < ActualHeight * ScrollingFields)
                {
                    PART_browserScrollInfo.LineUp();
                }
                else if (pointRelativeThis.Y > ActualHeight * (1 - ScrollingFields))
                {
                    PART_browserScrollInfo.LineDown();
                }
            }
        }

        #endregion

        /// <summary>
        /// Keeps the video and audio selections apart: completing a non-empty selection here
        /// without Ctrl held clears the audio selection.
        /// </summary>
        private void OnSelectionModelChangeEnded(object sender, EventArgs e)
        {
            if (
                SelectionModel.SelectedItems.Count > 0 &&
                (Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                SmartModel.ClearAudioSelection();
            }
        }

        /// <summary>
        /// Hooks the selection-end handler after the base setup; the null check skips it when there
        /// is no selection model.
        /// </summary>
        public override void InitSelectionLogic()
        {
            base.InitSelectionLogic();

            if (SelectionModel != null)
                SelectionModel.SelectionChangeEnded += OnSelectionModelChangeEnded;
        }

        public override void DeinitSelectionLogic()
        {
            base.DeinitSelectionLogic();

            if (SelectionModel != null)
                SelectionModel.SelectionChangeEnded -= OnSelectionModelChangeEnded;
        }

        #region IToolObserver

        /// <summary>
        /// Opening and Closing must stay paired so the SelectionChangeEnded handler is added and
        /// removed exactly once per open.
        /// </summary>
        public void Opening()
        {
            InitSelectionLogic();
        }

        public void Closing()
        {
            DeinitSelectionLogic();
        }

        #endregion

        private readonly DropManager _dropManager;
        private DropPreviewAdorner _insertCursorAdorner;
        /// <summary>
        /// Holds the cursor element shown inside _insertCursorAdorner; both are set by
        /// CreateInsertCursorAdorner and cleared by RemoveInsertCursorAdorner.
        /// </summary>
        private FrameworkElement _insertCursor;
        /// <summary>
        /// Tile size, also used as the full height of the insertion cursor before cropping.
        /// </summary>
        private double CLIP_HEIGHT = 48;
        private double CLIP_WIDTH = 48;
    }
}
