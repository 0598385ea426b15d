/*
 * Base class for audio channel mixer controls, exposing dependency properties that bindings can
 * target: the audio source description, a normalize command, meter levels, channel count, sample
 * type and an audio level value object. Assigning AudioSourceInfo copies its channel count and
 * sample type into the Channels and SampleType properties, so anything bound to those updates as
 * well. Assigning AudioLevelValueProperty fills in a translated hint on the value object when it
 * has none. No other property reacts to changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class ChannelMixerControlBase : System.Windows.Controls.UserControl
    {
        public static readonly DependencyProperty AudioSourceInfoProperty =
                        DependencyProperty.Register("AudioSourceInfo",
                        typeof(AudioSourceInfo),
                        typeof(ChannelMixerControlBase),
                        new UIPropertyMetadata(
                            new PropertyChangedCallback(ChannelMixerControlBase.AudioSourceInfoPropertyChangedCallback))
                        );
        public AudioSourceInfo AudioSourceInfo
        {
            get { return (AudioSourceInfo)GetValue(AudioSourceInfoProperty); }
            set { SetValue(AudioSourceInfoProperty, value); }
        }
        /// <summary>
        /// Splits the new AudioSourceInfo into Channels and SampleType. The new value is read
        /// without a null check, so this callback expects a non-null AudioSourceInfo.
        /// </summary>
        public static void AudioSourceInfoPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChannelMixerControlBase c = d as ChannelMixerControlBase;
            AudioSourceInfo info = (AudioSourceInfo)e.NewValue;
            c.Channels = info.Channels;
            c.SampleType = info.SampleType;
        }


        /// <summary>
        /// The command is only stored here, for binding; no callback reacts when it changes.
        /// </summary>
        public static readonly DependencyProperty NormalizeCommandProperty =
                        DependencyProperty.Register("NormalizeCommand",
                        typeof(ICommand),
                        typeof(ChannelMixerControlBase),
                        new UIPropertyMetadata(null));
        public ICommand NormalizeCommand
        {
            get { return (ICommand)GetValue(NormalizeCommandProperty); }
            set { SetValue(NormalizeCommandProperty, value); }
        }

        /// <summary>
        /// Defaults to null. The levels are only stored for binding; no callback reacts to them
        /// here.
        /// </summary>
        public static readonly DependencyProperty LevelsProperty =
                        DependencyProperty.Register("Levels",
                        typeof(AudioMeterLevels),
                        typeof(ChannelMixerControlBase),
                        new UIPropertyMetadata(null));
        public AudioMeterLevels Levels
        {
            get { return (AudioMeterLevels)GetValue(LevelsProperty); }
            set { SetValue(LevelsProperty, value); }
        }

        // Channels
        // use UInt32 here to avoid mismatch between dependency property int and parameter type uint
        public static readonly DependencyProperty ChannelsProperty =
                        DependencyProperty.Register("Channels",
                        typeof(uint),
                        typeof(ChannelMixerControlBase),
                        new UIPropertyMetadata(0u));
        public uint Channels
        {
            get { return (uint)GetValue(ChannelsProperty); }
            set { SetValue(ChannelsProperty, value); }
        }


        /// <summary>
        /// Stays at AudioType.None until an AudioSourceInfo is assigned or the property is set
        /// directly.
        /// </summary>
        public static readonly DependencyProperty SampleTypeProperty =
                        DependencyProperty.Register("SampleType",
                        typeof(AudioType),
                        typeof(ChannelMixerControlBase),
                        new UIPropertyMetadata(AudioType.None));
        public AudioType SampleType
        {
            get { return (AudioType)GetValue(SampleTypeProperty); }
            set { SetValue(SampleTypeProperty, value); }
        }

        /// <summary>
        /// Holds the value object that the level editor works on; assigning it triggers the hint
        /// defaulting below.
        /// </summary>
        public static readonly DependencyProperty AudioLevelValuePropertyProperty =
            DependencyProperty.Register("AudioLevelValueProperty",
                typeof(ValuePropertyBase),
                typeof(ChannelMixerControlBase),
                new PropertyMetadata(OnAudioLevelValuePropertyChanged));
        public ValuePropertyBase AudioLevelValueProperty
        {
            get { return (ValuePropertyBase)GetValue(AudioLevelValuePropertyProperty); }
            set { SetValue(AudioLevelValuePropertyProperty, value); }
        }
        /// <summary>
        /// Acts only when the new value is a ValuePropertyBase whose Hint is null or empty. An
        /// existing hint is kept, and a null value is ignored. The hint is written onto the shared
        /// object itself, so every other user of that object sees it too.
        /// </summary>
        private static void OnAudioLevelValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ValuePropertyBase obj && string.IsNullOrEmpty(obj.Hint))
            {
                obj.Hint = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.ClipEditorComponents.ChannelMixerControl.InspectorItemComboSlider");
            }
        }
    }
}
