/*
 * Hosts the clip controls for one track and recycles them instead of recreating them on each
 * refresh. Controls come from a shared clip register keyed by GenericViewID. On load the panel
 * creates one render-info container and can start an idle timer that pre-creates hidden children.
 * A refresh through RefreshTrigger and RefreshVisual runs only while the panel is visible and the
 * track is active. It marks every child unused and lets the derived OnUpdateInternalChildrenCore
 * issue reuse requests. Requests are served first from each clip's previous control, then from any
 * free child or a new one, and every child left unused is hidden. ArrangeOverride places the used
 * children and can animate them from their old rectangles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using System.Windows.Automation.Peers;

    /// <summary>
    /// A derived class implements RefreshClip to fill a container for one clip and overrides
    /// OnUpdateInternalChildrenCore to call CreateOrReuseInternalChild once per clip it wants
    /// shown.
    /// </summary>
    public abstract class GenericPanel : Panel
    {
        /// <summary>
        /// Containers obtained through GetRenderInfo, one for each view ID. They are not added to
        /// InternalChildren and are handed to OnCreateRenderInfo and OnRemoveRenderInfo.
        /// </summary>
        private readonly List<IBasicClipRenderInfo> _renderInfoList;
        private readonly IClipControlRegister _clipRegister;

        private DispatcherTimer _childCreatorTimer;
        /// <summary>
        /// One-shot request for animation; ArrangeOverride animates only when this and
        /// AnimateLayout are both set, and clears it after each arrange done while visible.
        /// </summary>
        protected bool _animateLayoutTrigger;
        /// <summary>
        /// Guards against repeated Loaded or Unloaded events, so setup and teardown run once per
        /// load cycle.
        /// </summary>
        private bool _loaded;

        private ViewChangeStates _manualViewChangeStates;

        /// <summary>
        /// Called by ReuseContainer after the track, clip index and view ID are set and the element
        /// is made visible, but before IsUsed is set. isNativeChild is true only when the element
        /// is the control this clip used in the previous pass.
        /// </summary>
        protected abstract void RefreshClip(IBasicControlInfo clipInfo, bool isNativeChild);

        /// <summary>
        /// Start values for one child's layout animation, collected during arrange and applied
        /// afterwards.
        /// </summary>
        private class ItemAnimationInfo
        {
            public double AnimateFromX;
            public Point ScaleCenter;
            public double ScaleRatioX = 1;
            public double ScaleRatioY = 1;
        }

        /// <summary>
        /// The change callback moves the ChangeEvent subscription from the old structure to the new
        /// one.
        /// </summary>
        public static readonly DependencyProperty TrackStructureProperty
            = DependencyProperty.Register("TrackStructure", typeof(ITrackViewStructure), typeof(GenericPanel), new PropertyMetadata(OnTrackStructureChanged));
        /// <summary>
        /// Read only in OnSingleLoaded, so changing it after load has no effect until the next
        /// load.
        /// </summary>
        public static readonly DependencyProperty CreateChildrenInBackgroundProperty
            = DependencyProperty.Register("CreateChildrenInBackground", typeof(bool), typeof(GenericPanel));

        public static readonly DependencyProperty GenericViewIDProperty
            = DependencyProperty.Register("GenericViewID", typeof(string), typeof(GenericPanel), new UIPropertyMetadata(""));

        /// <summary>
        /// RefreshVisual runs its reuse pass only when the value contains the ReuseChildrenCores
        /// flag.
        /// </summary>
        public static readonly DependencyProperty RenderLogicProperty
            = DependencyProperty.Register("RenderLogic", typeof(GenericPanelRenderLogic), typeof(GenericPanel), new UIPropertyMetadata(GenericPanelRenderLogic.RenderBlockingAndFullControl));

        public static readonly DependencyProperty AnimateLayoutProperty
            = DependencyProperty.Register("AnimateLayout", typeof(bool), typeof(GenericPanel), new PropertyMetadata(false));

        public static readonly DependencyProperty AnimationDurationProperty
            = DependencyProperty.Register("AnimationDuration", typeof(Duration), typeof(GenericPanel), new PropertyMetadata(new Duration(TimeSpan.FromMilliseconds(250))));

        public static readonly DependencyProperty AnimationDecelerationRatioProperty
            = DependencyProperty.Register("AnimationDecelerationRatio", typeof(double), typeof(GenericPanel), new PropertyMetadata(0.0));

        /// <summary>
        /// The clip register is resolved once here, and every container this panel creates comes
        /// from it.
        /// </summary>
        public GenericPanel()
        {
            _renderInfoList = new List<IBasicClipRenderInfo>();
            _clipRegister = PublicInterface.Get<IClipControlRegister>();

            this.ClipToBounds = true;

            this.IsVisibleChanged += OnIsVisibleChanged;
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!_loaded)
            {
                _loaded = true;
                OnSingleLoaded();
            }
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_loaded)
            {
                _loaded = false;
                OnSingleUnloaded();
            }
        }

        /// <summary>
        /// Creates the render info for the current view ID. If background creation is on, a timer
        /// running at ApplicationIdle priority adds one hidden child every 400 ms until the cap is
        /// reached. The FlushCache subscription is detached in OnSingleUnloaded.
        /// </summary>
        protected virtual void OnSingleLoaded()
        {
            IBasicClipRenderInfo renderInfo = CreateClipContainer();
            OnCreateRenderInfo(renderInfo);
            _renderInfoList.Add(renderInfo);

            if (CreateChildrenInBackground)
            {
                _childCreatorTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(400), DispatcherPriority.ApplicationIdle, ChildCreatorTick, Dispatcher);
                _childCreatorTimer.Start();                
            }
            PublicEvent.Attach<FlushCache>(new FlushCache(OnFlushCache));
        }
        /// <summary>
        /// Removes every child that is not in use. The index only advances when a child is kept,
        /// because a removal shifts the following children down one place.
        /// </summary>
        void OnFlushCache(object hint)
        {
            int i=0;
            while (i < this.InternalChildren.Count)
            {
                if(! (this.InternalChildren[i] as IBasicControlInfo).IsUsed)
                    this.InternalChildren.Remove(this.InternalChildren[i]);
                else
                i++;

            }
        }
        /// <summary>
        /// The cap is compared with the total child count, including children in use, not only
        /// pre-created spare ones.
        /// </summary>
        protected virtual int GetMaxChildsBackGroundCreate()
        {
            return 15;
        }
        
        /// <summary>
        /// Pre-created children are hidden, so MeasureOverride and ArrangeOverride skip them until
        /// ReuseContainer makes one visible.
        /// </summary>
        protected virtual void ChildCreatorTick(object sender, EventArgs e)
        {
            if (InternalChildren.Count < GetMaxChildsBackGroundCreate())
            {
                ITimelineClipControl clip = CreateClipContainer();
                UIElement internalChild = clip as UIElement;
                internalChild.Visibility = Visibility.Hidden;
                InternalChildren.Add(internalChild);
            }
            else
            {
                _childCreatorTimer.Stop();
            }
        }

        /// <summary>
        /// Stops background creation and notifies derived classes for each render info. The
        /// FlushCache handler is detached again.
        /// </summary>
        protected virtual void OnSingleUnloaded()
        {
            if (_childCreatorTimer != null)
            {
                _childCreatorTimer.Stop();
            }

            foreach (IBasicClipRenderInfo renderInfo in _renderInfoList)
            {
                OnRemoveRenderInfo(renderInfo);
            }
            PublicEvent.Detach<FlushCache>(new FlushCache(OnFlushCache));
        }

        /// <summary>
        /// Refreshes are skipped while the panel is hidden (RefreshTrigger checks IsVisible), so
        /// becoming visible forces one.
        /// </summary>
        protected virtual void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                RefreshTrigger(ViewChangeStates.OfflineView | ViewChangeStates.ClipProperty);
            }
        }
        private static void OnTrackStructureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GenericPanel).OnTrackStructureChanged(e);
        }

        /// <summary>
        /// Replays a "TrackStructure" notification to the derived handler, hides all children if
        /// the new track is inactive, and refreshes if it is active.
        /// </summary>
        protected virtual void OnTrackStructureChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                (e.OldValue as ITrackViewStructure).ChangeEvent -= this.OnTrackStructurePropertyChanged;
            }
            if (e.NewValue != null)
            {
                this.TrackStructure.ChangeEvent += this.OnTrackStructurePropertyChanged;
                this.OnTrackStructurePropertyChanged(this.TrackStructure, "TrackStructure");
                CheckTrackActive();
                if (TrackStructure.IsActive)
                {
                    RefreshTrigger(ViewChangeStates.SequenceTrackStructure);
                }
            }
        }

        /// <summary>
        /// Children stay in InternalChildren for later reuse; they are only released and hidden.
        /// </summary>
        private void DisableInternalchildren()
        {
            foreach (FrameworkElement element in InternalChildren)
            {
                (element as IBasicControlInfo).IsUsed = false;
                element.Visibility = Visibility.Hidden;
            }
        }

        private void CheckTrackActive()
        {
            if (TrackStructure == null)
                return;
            if (!TrackStructure.IsActive)
            {
                this.DisableInternalchildren();
            }
        }

        /// <summary>
        /// TrackStructure ist das View fuer eine Track.
        /// GenericPanels sind Medienviews fuer eine Track.
        /// </summary>
        /// <param name="sender">Original Absender</param>
        /// <param name="propertyName">geaenderte Eigenschaft</param>
        protected virtual void OnTrackStructurePropertyChanged(ITrackViewStructure sender, string propertyName)
        {
            // Only deactivation acts here: CheckTrackActive hides the children, and becoming
            // active again does nothing in this method.
            if (propertyName == "IsActive")
            {
                CheckTrackActive();
            }
        }

        #region CLR Dependency Properties

        public bool CreateChildrenInBackground
        {
            get
            {
                return (bool)GetValue(CreateChildrenInBackgroundProperty);
            }
            set
            {
                SetValue(CreateChildrenInBackgroundProperty, value);
            }
        }

        public ITrackViewStructure TrackStructure
        {
            get
            {
                return (ITrackViewStructure)GetValue(TrackStructureProperty);
            }
            set
            {
                SetValue(TrackStructureProperty, value);
            }
        }

        public string GenericViewID
        {
            get
            {
                return (string)GetValue(GenericViewIDProperty);
            }
            set
            {
                SetValue(GenericViewIDProperty, value);
            }
        }

        public GenericPanelRenderLogic RenderLogic
        {
            get
            {
                return (GenericPanelRenderLogic)GetValue(RenderLogicProperty);
            }
            set
            {
                SetValue(RenderLogicProperty, value);
            }
        }

        public bool AnimateLayout
        {
            get
            {
                return (bool)GetValue(AnimateLayoutProperty);
            }
            set
            {
                SetValue(AnimateLayoutProperty, value);
            }
        }

        public Duration AnimationDuration
        {
            get
            {
                return (Duration)GetValue(AnimationDurationProperty);
            }
            set
            {
                SetValue(AnimationDurationProperty, value);
            }
        }

        public double AnimationDecelerationRatio
        {
            get
            {
                return (double)GetValue(AnimationDecelerationRatioProperty);
            }
            set
            {
                SetValue(AnimationDecelerationRatioProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Hook for derived classes; ReuseContainer calls it after OnSetContainerProperties and
        /// before the clip info is assigned.
        /// </summary>
        protected virtual void OnSetInternalContainerSize(FrameworkElement element, IReuseRequest request)
        {
        }

        protected virtual void OnSetContainerProperties(FrameworkElement element, IReuseRequest request)
        {
        }

        /// <summary>
        /// Elements that do not implement IBasicControlInfo are left untouched.
        /// </summary>
        protected void ReuseContainer(FrameworkElement element, IReuseRequest request, bool isNativeChild)
        {
            using (GBMess ca = new GBMess(DebugUser.Perf.Misc.OpenEditor, "ReuseChild"))
            {
                IBasicControlInfo clipInfo = element as IBasicControlInfo;
                if (clipInfo == null)
                    return;

                OnSetContainerProperties(element, request);
                OnSetInternalContainerSize(element, request);
                clipInfo.TrackStructure = this.TrackStructure;
                clipInfo.ClipIndex = request.ClipIndex;
                clipInfo.GenericViewID = this.GenericViewID;
                element.Visibility = Visibility.Visible;
                RefreshClip(clipInfo, isNativeChild);
                // Once marked used, the element is skipped by GetMatchingFreeChildElement and
                // GetNextFreeChildElement for the rest of this pass.
                clipInfo.IsUsed = true;
            }
        }
        /// <summary>
        /// Holds the state last passed to RefreshTrigger, set before RefreshVisual runs so derived
        /// code can tell what caused the refresh.
        /// </summary>
        protected ViewChangeStates ManualViewChangeState
        {
            get
            {
                return _manualViewChangeStates;
            }
            set
            {
                _manualViewChangeStates = value;
            }
        }

        /// <summary>
        /// The new control is not added to InternalChildren here; callers decide whether it becomes
        /// a child.
        /// </summary>
        protected ITimelineClipControl CreateClipContainer()
        {
            ITimelineClipControl clip = _clipRegister.CreateControl(GenericViewID);

            return clip;
        }

        /// <summary>
        /// A child matches when it last showed the requested clip (its ClipIndex equals
        /// SearchClipIndex) and it belongs to the current view ID.
        /// </summary>
        protected virtual bool MatchReuseRequest(IBasicControlInfo child, IReuseRequest request)
        {
            return child.ClipIndex == request.SearchClipIndex
                   && _clipRegister.IsControlMatchViewId(child, this.GenericViewID);
        }

        /// <summary>
        /// Filled by RefreshVisual with the children in use before a pass and cleared after it, so
        /// each clip can get back the control that showed it last time.
        /// </summary>
        private readonly List<ITimelineClipControl> _lastActiveChildren = new List<ITimelineClipControl>();
        private FrameworkElement GetMatchingFreeChildElement(IReuseRequest request, out bool isNativeControl)
        {
            isNativeControl = false;
            for (int i = 0; i < _lastActiveChildren.Count; i++)
            {
                if (_lastActiveChildren[i].IsUsed == false && MatchReuseRequest(_lastActiveChildren[i], request))
                {
                    isNativeControl = true;
                    return (FrameworkElement)_lastActiveChildren[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Scans from the last child backwards and takes the first unused child whose control
        /// matches the current view ID.
        /// </summary>
        private FrameworkElement GetNextFreeChildElement()
        {
            var internalChilds = InternalChildren;
            for (int i = internalChilds.Count - 1; i >= 0; i--)
            {
                IBasicControlInfo childInfo = internalChilds[i] as IBasicControlInfo;

                if (childInfo.IsUsed == false && _clipRegister.IsControlMatchViewId(childInfo, this.GenericViewID))
                {
                    return (FrameworkElement)internalChilds[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Pending requests are cleared before the core runs and served after it. Requests without
        /// a previous control therefore wait until every matching request has claimed its own
        /// control, so a generic free child cannot take a control that a later clip would have
        /// reused.
        /// </summary>
        protected bool OnUpdateInternalChildren()
        {
            BeginUpdateInternalChildren();
            bool ret = OnUpdateInternalChildrenCore();
            EndUpdateInternalChildren();
            return ret;
        }

        /// <summary>
        /// The result is passed through OnUpdateInternalChildren; RefreshVisual does not use it.
        /// </summary>
        protected virtual bool OnUpdateInternalChildrenCore()
        {
            return false;
        }

        protected virtual void BeginUpdateInternalChildren()
        {
            ClearPendingReuseRequests();
        }

        protected virtual void EndUpdateInternalChildren()
        {
            DoPendingReuseRequests();
        }

        /// <summary>
        /// An unbounded constraint gets a fixed 800 x 100. Otherwise only visible children are
        /// measured, against the full available size, and the panel claims all of it.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (double.IsInfinity(availableSize.Height) || double.IsInfinity(availableSize.Width))
            {
                return new Size(800, 100);
            }
            foreach (UIElement e in this.InternalChildren)
            {
                if (e.Visibility == Visibility.Visible)
                {
                    e.Measure(availableSize);
                }
            }
            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (IsVisible)
            {
                Dictionary<FrameworkElement, ItemAnimationInfo> animationInfoList = new Dictionary<FrameworkElement, ItemAnimationInfo>();
                // Despite its name, this flag decides whether this arrange animates the moved
                // children.
                bool isTimeMarkersVisible = AnimateLayout && _animateLayoutTrigger;
                foreach (FrameworkElement element in this.InternalChildren)
                {
                    if (element.Visibility == Visibility.Visible)
                    {
                        IBasicControlInfo clipInfo = element as IBasicControlInfo;
                        if (clipInfo != null && clipInfo.IsUsed)
                        {
                            Rect rectangle = OnGetInternalChildPositionRect(element, clipInfo);
                            element.Arrange(rectangle);

                            if (isTimeMarkersVisible)
                            {
                                Rect oldPositionRect = OnGetInternalChildOldPositionRect(element, clipInfo);
                                // A child animates when its X moved by more than one pixel or its
                                // width changed.
                                if ((Math.Abs(oldPositionRect.X - rectangle.X) > 1.0) || DoubleUtil.AreClose(oldPositionRect.Width, rectangle.Width) == false)
                                {
                                    // Offset between the old and new centres. For an old rect X =
                                    // 100, W = 50 (centre 125) and a new one X = 200, W = 100
                                    // (centre 250), the child starts 125 px left of its place, at
                                    // -125, with scaleRatioX = 0.5.
                                    double animateFromX = (oldPositionRect.X + oldPositionRect.Width / 2) - (rectangle.X + rectangle.Width / 2);
                                    // The 0.01 floor keeps the starting scale positive when the
                                    // old size was zero.
                                    double scaleRatioX = Math.Max(0.01, oldPositionRect.Width / rectangle.Width);
                                    double scaleRatioY = Math.Max(0.01, oldPositionRect.Height / rectangle.Height);
                                    Point scaleOrigin = new Point(oldPositionRect.Width * 0.5, oldPositionRect.Height * 0.5);
                                    animationInfoList.Add(element, new ItemAnimationInfo() { AnimateFromX = animateFromX, ScaleRatioX = scaleRatioX, ScaleRatioY = scaleRatioY, ScaleCenter = scaleOrigin });
                                }
                            }
                        }
                    }
                }
                foreach (KeyValuePair<FrameworkElement, ItemAnimationInfo> kvp in animationInfoList)
                {
                    FrameworkElement contentElement = kvp.Key;
                    double animateFromX = kvp.Value.AnimateFromX;
                    double scaleRatioX = kvp.Value.ScaleRatioX;
                    double scaleRatioY = kvp.Value.ScaleRatioY;
                    Point scaleOrigin = kvp.Value.ScaleCenter;

                    // Each animated child gets a fresh transform group, replacing any
                    // RenderTransform it had.
                    TransformGroup transformGroup = new TransformGroup();
                    contentElement.RenderTransform = transformGroup;
                    TranslateTransform translateTransform = new TranslateTransform(0.0, 0.0);
                    transformGroup.Children.Add(translateTransform);

                    // Slides from the old offset back to 0. Only this translation uses
                    // AnimationDecelerationRatio; the scale animations run linearly.
                    DoubleAnimation jumpToAnimation = new DoubleAnimation(animateFromX, 0.0, AnimationDuration);
                    jumpToAnimation.DecelerationRatio = AnimationDecelerationRatio;
                    jumpToAnimation.Freeze();

                    // Scale transforms are only added for axes whose ratio differs from 1.
                    bool doScaleX = !DoubleUtil.IsOne(scaleRatioX);
                    bool doScaleY = !DoubleUtil.IsOne(scaleRatioY);
                    if (doScaleX || doScaleY)
                    {
                        ScaleTransform scaleTransform = new ScaleTransform(1, 1, scaleOrigin.X, scaleOrigin.Y);
                        transformGroup.Children.Add(scaleTransform);

                        if (doScaleX)
                        {
                            DoubleAnimation jumpScaleXAnimation = new DoubleAnimation(scaleRatioX, 1, AnimationDuration);
                            jumpScaleXAnimation.Freeze();
                            scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, jumpScaleXAnimation);
                        }
                        if (doScaleY)
                        {
                            DoubleAnimation jumpScaleYAnimation = new DoubleAnimation(scaleRatioY, 1, AnimationDuration);
                            jumpScaleYAnimation.Freeze();
                            scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, jumpScaleYAnimation);
                        }
                    }

                    translateTransform.BeginAnimation(TranslateTransform.XProperty, jumpToAnimation);
                }
                // Cleared only on an arrange done while visible, so a trigger set while hidden
                // survives until the panel is shown.
                _animateLayoutTrigger = false;
            }
            return finalSize;
        }

        /// <summary>
        /// By default every child fills the panel. With the matching default old rect, no child
        /// ever animates unless a derived class overrides these.
        /// </summary>
        protected virtual Rect OnGetInternalChildPositionRect(FrameworkElement element, IBasicControlInfo info)
        {
            return new Rect(new Point(0.0, 0.0), new Size(this.ActualWidth, this.ActualHeight));
        }
        protected virtual Rect OnGetInternalChildOldPositionRect(FrameworkElement element, IBasicControlInfo info)
        {
            return new Rect(new Point(0.0, 0.0), new Size(this.ActualWidth, this.ActualHeight));
        }
        protected virtual void OnSetZOrder(UIElement element)
        {
        }

        /// <summary>
        /// The reuse pass starts by releasing every child and remembering which ones were in use,
        /// then lets the derived core re-request controls. With no track it returns right after the
        /// release. Children not reclaimed are hidden; the rest get the z-order hook.
        /// </summary>
        protected void RefreshVisual()
        {
            using (GBMess gb = new GBMess(Braveren.AppFramework.DebugUser.Perf.Misc.OpenEditor, "GenericPanel.RefreshVisual"))
            {
                ResDebug.wPrintf(RD.User, RD.GenericPanels, "GenericPanel::Refresh");
                if (TrackStructure != null)
                    ResDebug.wPrintf(RD.User, RD.GenericPanels, " TrackStructure.ParentIndex:" + TrackStructure.TrackIndex);
                else
                    ResDebug.wPrintf(RD.User, RD.GenericPanels, " TrackStructure==null");
                ResDebug.wPrintf(RD.User, RD.GenericPanels, "\n");

                // RenderLogic is a flag set; any shared bit with ReuseChildrenCores enables the
                // pass.
                if ((RenderLogic & GenericPanelRenderLogic.ReuseChildrenCores) > 0)
                {
                    foreach (ITimelineClipControl child in InternalChildren)
                    {
                        if (child.IsUsed)
                            _lastActiveChildren.Add(child);
                        child.IsUsed = false;
                    }
                    if (TrackStructure == null)
                        return;
                    using (GBMess gb1 = new GBMess(DebugUser.Perf.Misc.OpenEditor, "OnUpdateInternalChildren"))
                    {
                        OnUpdateInternalChildren();
                    }
                    foreach (UIElement element in InternalChildren)
                    {
                        IBasicControlInfo control = element as IBasicControlInfo;
                        if (control.IsUsed)
                            this.OnSetZOrder(element);
                        else
                            element.Visibility = Visibility.Hidden;
                    }
                    // Cleared so the next pass only remembers the children used in that pass.
                    _lastActiveChildren.Clear();
                }

                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// Ignored unless the panel is visible and has an active track.
        /// </summary>
        protected void RefreshTrigger(ViewChangeStates viewChangeState)
        {

            if (IsVisible && TrackStructure != null && TrackStructure.IsActive)
            {
                ManualViewChangeState = viewChangeState;
                RefreshVisual();
            }

        }
        /// <summary>
        /// Returns the cached render info for the current view ID, creating, announcing and caching
        /// one the first time that ID is seen.
        /// </summary>
        protected IBasicClipRenderInfo GetRenderInfo()
        {
            foreach (IBasicClipRenderInfo renderInfo in _renderInfoList)
            {
                if (_clipRegister.IsControlMatchViewId(renderInfo, GenericViewID))
                    return renderInfo;

            }
            IBasicClipRenderInfo _renderInfo = CreateClipContainer();
            OnCreateRenderInfo(_renderInfo);
            _renderInfoList.Add(_renderInfo);
            return _renderInfo;
        }


        protected virtual void OnCreateRenderInfo(IBasicClipRenderInfo renderInfo)
        {
        }

        protected virtual void OnRemoveRenderInfo(IBasicClipRenderInfo renderInfo)
        {
        }

        /// <summary>
        /// Requests that found no previous control during the current update, served in order by
        /// DoPendingReuseRequests.
        /// </summary>
        private readonly List<IReuseRequest> _pendingReuseRequestList = new List<IReuseRequest>();

        protected void ClearPendingReuseRequests()
        {
            _pendingReuseRequestList.Clear();
        }

        protected void DoPendingReuseRequests()
        {
            if (_pendingReuseRequestList.Count == 0)
            {
                return;
            }
            // The loop runs over a copy, so it is not disturbed if the list changes while
            // containers are reused.
            IEnumerable<IReuseRequest> reuseRequests = new List<IReuseRequest>(_pendingReuseRequestList);
            foreach (IReuseRequest request in reuseRequests)
            {
                FrameworkElement element = GetNextFreeChildElement();

                if (element == null)
                {
                    // No free matching child remains, so a new container is added and filled as a
                    // non-native child.
                    element = CreateClipContainer() as FrameworkElement;
                    InternalChildren.Add(element);
                }
                ReuseContainer(element, request, false);
            }
        }

        /// <summary>
        /// Reuses this clip's previous control right away if it is free. Otherwise the request is
        /// deferred until EndUpdateInternalChildren.
        /// </summary>
        protected void CreateOrReuseInternalChild(IReuseRequest request)
        {
            bool isNativeChild;
            FrameworkElement child = GetMatchingFreeChildElement(request, out isNativeChild);

            if (child != null)
            {
                ReuseContainer(child, request, isNativeChild);
            }
            else
            {
                _pendingReuseRequestList.Add(request);
            }
        }
    }
}
