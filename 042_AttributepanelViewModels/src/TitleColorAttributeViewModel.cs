/*
 * Shows and edits the diffuse color, specular color and luster of a 3D title's faces at the
 * current keyframe time. Values are read by interpolating the render target's animated tracks for
 * one display face at Keyframe, then turned into a brush plus HSB slider values in the range 0..1.
 * Edits come either from the slider setters or from a color picker dialog, and each edit replaces
 * the key at exactly Keyframe on every selected face. Incoming player, attribute and
 * face-selection events move Keyframe or the face selection and reload quietly. Writes, and loads
 * started without a sender, raise TitleAttributeChangedEvent so other panels can refresh.
 */
using ModelCommand = Braveren.AppFramework.WPF.ModelCommand;
using Api;
using Attributepanel.WindowServices;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Drawing;
using Title3DAdapter;
using SkinPackage.Util;

namespace Attributepanel.ViewModels
{
    /// <summary>
    /// The three Load methods and the Update and picker methods mirror each other: the Load methods
    /// read from a track and fill fields, the others write the same tracks from those fields.
    /// </summary>
    public class TitleColorAttributeViewModel : ObservableObject, ITitleColorAttributeViewModel
    {
        /// <summary>
        /// Faces that every edit writes to, in list order. The write loops stop at the first entry
        /// whose index is not below the target's face count, so later entries are skipped.
        /// </summary>
        private List<ColorFaceType> _selectedColorFaces;
        /// <summary>
        /// The single face whose tracks are read to fill the brushes, the sliders and the picker
        /// seed. Reads fall back to defaults when it is not below GetFaceCount.
        /// </summary>
        private ColorFaceType _displayColorFaceType;
        /// <summary>
        /// Used for PrepareDoAction before picker edits and for DocumentLength when scaling player
        /// positions.
        /// </summary>
        public IDocument Document { get; private set; }
        private ICommand _showColorPickerCommand;
        private SolidColorBrush _colorButtonBackground;
        private Title3DRenderTarget _Title3DRenderTarget;
        /// <summary>
        /// Slider values in 0..1: hue is degrees divided by 360, and saturation and brightness are
        /// 0..255 values divided by 255.
        /// </summary>
        private Double _brightnessValue;
        private Double _staturationValue;
        private Double _hueValue;
        /// <summary>
        /// Reset to 255 on every load or pick and passed to HSBtoRGB, though the brushes built here
        /// are always opaque.
        /// </summary>
        private int _alpha;
        public event EventHandler<WindowServiceEventArgs> ColorPickerWindowServiceEvent;
        public event EventHandler<TitleAttributeChangedEventArgs> TitleAttributeChangedEvent;
        public event EventHandler<PreviewPlayerStatusChangedEventArgs> PreviewPlayerStatusChangedEvent;
        /// <summary>
        /// Time at which tracks are interpolated and keys replaced. Player updates store position
        /// divided by document length, attribute updates store the raw changed value, and negative
        /// values clamp to 0.
        /// </summary>
        private double _keyframe = 0;
        private SolidColorBrush _specularColorButtonBackground;
        private int _specularAlpha;
        private Double _specularBrightnessValue;
        private Double _specularStaturationValue;
        private Double _specularHueValue;
        private ICommand _showSpecularColorPickerCommand;
        /// <summary>
        /// Defaults to 0 when no key can be read, whereas the colors default to white.
        /// </summary>
        private Double _specularLusterValue;

        public TitleColorAttributeViewModel(Title3DRenderTarget title3DRenderTarget, IDocument document)
        {
            Document = document;
            // Assigning through the property loads all three groups when the target is not null.
            // With a null target the setter skips loading, so the explicit loads below still fill
            // in white and zero. Events raised here have no subscribers yet.
            Title3DRenderTarget = title3DRenderTarget;
            // Every face is selected by default and FACE_ALL is displayed.
            _selectedColorFaces = new List<ColorFaceType>()
            {
                ColorFaceType.FACE_ALL,
                ColorFaceType.FACE_FRONT,
                ColorFaceType.FACE_EXTRUDE,
                ColorFaceType.FACE_EXTRUDE_FRONT,
                ColorFaceType.FACE_EXTRUDE_SIDE,
                ColorFaceType.FACE_EXTRUDE_BACK,
            };
            _displayColorFaceType = ColorFaceType.FACE_ALL;
            LoadColorData();

            LoadSpecularColorData();
            LoadLusterData();
            // Commands are built after loading, and both can always execute.
            this._showColorPickerCommand = new ModelCommand(ExecuteShowColorPickerCommand, CanExecuteShowColorPickerCommand);
            _showSpecularColorPickerCommand = new ModelCommand(ExecuteShowSpecularColorPickerCommand, CanExecuteShowSpecularColorPickerCommand);
        }

