/*
 * Hosts a keyframe timeline and passes routed events raised by TimelineKeyframeControl on to the
 * MotionAttributesKeyframeView held in DataContext. Handlers are attached on Loaded and removed on
 * Unloaded, so the control reacts only while it is loaded. A seek request moves the
 * MotionAttributesModel's position to the timeline item's start, measured from its RecIn.
 */
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// 3D Motion Keyframe 
    /// </summary>
    public partial class MotionAttributesKeyframe : UserControl, IMediaEditorKeyframeParentControl
    {
        #region Override functions

        public MotionAttributesKeyframe()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // RemoveHandler matches by target and method, so fresh delegate instances remove the
            // handlers added in OnLoaded.
            RemoveHandler(TimelineKeyframeControl.MediaEditorSeekRequireEvent, new RoutedEventHandler(OnMediaEditorSeekRequireEvent));
            RemoveHandler(TimelineKeyframeControl.TimeLineItemAddToSelectList, new RoutedEventHandler(AddToSelectKeyFrames));
            RemoveHandler(TimelineKeyframeControl.ResetSelectListByTimeLineItem, new RoutedEventHandler(OnResetSelectListByTimeLineItem));
            RemoveHandler(TimelineKeyframeControl.SelectChangedKeyframeEvent, new RoutedEventHandler(OnSelectChangedKeyframeEvent));
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing first keeps a repeated Loaded from adding the seek handler twice.
            RemoveHandler(TimelineKeyframeControl.MediaEditorSeekRequireEvent, new RoutedEventHandler(OnMediaEditorSeekRequireEvent));
            AddHandler(TimelineKeyframeControl.MediaEditorSeekRequireEvent, new RoutedEventHandler(OnMediaEditorSeekRequireEvent));
            AddHandler(TimelineKeyframeControl.TimeLineItemAddToSelectList, new RoutedEventHandler(AddToSelectKeyFrames));
            AddHandler(TimelineKeyframeControl.ResetSelectListByTimeLineItem, new RoutedEventHandler(OnResetSelectListByTimeLineItem));
            AddHandler(TimelineKeyframeControl.SelectChangedKeyframeEvent, new RoutedEventHandler(OnSelectChangedKeyframeEvent));
        }


        #endregion Override functions
        #region IMediaEditorKeyframeParentControl
        public IMediaEditorKeyframeContentModel MediaEditorKeyframeContentModel
        {
            get
            {
                MotionAttributesKeyframeView view = DataContext as MotionAttributesKeyframeView;
                // Null when DataContext is not a MotionAttributesKeyframeView or when its model
                // does not implement the interface.
                return view == null ? null : view.Model as IMediaEditorKeyframeContentModel;
            }
        }

        private void OnMediaEditorSeekRequireEvent(object sender, RoutedEventArgs e)
        {
            MotionAttributesKeyframeView view = DataContext as MotionAttributesKeyframeView;
            MotionAttributesModel m = view == null ? null : view.Model as MotionAttributesModel;
            TimelineItem item = e.OriginalSource as TimelineItem;
            if (item == null || m == null)
                return;
            // The item's start time is absolute, while Position is relative to RecIn: a start of
            // 12.5 with RecIn 10 gives 2.5. Marking the event handled keeps ancestors from
            // reacting unless they listen for handled events.
            m.Position = (double)item.GetValue(TimelinePanel.StartTimeProperty) - m.RecIn;
            e.Handled = true;
        }
        #endregion
        private void AddToSelectKeyFrames(object sender, RoutedEventArgs e)
        {
            (DataContext as MotionAttributesKeyframeView).AddToSelectKeyFrames(sender, e);
        }
        private void OnResetSelectListByTimeLineItem(object sender, RoutedEventArgs e)
        {
            // Does nothing when no view is set; the same applies to the selection-change handler
            // below.
            MotionAttributesKeyframeView view = DataContext as MotionAttributesKeyframeView;

            if (null != view)
            {
                view.OnResetSelectListByTimeLineItem(sender, e);
            }
        }

        private void OnSelectChangedKeyframeEvent(object sender, RoutedEventArgs e)
        {
            MotionAttributesKeyframeView view = DataContext as MotionAttributesKeyframeView;

            if (null != view)
            {
                view.OnSelectChangedKeyframeEvent(sender, e);
            }
        }
    }
}
