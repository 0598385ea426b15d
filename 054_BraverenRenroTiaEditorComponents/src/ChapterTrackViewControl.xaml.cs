/*
 * Lets the user select, keyboard-navigate and add chapters on a chapter track. It keeps the
 * DVDChapterListModel taken from its DataContext and, while loaded, attaches a SelectionAdorner
 * bound to that model's ChapterSelectionModel. The control also answers the adorner's
 * ISelectionInfo queries: range selection by chapter start time, single-item selection on a thumb
 * and left/right focus moves. A double-click moves the timeline scrubber to the clicked time, runs
 * the model's add-chapter command, then consumes the mouse-up that follows.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    /// <summary>
    /// Interaction logic for ChapterTrackViewControl.xaml
    /// </summary>
    public partial class ChapterTrackViewControl : ChapterTrackViewControlBase, ISelectionInfo<ChapterThumbControl, IChapterListItem>
    {
        /// <summary>
        /// Cached on DataContextChanged and stays null until a DVDChapterListModel is assigned;
        /// while it is null, Loaded, Navigate and double-click skip all model work.
        /// </summary>
        private DVDChapterListModel _model;

        #region Construnctor

        private SelectionAdorner<ChapterThumbControl, IChapterListItem> _selectionAdorner;
        private bool _isLoaded;
        /// <summary>
        /// Set by a double-click that added a chapter so the next mouse-up is consumed; that
        /// mouse-up clears it again.
        /// </summary>
        private bool _chainSelectRefuse = false;

        public ChapterTrackViewControl()
        {
            this.InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is DVDChapterListModel)
            {
                this._model = this.DataContext as DVDChapterListModel;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again without an Unloaded in between, and the flag stops a second
            // adorner from being attached. The model must already be in DataContext here,
            // otherwise no adorner is made until the control is unloaded and loaded again.
            if (_isLoaded)
                return;

            _isLoaded = true;

            if (_model == null)
                return;

            Braveren.AppFramework.WPF.SelectionModel<Braveren.RenroTia.Api.IChapterListItem> selectModel = _model.ChapterSelectionModel;
            if (selectModel != null)
            {
                this._selectionAdorner = new Braveren.AppFramework.WPF.SelectionAdorner<ChapterThumbControl, IChapterListItem>(this, this, selectModel);
                this._selectionAdorner.EnableSelectionChangeEndedAfterDragging = false;
                this._selectionAdorner.IsLassoEnabled = false;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Resetting the flag and detaching lets the next Loaded build a fresh adorner.
            _isLoaded = false;

            if (this._selectionAdorner != null)
            {
                this._selectionAdorner.Detach();
                this._selectionAdorner = null;
            }
        }

        #endregion

        #region ISelectionInfo<ChapterThumbControl, IChapterListItem> Members

        public IEnumerable<IChapterListItem> GetItemsInRange(ChapterThumbControl beginElement, IChapterListItem beginItem, ChapterThumbControl endElement, IChapterListItem endItem)
        {
            // Reads DataContext directly rather than the cached field, and returns null when no
            // model is bound or either endpoint is missing.
            DVDChapterListModel model = this.DataContext as DVDChapterListModel;
            if (model == null)
                return null;

            ChapterListCollection listCollection = model.ChapterList;

            if (beginItem == null || endItem == null)
                return null;

            // Orders the endpoints by start time so the range test works in either selection
            // direction. For example, a begin at 30 s and an end at 10 s become 10 s to 30 s, and
            // every chapter in the list starting from 10 to 30 s inclusive is returned in list
            // order.
            if (beginItem.StartTime > endItem.StartTime)
            {
                IChapterListItem item = endItem;

                endItem = beginItem;
                beginItem = item;
            }

            List<IChapterListItem> retval = new List<IChapterListItem>();
            foreach (IChapterListItem item in listCollection)
            {
                if (item.StartTime >= beginItem.StartTime && item.StartTime <= endItem.StartTime)
                {
                    retval.Add(item);
                }
            }

            return retval;
        }

        public IEnumerable<IChapterListItem> GetAllItems()
        {
            return null;
        }

        public IEnumerable<IChapterListItem> GetItemsInRect(Rect rect)
        {
            return null;
        }

        public IEnumerable<IChapterListItem> GetSelectableItems(ChapterThumbControl testElement, HitTestParameters adornedParam, HitTestParameters hitParam)
        {
            ChapterThumbControl chapterltc = testElement;

            // Only the thumb's own item is selectable; if its DataContext is not a
            // ChapterListItem, the array holds a single null.
            return new DVDChapterListModel.ChapterListItem[] { chapterltc.DataContext as DVDChapterListModel.ChapterListItem };
        }

        public void Navigate(ChapterThumbControl originElement, IChapterListItem originItem, SelectionAdornerNavigationPoint nav, object param, out ChapterThumbControl visual, out IChapterListItem item)
        {
            DependencyObject targetElement = null;
            // Only Left and Right are handled; any other navigation point leaves the target null,
            // so the origin element and item come back unchanged.
            if (nav == SelectionAdornerNavigationPoint.Left)
            {
                targetElement = originElement.PredictFocus(FocusNavigationDirection.Left);
            }
            else if (nav == SelectionAdornerNavigationPoint.Right)
            {
                targetElement = originElement.PredictFocus(FocusNavigationDirection.Right);
            }

            ChapterThumbControl targetknl = targetElement as ChapterThumbControl;
            if (targetknl != null)
            {
                visual = targetknl;
                item = targetknl.DataContext as IChapterListItem;
                if (_model != null)
                    _model.UpdateScrollArea(item);
            }
            else
            {
                visual = originElement;
                item = originItem;
            }

            return;
        }

        #endregion


        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {            
            base.OnMouseDoubleClick(e);

            if (_model != null && _model.TimelineModel != null)
            {
                _model.TimelineModel.ScrubberTime = GetTimeFromX(e.GetPosition(this).X, this.ActualWidth);
                _model.AddChapterCommand.Execute(null);
                // The mouse-up ending this double-click would otherwise travel on to handlers
                // further up the route; this flag makes OnMouseUp mark it handled.
                _chainSelectRefuse = true;
            }

        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (_chainSelectRefuse)
            {
                _chainSelectRefuse = false;
                e.Handled = true;
            }
        }
    }
}