        public Title3DRenderTarget Title3DRenderTarget
        {
            get { return _Title3DRenderTarget; }
            // Reloads only when the reference changes. These loads pass no sender, so each one
            // raises TitleAttributeChangedEvent for the new target.
            set
            {
                if (_Title3DRenderTarget != value)
                {
                    _Title3DRenderTarget = value;

                    LoadColorData();
                    LoadSpecularColorData();
                    LoadLusterData();
                }
            }
        }

        /// <summary>
        /// Setting it raises no change notification and triggers no reload; callers reload
        /// explicitly after changing it.
        /// </summary>
        public Double Keyframe
        {
            get { return _keyframe; }
            set
            {
                if (_keyframe != value)
                {
                    _keyframe = value;
                }
            }
        }

        public SolidColorBrush ColorButtonBackground
        {
            get { return _colorButtonBackground; }
            set
            {
                if (_colorButtonBackground != value)
                {
                    _colorButtonBackground = value;
                    Notify("ColorButtonBackground");
                }
            }
        }

        public int Alpha
        {
            get { return _alpha; }
            set
            {
                if (_alpha != value)
                {
                    _alpha = value;
                    Notify("Alpha");
                }
            }
        }

        public double BrightnessValue
        {
            get { return _brightnessValue; }
            set
            {
                if (_brightnessValue != value)
                {
                    _brightnessValue = value;
                    Notify("BrightnessValue");
                    // Every slider change writes a key on all selected faces. The load and picker
                    // paths assign the backing fields directly, so refreshing the sliders doesn't
                    // write keys back.
                    UpdateColorData();
                }
            }
        }

        public double StaturationValue
        {
            get { return _staturationValue; }
            set
            {
                if (_staturationValue != value)
                {
                    _staturationValue = value;
                    Notify("StaturationValue");
                    UpdateColorData();
                }
            }
        }

        public double HueValue
        {
            get { return _hueValue; }
            set
            {
                if (_hueValue != value)
                {
                    _hueValue = value;
                    Notify("HueValue");
                    UpdateColorData();
                }
            }
        }

        public ICommand ShowColorPickerCommand
        {
            get { return _showColorPickerCommand; }
        }

        public SolidColorBrush SpecularColorButtonBackground
        {
            get { return _specularColorButtonBackground; }
            set
            {
                if (_specularColorButtonBackground != value)
                {
                    _specularColorButtonBackground = value;
                    this.Notify("SpecularColorButtonBackground");
                }
            }
        }

        public int SpecularAlpha
        {
            get { return _specularAlpha; }
            set
            {
                if (_specularAlpha != value)
                {
                    _specularAlpha = value;
                    Notify("SpecularAlpha");
                }
            }
        }

        public double SpecularBrightnessValue
        {
            get { return _specularBrightnessValue; }
            set
            {
                if (_specularBrightnessValue != value)
                {
                    _specularBrightnessValue = value;
                    this.Notify("SpecularBrightnessValue");
                    // Each change rebuilds the specular color and writes it to the selected faces.
                    UpdateSpecularColorData();
                }
            }
        }

        public double SpecularStaturationValue
        {
            get { return _specularStaturationValue; }
            set
            {
                if (_specularStaturationValue != value)
                {
                    _specularStaturationValue = value;
                    Notify("SpecularStaturationValue");
                    UpdateSpecularColorData();
                }
            }
        }

        public double SpecularHueValue
        {
            get { return _specularHueValue; }
            set
            {
                if (_specularHueValue != value)
                {
                    _specularHueValue = value;
                    Notify("SpecularHueValue");
                    UpdateSpecularColorData();
                }
            }
        }

