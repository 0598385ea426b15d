/*
 * Drives a light attribute panel over a Title3DWorkspace: it mirrors the on/off state of four
 * numbered lights and the ambient light color, and writes user edits back to the workspace.
 * Whenever the workspace is assigned or another panel reports a change, LoadData reads the states
 * into backing fields and rebuilds one TitleLightAttributeSubViewModel per light. It forwards
 * their events through its own. TitleLightSelectedType indexes those sub view models to pick
 * CurrentLight. Ambient color edits move between an RGB brush and hue/saturation/brightness
 * sliders. Each edit calls Document.PrepareDoAction before the model changes and then raises
 * TitleAttributeChangedEvent with type Light.
 */
using ModelCommand = Braveren.AppFramework.WPF.ModelCommand;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Attributepanel.Common;
using Api;
using Title3DAdapter;
using System.Windows.Media;
using SkinPackage.Util;
using Attributepanel.WindowServices;

namespace Attributepanel.ViewModels
{
    /// <summary>
    /// The four light toggles and the command handlers index into the sub view models, so they
    /// assume a non-null workspace has been loaded and that it supplies lights 0 to 3.
    /// </summary>
    public class TitleLightAttributeViewModel : ObservableObject, ITitleLightAttributeViewModel, ITitleAttributeChangedEvent, ITitleAttributeChanged, IPreviewPlayerStatusChangedEvent, IColorPickerWindowService, IPreviewPlayerDrag, ISelectTargetTitleWindowService
    {
        /// <summary>
        /// Assigning a different workspace through the WorkSpace property reloads all panel state.
        /// </summary>
        private Title3DWorkspace _workSpace;

        /// <summary>
        /// Cast to int, this value is the index into LightSubViewModels, so LightsType.First must
        /// map to 0 through Forth to 3 to match the order LoadData adds the lights.
        /// </summary>
        private LightsType _titleLightSelectedType;

        private ICommand _showLightColorPickerCommand;//颜色选择器

        /// <summary>
        /// Created on first read by the LightSubViewModels getter and refilled by LoadData, never
        /// replaced.
        /// </summary>
        private ObservableCollection<TitleLightAttributeSubViewModel> _lightSubViewModels;

        private ICommand _showAmbientLightColorPickerCommand;

        /// <summary>
        /// May be null if the workspace returns no ambient light; LoadAmbientLightColorData then
        /// falls back to white.
        /// </summary>
        private Title3DLight _title3DAmbientLight;

        /// <summary>
        /// Set to light 0 on each LoadData.
        /// </summary>
        private Title3DLight _title3DLight;

        /// <summary>
        /// Brush shown on the ambient color button, holding the RGB form of the three HSB values
        /// below.
        /// </summary>
        private SolidColorBrush _ambientLightColorButtonBackground;

        /// <summary>
        /// Brightness, saturation and hue come from System.Drawing.Color, so brightness and
        /// saturation are in 0 to 1 and hue is in degrees from 0 to 360.
        /// </summary>
        private double _ambientLightBrightnessValue;//亮度

        private double _ambientLightStaturationValue;//饱和度

        private double _ambientLightHueValue;//色调

        /// <summary>
        /// The four flags mirror the workspace light states; LoadData writes them directly,
        /// bypassing their setters.
        /// </summary>
        private bool _firstLightOn;

        private bool _secondLightOn;

        private bool _thirdLightOn;

        private bool _forthLightOn;

        /// <summary>
        /// Alpha passed to ColorUtil.HSBtoRGB; LoadAmbientLightColorData always sets it to 255
        /// because it builds its color with alpha 255.
        /// </summary>
        private int _alpha;

        /// <summary>
        /// True when at least one of the four lights is on; it is recomputed by every toggle and by
        /// LoadData.
        /// </summary>
        private bool _hasLightsOn;

        private bool _colorLocationEnable;

        /// <summary>
        /// Assigning WorkSpace runs LoadData before Document and the commands are set, which works
        /// because LoadData uses neither. A null workspace loads nothing and leaves the light list
        /// empty.
        /// </summary>
        public TitleLightAttributeViewModel(Title3DWorkspace workSpace, IDocument document)
        {
            this.WorkSpace = workSpace;

            this.Document = document;

            // Initialize Command
            _showLightColorPickerCommand = new ModelCommand(ExecuteShowLightColorPickerCommand, CanExecuteShowLightColorPickerCommand);

            _showAmbientLightColorPickerCommand = new ModelCommand(ExecuteShowAmbientLightColorPickerCommand, CanExecuteShowAmbientLightColorPickerCommand);
        }

