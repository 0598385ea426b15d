/*
 * Code-behind for a keyframe user control whose DataContext is expected to be a
 * FontAttributesKeyframeView. Routed events from TimelineKeyframeControl bubble up to this
 * control. The handlers attached on load pass selection, reset and grouping events to the view
 * object. Seek requests are instead turned into a position on the view's FontAttributesModel.
 * Handlers are attached in OnLoaded and detached in OnUnloaded, and each handler reads the
 * DataContext again on every event, so a changed DataContext is picked up without registering
 * again.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Interaction logic for FontAttributesKeyframe.xaml
    /// </summary>
    public partial class FontAttributesKeyframe : UserControl, IMediaEditorKeyframeParentControl
    {
        public FontAttributesKeyframe()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Detaches the same five handlers that OnLoaded attaches. A new RoutedEventHandler for the
        /// same method on this instance compares equal to the registered one, so RemoveHandler
        /// finds it.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.RemoveHandler(TimelineKeyframeControl.MediaEditorSeekRequireEvent, new RoutedEventHandler(OnMediaEditorSeekRequireEvent));

            this.RemoveHandler(TimelineKeyframeControl.TimeLineItemAddToSelectList, new RoutedEventHandler(AddToSelectKeyFrames));
            this.RemoveHandler(TimelineKeyframeControl.ResetSelectListByTimeLineItem, new RoutedEventHandler(OnResetSelectListByTimeLineItem));
            this.RemoveHandler(TimelineKeyframeControl.SelectChangedKeyframeEvent, new RoutedEventHandler(OnSelectChangedKeyframeEvent));
            this.RemoveHandler(TimelineKeyframeControl.RefreshCanGroupAndCanUnGroupEvent, new RoutedEventHandler(OnRefreshCanGroupAndCanUnGroup));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps the seek handler registered only once if Loaded is
            // raised again while the control stays alive.
            this.RemoveHandler(TimelineKeyframeControl.MediaEditorSeekRequireEvent, new RoutedEventHandler(OnMediaEditorSeekRequireEvent));
            this.AddHandler(TimelineKeyframeControl.MediaEditorSeekRequireEvent, new RoutedEventHandler(OnMediaEditorSeekRequireEvent));

            //TimelineKeyframeControlによるイベントハンドラのバブリング
            this.AddHandler(TimelineKeyframeControl.TimeLineItemAddToSelectList, new RoutedEventHandler(AddToSelectKeyFrames));
            this.AddHandler(TimelineKeyframeControl.ResetSelectListByTimeLineItem, new RoutedEventHandler(OnResetSelectListByTimeLineItem));
            this.AddHandler(TimelineKeyframeControl.SelectChangedKeyframeEvent, new RoutedEventHandler(OnSelectChangedKeyframeEvent));
            this.AddHandler(TimelineKeyframeControl.RefreshCanGroupAndCanUnGroupEvent, new RoutedEventHandler(OnRefreshCanGroupAndCanUnGroup));
        }


        /// <summary>
        /// Turns the start time of the TimelineItem that raised the seek into a position relative
        /// to the model's RecIn. For example, a start time of 12.5 with RecIn 10 gives Position
        /// 2.5.
        /// </summary>
        private void OnMediaEditorSeekRequireEvent(object sender, RoutedEventArgs e)
        {
            FontAttributesKeyframeView model = this.DataContext as FontAttributesKeyframeView;
            FontAttributesModel parameterModel = model == null ? null : model.Model as FontAttributesModel;

            TimelineItem timelineItem = e.OriginalSource as TimelineItem;
            // The event is left unhandled, so it keeps bubbling, when the source is not a
            // TimelineItem or no FontAttributesModel can be reached through the DataContext.
            if (timelineItem == null || parameterModel == null)
            {
                return;
            }

            parameterModel.Position = (double)timelineItem.GetValue(TimelinePanel.StartTimeProperty) - parameterModel.RecIn;
            // Marking the event handled stops the seek request from bubbling past this control.
            e.Handled = true;
        }

        /// <summary>
        /// Yields null when the DataContext is not a FontAttributesKeyframeView or when its Model
        /// does not implement IMediaEditorKeyframeContentModel.
        /// </summary>
        public IMediaEditorKeyframeContentModel MediaEditorKeyframeContentModel
        {
            get
            {
                FontAttributesKeyframeView model = this.DataContext as FontAttributesKeyframeView;
                return model == null ? null : model.Model as IMediaEditorKeyframeContentModel;
            }
        }

        /// <summary>
        /// マウスダウンで該当するkeyframeのみ選択リストに追加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddToSelectKeyFrames(object sender, RoutedEventArgs e)
        {
            (this.DataContext as FontAttributesKeyframeView).AddToSelectKeyFrames(sender, e);
        }

        /// <summary>
        /// This handler and the next two pass sender and args unchanged to the view. They do
        /// nothing when the DataContext is not a FontAttributesKeyframeView.
        /// </summary>
        private void OnResetSelectListByTimeLineItem(object sender, RoutedEventArgs e)
        {
            FontAttributesKeyframeView model = this.DataContext as FontAttributesKeyframeView;
            if (model != null)
            {
                model.OnResetSelectListByTimeLineItem(sender, e);
            }
        }

        private void OnSelectChangedKeyframeEvent(object sender, RoutedEventArgs e)
        {
            FontAttributesKeyframeView model = this.DataContext as FontAttributesKeyframeView;
            if (model != null)
            {
                model.OnSelectChangedKeyframeEvent(sender, e);
            }
        }

        private void OnRefreshCanGroupAndCanUnGroup(object sender, RoutedEventArgs e)
        {
            FontAttributesKeyframeView model = this.DataContext as FontAttributesKeyframeView;
            if (model != null)
            {
                model.OnRefreshCanGroupAndCanUnGroup(sender, e);
            }
        }
    }
}
