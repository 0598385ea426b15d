/*
 * A combo box item that carries a PlaybackMode and a DefaultPlaybackMode as dependency properties,
 * both defaulting to PS_Default. Only a change to DefaultPlaybackMode recomputes IsDefault, by
 * comparing the two modes; changing PlaybackMode alone leaves IsDefault as it was. For example, an
 * item with PlaybackMode X whose DefaultPlaybackMode is then set to X gets IsDefault true, and
 * setting it to any other mode gives false. HiddenTooltip is an independent object property with
 * no callback.
 */
using System.Windows.Controls;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// a combo box item that carries a playback display mode and marks itself as default when it matches the default mode
    /// </summary>
    public class PlaybackComboBoxItem : DescriptionComboBoxItem
    {
        ////custom dp
        public static readonly DependencyProperty PlaybackModeProperty = DependencyProperty.Register("PlaybackMode", typeof(PlaybackDisplayMode), typeof(PlaybackComboBoxItem), new PropertyMetadata(PlaybackDisplayMode.PS_Default));
        /// <summary>
        /// The callback runs only when the value actually changes, so PlaybackMode must be set
        /// before DefaultPlaybackMode for IsDefault to be computed against it.
        /// </summary>
        public static readonly DependencyProperty DefaultPlaybackModeProperty = DependencyProperty.Register("DefaultPlaybackMode", typeof(PlaybackDisplayMode), typeof(PlaybackComboBoxItem), new PropertyMetadata(PlaybackDisplayMode.PS_Default, new PropertyChangedCallback(DefaultPlaybackModeChanged)));

        public PlaybackDisplayMode PlaybackMode
        {
            get { return (PlaybackDisplayMode)GetValue(PlaybackModeProperty); }
            set { SetValue(PlaybackModeProperty, value); }
        }


        public PlaybackDisplayMode DefaultPlaybackMode
        {
            get { return (PlaybackDisplayMode)GetValue(DefaultPlaybackModeProperty); }
            set { SetValue(DefaultPlaybackModeProperty, value); }
        }

        private static void DefaultPlaybackModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlaybackComboBoxItem item = d as PlaybackComboBoxItem;
            if (item != null)
            {
                item.IsDefault = ((item.PlaybackMode == item.DefaultPlaybackMode));
            }
        }


        /// <summary>
        /// No metadata is given, so the default value is null.
        /// </summary>
        public static readonly DependencyProperty HiddenTooltipProperty = DependencyProperty.Register("HiddenTooltip", typeof(object), typeof(PlaybackComboBoxItem));
        [System.ComponentModel.Category("Appearance")]
        [Localizability(LocalizationCategory.ToolTip)]
        public object HiddenTooltip
        {
            get { return GetValue(HiddenTooltipProperty); }
            set { SetValue(HiddenTooltipProperty, value); }
        }
    }
}