        public IDocument Document { get; private set; }

        public Title3DWorkspace WorkSpace
        {
            get { return _workSpace; }
            set
            {
                // Reassigning the same workspace does not reload; a reload happens through
                // TitleAttributeChanged instead.
                if (this._workSpace != value)
                {
                    this._workSpace = value;

                    LoadData();
                }
            }
        }

        /// <summary>
        /// Set only by TitleAttributeChanged, where negative keyframes are clamped to 0.
        /// </summary>
        public double Keyframe { get; set; }

        public LightsType TitleLightSelectedType
        {
            // Changing the selection also notifies CurrentLight, which is derived from it, and
            // raises a Light change event whose ChangedValue is null.
            get { return this._titleLightSelectedType; }
            set
            {
                if (this._titleLightSelectedType != value)
                {
                    this._titleLightSelectedType = value;

                    this.Notify("TitleLightSelectedType");
                    this.Notify("CurrentLight");

                    if (TitleAttributeChangedEvent != null)
                    {
                        TitleAttributeChangedEventArgs e = new TitleAttributeChangedEventArgs(TitleAttributeType.Light, null);
                        TitleAttributeChangedEvent(this, e);
                    }
                }
            }
        }

        /// <summary>
        /// Plain setters without change notification; bindings are told about new values only
        /// through LoadData's notifications.
        /// </summary>
        public Title3DLight Title3DAmbientLight
        {
            get { return this._title3DAmbientLight; }
            set
            {
                if (this._title3DAmbientLight != value)
                {
                    this._title3DAmbientLight = value;
                }
            }
        }

        public Title3DLight Title3DLight
        {
            get { return this._title3DLight; }
            set
            {
                if (this._title3DLight != value)
                {
                    this._title3DLight = value;
                }
            }
        }

        #region ViewModel属性
        /// <summary>
        /// Returns the sub view model at the selected index. When the list is too short, for
        /// example before any workspace is loaded, it returns a new placeholder built with a null
        /// workspace and null light on every read, so that placeholder is never equal to a sender.
        /// </summary>
        public TitleLightAttributeSubViewModel CurrentLight
        {
            get { return (int)TitleLightSelectedType < this.LightSubViewModels.Count ? this.LightSubViewModels[(int)TitleLightSelectedType] : new TitleLightAttributeSubViewModel(null, null); }
        }

        /// <summary>
        /// Toggles light 0 in the workspace through its sub view model, then fixes the selection:
        /// turning on selects this light; turning off while it is selected moves selection to the
        /// first lit light in the order Second, Third, Forth, and leaves it unchanged if none is
        /// lit.
        /// </summary>
        public bool FirstLightOn
        {
            get { return this._firstLightOn; }
            set
            {
                if (this._firstLightOn != value)
                {
                    this._firstLightOn = value;

                    this.Notify("FirstLightOn");

                    // Requires LoadData to have filled the list; with no workspace the list is
                    // empty and indexing it throws.
                    this.LightSubViewModels[0].Title3DLight.SetState(value);

                    // Reads the getters, which already return the new backing value for this
                    // light.
                    this.HasLightsOn = FirstLightOn || SecondLightOn || ThirdLightOn || this.ForthLightOn;

                    // Example: First selected, Second off, Third on, First turned off: the
                    // selection moves to Third. When the selection changes, its setter raises a
                    // Light event, and the event below is raised again, so listeners can see two
                    // events for one toggle.
                    if (this._firstLightOn)
                    {
                        TitleLightSelectedType = LightsType.First;
                    }
                    else
                    {
                        if (TitleLightSelectedType == LightsType.First)
                        {
                            if (this.SecondLightOn)
                            {
                                TitleLightSelectedType = LightsType.Second;
                            }
                            else if (this.ThirdLightOn)
                            {
                                TitleLightSelectedType = LightsType.Third;
                            }
                            else if (this.ForthLightOn)
                            {
                                TitleLightSelectedType = LightsType.Forth;
                            }
                        }
                    }

                    Document.PrepareDoAction();//更新保存状态
                    if (TitleAttributeChangedEvent != null)
                        TitleAttributeChangedEvent(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Light, null));
                }
            }
        }

