/*
 * Code-behind for a video format picker whose aspect, size, frame rate and 2D/3D combo boxes
 * narrow the preset list step by step. On load the aspect list is built and preselected from the
 * current format, then size, frame rate and stereo mode are selected to match it. The aspect, size
 * and stereo handlers refill the lists that depend on them and reselect, and choosing a frame rate
 * stores that preset and its format as the new selection. selectedVF is the shared state every
 * filter and match reads, and it is read as soon as the control loads.
 */
using System.Windows;
using System.Windows.Controls;

using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using static Braveren.RenroTia.ElromexTools.VideoFormatPresets;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for ResolutionControl.xaml
    /// </summary>
    public partial class ResolutionControl
    {
        #region Dependency properties

        public static readonly DependencyProperty SequenceModelProperty = DependencyProperty.Register(
            "SequenceModel", 
            typeof(SequenceModel), 
            typeof(ResolutionControl), 
            new UIPropertyMetadata(null));

        public SequenceModel SequenceModel
        {
            get { return (SequenceModel)GetValue(SequenceModelProperty); }
            set { SetValue(SequenceModelProperty, value); }
        }

        #endregion Dependency properties

        public ResolutionControl()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Reads and writes the same field that the frame rate handler replaces, so after the user
        /// picks a frame rate this returns that preset's format.
        /// </summary>
        public VideoFormat SelectedVideoFormat
        {
            get { return selectedVF; }
            set { selectedVF = value; }
        }

        /// <summary>
        /// Size is chosen before frame rate because the frame rate list is filled from the selected
        /// size's preset.
        /// </summary>
        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            FillStereoscopicComboBox();
            InitAspectComboBox();
            SelectSize();
            SelectFramerate();
            SelectStereoscopicMode();
        }

        /// <summary>
        /// Acts only when nothing is selected, as after the list was cleared; index 1 is the 3D
        /// entry and index 0 the 2D entry.
        /// </summary>
        private void SelectStereoscopicMode()
        {
            if (stereoscopicComboBox.SelectedItem == null && stereoscopicComboBox.Items.Count >= 1)
            {
                // If the format asks for 3D but only the 2D entry exists, the 2D entry is taken.
                if (selectedVF.StereoscopicType.HasValue && selectedVF.StereoscopicType.Value == StereoscopicType.SBS_100 && stereoscopicComboBox.Items.Count > 1)
                {
                    stereoscopicComboBox.SelectedItem = stereoscopicComboBox.Items[1];
                }
                else
                {
                    stereoscopicComboBox.SelectedItem = stereoscopicComboBox.Items[0];
                }
            }
        }

        /// <summary>
        /// 21:9 and square aspects offer only 2D. Otherwise the 2D/3D pair is rebuilt only when the
        /// list holds one entry or none, so an existing pair and its selection survive a change
        /// between the other aspects.
        /// </summary>
        private void FillStereoscopicComboBox()
        {
            if (widescreen21AspectCBItem.IsSelected == true || squareAspectCBItem.IsSelected == true)
            {
                stereoscopicComboBox.Items.Clear();
                stereoscopicComboBox.Items.Add(StringTranslator.GetString("ResolutionControl.2D"));
            }
            else if (stereoscopicComboBox.Items.Count <= 1)
            {
                stereoscopicComboBox.Items.Clear();
                stereoscopicComboBox.Items.Add(StringTranslator.GetString("ResolutionControl.2D"));
                stereoscopicComboBox.Items.Add(StringTranslator.GetString("ResolutionControl.3D"));
            }
        }

        /// <summary>
        /// Adds the aspect items in display order, the 21:9 and square entries only when the
        /// extended format feature is enabled. It then selects one by testing the current format
        /// against standard, 21:9, square and mobile in turn, and falls back to widescreen.
        /// </summary>
        private void InitAspectComboBox()
        {
            standartAspectCBItem.Content = StringTranslator.GetString("ResolutionControl.AspectCBItem");
            widescreenAspectCBItem.Content = StringTranslator.GetString("ResolutionControl.WidescreenCBItem");
            widescreen21AspectCBItem.Content = StringTranslator.GetString("ResolutionControl.Widescreen21CBItem");
            squareAspectCBItem.Content = StringTranslator.GetString("ResolutionControl.SquareCBItem");
            mobileAspectCBItem.Content = StringTranslator.GetString("ResolutionControl.MobileCBItem");

            aspectComboBox.Items.Add(standartAspectCBItem);
            aspectComboBox.Items.Add(widescreenAspectCBItem);

            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
            if (pixieHandler != null && pixieHandler.IsFeatureEnabled(PixieFeatureenum.Pixie_ExtendedFormatSelection))
            {
                aspectComboBox.Items.Add(widescreen21AspectCBItem);
                aspectComboBox.Items.Add(squareAspectCBItem);
            }

            aspectComboBox.Items.Add(mobileAspectCBItem);

            if (VideoFormatPresets.IsStandard(selectedVF))
            {
                standartAspectCBItem.IsSelected = true;
            }
            else if (VideoFormatPresets.IsWideScreen21(selectedVF))
            {
                widescreen21AspectCBItem.IsSelected = true;
            }
            else if (VideoFormatPresets.IsSuqare(selectedVF))
            {
                squareAspectCBItem.IsSelected = true;
            }
            else if (VideoFormatPresets.IsMobile(selectedVF))
            {
                mobileAspectCBItem.IsSelected = true;
            }
            else
            {
                widescreenAspectCBItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Sizes are refilled for the new aspect and reselected, then the stereo list is adjusted,
        /// since 21:9 and square drop the 3D entry.
        /// </summary>
        private void OnAspectCBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FillSizeComboBox();
            SelectSize();
            FillStereoscopicComboBox();
            SelectStereoscopicMode();
        }

        private void OnSizeCBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The size list is cleared during refills, so this handler can run with no selected
            // item.
            if (sizeComboBox.SelectedItem != null)
            {
                FillFrameratesComboBox(
                    ((Preset)((ComboBoxItem)sizeComboBox.SelectedItem).Tag).VideoSourceInfo.VideoFormat);
                SelectFramerate();
            }
        }

        private void OnStereoscopicComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 sets SBS_100; any other index, including -1 after the list is cleared, sets
            // None.
            if (stereoscopicComboBox.SelectedIndex == 1)
            {
                selectedVF.StereoscopicType = StereoscopicType.SBS_100;
            }
            else
            {
                selectedVF.StereoscopicType = StereoscopicType.None;
            }

            // Both lists filter on the stereo type just written into selectedVF, so they are
            // refilled before size and frame rate are reselected.
            FillFrameratesComboBox(selectedVF);
            FillSizeComboBox();
            SelectSize();
            SelectFramerate();
        }

        private void OnFramerateComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (framerateComboBox.SelectedItem != null)
            {
                // The chosen frame rate item carries the full preset, so its format becomes the
                // selection that later matches compare against.
                selectedVF = ((Preset)((ComboBoxItem)framerateComboBox.SelectedItem).Tag).VideoSourceInfo.VideoFormat;
                selectedPreset = (Preset) ((ComboBoxItem)framerateComboBox.SelectedItem).Tag;
            }
        }

        /// <summary>
        /// Picks a size in three steps: first an item with the same pixel width and height as the
        /// current format, else one whose preset has the same Standard as the last chosen preset,
        /// else the first item. Example: a current format of 1920 by 1080 selects the 1920 by 1080
        /// item if it is listed.
        /// </summary>
        private void SelectSize()
        {
            foreach (ComboBoxItem cbi in sizeComboBox.Items)
            {
                VideoFormat vf = ((Preset)cbi.Tag).VideoSourceInfo.VideoFormat;
                if (vf.PixelX == SelectedVideoFormat.PixelX && vf.PixelY == SelectedVideoFormat.PixelY)
                {
                    cbi.IsSelected = true;
                    break;
                }
            }

            if (sizeComboBox.SelectedItem == null && selectedPreset != null)
            {
                foreach (ComboBoxItem cbi in sizeComboBox.Items)
                {
                    Preset p = (Preset)cbi.Tag;
                    if (p.Standard == selectedPreset.Standard)
                    {
                        cbi.IsSelected = true;
                        break;
                    }
                }
            }

            if (sizeComboBox.SelectedItem == null)
            {
                sizeComboBox.SelectedIndex = 0;
            }

        }

        /// <summary>
        /// Matches only on frame length and interlacing, because the list already holds a single
        /// size; with no match the first entry is taken.
        /// </summary>
        private void SelectFramerate()
        {
            foreach (ComboBoxItem cbi in framerateComboBox.Items)
            {
                VideoFormat vf = ((Preset)cbi.Tag).VideoSourceInfo.VideoFormat;
                if (vf.FrameLength == SelectedVideoFormat.FrameLength && vf.InterlacedType == SelectedVideoFormat.InterlacedType)
                {
                    cbi.IsSelected = true;
                    break;
                }
            }

            if (framerateComboBox.SelectedItem == null)
            {
                framerateComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Keeps presets with the same pixel size, the same standard-or-not classification and the
        /// same stereo type as vf; each item shows the preset's Framerate and keeps the preset in
        /// Tag for the selection handlers.
        /// </summary>
        private void FillFrameratesComboBox(VideoFormat vf)
        {
            framerateComboBox.Items.Clear();

            for (int i = 0; i < Presets.Count; i++)
            {
                VideoFormat currentVF = Presets[i].VideoSourceInfo.VideoFormat;
                if (currentVF.PixelX == vf.PixelX && currentVF.PixelY == vf.PixelY
                    && VideoFormatPresets.IsStandard(vf) == VideoFormatPresets.IsStandard(currentVF)
                    && currentVF.StereoscopicType == vf.StereoscopicType ) 
                {
                    ComboBoxItem currentItem = new ComboBoxItem();
                    currentItem.Content = Presets[i].Framerate;
                    currentItem.Tag = Presets[i];
                    framerateComboBox.Items.Add(currentItem);
                }
            }
        }

        /// <summary>
        /// Keeps one item per pixel size among presets whose aspect class matches the selected
        /// aspect item and whose stereo type matches selectedVF; formats in none of the named
        /// classes belong to the plain widescreen item.
        /// </summary>
        private void FillSizeComboBox()
        {
            sizeComboBox.Items.Clear();

            for (int i = 0; i < Presets.Count; i++)
            {
                VideoFormat vf = Presets[i].VideoSourceInfo.VideoFormat;
                if (!IsSizeCBContainPreset(vf) && ( (VideoFormatPresets.IsStandard(vf) && standartAspectCBItem.IsSelected)
                                                 || (VideoFormatPresets.IsWideScreen21(vf) && widescreen21AspectCBItem.IsSelected)
                                                 || (VideoFormatPresets.IsSuqare(vf) && squareAspectCBItem.IsSelected)
                                                 || (VideoFormatPresets.IsMobile(vf) && mobileAspectCBItem.IsSelected) || 
                                                     (!VideoFormatPresets.IsStandard(vf) && !VideoFormatPresets.IsWideScreen21(vf) &&
                                                      !VideoFormatPresets.IsMobile(vf) && !VideoFormatPresets.IsSuqare(vf) &&
                                                      widescreenAspectCBItem.IsSelected) 
                                                )
                    && vf.StereoscopicType == selectedVF.StereoscopicType
                    ) 
                {
                    // Ultra high definition sizes are listed only on a 64-bit OS.
                    if (OSVersionUtil.Is64BitOS || !VideoFormatPresets.IsUltraHighDefinition(vf)) 
                    {
                        ComboBoxItem currentItem = new ComboBoxItem();
                        currentItem.Content = Presets[i].Size;
                        currentItem.Tag = Presets[i];
                        sizeComboBox.Items.Add(currentItem);
                    }
                }
            }
        }

        /// <summary>
        /// Deduplicates by pixel size, so when several presets share a size, the first one in
        /// Presets order supplies the item and its Tag.
        /// </summary>
        private bool IsSizeCBContainPreset(VideoFormat vf)
        {
            foreach (ComboBoxItem cbi in sizeComboBox.Items)
            {
                VideoFormat currentVf = ((Preset)cbi.Tag).VideoSourceInfo.VideoFormat;
                if (currentVf.PixelX == vf.PixelX && currentVf.PixelY == vf.PixelY)
                    return true;
            }
            return false;
        }

        VideoFormat selectedVF;
        /// <summary>
        /// Last preset chosen through the frame rate list; SelectSize falls back to its Standard
        /// when no size matches exactly.
        /// </summary>
        private Preset selectedPreset;

        /// <summary>
        /// These aspect items are created here and added in InitAspectComboBox; their IsSelected
        /// flags act as the aspect filter for sizes and stereo modes.
        /// </summary>
        ComboBoxItem standartAspectCBItem = new ComboBoxItem();
        ComboBoxItem widescreenAspectCBItem = new ComboBoxItem();
        ComboBoxItem widescreen21AspectCBItem = new ComboBoxItem();
        ComboBoxItem squareAspectCBItem = new ComboBoxItem();
        ComboBoxItem mobileAspectCBItem = new ComboBoxItem();
    }
}
