/*
 * Holds a media drop zone's state as dependency properties and mirrors each change to
 * INotifyPropertyChanged. Every property registers the same static OnChanged callback, which calls
 * the virtual OnPropertyChanged with the property's registered name. OnApplyTemplate looks up the
 * named template parts and keeps them in protected fields for derived classes to use. The command
 * properties are plain properties set by whoever hosts the control and raise no change notice.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Base of a drop zone: a control that takes dropped media and shows it as a preview, a
    /// thumbnail or a number, with a position slider, a mute button, a name editor and the list of
    /// its effects. The skin's template supplies the parts by name; a change of any of the
    /// properties below is told through OnPropertyChanged with the property's name.
    /// </summary>
    [TemplatePart(Name = PART_PreviewBorder, Type = typeof(Border))]
    [TemplatePart(Name = PART_ThumbnailBorder, Type = typeof(Border))]
    [TemplatePart(Name = PART_ShowNumberBorder, Type = typeof(Border))]
    [TemplatePart(Name = PART_SliderBorder, Type = typeof(Border))]
    [TemplatePart(Name = PART_Slider, Type = typeof(Slider))]
    [TemplatePart(Name = PART_MuteButton, Type = typeof(ButtonBase))]
    [TemplatePart(Name = PART_NameEditor, Type = typeof(TextBox))]
    public class BraverenDropzoneBase : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// These names must match the x:Name of elements in the control template; the TemplatePart
        /// attributes above declare the same names and types.
        /// </summary>
        private const string PART_PreviewBorder = "PART_PreviewBorder";
        private const string PART_ThumbnailBorder = "PART_ThumbnailBorder";
        private const string PART_ShowNumberBorder = "PART_ShowNumberBorder";
        private const string PART_SliderBorder = "PART_SliderBorder";
        private const string PART_Slider = "PART_Slider";
        private const string PART_MuteButton = "PART_MuteButton";
        private const string PART_NameEditor = "PART_NameEditor";

        /// <summary>
        /// Every property below passes OnChanged as its change callback, so a new value raises
        /// PropertyChanged with the name given here, which equals the CLR property name. WPF calls
        /// the callback only when the effective value differs, so setting the same value again
        /// raises nothing.
        /// </summary>
        public static readonly DependencyProperty IsShowNumProperty = DependencyProperty.Register(
            "IsShowNum", typeof(bool), typeof(BraverenDropzoneBase), new FrameworkPropertyMetadata(false, OnChanged));

        public static readonly DependencyProperty NumberProperty = DependencyProperty.Register(
            "Number", typeof(int), typeof(BraverenDropzoneBase), new FrameworkPropertyMetadata(0, OnChanged));

        public static readonly DependencyProperty RefreshEnableProperty = DependencyProperty.Register(
            "RefreshEnable", typeof(bool), typeof(BraverenDropzoneBase), new FrameworkPropertyMetadata(true, OnChanged));

        /// <summary>
        /// Mute and IsScrubbing bind two-way by default, so a binding without a Mode writes changes
        /// made on the control back to its source.
        /// </summary>
        public static readonly DependencyProperty MuteProperty = DependencyProperty.Register(
            "Mute", typeof(bool), typeof(BraverenDropzoneBase),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChanged));

        public static readonly DependencyProperty IsScrubbingProperty = DependencyProperty.Register(
            "IsScrubbing", typeof(bool), typeof(BraverenDropzoneBase),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChanged));

        public static readonly DependencyProperty PasteEnableProperty = DependencyProperty.Register(
            "PasteEnable", typeof(bool), typeof(BraverenDropzoneBase), new FrameworkPropertyMetadata(false, OnChanged));

        public static readonly DependencyProperty RemoveMediaEnableProperty = DependencyProperty.Register(
            "RemoveMediaEnable", typeof(bool), typeof(BraverenDropzoneBase), new FrameworkPropertyMetadata(false, OnChanged));

        /// <summary>
        /// A list is compared by reference, so adding to or removing from the same instance raises
        /// no change; only assigning another list, or null, does. The default null means no
        /// effects.
        /// </summary>
        public static readonly DependencyProperty FilterInfoListProperty = DependencyProperty.Register(
            "FilterInfoList", typeof(List<BraverenDropzoneBaseFilterInfo>), typeof(BraverenDropzoneBase), new FrameworkPropertyMetadata(null, OnChanged));

        /// <summary>
        /// These stay null until a template is applied. They also stay null for a part the template
        /// lacks or gives another type, because the lookups use as, so code using them must test
        /// for null.
        /// </summary>
        protected Border _previewBorder;
        protected Border _thumbnailBorder;
        protected Border _showNumberBorder;
        protected Border _sliderBorder;
        protected Slider _slider;
        protected ButtonBase _muteButton;
        protected TextBox _nameEditor;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Shows Number instead of the media.</summary>
        public bool IsShowNum
        {
            get { return (bool)GetValue(IsShowNumProperty); }
            set { SetValue(IsShowNumProperty, value); }
        }

        public int Number
        {
            get { return (int)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        /// <summary>While false the shown media is not loaded or released.</summary>
        public bool RefreshEnable
        {
            get { return (bool)GetValue(RefreshEnableProperty); }
            set { SetValue(RefreshEnableProperty, value); }
        }

        public bool Mute
        {
            get { return (bool)GetValue(MuteProperty); }
            set { SetValue(MuteProperty, value); }
        }

        /// <summary>True while a row of changes is made of which only the last counts.</summary>
        public bool IsScrubbing
        {
            get { return (bool)GetValue(IsScrubbingProperty); }
            set { SetValue(IsScrubbingProperty, value); }
        }

        public bool PasteEnable
        {
            get { return (bool)GetValue(PasteEnableProperty); }
            set { SetValue(PasteEnableProperty, value); }
        }

        public bool RemoveMediaEnable
        {
            get { return (bool)GetValue(RemoveMediaEnableProperty); }
            set { SetValue(RemoveMediaEnableProperty, value); }
        }

        /// <summary>The effects to list, or null for none.</summary>
        public List<BraverenDropzoneBaseFilterInfo> FilterInfoList
        {
            get { return (List<BraverenDropzoneBaseFilterInfo>)GetValue(FilterInfoListProperty); }
            set { SetValue(FilterInfoListProperty, value); }
        }

        /// <summary>
        /// Setting one of these commands raises no PropertyChanged, so a binding that reads them is
        /// not told of a later change.
        /// </summary>
        public System.Windows.Input.ICommand ClearMediaCommand { get; set; }

        public System.Windows.Input.ICommand DeleteEffectsCommand { get; set; }

        public System.Windows.Input.ICommand EditNameCommand { get; set; }

        public System.Windows.Input.ICommand DeleteMotionTrackCommand { get; set; }

        public System.Windows.Input.ICommand PasteCommand { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Runs again whenever a new template is applied, so the fields always point into the
            // current template's tree.
            _previewBorder = GetTemplateChild(PART_PreviewBorder) as Border;
            _thumbnailBorder = GetTemplateChild(PART_ThumbnailBorder) as Border;
            _showNumberBorder = GetTemplateChild(PART_ShowNumberBorder) as Border;
            _sliderBorder = GetTemplateChild(PART_SliderBorder) as Border;
            _slider = GetTemplateChild(PART_Slider) as Slider;
            _muteButton = GetTemplateChild(PART_MuteButton) as ButtonBase;
            _nameEditor = GetTemplateChild(PART_NameEditor) as TextBox;
        }

        /// <summary>
        /// Copying the event to a local means the null test and the call see the same delegate,
        /// even if a handler is removed in between.
        /// </summary>
        protected virtual void OnPropertyChanged(string propname)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propname));
            }
        }

        /// <summary>
        /// The cast holds because each property is registered with this class as owner;
        /// e.Property.Name is the name passed to Register.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BraverenDropzoneBase)d).OnPropertyChanged(e.Property.Name);
        }
    }
}