        /// <summary>
        /// Same pattern as FirstLightOn for light 1; when turned off while selected, the fallback
        /// order is First, Third, Forth.
        /// </summary>
        public bool SecondLightOn
        {
            get { return this._secondLightOn; }
            set
            {
                if (this._secondLightOn != value)
                {
                    this._secondLightOn = value;

                    this.Notify("SecondLightOn");

                    this.LightSubViewModels[1].Title3DLight.SetState(value);

                    this.HasLightsOn = FirstLightOn || SecondLightOn || ThirdLightOn || this.ForthLightOn;

                    if (this._secondLightOn)
                    {
                        this.TitleLightSelectedType = LightsType.Second;
                    }
                    else
                    {
                        if (this.TitleLightSelectedType == LightsType.Second)
                        {
                            if (FirstLightOn)
                            {
                                TitleLightSelectedType = LightsType.First;
                            }
                            else if (ThirdLightOn)
                            {
                                TitleLightSelectedType = LightsType.Third;
                            }
                            else if (this.ForthLightOn)
                            {
                                TitleLightSelectedType = LightsType.Forth;
                            }
                        }
                    }
                    Document.PrepareDoAction();//更新保存状态
                    if (TitleAttributeChangedEvent != null)
                        TitleAttributeChangedEvent(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Light, null));
                }
            }
        }

        /// <summary>
        /// Same pattern for light 2; fallback order when turned off while selected is First,
        /// Second, Forth.
        /// </summary>
        public bool ThirdLightOn
        {
            get { return this._thirdLightOn; }
            set
            {
                if (this._thirdLightOn != value)
                {
                    this._thirdLightOn = value;

                    this.Notify("ThirdLightOn");

                    this.LightSubViewModels[2].Title3DLight.SetState(value);

                    this.HasLightsOn = FirstLightOn || SecondLightOn || ThirdLightOn || this.ForthLightOn;

                    if (this._thirdLightOn)
                    {
                        this.TitleLightSelectedType = LightsType.Third;
                    }
                    else
                    {
                        if (this.TitleLightSelectedType == LightsType.Third)
                        {
                            if (this.FirstLightOn)
                            {
                                this.TitleLightSelectedType = LightsType.First;
                            }
                            else if (this.SecondLightOn)
                            {
                                this.TitleLightSelectedType = LightsType.Second;
                            }
                            else if (this.ForthLightOn)
                            {
                                this.TitleLightSelectedType = LightsType.Forth;
                            }
                        }
                    }
                    Document.PrepareDoAction();//更新保存状态
                    if (TitleAttributeChangedEvent != null)
                        TitleAttributeChangedEvent(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Light, null));
                }
            }
        }

        /// <summary>
        /// Same pattern for light 3; fallback order when turned off while selected is First,
        /// Second, Third.
        /// </summary>
        public bool ForthLightOn
        {
            get { return this._forthLightOn; }
            set
            {
                if (this._forthLightOn != value)
                {
                    this._forthLightOn = value;

                    this.Notify("ForthLightOn");

                    this.LightSubViewModels[3].Title3DLight.SetState(value);

                    this.HasLightsOn = FirstLightOn || SecondLightOn || ThirdLightOn || this.ForthLightOn;

                    if (this._forthLightOn)
                    {
                        TitleLightSelectedType = LightsType.Forth;
                    }
                    else
                    {
                        if (this.TitleLightSelectedType == LightsType.Forth)
                        {
                            if (this.FirstLightOn)
                            {
                                TitleLightSelectedType = LightsType.First;
                            }
                            else if (this.SecondLightOn)
                            {
                                TitleLightSelectedType = LightsType.Second;
                            }
                            else if (this.ThirdLightOn)
                            {
                                TitleLightSelectedType = LightsType.Third;
                            }
                        }
                    }
                    Document.PrepareDoAction();//更新保存状态
                    if (TitleAttributeChangedEvent != null)
                        TitleAttributeChangedEvent(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Light, null));
                }
            }
        }

        #region 默认光源相关属性　
        /// <summary>
        /// Only notifies; setting it does not switch any light, so it is meant to be driven by the
        /// four toggles and LoadData.
        /// </summary>
        public bool HasLightsOn
        {
            get { return this._hasLightsOn; }
            set
            {
                if (this._hasLightsOn != value)
                {
                    this._hasLightsOn = value;

                    this.Notify("HasLightsOn");
                }
            }
        }

        #endregion
        /// <summary>
        /// Only stores and notifies; nothing else in this class reads it.
        /// </summary>
        public bool ColorLocationEnable
        {
            get { return this._colorLocationEnable; }
            set
            {
                if (this._colorLocationEnable != value)
                {
                    this._colorLocationEnable = value;

                    this.Notify("ColorLocationEnable");
                }
            }
        }

        public ICommand ShowLightColorPickerCommand { get { return _showLightColorPickerCommand; } }

        public ICommand ShowAmbientLightColorPickerCommand { get { return _showAmbientLightColorPickerCommand; } }

        /// <summary>
        /// The setter compares by reference and raises a Light change event, but it does not write
        /// the color to the ambient light; UpdateAmbientLightColorData does that before assigning
        /// here.
        /// </summary>
        public SolidColorBrush AmbientLightColorButtonBackground
        {
            get { return this._ambientLightColorButtonBackground; }
            set
            {
                if (this._ambientLightColorButtonBackground != value)
                {
                    this._ambientLightColorButtonBackground = value;

                    this.Notify("AmbientLightColorButtonBackground");

                    if (TitleAttributeChangedEvent != null)
                    {
                        TitleAttributeChangedEventArgs e = new TitleAttributeChangedEventArgs(TitleAttributeType.Light, null);

                        TitleAttributeChangedEvent(this, e);
                    }
                }
            }
        }

        /// <summary>
        /// Feeds UpdateAmbientLightColorData; changing it alone does not recompute the color.
        /// </summary>
        public int Alpha
        {
            get { return this._alpha; }
            set
            {
                if (this._alpha != value)
                {
                    this._alpha = value;

                    this.Notify("Alpha");
                }
            }
        }

        /// <summary>
        /// Each of the three HSB setters calls UpdateAmbientLightColorData, which rebuilds the RGB
        /// color from all three current values, so moving one slider keeps the other two.
        /// </summary>
        public double AmbientLightBrightnessValue
        {
            get { return this._ambientLightBrightnessValue; }
            set
            {
                if (this._ambientLightBrightnessValue != value)
                {
                    this._ambientLightBrightnessValue = value;

                    this.Notify("AmbientLightBrightnessValue");

                    UpdateAmbientLightColorData();

                }
            }
        }

        public double AmbientLightStaturationValue
        {
            get { return this._ambientLightStaturationValue; }
            set
            {
                if (this._ambientLightStaturationValue != value)
                {
                    this._ambientLightStaturationValue = value;

                    this.Notify("AmbientLightStaturationValue");

                    UpdateAmbientLightColorData();

                }
            }
        }

        public double AmbientLightHueValue
        {
            get { return this._ambientLightHueValue; }
            set
            {
                if (this._ambientLightHueValue != value)
                {
                    this._ambientLightHueValue = value;

                    this.Notify("AmbientLightHueValue");

                    UpdateAmbientLightColorData();

                }
            }
        }
        #endregion

        #region ViewModel Data

        /// <summary>
        /// Holds exactly four entries after a load with a workspace, in light index order 0 to 3.
        /// </summary>
        private ObservableCollection<TitleLightAttributeSubViewModel> LightSubViewModels
        {
            get
            {
                if (this._lightSubViewModels == null)
                {
                    this._lightSubViewModels = new ObservableCollection<TitleLightAttributeSubViewModel>();
                }

                return this._lightSubViewModels;
            }
        }
        #endregion

        #region TitleAttribute

        public event EventHandler<TitleAttributeChangedEventArgs> TitleAttributeChangedEvent;

        /// <summary>
        /// Skips events raised by this panel or by the current sub view model, because their
        /// changes are already applied and a reload would rebuild the list under the active child.
        /// Other senders must pass a boxed double as ChangedValue; for example -3.0 becomes
        /// keyframe 0.
        /// </summary>
        public void TitleAttributeChanged(object sender, TitleAttributeChangedEventArgs e)
        {
            if (sender == this || sender == this.CurrentLight)
            {
                return;
            }

            this.Keyframe = (double)e.ChangedValue < 0 ? 0 : (double)e.ChangedValue;

            // A full reload replaces every sub view model and rereads all states and the ambient
            // color, while keeping the selected light index.
            this.LoadData(sender);
        }

        #endregion

        #region IPreviewPlayerDrag

        public void PreviewPlayerDrag(object sender, PreviewPlayerDragEventArgs e)
        {
            // Only drags tagged as light attributes are handed on, and only to the selected light.
            if (e.DragAttributeType == TitleAttributeType.Light)
            {
                CurrentLight.PreviewPlayerDrag(sender, e);
            }
        }

        #endregion

        #region PreviewPlayerStatusChanged

        /// <summary>
        /// Raised with false before a color picker opens, and forwarded from sub view models.
        /// </summary>
        public event EventHandler<PreviewPlayerStatusChangedEventArgs> PreviewPlayerStatusChangedEvent;

        #endregion

        #region ColorPickerWindowService

        /// <summary>
        /// Subscribers are expected to show the picker synchronously and set Result on the args
        /// before returning, since the caller reads Result right after raising it.
        /// </summary>
        public event EventHandler<WindowServiceEventArgs> ColorPickerWindowServiceEvent;

        #endregion

        #region SelectTargetTitleWindowService

        /// <summary>
        /// Raised only by forwarding from sub view models.
        /// </summary>
        public event EventHandler<WindowServiceEventArgs> SelectTargetTitleWindowServiceEvent;

        #endregion

        #region ICommand And Implementing

        /// <summary>
        /// Opens a picker seeded with the ambient light color; nothing happens when there is no
        /// ambient light.
        /// </summary>
        private void ExecuteShowAmbientLightColorPickerCommand(object obj)
        {
            if (this.Title3DAmbientLight != null)
            {
                ColorPickerWindowViewModel viewModel = new ColorPickerWindowViewModel(Title3DAmbientLight.GetColor());

                WindowServiceEventArgs e = new WindowServiceEventArgs(viewModel, obj);

                // The preview player is told to stop before the dialog opens.
                if (PreviewPlayerStatusChangedEvent != null)
                {
                    PreviewPlayerStatusChangedEventArgs e2 = new PreviewPlayerStatusChangedEventArgs(false);

                    PreviewPlayerStatusChangedEvent(this, e2);
                }

                if (ColorPickerWindowServiceEvent != null)
                {
                    ColorPickerWindowServiceEvent(this, e);
                }

                // On accept, the HSB values are computed from the picked ARGB color and written to
                // the backing fields, so the slider setters do not run UpdateAmbientLightColorData
                // and convert the color back through HSB. Alpha is left as it was.
                if (e.Result)
                {
                    System.Drawing.Color HSBColor = System.Drawing.Color.FromArgb(
                        Convert.ToInt32(viewModel.SelectedColor.Value.A),
                        Convert.ToInt32(viewModel.SelectedColor.Value.R),
                        Convert.ToInt32(viewModel.SelectedColor.Value.G),
                        Convert.ToInt32(viewModel.SelectedColor.Value.B));

                    this._ambientLightColorButtonBackground = new SolidColorBrush(viewModel.SelectedColor.Value);

                    this._ambientLightBrightnessValue = HSBColor.GetBrightness();

                    this._ambientLightStaturationValue = HSBColor.GetSaturation();

                    this._ambientLightHueValue = HSBColor.GetHue();

                    this.Notify("AmbientLightColorButtonBackground");
                    this.Notify("AmbientLightBrightnessValue");
                    this.Notify("AmbientLightStaturationValue");
                    this.Notify("AmbientLightHueValue");

                    Document.PrepareDoAction();
                    // The model stores channels as doubles in 0 to 1, so each byte is divided by
                    // 255; for example R = 128 becomes about 0.502.
                    Title3DAmbientLight.GetColor().SetDouble3(
                        Convert.ToDouble(AmbientLightColorButtonBackground.Color.R) / 255.0,
                        Convert.ToDouble(AmbientLightColorButtonBackground.Color.G) / 255.0,
                        Convert.ToDouble(AmbientLightColorButtonBackground.Color.B) / 255.0);

                    if (TitleAttributeChangedEvent != null)
                    {
                        TitleAttributeChangedEventArgs e2 = new TitleAttributeChangedEventArgs(TitleAttributeType.Light, null);

                        TitleAttributeChangedEvent(this, e2);
                    }
                }
            }
        }

        /// <summary>
        /// Always executable; the null check happens in the execute handler.
        /// </summary>
        private bool CanExecuteShowAmbientLightColorPickerCommand(object arg)
        {
            return true;
        }

        /// <summary>
        /// Execute当前灯光颜色
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteShowLightColorPickerCommand(object obj)
        {
            // The placeholder CurrentLight is built with a null light, and this check keeps the
            // picker from opening for it. On accept, the undo point is prepared first, then the
            // selected light's sub view model applies the color.
            if (this.CurrentLight.Title3DLight != null)
            {
                ColorPickerWindowViewModel viewModel = new ColorPickerWindowViewModel(CurrentLight.Title3DLight.GetColor());

                WindowServiceEventArgs e = new WindowServiceEventArgs(viewModel, obj);

                if (PreviewPlayerStatusChangedEvent != null)
                {
                    PreviewPlayerStatusChangedEventArgs e2 = new PreviewPlayerStatusChangedEventArgs(false);

                    PreviewPlayerStatusChangedEvent(this, e2);
                }

                if (ColorPickerWindowServiceEvent != null)
                {
                    ColorPickerWindowServiceEvent(this, e);
                }

                if (e.Result)
                {
                    Document.PrepareDoAction();
                    CurrentLight.UpdateLightBackground(viewModel.SelectedColor);

                    if (TitleAttributeChangedEvent != null)
                    {
                        TitleAttributeChangedEventArgs e2 = new TitleAttributeChangedEventArgs(TitleAttributeType.Light, null);

                        TitleAttributeChangedEvent(this, e2);
                    }
                }
            }
        }

        /// <summary>
        /// Always executable, like the ambient command.
        /// </summary>
        private bool CanExecuteShowLightColorPickerCommand(object arg)
        {
            return true;
        }
        #endregion

        #region private method
        /// <summary>
        /// Light states are read into backing fields, not through the setters, so a load does not
        /// call SetState, PrepareDoAction or change the selection. The setters would also index sub
        /// view models that are not rebuilt yet at this point.
        /// </summary>
        private void LoadData(object sender = null)
        {
            if (this.WorkSpace != null)
            {
                this.Title3DLight = WorkSpace.GetLight(0);

                //默认光源加载
                this._firstLightOn = WorkSpace.GetLight(0).GetState();
                this._secondLightOn = WorkSpace.GetLight(1).GetState();
                this._thirdLightOn = WorkSpace.GetLight(2).GetState();
                this._forthLightOn = WorkSpace.GetLight(3).GetState();

                this.Notify("FirstLightOn");
                this.Notify("SecondLightOn");
                this.Notify("ThirdLightOn");
                this.Notify("ForthLightOn");

                this.HasLightsOn = FirstLightOn || SecondLightOn || ThirdLightOn || this.ForthLightOn;


                #region Lights SubViewModels
                //重用SubViewModels时 需要解除之前数据的关联事件
                foreach (TitleLightAttributeSubViewModel childViewModel in this.LightSubViewModels)
                {
                    childViewModel.TitleAttributeChangedEvent -= this.OnChildTitleAttributeChanged;
                    childViewModel.PreviewPlayerStatusChangedEvent -= this.OnChildPreviewPlayerStatusChanged;
                    childViewModel.SelectTargetTitleWindowServiceEvent -= this.OnChildSelectTargetTitleWindowService;
                }

                // The list is cleared and refilled, not replaced, so the ObservableCollection
                // instance stays the same across reloads.
                this.LightSubViewModels.Clear();

                // The fixed count of four matches the LightsType indexes and the indexes 0 to 3
                // used by the toggle setters.
                for (uint index = 0; index < 4; index++)
                {
                    TitleLightAttributeSubViewModel childViewModel = new TitleLightAttributeSubViewModel(WorkSpace, WorkSpace.GetLight(index));

                    // The children's events are forwarded through this panel's own events, so
                    // handlers subscribed to this panel after LoadData are reached as well, and the
                    // matching -= above removes the same forwarding handlers.
                    childViewModel.TitleAttributeChangedEvent += this.OnChildTitleAttributeChanged;
                    childViewModel.PreviewPlayerStatusChangedEvent += this.OnChildPreviewPlayerStatusChanged;
                    childViewModel.SelectTargetTitleWindowServiceEvent += this.OnChildSelectTargetTitleWindowService;

                    this.LightSubViewModels.Add(childViewModel);
                }
                #endregion

                #region Ambient LightColor

                // The ambient light is loaded after the sub view models, and CurrentLight is
                // notified last so that bindings read the rebuilt list.
                this.Title3DAmbientLight = WorkSpace.GetAmbientLight();

                LoadAmbientLightColorData();

                #endregion

                this.Notify("CurrentLight");
            }
        }

        /// <summary>
        /// The child stays the sender, which lets TitleAttributeChanged recognise CurrentLight and
        /// skip a reload. Copying the delegate to a local avoids a race with unsubscription between
        /// the null check and the call.
        /// </summary>
        private void OnChildTitleAttributeChanged(object sender, TitleAttributeChangedEventArgs e)
        {
            EventHandler<TitleAttributeChangedEventArgs> handler = this.TitleAttributeChangedEvent;
            if (handler != null)
                handler(sender, e);
        }

        private void OnChildPreviewPlayerStatusChanged(object sender, PreviewPlayerStatusChangedEventArgs e)
        {
            EventHandler<PreviewPlayerStatusChangedEventArgs> handler = this.PreviewPlayerStatusChangedEvent;
            if (handler != null)
                handler(sender, e);
        }

        private void OnChildSelectTargetTitleWindowService(object sender, WindowServiceEventArgs e)
        {
            EventHandler<WindowServiceEventArgs> handler = this.SelectTargetTitleWindowServiceEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// 加载环境光颜色
        /// </summary>
        private void LoadAmbientLightColorData()
        {
            // White is the fallback when the workspace has no ambient light.
            double r = 1.0, g = 1.0, b = 1.0;

            if (this.Title3DAmbientLight != null)
            {
                Title3DAmbientLight.GetColor().GetDouble3(ref r, ref g, ref b);
            }

            // Convert.ToByte rounds half to even and throws OverflowException outside 0 to 255, so
            // model channels must stay in 0 to 1; for example 0.5 gives 127.5, which rounds to
            // 128.
            Color color = Color.FromArgb(255, Convert.ToByte(r * 255), Convert.ToByte(g * 255), Convert.ToByte(b * 255));

            // System.Drawing.Color supplies GetHue, GetSaturation and GetBrightness; for example
            // pure red (255, 0, 0) gives hue 0, saturation 1 and brightness 0.5.
            System.Drawing.Color HSBColor = System.Drawing.Color.FromArgb(
                Convert.ToInt32(color.A),
                Convert.ToInt32(color.R),
                Convert.ToInt32(color.G),
                Convert.ToInt32(color.B));

            this._ambientLightColorButtonBackground = new SolidColorBrush(color);

            this._alpha = Convert.ToInt32(HSBColor.A);

            // Backing fields are written directly so that loading a color neither records an undo
            // step nor writes the color back to the light.
            this._ambientLightBrightnessValue = HSBColor.GetBrightness();

            this._ambientLightStaturationValue = HSBColor.GetSaturation();

            this._ambientLightHueValue = HSBColor.GetHue();

            this.Notify("AmbientLightColorButtonBackground");
            this.Notify("Alpha");
            this.Notify("AmbientLightBrightnessValue");
            this.Notify("AmbientLightStaturationValue");
            this.Notify("AmbientLightHueValue");

        }

        /// <summary>
        /// Hue is truncated to an int, and saturation and brightness are scaled to 0 to 255 ints
        /// before conversion; only the RGB channels of the result are kept, with alpha fixed at
        /// 255.
        /// </summary>
        private void UpdateAmbientLightColorData()
        {
            System.Drawing.Color RGBColor = ColorUtil.HSBtoRGB(this.Alpha, (int)AmbientLightHueValue, (int)(AmbientLightStaturationValue * 255), (int)(AmbientLightBrightnessValue * 255));

            SolidColorBrush newBrush = new SolidColorBrush(Color.FromArgb(255, RGBColor.R, RGBColor.G, RGBColor.B));

            if (newBrush == this.AmbientLightColorButtonBackground)
            {
                return;
            }

            // The undo point is prepared before the light color changes, and this assumes
            // Title3DAmbientLight is not null.
            Document.PrepareDoAction();
            this.Title3DAmbientLight.GetColor().SetDouble3(
                Convert.ToDouble(newBrush.Color.R) / 255.0,
                Convert.ToDouble(newBrush.Color.G) / 255.0,
                Convert.ToDouble(newBrush.Color.B) / 255.0);

            // Assigning through the property notifies the button binding and raises the Light
            // change event after the model already holds the new color.
            AmbientLightColorButtonBackground = newBrush;
        }
        #endregion
    }
}