        public double SpecularLusterValue
        {
            get { return _specularLusterValue; }
            set
            {
                if (_specularLusterValue != value)
                {
                    _specularLusterValue = value;
                    Notify("SpecularLusterValue");
                    // Each change writes a luster key on the selected faces at Keyframe.
                    UpdateSpecularLusterData();
                }

            }
        }

        public ICommand ShowSpecularColorPickerCommand
        {
            get { return _showSpecularColorPickerCommand; }
        }

        /// <summary>
        /// Handles player updates from other senders. A NaN position leaves Keyframe unchanged, and
        /// a stopped player reloads all three groups. Example: Position 2.5 with DocumentLength 10
        /// gives Keyframe 0.25, and Position -1 gives 0.
        /// </summary>
        public void PreviewPlayerStatusChanged(object sender, PreviewPlayerStatusChangedEventArgs e)
        {
            if (sender != this)
            {
                if (!Double.IsNaN(e.Position))
                {
                    Keyframe = (e.Position < 0) ? 0 : e.Position / Document.DocumentLength;
                }
                if (!e.IsPlay)
                {
                    // Passing the sender stops the loads from raising TitleAttributeChangedEvent
                    // again, so view models sharing these events don't bounce updates back and
                    // forth.
                    LoadColorData(sender);
                    LoadSpecularColorData(sender);
                    LoadLusterData(sender);
                }
            }
        }

        /// <summary>
        /// Skips its own events, which carry a null ChangedValue that the double cast could not
        /// unbox. Otherwise ChangedValue becomes the new time and all groups reload quietly.
        /// </summary>
        public void TitleAttributeChanged(object sender, TitleAttributeChangedEventArgs e)
        {
            if (sender != this)
            {
                Keyframe = ((double)e.ChangedValue < 0) ? 0 : (double)e.ChangedValue;
                LoadColorData(sender);
                LoadSpecularColorData(sender);
                LoadLusterData(sender);
            }
        }

        /// <summary>
        /// Applies only Layernum face-selection changes from other senders. The incoming list
        /// object is stored as given, together with the new display face, before reloading.
        /// </summary>
        public void TitleColorFaceTypeChanged(object sender, TitleColorFaceTypeChangedEventArgs e)
        {
            if (sender == this || e.TitleAttribute != TitleAttributeType.Layernum)
            {
                return;
            }
            _selectedColorFaces = e.SelectedColorFaces;
            _displayColorFaceType = e.ChangedValue;
            LoadColorData(sender);
            LoadSpecularColorData(sender);
            LoadLusterData(sender);
        }

        private bool CanExecuteShowColorPickerCommand(object arg)
        {
            return true;
        }

