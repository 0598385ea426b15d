/*
 * Color grading preview view that binds its own user control to itself, builds nested views for
 * all nested models except transport ones, and embeds the view found as BasePlayer. It subscribes
 * to white balance, HSL and property change events of the timeline media editor model held by its
 * ColorGradeModel. It re-subscribes whenever the model or that timeline model changes, and
 * unsubscribes at shutdown. A white balance or HSL request switches the parent movie editor to
 * color grade mode only when it is not playing, then opens the matching selector on the control.
 */
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class ColorGradeView : GenericPreviewView
    {
        // Command member variables
        private ModelCommand _playCmd;
        private ModelCommand _seekCmd;

        protected ColorGradeControl userControl;

        #region Constructor, Destructor
        public ColorGradeView()
        {
            _seekCmd = new ModelCommand(ExecuteSeek);
            _playCmd = new ModelCommand(ExecuteTogglePlay);

            userControl = new ColorGradeControl();
            // Making the view the DataContext lets the control's bindings reach PlayCommand,
            // SeekCommand and the color selection flags defined here.
            userControl.DataContext = this;
        }

        public override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only two model properties need extra work here; every change, handled or not, still
            // reaches the base class afterwards.
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    // The dual mode change only prompts bindings to re-read the button's
                    // visibility, which is computed on demand.
                    OnPropertyChanged("IsDualModeButtonVisible");
                    break;
                case "TimelineMediaEditorModel":
                    InitTimelineModel();
                    break;
            }
            base.OnModelPropertyChanged(sender, e);            
        }

        public override string ViewName
        {
            get
            {
                return this.GetType().ToString();
            }
        }

        /// <summary>
        /// Create Child Views
        /// </summary>
        public override void CreateChildViews()
        {
            // No nested view is made for transport models, and a model for which the manager
            // returns no view is left out.
            foreach (Model model in Model.NestedModels)
            {
                if (model is ITransportModel)
                {
                    continue;
                }
                IView nestedView = ModelViewManager.GetView(model, this.MvViewHint);
                if (nestedView != null)
                {
                    AddNestedView(nestedView);
                }
            }
            
            // After the nested views exist, the one named BasePlayer, if found, becomes the inlay
            // view.
            IView targetView = FindView("BasePlayer", true);
            if (targetView != null)
            {
                this.InlayView = targetView;
            }
        }


        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            // The player's window handle goes to the control as its inlay handle, but only when
            // the model is a ColorGradeModel that has a player.
            if (_ColorGradeModel != null && _ColorGradeModel.M_Player != null)
                userControl.InlayHwnd = _ColorGradeModel.M_Player.hWnd;

            // This also runs from the Model setter and on a TimelineMediaEditorModel change;
            // repeated calls still leave one subscription per handler.
            InitTimelineModel();
        }

        public override void Shutdown()
        {
            // Handlers are detached before base shutdown so the timeline model stops calling into
            // this view.
            var tm =  _ColorGradeModel?.TimelineMediaEditorModel;
            if(tm != null)
            {
                tm.EffectColorBasicWhiteBalance -= TimelineMediaEditorModel_EffectColorBasicWhiteBalance;
                tm.ColorHSLAdjust -= TimelineMediaEditorModel_ColorHSLAdjust;
                tm.PropertyChanged -= TimelineModel_PropertyChanged;
            }
            base.Shutdown();
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return userControl;
            }
        }
        #endregion

        /// <summary>
        /// Null when Model is unset or is not a ColorGradeModel, which is why each caller checks
        /// for null.
        /// </summary>
        private ColorGradeModel _ColorGradeModel
        {
            get
            {
                return this.Model as ColorGradeModel;
            }
        }

        public override IModel Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                base.Model = value;
                // Assigning a model hooks the events of its timeline model, if it already has one.
                InitTimelineModel();
            }
        }

        public override bool IsDualModeButtonVisible
        {
            get
            {              
                // True only when an IPixieHelper is available and reports the keyframe animation
                // feature as on; a missing helper hides the button.
                IPixieHelper MovieImporterModel = PublicInterface.Get<IPixieHelper>();
                if ((MovieImporterModel == null) || (MovieImporterModel[PixieFeatureenum.eKeyframeAnimation.ToString()] == false))
                {
                    return false;
                }
                return true;
            }
        }

        public bool GetRGBFromSourceImg(double x, double y,ref int rgb)
        {
            // The control does the pixel lookup and fills rgb; its result is returned as is.
            return userControl.GetRGBFromSource(x, y, ref rgb);
        }
        void InitTimelineModel()
        {
            var tm = _ColorGradeModel?.TimelineMediaEditorModel;
            if(tm != null)
            {
                // Removing each handler before adding it keeps a single subscription even when
                // this runs several times for the same timeline model.
                tm.PropertyChanged -= TimelineModel_PropertyChanged;
                tm.PropertyChanged += TimelineModel_PropertyChanged;

                // 注册白平衡
                tm.EffectColorBasicWhiteBalance -= TimelineMediaEditorModel_EffectColorBasicWhiteBalance;
                tm.EffectColorBasicWhiteBalance += TimelineMediaEditorModel_EffectColorBasicWhiteBalance;
                
                // 注册 HSL
                tm.ColorHSLAdjust -= TimelineMediaEditorModel_ColorHSLAdjust;
                tm.ColorHSLAdjust += TimelineMediaEditorModel_ColorHSLAdjust;
            }
        }

        private void TimelineModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Both a scope selection change and a scope visibility change re-render the video
            // scope; other property names are ignored.
            if (e.PropertyName == "VideoScopeSelectChange")
            {
                userControl.RenderVideoScope();
            }
            else if(e.PropertyName == "IsShowVideoScope")
            {
                userControl.RenderVideoScope();
            }
        }
        public bool IsColorSelect
        {
            get
            {
                // Derived from both flags; each flag's setter also raises IsColorSelect, since
                // this getter has no notification of its own.
                return IsColorBasicWhiteBalance || IsHSLAdjust;
            }
        }

        private bool _isColorBasicWhiteBalance;
        public bool IsColorBasicWhiteBalance
        {
            get
            {
                return _isColorBasicWhiteBalance;
            }
            set
            {
                // Events are raised only on a real change, so assigning the same value again is
                // silent.
                if(_isColorBasicWhiteBalance != value)
                {
                    _isColorBasicWhiteBalance = value;
                    OnPropertyChanged("IsColorBasicWhiteBalance");
                    OnPropertyChanged("IsColorSelect");
                }
            }
        }

        public WhiteBalanceSelectorValueProperty WhiteBalanceValue { get; set; }

        #region 白平衡
        private void TimelineMediaEditorModel_EffectColorBasicWhiteBalance(object sender, EffectColorBasicWhiteBalanceEventArgs args)
        {
            var tm = _ColorGradeModel?.TimelineMediaEditorModel;
            if (tm != null)
            {
                // The movie editor is found among the timeline model's parents; if none is found,
                // or play is among its active viewers, the request is dropped.
                var mp = tm.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;
                // 播放状态下无法调色
                if (mp != null && (!mp.ActiveViewers.Contains(PlayerBarViewModes.ePBV_Play)))
                {
                    mp.ViewerMode = PlayerBarViewModes.ColorGrade;

                    // The value is stored before the flag is set, so anything reacting to
                    // IsColorBasicWhiteBalance already sees the new WhiteBalanceValue.
                    WhiteBalanceValue = args.Value;
                    IsColorBasicWhiteBalance = true;
                    userControl.WhiteBalanceSelector();
                }
            }
        }
        #endregion


        #region HSL
        private bool _isHSLAdjust;
        public bool IsHSLAdjust
        {
            get
            {
                return _isHSLAdjust;
            }
            set
            {
                if (_isHSLAdjust != value)
                {
                    _isHSLAdjust = value;
                    OnPropertyChanged("IsHSLAdjust");
                    OnPropertyChanged("IsColorSelect");
                }
            }
        }

        public ValuePropertyBinary HSLValue { get; set; }
        public IEffectPropertyModel EffectPropertyModel { get; set; }

        private void TimelineMediaEditorModel_ColorHSLAdjust(object sender, ColorHSLAdjustEventArgs args)
        {
            var tm = _ColorGradeModel?.TimelineMediaEditorModel;
            if (tm != null)
            {
                var mp = tm.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;
                // 播放状态下无法调色
                if (mp != null && (!mp.ActiveViewers.Contains(PlayerBarViewModes.ePBV_Play)))
                {
                    mp.ViewerMode = PlayerBarViewModes.ColorGrade;
                    HSLValue = args.Value;
                    // The sender is kept as the effect property model; it becomes null when the
                    // sender is not an IEffectPropertyModel.
                    EffectPropertyModel = sender as IEffectPropertyModel;
                    IsHSLAdjust = true;
                    userControl.HSLColorSelector();
                }
            }
        }
        #endregion

        protected virtual void ExecuteSeek(object parameter)
        {
            var tm = _ColorGradeModel?.TimelineMediaEditorModel;
            // With no timeline model or no seek command, seeking does nothing; otherwise the
            // parameter is passed on as is.
            if (tm == null) return;
            if (tm.ColorGradingSeekCommand != null)
            {
                tm.ColorGradingSeekCommand.Execute(parameter);
            }
        }

        protected virtual void ExecuteTogglePlay(object parameter)
        {
            var tm = _ColorGradeModel?.TimelineMediaEditorModel;
            if (tm == null) return;
            if (tm.ColorGradingPlayCommand != null)
            {
                tm.ColorGradingPlayCommand.Execute(parameter);
            }
        }


        public override bool IsSourceSelected
        {
            get
            {
                return true;
            }
        }

        public ICommand PlayCommand
        {
            get
            {
                return _playCmd;
            }
        }

        public ICommand SeekCommand
        {
            get
            {
                return _seekCmd;
            }
        }
    }

}
