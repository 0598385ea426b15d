/*
 * Declares a Button subclass whose only members are WPF dependency properties: an integer state,
 * two icon geometries, image resource keys, glow and mask colours, a canvas size and a flag about
 * keeping the style when content changes. The class has no logic that reads or acts on any of
 * them; it only stores them, so that a template, style or binding can set and use them. Every
 * property is registered on StateButton with a default value, and each CLR property only forwards
 * to GetValue or SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A button that shows one of its states: the default icon in state 0, the change icon in any other state.
    /// </summary>
    public class StateButton : Button
    {
        /// <summary>
        /// The values of State of a two-state button.
        /// </summary>
        public static class ButtonState
        {
            /// <summary>
            /// Up matches the registered default of State, so a new button starts in state Up.
            /// </summary>
            public const int Up = 0;
            public const int Down = 1;
        }
        /// <summary>
        /// State is an int rather than a bool, so it can hold more than the two values named in
        /// ButtonState.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            "State", typeof(int), typeof(StateButton), new PropertyMetadata(0));

        /// <summary>
        /// WPF bindings, styles and animations set the value through StateProperty and do not call
        /// this setter, so logic added to a setter here would not run for them.
        /// </summary>
        public int State
        {
            get { return (int)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// The icon geometries default to null, so no icon is set until one is assigned.
        /// </summary>
        public static readonly DependencyProperty StateDefaultIconProperty = DependencyProperty.Register(
            "StateDefaultIcon", typeof(Geometry), typeof(StateButton), new PropertyMetadata(null));

        public Geometry StateDefaultIcon
        {
            get { return (Geometry)GetValue(StateDefaultIconProperty); }
            set { SetValue(StateDefaultIconProperty, value); }
        }

        public static readonly DependencyProperty StateChangeIconProperty = DependencyProperty.Register(
            "StateChangeIcon", typeof(Geometry), typeof(StateButton), new PropertyMetadata(null));

        public Geometry StateChangeIcon
        {
            get { return (Geometry)GetValue(StateChangeIconProperty); }
            set { SetValue(StateChangeIconProperty, value); }
        }

        /// <summary>
        /// The four image key properties default to null, so no key is set unless one is assigned.
        /// </summary>
        public static readonly DependencyProperty StandardImageKeyProperty = DependencyProperty.Register(
            "StandardImageKey", typeof(string), typeof(StateButton), new PropertyMetadata(null));

        public string StandardImageKey
        {
            get { return (string)GetValue(StandardImageKeyProperty); }
            set { SetValue(StandardImageKeyProperty, value); }
        }

        public static readonly DependencyProperty StandardBackgroundImageKeyProperty = DependencyProperty.Register(
            "StandardBackgroundImageKey", typeof(string), typeof(StateButton), new PropertyMetadata(null));

        public string StandardBackgroundImageKey
        {
            get { return (string)GetValue(StandardBackgroundImageKeyProperty); }
            set { SetValue(StandardBackgroundImageKeyProperty, value); }
        }

        public static readonly DependencyProperty MaskImageKeyProperty = DependencyProperty.Register(
            "MaskImageKey", typeof(string), typeof(StateButton), new PropertyMetadata(null));

        public string MaskImageKey
        {
            get { return (string)GetValue(MaskImageKeyProperty); }
            set { SetValue(MaskImageKeyProperty, value); }
        }

        public static readonly DependencyProperty GlowImageKeyProperty = DependencyProperty.Register(
            "GlowImageKey", typeof(string), typeof(StateButton), new PropertyMetadata(null));

        public string GlowImageKey
        {
            get { return (string)GetValue(GlowImageKeyProperty); }
            set { SetValue(GlowImageKeyProperty, value); }
        }

        /// <summary>
        /// Both colours default to Transparent, so a glow or mask drawn with the default colour
        /// shows nothing.
        /// </summary>
        public static readonly DependencyProperty GlowColorProperty = DependencyProperty.Register(
            "GlowColor", typeof(Color), typeof(StateButton), new PropertyMetadata(Colors.Transparent));

        public Color GlowColor
        {
            get { return (Color)GetValue(GlowColorProperty); }
            set { SetValue(GlowColorProperty, value); }
        }

        public static readonly DependencyProperty MaskColorProperty = DependencyProperty.Register(
            "MaskColor", typeof(Color), typeof(StateButton), new PropertyMetadata(Colors.Transparent));

        public Color MaskColor
        {
            get { return (Color)GetValue(MaskColorProperty); }
            set { SetValue(MaskColorProperty, value); }
        }

        /// <summary>
        /// The default is written as 0.0 because WPF requires the default's type to match the
        /// registered type, and an int 0 for this double property would make registration throw.
        /// </summary>
        public static readonly DependencyProperty CanvasSizeProperty = DependencyProperty.Register(
            "CanvasSize", typeof(double), typeof(StateButton), new PropertyMetadata(0.0));

        public double CanvasSize
        {
            get { return (double)GetValue(CanvasSizeProperty); }
            set { SetValue(CanvasSizeProperty, value); }
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty RetainStyleOnContentChangedProperty = DependencyProperty.Register(
            "RetainStyleOnContentChanged", typeof(bool), typeof(StateButton), new PropertyMetadata(false));

        public bool RetainStyleOnContentChanged
        {
            get { return (bool)GetValue(RetainStyleOnContentChangedProperty); }
            set { SetValue(RetainStyleOnContentChangedProperty, value); }
        }
    }
}