        /// <summary>
        /// Does nothing unless the display face exists. The picker is seeded with the current color
        /// at Keyframe, or with null when the track has no keys.
        /// </summary>
        private void ExecuteShowColorPickerCommand(object obj)
        {
            Double3Value selectedColor = null;
            if (Title3DRenderTarget.GetFaceCount() > (int)_displayColorFaceType)
            {
                AnimateDouble3Value oldKeys = Title3DRenderTarget.GetColor((Int32)_displayColorFaceType);
                if (oldKeys.GetKeyframeCount() > 0)
                {
                    selectedColor = oldKeys.Interpolate(Keyframe);
                }
                ColorPickerWindowViewModel vm = new ColorPickerWindowViewModel(selectedColor);
                WindowServiceEventArgs eventArgs = new WindowServiceEventArgs(vm, obj);
                // IsPlay false with a NaN position tells listeners to stop playback without moving
                // the time, matching how PreviewPlayerStatusChanged treats NaN.
                PreviewPlayerStatusChangedEvent?.Invoke(this, new PreviewPlayerStatusChangedEventArgs(false, double.NaN));
                // The handler must show the picker and set Result before returning, because Result
                // is read right after.
                ColorPickerWindowServiceEvent?.Invoke(this, eventArgs);
                if (eventArgs.Result)
                {
                    // An unchanged color returns before PrepareDoAction, so nothing is prepared
                    // and no keys are written.
                    if (_colorButtonBackground.Color == vm.SelectedColor.Value)
                    {
                        return;
                    }
                    // Called once, before any track is changed.
                    this.Document.PrepareDoAction();
                    Title3DAdapter.Double3Value value;
                    foreach (ColorFaceType colorFace in _selectedColorFaces)
                    {
                        if ((int)colorFace >= Title3DRenderTarget.GetFaceCount())
                        {
                            break;
                        }
                        AnimateDouble3Value animatedDouble3Value = Title3DRenderTarget.GetColor((Int32)colorFace);
                        // Removes only the first key whose Time equals Keyframe exactly, then
                        // stops so the indices don't shift under the loop. CreateKeyframe then
                        // adds the replacement.
                        for (int keyframeIndex = 0, keyframeCount = (int)animatedDouble3Value.GetKeyframeCount(); keyframeIndex < keyframeCount; keyframeIndex++)
                        {
                            Double3Value keyframe = animatedDouble3Value.GetKeyframe((UInt32)keyframeIndex);
                            if (keyframe.Time == Keyframe)
                            {
                                animatedDouble3Value.RemoveKeyframe(keyframe);
                                break;
                            }
                        }
                        value = animatedDouble3Value.CreateKeyframe(Keyframe);
                        // Picker channels 0..255 become track components 0..1; for example R 128
                        // gives about 0.502.
                        value.SetDouble3(System.Convert.ToDouble(vm.R) / 255.0, System.Convert.ToDouble(vm.G) / 255.0, System.Convert.ToDouble(vm.B) / 255.0);

                    }
                    System.Drawing.Color color = System.Drawing.Color.FromArgb(Convert.ToInt32(vm.SelectedColor.Value.A),Convert.ToInt32(vm.SelectedColor.Value.R),Convert.ToInt32(vm.SelectedColor.Value.G), Convert.ToInt32(vm.SelectedColor.Value.B));
                    // Fields are set directly rather than through the setters so UpdateColorData
                    // doesn't run and write keys a second time. Notifications are raised by hand
                    // below.
                    _colorButtonBackground = new SolidColorBrush(vm.SelectedColor.Value);
                    _alpha = Convert.ToInt32(255);
                    Int32 h;
                    Int32 s;
                    Int32 b;
                    h = 0;
                    s = 0;
                    b = 0;
                    ColorUtil.RGBToHSB((int)vm.SelectedColor.Value.R, (int)vm.SelectedColor.Value.G, (int)vm.SelectedColor.Value.B, ref h, ref s, ref b);
                    // The divisors map h from 0..360 and s and b from 0..255 onto the sliders; for
                    // example h 180 gives 0.5 and b 255 gives 1.0.
                    _brightnessValue = (double)b / (double)255;
                    _staturationValue = (double)s / (double)255;
                    _hueValue = (double)h / (double)360;

                    Notify("Alpha");
                    Notify("BrightnessValue");
                    Notify("StaturationValue");
                    Notify("HueValue");
                    Notify("ColorButtonBackground");
                    // Announces the edit with a null ChangedValue so other panels reload.
                    TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Layernum, null));
                }
            }
        }

        /// <summary>
        /// Specular counterpart of the color picker path. It returns at once when the display face
        /// is out of range and writes GetSpecularColor tracks.
        /// </summary>
        private void ExecuteShowSpecularColorPickerCommand(object obj)
        {
            Title3DAdapter.Double3Value selectedColor = null;
            if (Title3DRenderTarget.GetFaceCount() <= (int)_displayColorFaceType)
            {
                return;
            }
            AnimateDouble3Value oldKeys = Title3DRenderTarget.GetSpecularColor((Int32)_displayColorFaceType);
            if (oldKeys.GetKeyframeCount() > 0)
            {
                selectedColor = oldKeys.Interpolate(Keyframe);
            }
            ColorPickerWindowViewModel vm = new ColorPickerWindowViewModel(selectedColor);
            WindowServiceEventArgs eventArgs = new WindowServiceEventArgs(vm, obj);
            PreviewPlayerStatusChangedEvent?.Invoke(this, new PreviewPlayerStatusChangedEventArgs(false, double.NaN));
            ColorPickerWindowServiceEvent?.Invoke(this, eventArgs);
            if (eventArgs.Result)
            {
                // Same early return for an unchanged color as the diffuse path, before
                // PrepareDoAction.
                if (_specularColorButtonBackground.Color == vm.SelectedColor.Value)
                {
                    return;
                }
                this.Document.PrepareDoAction();
                Title3DAdapter.Double3Value value;
                foreach (ColorFaceType colorFace in _selectedColorFaces)
                {
                    if (Title3DRenderTarget.GetFaceCount() <= (int)colorFace)
                    {
                        break;
                    }
                    AnimateDouble3Value animatedDouble3Value = Title3DRenderTarget.GetSpecularColor((Int32)colorFace);
                    for (int keyframeIndex = 0, keyframeCount = (int)animatedDouble3Value.GetKeyframeCount(); keyframeIndex < keyframeCount; keyframeIndex++)
                    {
                        Double3Value keyframe = animatedDouble3Value.GetKeyframe((UInt32)keyframeIndex);
                        if (keyframe.Time == Keyframe)
                        {
                            animatedDouble3Value.RemoveKeyframe(keyframe);
                            break;
                        }
                    }
                    value = animatedDouble3Value.CreateKeyframe(Keyframe);
                    value.SetDouble3(System.Convert.ToDouble(vm.R) / 255.0, System.Convert.ToDouble(vm.G) / 255.0, System.Convert.ToDouble(vm.B) / 255.0);

                }
                System.Drawing.Color color = System.Drawing.Color.FromArgb(Convert.ToInt32(vm.SelectedColor.Value.A), Convert.ToInt32(vm.SelectedColor.Value.R), Convert.ToInt32(vm.SelectedColor.Value.G), Convert.ToInt32(vm.SelectedColor.Value.B));
                _specularColorButtonBackground = new SolidColorBrush(vm.SelectedColor.Value);
                _specularAlpha = Convert.ToInt32(255);
                Int32 h;
                Int32 s;
                Int32 b;
                h = 0;
                s = 0;
                b = 0;
                ColorUtil.RGBToHSB((int)vm.SelectedColor.Value.R, (int)vm.SelectedColor.Value.G, (int)vm.SelectedColor.Value.B, ref h, ref s, ref b);
                // Same scaling as the diffuse path: s and b divided by 255, h divided by 360.
                _specularBrightnessValue = (double)b / (double)255;
                _specularStaturationValue = (double)s / (double)255;
                _specularHueValue = (double)h / (double)360;

                Notify("SpecularAlpha");
                Notify("SpecularBrightnessValue");
                Notify("SpecularStaturationValue");
                Notify("SpecularHueValue");
                Notify("SpecularColorButtonBackground");
                TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Layernum, null));
            }
        }

        private bool CanExecuteShowSpecularColorPickerCommand(object arg)
        {
            return true;
        }

        /// <summary>
        /// Reads the display face's color at Keyframe into the brush and sliders. White (1,1,1)
        /// stays when there is no target, when the face is out of range, or when the track has no
        /// keys.
        /// </summary>
        private void LoadColorData(object sender = null)
        {
            Double red = 1;
            Double green = 1;
            Double blue = 1;
            if (Title3DRenderTarget != null)
            {
                Title3DAdapter.Double3Value value = null;
                if ((int)_displayColorFaceType < Title3DRenderTarget.GetFaceCount())
                {
                    AnimateDouble3Value animatedDouble3Value = Title3DRenderTarget.GetColor((Int32)_displayColorFaceType);
                    if (animatedDouble3Value.GetKeyframeCount() > 0)
                    {
                        value = animatedDouble3Value.Interpolate(Keyframe);
                    }
                    if (value != null)
                    {
                        value.GetDouble3(ref red, ref green, ref blue);
                    }
                }
            }

            System.Windows.Media.Color color = new System.Windows.Media.Color();
            // Convert.ToByte rounds half to even and throws OverflowException outside 0..255, so
            // components must lie in 0..1. For example 0.5 * 255 = 127.5 becomes 128.
            color.R = Convert.ToByte(red * (double)255);
            color.G = Convert.ToByte(green * (double)255);
            color.B = Convert.ToByte(blue * (double)255);
            color.A = Convert.ToByte(255);
            _colorButtonBackground = new SolidColorBrush(color);
            // Alpha is always reset to opaque.
            _alpha = Convert.ToInt32(255);
            Int32 h;
            Int32 s;
            Int32 b;
            h = 0;
            s = 0;
            b = 0;
            ColorUtil.RGBToHSB((int)color.R, (int)color.G, (int)color.B, ref h, ref s, ref b);
            _brightnessValue = (double)b / (double)255;
            _staturationValue = (double)s / (double)255;
            _hueValue = (double)h / (double)360;

            Notify("Alpha");
            Notify("BrightnessValue");
            Notify("StaturationValue");
            Notify("HueValue");
            Notify("ColorButtonBackground");
            // Only a load with no sender, from the constructor or a target change, announces
            // itself. Loads triggered by incoming events stay silent.
            if (sender == null)
            {
                TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Layernum, null));
            }
        }

        /// <summary>
        /// Works like LoadColorData, but on the specular track and its own brush, alpha and
        /// sliders.
        /// </summary>
        private void LoadSpecularColorData(object sender = null)
        {
            Double red = 1;
            Double green = 1;
            Double blue = 1;

            if (Title3DRenderTarget != null)
            {
                Title3DAdapter.Double3Value value = null;
                if ((int)_displayColorFaceType < Title3DRenderTarget.GetFaceCount())
                {
                    AnimateDouble3Value animatedDouble3Value = Title3DRenderTarget.GetSpecularColor((Int32)_displayColorFaceType);
                    if (animatedDouble3Value.GetKeyframeCount() > 0)
                    {
                        value = animatedDouble3Value.Interpolate(Keyframe);
                    }
                    if (value != null)
                    {
                        value.GetDouble3(ref red, ref green, ref blue);
                    }
                }
            }

            System.Windows.Media.Color color = new System.Windows.Media.Color();
            color.R = Convert.ToByte(red * (double)255);
            color.G = Convert.ToByte(green * (double)255);
            color.B = Convert.ToByte(blue * (double)255);
            color.A = Convert.ToByte(255);
            _specularColorButtonBackground = new SolidColorBrush(color);
            _specularAlpha = Convert.ToInt32(255);
            Int32 h;
            Int32 s;
            Int32 b;
            h = 0;
            s = 0;
            b = 0;
            ColorUtil.RGBToHSB((int)color.R, (int)color.G, (int)color.B, ref h, ref s, ref b);
            _specularBrightnessValue = (double)b / (double)255;
            _specularStaturationValue = (double)s / (double)255;
            _specularHueValue = (double)h / (double)360;

            Notify("SpecularAlpha");
            Notify("SpecularBrightnessValue");
            Notify("SpecularStaturationValue");
            Notify("SpecularHueValue");
            Notify("SpecularColorButtonBackground");
            if (sender == null)
            {
                TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Layernum, null));
            }
        }

        /// <summary>
        /// Reads the display face's scalar luster at Keyframe and keeps 0 when nothing can be read.
        /// The setter is bypassed so UpdateSpecularLusterData doesn't write the value back.
        /// </summary>
        private void LoadLusterData(object sender = null)
        {
            double luster = 0;

            if (Title3DRenderTarget != null)
            {
                Title3DAdapter.DoubleValue value = null;
                if ((int)_displayColorFaceType < Title3DRenderTarget.GetFaceCount())
                {
                    AnimateDoubleValue animatedValue = Title3DRenderTarget.GetLuster((Int32)_displayColorFaceType);
                    if (animatedValue.GetKeyframeCount() > 0)
                    {
                        value = animatedValue.Interpolate(Keyframe);
                    }
                    if (value != null)
                    {
                        luster = value.GetDouble();
                    }
                }
            }

            _specularLusterValue = luster;
            Notify("SpecularLusterValue");
            if (sender == null)
            {
                TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Layernum, null));
            }
        }

        /// <summary>
        /// Writes SpecularLusterValue as a key at Keyframe on each selected face in range,
        /// replacing any key at exactly that time, then announces the change.
        /// </summary>
        private void UpdateSpecularLusterData()
        {
            foreach (ColorFaceType colorFace in _selectedColorFaces)
            {
                if (Title3DRenderTarget.GetFaceCount() <= (int)colorFace)
                {
                    break;
                }
                AnimateDoubleValue animatedValue = Title3DRenderTarget.GetLuster((Int32)colorFace);
                // Removing at most one matching key and then breaking keeps the index loop valid.
                for (int index = 0, keyframeCount = (int)animatedValue.GetKeyframeCount(); index < keyframeCount; index++)
                {
                    DoubleValue keyframe = animatedValue.GetKeyframe((UInt32)index);
                    if (keyframe.Time == Keyframe)
                    {
                        animatedValue.RemoveKeyframe(keyframe);
                        break;
                    }
                }
                DoubleValue value = animatedValue.CreateKeyframe(Keyframe);
                value.SetDouble(SpecularLusterValue);
            }
            TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Layernum, null));
        }

        /// <summary>
        /// Rebuilds the specular color from the three sliders and writes it to every selected face
        /// at Keyframe.
        /// </summary>
        private void UpdateSpecularColorData()
        {
            // Sliders are scaled back and truncated: SpecularHueValue 0.25 gives 90, and
            // saturation 0.5 gives 127.5, which becomes 127.
            System.Drawing.Color color = ColorUtil.HSBtoRGB(SpecularAlpha, (int)(SpecularHueValue * 360), (int)(SpecularStaturationValue * 255), (int)(SpecularBrightnessValue * 255));
            // The brush is always opaque; the alpha argument never reaches it.
            SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, color.R, color.G, color.B));
            if (brush == SpecularColorButtonBackground)
            {
                return;
            }
            // Assigning through the property raises its change notification.
            SpecularColorButtonBackground = brush;
            Title3DAdapter.Double3Value value;
            foreach (ColorFaceType colorFace in _selectedColorFaces)
            {
                if (Title3DRenderTarget.GetFaceCount() <= (int)colorFace)
                {
                    break;
                }
                AnimateDouble3Value animatedDouble3Value = Title3DRenderTarget.GetSpecularColor((Int32)colorFace);
                for (int keyframeIndex = 0, keyframeCount = (int)animatedDouble3Value.GetKeyframeCount(); keyframeIndex < keyframeCount; keyframeIndex++)
                {
                    Double3Value keyframe = animatedDouble3Value.GetKeyframe((UInt32)keyframeIndex);
                    if (keyframe.Time == Keyframe)
                    {
                        animatedDouble3Value.RemoveKeyframe(keyframe);
                        break;
                    }
                }
                // Key components are the RGB channels divided by 255.
                value = animatedDouble3Value.CreateKeyframe(Keyframe);
                value.SetDouble3(System.Convert.ToDouble(color.R) / 255.0, System.Convert.ToDouble(color.G) / 255.0, System.Convert.ToDouble(color.B) / 255.0);

            }
            TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Layernum, null));
        }

        /// <summary>
        /// Diffuse counterpart of UpdateSpecularColorData: it reads the HSB sliders and writes the
        /// GetColor tracks.
        /// </summary>
        private void UpdateColorData()
        {
            System.Drawing.Color color = ColorUtil.HSBtoRGB(Alpha, (int)(HueValue * 360), (int)(StaturationValue * 255), (int)(BrightnessValue * 255));
            SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, color.R, color.G, color.B));
            if (brush == ColorButtonBackground)
            {
                return;
            }
            ColorButtonBackground = brush;
            Title3DAdapter.Double3Value value;
            // Each slider move rewrites the key at Keyframe on every selected face in range.
            foreach (ColorFaceType colorFace in _selectedColorFaces)
            {
                if (Title3DRenderTarget.GetFaceCount() <= (int)colorFace)
                {
                    break;
                }
                AnimateDouble3Value animatedDouble3Value = Title3DRenderTarget.GetColor((Int32)colorFace);
                for (int keyframeIndex = 0, keyframeCount = (int)animatedDouble3Value.GetKeyframeCount(); keyframeIndex < keyframeCount; keyframeIndex++)
                {
                    Double3Value keyframe = animatedDouble3Value.GetKeyframe((UInt32)keyframeIndex);
                    if (keyframe.Time == Keyframe)
                    {
                        animatedDouble3Value.RemoveKeyframe(keyframe);
                        break;
                    }
                }
                value = animatedDouble3Value.CreateKeyframe(Keyframe);
                value.SetDouble3(System.Convert.ToDouble(color.R) / 255.0, System.Convert.ToDouble(color.G) / 255.0, System.Convert.ToDouble(color.B) / 255.0);
            }
            // Raised after every slider write. This class is the sender, so its own
            // TitleAttributeChanged handler ignores it.
            TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Layernum, null));
        }
    }
}
