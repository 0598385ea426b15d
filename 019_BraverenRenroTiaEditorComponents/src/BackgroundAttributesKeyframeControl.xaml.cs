/*
 * Hosts the keyframe timeline for background attributes and hooks the timeline's routed events as
 * they bubble up from child elements. The handlers are attached on Loaded and removed on Unloaded,
 * so they run only while the control is in the visual tree. A seek request is handled here by
 * moving the model's Position. Selection and grouping events are passed on to the
 * BackgroundAttributesKeyframeView held in DataContext, and nothing happens when DataContext is
 * null or of another type.
 */
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using TimelineEffectSettingsPanel = Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineEffectSettingsPanel;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public partial class BackgroundAttributesKeyframeControl : UserControl, IMediaEditorKeyframeParentControl
    {
        /// <summary>
        /// Yields null whenever DataContext is not a BackgroundAttributesKeyframeView, so callers
        /// must allow for a missing model.
        /// </summary>
        public IMediaEditorKeyframeContentModel MediaEditorKeyframeContentModel => (DataContext as BackgroundAttributesKeyframeView)?.MediaEditorKeyframeContentModel;

        public BackgroundAttributesKeyframeControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Each new delegate compares equal to the one added in OnLoaded because both wrap the
            // same method on the same instance, so RemoveHandler still finds and removes it.
            RemoveHandler(TimelineKeyframeControl.MediaEditorSeekRequireEvent, new RoutedEventHandler(OnMediaEditorSeekRequireEvent));
            RemoveHandler(TimelineKeyframeControl.ResetSelectListByTimeLineItem, new RoutedEventHandler(OnResetSelectListByTimeLineItem));
            RemoveHandler(TimelineKeyframeControl.SelectChangedKeyframeEvent, new RoutedEventHandler(OnSelectChangedKeyframeEvent));
            RemoveHandler(TimelineKeyframeControl.TimeLineItemAddToSelectList, new RoutedEventHandler(AddToSelectKeyFrames));
            RemoveHandler(TimelineKeyframeControl.RefreshCanGroupAndCanUnGroupEvent, new RoutedEventHandler(OnRefreshCanGroupAndCanUnGroup));
            RemoveHandler(TimelineKeyframeControl.GroupOrUnGroupEvent, new RoutedEventHandler(OnGroupOrUnGroup));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing first keeps the seek handler from being registered twice if Loaded fires
            // again.
            RemoveHandler(TimelineKeyframeControl.MediaEditorSeekRequireEvent, new RoutedEventHandler(OnMediaEditorSeekRequireEvent));
            AddHandler(TimelineKeyframeControl.MediaEditorSeekRequireEvent, new RoutedEventHandler(OnMediaEditorSeekRequireEvent));
            AddHandler(TimelineKeyframeControl.ResetSelectListByTimeLineItem, new RoutedEventHandler(OnResetSelectListByTimeLineItem));
            AddHandler(TimelineKeyframeControl.SelectChangedKeyframeEvent, new RoutedEventHandler(OnSelectChangedKeyframeEvent));
            AddHandler(TimelineKeyframeControl.TimeLineItemAddToSelectList, new RoutedEventHandler(AddToSelectKeyFrames));
            AddHandler(TimelineKeyframeControl.RefreshCanGroupAndCanUnGroupEvent, new RoutedEventHandler(OnRefreshCanGroupAndCanUnGroup));
            AddHandler(TimelineKeyframeControl.GroupOrUnGroupEvent, new RoutedEventHandler(OnGroupOrUnGroup));
        }

        private void OnMediaEditorSeekRequireEvent(object sender, RoutedEventArgs e)
        {
            var context = DataContext as BackgroundAttributesKeyframeView;

            // Any other source or model type leaves the event unhandled, so it keeps bubbling to
            // ancestors.
            if (e.OriginalSource is TimelineItem item && context?.Model is BackgroundAttributesModel model)
            {
                var startTime = (double)item.GetValue(TimelinePanel.StartTimeProperty);
                // The item's timeline start becomes a position relative to the model's RecIn; for
                // example, a start of 12.5 with RecIn 10 gives a Position of 2.5.
                model.Position = startTime - model.RecIn;
                // Once the event is marked handled, ancestor handlers registered without
                // handledEventsToo no longer receive it.
                e.Handled = true;
            }
        }

        private void OnResetSelectListByTimeLineItem(object sender, RoutedEventArgs e)
        {
            var context = DataContext as BackgroundAttributesKeyframeView;

            // The sender here is this control, where the handler is attached; the timeline element
            // that raised the event stays available as e.OriginalSource.
            context?.OnResetSelectListByTimeLineItem(sender, e);
        }

        private void OnSelectChangedKeyframeEvent(object sender, RoutedEventArgs e)
        {
            var context = DataContext as BackgroundAttributesKeyframeView;

            context?.OnSelectChangedKeyframeEvent(sender, e);
        }

        private void AddToSelectKeyFrames(object sender, RoutedEventArgs e)
        {
            var context = DataContext as BackgroundAttributesKeyframeView;

            // The view decides which keyframes join the selection; this control only relays the
            // event.
            context?.AddToSelectKeyFrames(sender, e);
        }

        private void OnRefreshCanGroupAndCanUnGroup(object sender, RoutedEventArgs e)
        {
            var context = DataContext as BackgroundAttributesKeyframeView;

            context?.OnRefreshCanGroupAndCanUnGroup(sender, e);
        }

        private void OnGroupOrUnGroup(object sender, RoutedEventArgs e)
        {
            var context = DataContext as BackgroundAttributesKeyframeView;

            // Grouping is applied by the view, and the view must already be set as DataContext
            // when the event arrives.
            context?.OnGroupOrUnGroup(sender, e);
        }
    }
}
