/*
 * Lists, applies, matches and saves panorama presets for the EffectModel in the control's
 * DataContext. The combo box holds a default item at index 0, one StateButton per XML file in an
 * operator-specific folder under the user's Personal folder, and, for the two double-fisheye
 * operators, a built-in Samsung Gear 360 item tagged "SamsungGear360". Clicking an item resets the
 * effect's keyframes to the operator defaults, then sends the preset's keyframes as ModifyKeyframe
 * actions through an interpolation command. After load, and on each "UpdatePreset" notification,
 * FindMatchPreset compares the current parameters with the defaults, the Gear 360 constants and
 * each file, and selects the item that matches. The shared _defaultPath is set by
 * CreateDirectoryIfNotExists and must be set before GetDefaultFolder, or any code that lists
 * files, reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;

using Api = Braveren.RenroTia.Api;
using PinnacleServices = Braveren.TaltaNia;
using Util = Braveren.RenroTia.EditorComponents.Util;
using System.ComponentModel;
using System.Xml;

using IAppSettings = Braveren.AppFramework.ISettings;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Interaction logic for PanoramaPresetsControl.xaml
    /// </summary>
    public partial class PanoramaPresetsControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Folder holding the preset files for the current effect's operator.
        /// CreateDirectoryIfNotExists sets it and GetDefaultFolder reads it, so the folder is only
        /// right once the former has run for the current DataContext.
        /// </summary>
        string _defaultPath;
        /// <summary>
        /// Settings section (_tag_path) and key (_tag_index) under which the Unloaded handler
        /// writes the selected combo index.
        /// </summary>
        string _tag_path = "PanoramaTag";
        string _tag_index = "CurPreset";

        public PanoramaPresetsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes to the effect's PropertyChanged so that an "UpdatePreset" notification
        /// re-selects the matching item. The Unloaded handler removes the same handler. Without an
        /// EffectModel as DataContext, nothing is subscribed.
        /// </summary>
        private void _this_Loaded(object sender, RoutedEventArgs e)
        {
            EffectModel effect = this.DataContext as EffectModel;
            if (effect == null)
                return;

            effect.PropertyChanged += OnEffectModelPropertyChanged;
                        
            IAppSettings settings = PublicInterface.Get<IAppSettings>();
        }

        /// <summary>
        /// Only the "UpdatePreset" property name triggers re-matching. Other property changes are
        /// ignored.
        /// </summary>
        private void OnEffectModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UpdatePreset")
            {
                InitPreset();
            }
        }

        /// <summary>
        /// FindMatchPreset returns -1 when nothing matches, which leaves the combo box with no
        /// selected item.
        /// </summary>
        private void InitPreset()
        {
            PanoramaComboBox.SelectedIndex = FindMatchPreset();
        }

        /// <summary>
        /// Walks the items in list order and returns the index of the first match. The default item
        /// is tested first, then, for each preset button, the Gear 360 tag before its file. Returns
        /// -1 when there is no EffectModel or effect property, when the list is empty, or when no
        /// item matches.
        /// </summary>
        private int FindMatchPreset()
        {
            EffectModel effect = this.DataContext as EffectModel;
            if (effect == null || effect.TheEffectProperty == null || PanoramaComboBox == null || PanoramaComboBox.Items == null || PanoramaComboBox.Items.Count == 0)
                return -1;

            foreach (var item in PanoramaComboBox.Items)
            {
                if (item is System.Windows.Controls.ComboBoxItem)
                {
                    // It was some other item, which is not a stateButton
                    var cbItem = item as System.Windows.Controls.ComboBoxItem;
                    // The default entry is a ComboBoxItem wrapping a StateButton named "default".
                    // The hard-coded 0 relies on that entry being first, the same layout
                    // GetItemIndex assumes by starting at 1.
                    if (cbItem.Content is StateButton && (cbItem.Content as StateButton).Name == "default" && IsDefaultPreset())
                    {
                        // this is the default preset
                        return 0;
                    }
                    continue;
                }

                if (item is StateButton)
                {
                    StateButton preset = item as StateButton;

                    // Only AddSamsungGear360 sets this tag. SaveButton_Click can clear it, after
                    // which the item is matched through its file like any other preset.
                    if ((preset as StateButton).Tag as string == "SamsungGear360" && IsSamsungGear360Preset())
                    {
                        // this is "Samsung Gear 360" preset
                        return PanoramaComboBox.Items.IndexOf(item);
                    }

                    // The button's text is the file name without extension, so IsPreset can find
                    // the file again from it.
                    if (IsPreset((preset as StateButton).Content as string))
                    {
                        return PanoramaComboBox.Items.IndexOf(item);
                    }
                }

            }

            return -1;
        }

        /// <summary>
        /// Scans the preset's child elements in order and returns the first whose parameter-ID
        /// attribute equals id, or null if none does. The foreach casts each child to XmlElement,
        /// and int.Parse throws if the attribute is empty or not a number.
        /// </summary>
        XmlElement FindParameterInPreset(XmlElement preset, int id)
        {
            foreach (XmlElement ele in preset.ChildNodes)
            {
                int paraID = int.Parse(ele.GetAttribute(Braveren.TaltaNia.OperatorXMLTags.UIDesc_Preset_Parameter_ID));
                if (paraID == id)
                    return ele;
            }

            return null;
        }

        /// <summary>
        /// Compares each file name without extension to presetName with exact, case-sensitive
        /// string equality, and the first hit in GetFiles order wins. It returns null when no file
        /// matches. In IsPreset, that null makes GetPresetFromFile fail to load and return null, so
        /// the preset counts as not matching.
        /// </summary>
        string FindPresetFileNameByPresetName(string presetName)
        {
            CreateDirectoryIfNotExists();
            DirectoryInfo directoryInfo = GetDefaultFolder();
            foreach (var item in directoryInfo.GetFiles())
            {
                if (Path.GetFileNameWithoutExtension(item.Name) == presetName)
                {
                    return item.FullName;
                }
            }
            return null;
        }


        /// <summary>
        /// True when the effect's current parameters equal the named file preset. A parameter
        /// listed in the file must have keyframes enabled, with the same count, times and values as
        /// the keyframes rebuilt from the file; only times and values are compared. A parameter
        /// missing from the file must equal the operator's default through CompareParameter. It
        /// returns false if the file, the operator properties or the root movie model can't be
        /// found.
        /// </summary>
        bool IsPreset(string presetName)
        {
            Braveren.TaltaNia.IOperatorManager om = PublicInterface.Get<Braveren.TaltaNia.IOperatorManager>();
            EffectModel effect = this.DataContext as EffectModel;
            if (effect == null || om == null)
                return false;

            // The root model's FrameLength is needed to align the rebuilt keyframe times, just as
            // button_Click does when applying. This keeps the time comparison below exact.
            IMovieEditorModel mmodel = effect.FindRootModel() as IMovieEditorModel;
            if (mmodel == null)
                return false;

            Braveren.TaltaNia.IOperatorProperty property = om.GetOperatorProperties(effect.TheEffectProperty.ID);
            if (property == null)
                return false;

            // GetPresetFromFile returns the preset element, the first child of the document root's
            // first child, or null on any failure.
            XmlElement preset = GetPresetFromFile(FindPresetFileNameByPresetName(presetName));
            if (preset == null)
                return false;
            IList<Braveren.TaltaNia.IParameter> parameters = effect.TheEffectProperty.Parameters;
            foreach (var par in parameters)
            {
                // skip in/out
                if (par.ID == 1000 || par.ID == 1001)
                    continue;

                XmlElement pele = FindParameterInPreset(preset, par.ID);
                if (pele != null)
                {
                    List<Braveren.TaltaNia.Keyframe> kfs = new List<Braveren.TaltaNia.Keyframe>();
                    foreach (XmlElement ele in pele.ChildNodes)
                    {
                        // InvariantCulture makes "0.5" parse with a dot in every user locale. The
                        // position attribute is a fraction of the effect: 0.5 with a Duration of 4
                        // gives 2, which is then aligned to the frame length.
                        double value = Convert.ToDouble(ele.GetAttribute(Braveren.TaltaNia.OperatorXMLTags.UIDesc_Preset_Keyframe_Value), System.Globalization.CultureInfo.InvariantCulture);
                        double pos = Convert.ToDouble(ele.GetAttribute(Braveren.TaltaNia.OperatorXMLTags.UIDesc_Preset_Keyframe_Position), System.Globalization.CultureInfo.InvariantCulture) * effect.TheEffectProperty.Duration;
                        string type = ele.GetAttribute(Braveren.TaltaNia.OperatorXMLTags.UIDesc_Preset_Keyframe_Interpolation);

                        Braveren.TaltaNia.InterpolationTypes intType = Braveren.TaltaNia.InterpolationTypes.Default;
                        // An interpolation text other than "Hold", "Linear" or "Bezier", including
                        // an empty attribute, keeps InterpolationTypes.Default.
                        switch (type)
                        {
                            case "Hold":
                                intType = Braveren.TaltaNia.InterpolationTypes.Hold;
                                break;
                            case "Linear":
                                intType = Braveren.TaltaNia.InterpolationTypes.linear;
                                break;
                            case "Bezier":
                                intType = Braveren.TaltaNia.InterpolationTypes.spline;
                                break;
                        }

                        
                        kfs.Add(new Braveren.TaltaNia.Keyframe(new Braveren.TaltaNia.ParameterPoint(new Braveren.TaltaNia.TypedParameterValue<double>(Braveren.TaltaNia.ParameterType.Real, value), new Braveren.TaltaNia.MTime(pos).Align(mmodel.FrameLength)), null, intType));
                    }

                    // A parameter present in the file can only match if it is keyframed and has
                    // exactly as many keyframes as the file lists.
                    if (!par.KeyframesEnabled || par.Keyframes == null || par.Keyframes.Count != kfs.Count)
                        return false;

                    // Keyframes are paired by index. This assumes the file lists them in the same
                    // order as the parameter stores them.
                    for (int i = 0; i < kfs.Count; i++)
                    {
                        if (par.Keyframes[i].key.Time != kfs[i].key.Time)
                            return false;

                        if (!CompareValue(par.Keyframes[i].key.Value, kfs[i].key.Value, par.ValueType))
                            return false;
                    }
                }
                else
                {
                    // Parameters that the file doesn't mention are compared against a fresh
                    // default from the operator manager.
                    Braveren.TaltaNia.IParameter operatorParam = property.Parameters.First(t => t.ID == par.ID);
                    if (operatorParam != null)
                    {
                        if (!CompareParameter(par, operatorParam))
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// True when the effect holds the built-in Gear 360 values. These are fixed values at time
        /// zero on six parameter IDs, and every other parameter except in/out stays at its default.
        /// Only the two double-fisheye operators can match; any other operator returns false. Only
        /// the first keyframe of each listed parameter is checked, with exact double equality. The
        /// values ApplySamsungGear360 writes are the same literals, so they compare equal.
        /// </summary>
        bool IsSamsungGear360Preset()
        {
            Braveren.TaltaNia.IOperatorManager om = PublicInterface.Get<Braveren.TaltaNia.IOperatorManager>();
            EffectModel effect = this.DataContext as EffectModel;
            if (effect == null || om == null)
                return false;

            Braveren.TaltaNia.IOperatorProperty property = om.GetOperatorProperties(effect.TheEffectProperty.ID);
            if (property == null)
                return false;

            IList<Braveren.TaltaNia.IParameter> parameters = effect.TheEffectProperty.Parameters;
            List<int> ranges = null;
            List<double> values = null;
            // ranges and values are parallel lists: the value for an ID is at the same position as
            // the ID. For the Standard operator, ID 5 is at index 2, so its first keyframe must
            // hold 0.25. These lists must stay in step with the actions in ApplySamsungGear360.
            if (effect.TheEffectProperty.ID.Operator.Equals(ElromexTools.JalreVia.DoubleFisheyeToEquirectangularGuid))
            {
                ranges = new List<int>() { 0, 1, 2, 3, 4, 5 };
                values = new List<double>() { 190, 0.5, 0.25, 0.5, 0.75, 0.5 };
            }
            else if (effect.TheEffectProperty.ID.Operator.Equals(ElromexTools.JalreVia.DoubleFisheyeToStandardGuid))
            {
                ranges = new List<int>() { 3, 4, 5, 6, 7, 8 };
                values = new List<double>() { 190, 0.5, 0.25, 0.5, 0.75, 0.5 };
            }
            else
            {
                return false;
            }
            
            foreach (var par in parameters)
            {
                // skip in/out
                if (par.ID == 1000 || par.ID == 1001)
                    continue;
                
                if (ranges.Contains(par.ID))
                {
                    // The parameter must be keyframed, and its first keyframe must sit at
                    // MTime.Zero and hold a double equal to the expected value. Later keyframes
                    // are not examined.
                    if (!par.KeyframesEnabled || par.Keyframes == null || par.Keyframes.Count == 0
                        || par.Keyframes[0].key.Time != Braveren.TaltaNia.MTime.Zero
                        || !(par.Keyframes[0].key.Value is Braveren.TaltaNia.TypedParameterValue<double>)
                        || (par.Keyframes[0].key.Value as Braveren.TaltaNia.TypedParameterValue<double>).Value != values[ranges.IndexOf(par.ID)])
                        return false;
                }
                else
                {
                    Braveren.TaltaNia.IParameter operatorParam = property.Parameters.First(t => t.ID == par.ID);
                    if (operatorParam != null)
                    {
                        if (!CompareParameter(par, operatorParam))
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// True when every parameter except in/out equals the operator's default as judged by
        /// CompareParameter. An effect with no other parameters counts as default.
        /// </summary>
        bool IsDefaultPreset()
        {
            Braveren.TaltaNia.IOperatorManager om = PublicInterface.Get<Braveren.TaltaNia.IOperatorManager>();
            EffectModel effect = this.DataContext as EffectModel;
            if (effect == null || om == null)
                return false;

            Braveren.TaltaNia.IOperatorProperty property = om.GetOperatorProperties(effect.TheEffectProperty.ID);
            if (property == null)
                return false;

            IList<Braveren.TaltaNia.IParameter> parameters = effect.TheEffectProperty.Parameters;
            foreach(var par in parameters)
            {
                // skip in/out
                if (par.ID == 1000 || par.ID == 1001)
                    continue;

                Braveren.TaltaNia.IParameter operatorParam = property.Parameters.First(t => t.ID == par.ID);
                if (operatorParam != null)
                {
                    if (!CompareParameter(par, operatorParam))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Decides equality by keyframing mode. Two null parameters are equal, and one null
        /// parameter is not. If neither is keyframed, the value types must match and so must the
        /// values at time 0. If both are keyframed, the counts must match, and each index must
        /// agree on interpolation, time interpolation, time and value. If only one is keyframed, it
        /// must have exactly one keyframe at time zero whose value equals the other's value at 0.
        /// For example, a single key of 0.5 at time zero equals an unkeyed 0.5, but adding a second
        /// key makes them differ.
        /// </summary>
        bool CompareParameter(Braveren.TaltaNia.IParameter first, Braveren.TaltaNia.IParameter second)
        {
            if(first == null && second == null)
                return true;

            if (first == null || second == null)
                return false;

            if (!first.KeyframesEnabled && !second.KeyframesEnabled)
            {
                if (first.ValueType != second.ValueType)
                    return false;

                // The value type of the first parameter decides how both values are compared.
                return CompareValue(first.InterpolatedValue(0), second.InterpolatedValue(0), first.ValueType);
            }
            else if (first.KeyframesEnabled && second.KeyframesEnabled)
            {
                if (first.Keyframes.Count != second.Keyframes.Count)
                    return false;

                int count = first.Keyframes.Count;
                int i = 0;
                while (i < count)
                {
                    if (first.Keyframes[i].Interpolation != second.Keyframes[i].Interpolation
                        || first.Keyframes[i].TimeInterpolation != second.Keyframes[i].TimeInterpolation
                        || first.Keyframes[i].key.Time != second.Keyframes[i].key.Time)
                        return false;

                    if (!CompareValue(first.Keyframes[i].key.Value, second.Keyframes[i].key.Value, first.ValueType))
                        return false;

                    i++;
                }
            }
            else if (first.KeyframesEnabled && !second.KeyframesEnabled)
            {
                // A keyframed parameter can only equal an unkeyed one if it holds a single
                // keyframe at time zero.
                if (first.Keyframes.Count != 1)
                    return false;

                if (first.Keyframes[0].key.Time != Braveren.TaltaNia.MTime.Zero)
                    return false;

                if (!CompareValue(first.Keyframes[0].key.Value, second.InterpolatedValue(0), first.ValueType))
                    return false;
            }
            else
            {
                if (second.Keyframes.Count != 1)
                    return false;

                if (second.Keyframes[0].key.Time != Braveren.TaltaNia.MTime.Zero)
                    return false;

                if (!CompareValue(second.Keyframes[0].key.Value, first.InterpolatedValue(0), first.ValueType))
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// Compares two parameter values by valueType. Integer and Real values are unwrapped from
        /// their typed wrappers and compared with exact ==. If either value has a different wrapper
        /// type, control falls out of the switch. That path, and any other value type, shows a
        /// message box and returns false.
        /// </summary>
        bool CompareValue(Braveren.TaltaNia.ParameterValue v1, Braveren.TaltaNia.ParameterValue v2, Braveren.TaltaNia.ParameterType valueType)
        {
            switch (valueType)
            {
                case Braveren.TaltaNia.ParameterType.Integer:
                    {
                        if ((v1 is Braveren.TaltaNia.TypedParameterValue<int>) && (v2 is Braveren.TaltaNia.TypedParameterValue<int>))
                            return (v1 as Braveren.TaltaNia.TypedParameterValue<int>).Value == (v2 as Braveren.TaltaNia.TypedParameterValue<int>).Value;
                    }
                    break;
                case Braveren.TaltaNia.ParameterType.Real:
                    {
                        if ((v1 is Braveren.TaltaNia.TypedParameterValue<double>) && (v2 is Braveren.TaltaNia.TypedParameterValue<double>))
                            return (v1 as Braveren.TaltaNia.TypedParameterValue<double>).Value == (v2 as Braveren.TaltaNia.TypedParameterValue<double>).Value;
                    }
                    break;
                default:
                    System.Windows.MessageBox.Show("undeal type");
                    return false;
            }

            System.Windows.MessageBox.Show("undeal error");
            return false;
        }

        /// <summary>
        /// Removes the PropertyChanged handler added on load, then writes the selected index to the
        /// settings. Index 0, the default item, is not written. An index of -1, when nothing
        /// matched, is written.
        /// </summary>
        private void _this_Unloaded(object sender, RoutedEventArgs e)
        {
            EffectModel effect = this.DataContext as EffectModel;
            if (effect != null)
            {
                effect.PropertyChanged -= OnEffectModelPropertyChanged;
            }

            IAppSettings settings = PublicInterface.Get<IAppSettings>();
            if (settings == null)
                return;

            if (PanoramaComboBox.SelectedIndex != 0)
            {
                settings.WriteSettingInt(_tag_path, _tag_index, PanoramaComboBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Runs when the combo box loads. It finds the ScrollViewer inside the "PART_Popup" popup;
        /// if the template parts aren't found, it returns before any preset items are added. It
        /// then adds one item per preset file, adds the Gear 360 item, and selects the item
        /// matching the effect's current state.
        /// </summary>
        private void ComboLoaded(object sender, EventArgs e)
        {
            var comboBox = sender as BraverenComboBox;
            if (comboBox == null)
                return;

            var popup = VisualTree.FindChild(comboBox, "PART_Popup") as System.Windows.Controls.Primitives.Popup;
            if (popup == null || popup.Child == null)
                return;

            ScrollViewer scrollViewer = VisualTree.FindChild<ScrollViewer>(popup.Child);
            if (scrollViewer == null)
                return;

            // With CanContentScroll off, the ScrollViewer scrolls by pixels instead of by whole
            // items.
            scrollViewer.CanContentScroll = false;

            // Sets _defaultPath for this effect's operator and creates the folder, before
            // GetDefaultFolder reads it.
            CreateDirectoryIfNotExists();

            DirectoryInfo directoryInfo = GetDefaultFolder();
            foreach (var item in directoryInfo.GetFiles())
            {
                // Each file is loaded only to parse it. A file that fails to load is skipped and
                // not listed.
                XmlDocument doc = new XmlDocument();
                string fileName = Path.Combine(item.DirectoryName, item.Name);
                try
                {
                    doc.Load(fileName);
                }
                catch (System.Exception)
                {
                    continue;
                }
                XmlElement root = doc.FirstChild as XmlElement;

                // The item text is the file name without extension, which is the key IsPreset,
                // button_Click and GetItemIndex use to find the file again.
                AddItem(Path.GetFileNameWithoutExtension(item.Name));
            }

            // Files are listed first, so a file whose name equals the translated Gear 360 name is
            // found by GetItemIndex, and the built-in item is then not added.
            AddSamsungGear360();

            // AddItem selects each item it adds, so the last file would otherwise stay selected.
            // InitPreset replaces that with the item that actually matches, or -1.
            InitPreset();
        }

        /// <summary>
        /// Rebuilds _defaultPath from scratch on each call, so repeated calls do not nest folders.
        /// The path is the Personal folder, then a translated base folder, then, for the four
        /// fisheye operators, a translated subfolder. Both levels are created if missing. For other
        /// operators the base folder is used. Without an EffectModel, _defaultPath is left
        /// unchanged.
        /// </summary>
        private void CreateDirectoryIfNotExists()
        {
            EffectModel effect = this.DataContext as EffectModel;
            if (effect == null)
                return;

            _defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StringTranslator.GetString(@"Desktop.PanoramaPresetBraverenPath"));
            if (!Directory.Exists(_defaultPath))
            {
                Directory.CreateDirectory(_defaultPath);
            }

            if (effect.TheEffectProperty.ID.Operator.Equals(ElromexTools.JalreVia.SingleFisheyeToStandardGuid))
            {
                _defaultPath = Path.Combine(_defaultPath, StringTranslator.GetString(@"TimelineModel.MediaEditor.video360.SingleFisheyeToStandard"));
            }
            else if (effect.TheEffectProperty.ID.Operator.Equals(ElromexTools.JalreVia.SingleFisheyeToEquirectangularGuid))
            {
                _defaultPath = Path.Combine(_defaultPath, StringTranslator.GetString(@"TimelineModel.MediaEditor.video360.SingleFisheyeToEquirectangular"));
            }
            else if (effect.TheEffectProperty.ID.Operator.Equals(ElromexTools.JalreVia.DoubleFisheyeToStandardGuid))
            {
                _defaultPath = Path.Combine(_defaultPath, StringTranslator.GetString(@"TimelineModel.MediaEditor.video360.DoubleFisheyeToStandard"));
            }
            else if (effect.TheEffectProperty.ID.Operator.Equals(ElromexTools.JalreVia.DoubleFisheyeToEquirectangularGuid))
            {
                _defaultPath = Path.Combine(_defaultPath, StringTranslator.GetString(@"TimelineModel.MediaEditor.video360.DoubleFisheyeToEquirectangular"));
            }

            if (!Directory.Exists(_defaultPath))
            {
                Directory.CreateDirectory(_defaultPath);
            }
        }

        /// <summary>
        /// Saves the effect's current properties as a preset file chosen in a dialog. For the
        /// double-fisheye operators, the translated Gear 360 name is passed to the dialog model in
        /// presetNameList. The dialog returns the target path, and an empty or null result ends the
        /// handler without saving.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            EffectModel effect = this.DataContext as EffectModel;
            if (effect == null)
                return;

            List<string> presetNameList = new List<string>();
            if (effect.TheEffectProperty.ID.Operator.Equals(ElromexTools.JalreVia.DoubleFisheyeToEquirectangularGuid)
                || effect.TheEffectProperty.ID.Operator.Equals(ElromexTools.JalreVia.DoubleFisheyeToStandardGuid))
            {
                presetNameList.Add(StringTranslator.GetString("__Samsung__Gear__360__"));
            }

            CreateDirectoryIfNotExists();

            PanoramaPresetModel presetModel = new PanoramaPresetModel(_defaultPath, presetNameList);
            string file = PanoramaPresetSaveDialog.RunDialog(presetModel);
            if (!string.IsNullOrEmpty(file) && effect != null)
            {
                // GetCurrentPropAsPreset builds the XML written to the file. A null document ends
                // the save.
                XmlDocument doc = effect.GetCurrentPropAsPreset(true, false);
                if (doc == null)
                    return;

                String tmpFile;

                {
                    // When presetModel.NameExists reports false for the name, an existing item
                    // with that name loses its Gear 360 tag, and a missing item is added and
                    // selected by AddItem. Otherwise the existing item is selected.
                    if (!presetModel.NameExists(Path.GetFileNameWithoutExtension(file)))
                    {
                        String name = Path.GetFileNameWithoutExtension(file);
                        int index = GetItemIndex(name);
                        // Clearing the Tag makes FindMatchPreset and button_Click treat this item
                        // as a file preset instead of the built-in Gear 360 item.
                        if (index != -1)
                        {
                            (PanoramaComboBox.Items[index] as StateButton).Tag = null;
                        }
                        else
                        {
                            AddItem(name);
                        }
                    }
                    else
                    {
                        int index = GetItemIndex(Path.GetFileNameWithoutExtension(file));
                        if (index != -1)
                        {
                            PanoramaComboBox.SelectedIndex = index;
                        }
                    }
                    
                    // The XML is written to a random temporary file first, so the existing target
                    // is only deleted after serialization has succeeded.
                    tmpFile = Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
                    doc.Save(tmpFile);

                    // Delete, copy and cleanup are tried once. A failure, such as a locked or
                    // read-only target, ends the attempt without saving.
                    while (true)
                    {
                        try
                        {
                            if (System.IO.File.Exists(file))
                            {
                                System.IO.File.Delete(file);
                            }
                            
                            System.IO.File.Copy(tmpFile, file);

                            if (System.IO.File.Exists(tmpFile))
                            {
                                System.IO.File.Delete(tmpFile);
                            }
                        }
                        catch (System.Exception)
                        {
                            break;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the first preset button whose text equals name, or -1. The search
        /// starts at 1, skipping the default item at index 0.
        /// </summary>
        int GetItemIndex(string name)
        {
            for (int i = 1; i < PanoramaComboBox.Items.Count; i++)
            {
                StateButton item = PanoramaComboBox.Items[i] as StateButton;
                if ((String)item.Content == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Creates a preset button showing FileName, with an optional tag, wires it to
        /// button_Click, appends it and selects it. The tag is null for file presets and
        /// "SamsungGear360" for the built-in item.
        /// </summary>
        void AddItem(String FileName, string tag = null)
        {
            StateButton gvi = new StateButton()
            {
                MinWidth = 160,
                Width = double.NaN,
                Content = FileName,
                Style = Application.Current.FindResource("Skin02_StateIconTextButton_Style") as Style,
                Tag = tag
            };
            gvi.HorizontalContentAlignment = HorizontalAlignment.Left;

            gvi.Click += button_Click;
            PanoramaComboBox.Items.Add(gvi);
            // Each added item becomes the selected one. ComboLoaded calls InitPreset afterwards to
            // correct the selection.
            PanoramaComboBox.SelectedIndex = PanoramaComboBox.Items.IndexOf(gvi);
        }

        /// <summary>
        /// Adds the tagged Gear 360 item for the two double-fisheye operators only. An item with
        /// the same translated name already in the list prevents a duplicate.
        /// </summary>
        void AddSamsungGear360()
        {
            EffectModel effect = this.DataContext as EffectModel;
            if (effect == null)
                return;

            if (!effect.TheEffectProperty.ID.Operator.Equals(ElromexTools.JalreVia.DoubleFisheyeToEquirectangularGuid)
                && !effect.TheEffectProperty.ID.Operator.Equals(ElromexTools.JalreVia.DoubleFisheyeToStandardGuid))
                return;

            string presetName = StringTranslator.GetString(@"__Samsung__Gear__360__");
            int index = GetItemIndex(presetName);
            if (index != -1)
                return;

            AddItem(presetName, "SamsungGear360");
        }

        /// <summary>
        /// Builds a ModifyKeyframe action that sets parameter id to a Real value at time 0, with
        /// linear interpolation.
        /// </summary>
        Braveren.TaltaNia.OperatorInterpolationAction GetAction(int id, double value)
        {
            return new Braveren.TaltaNia.OperatorInterpolationAction()
            {
                type = Braveren.TaltaNia.OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = id,
                key = new Braveren.TaltaNia.Keyframe(new Braveren.TaltaNia.ParameterPoint(new Braveren.TaltaNia.TypedParameterValue<double>(Braveren.TaltaNia.ParameterType.Real, value), new Braveren.TaltaNia.MTime(0)),
                                                    null,
                                                    Braveren.TaltaNia.InterpolationTypes.linear)
            };
        }

        /// <summary>
        /// Applies the built-in Gear 360 values to the double-fisheye operators; other operators
        /// are left unchanged. The parameter IDs and values match the lists in
        /// IsSamsungGear360Preset.
        /// </summary>
        void ApplySamsungGear360()
        {
            EffectModel effect = this.DataContext as EffectModel;
            if (effect == null)
                return;

            List<Braveren.TaltaNia.OperatorInterpolationAction> actions = new List<Braveren.TaltaNia.OperatorInterpolationAction>();
            if (effect.TheEffectProperty.ID.Operator.Equals(ElromexTools.JalreVia.DoubleFisheyeToEquirectangularGuid))
            {
                actions.Add(GetAction(0, 190));
                actions.Add(GetAction(1, 0.5));
                actions.Add(GetAction(2, 0.25));
                actions.Add(GetAction(3, 0.5));
                actions.Add(GetAction(4, 0.75));
                actions.Add(GetAction(5, 0.5));
            }
            else if (effect.TheEffectProperty.ID.Operator.Equals(ElromexTools.JalreVia.DoubleFisheyeToStandardGuid))
            {
                actions.Add(GetAction(3, 190));
                actions.Add(GetAction(4, 0.5));
                actions.Add(GetAction(5, 0.25));
                actions.Add(GetAction(6, 0.5));
                actions.Add(GetAction(7, 0.75));
                actions.Add(GetAction(8, 0.5));
            }
            else
            {
                return;
            }

            // The reset runs first, issued with SubCommand set. It deletes keyframes after time
            // zero and restores defaults at time zero. The six actions then overwrite those values
            // at time zero.
            SetToDefaultPreset(true);
            ExecuteModifyKeyframesCommand(actions.ToArray(), true, false);
        }

        /// <summary>
        /// Loads the file and returns the first child of the first child of the document's first
        /// node. Any exception, from a null or missing path, bad XML or an unexpected shape, is
        /// swallowed and yields null.
        /// </summary>
        XmlElement GetPresetFromFile(string file)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);

                XmlElement root = doc.FirstChild as XmlElement;

                {
                    XmlElement preset = root.FirstChild.FirstChild as XmlElement;
                    return preset;
                }

            }
            catch(System.Exception)
            { }

            return null;
        }

        /// <summary>
        /// Applies the clicked preset. Every file whose name matches the button text is parsed, and
        /// each keyframe of each parameter except in/out becomes a ModifyKeyframe action. The
        /// effect is reset to defaults before those actions run. If no file matches but the button
        /// carries the Gear 360 tag, the built-in values are applied. If neither holds, the user is
        /// told the file was deleted and the item is removed.
        /// </summary>
        void button_Click(object sender, RoutedEventArgs e)
        {
            EffectModel effect = this.DataContext as EffectModel;
            if (effect == null)
                return;
            
            IMovieEditorModel mmodel = effect.FindRootModel() as IMovieEditorModel;
            if (mmodel == null)
                return;

            StateButton gvi = sender as StateButton;
            // Relies on _defaultPath having been set earlier, for example by ComboLoaded.
            DirectoryInfo directoryInfo = GetDefaultFolder();
            bool isKeyframeExist = false;
            bool isPresetFormPackage = false;
            List<Braveren.TaltaNia.OperatorInterpolationAction> actions = new List<Braveren.TaltaNia.OperatorInterpolationAction>();
            foreach (var item in directoryInfo.GetFiles())
            {
                if (Path.GetFileNameWithoutExtension(item.Name) == (string)gvi.Content)
                {
                    // isPresetFormPackage is set when a file name matches, even if that file then
                    // fails to parse. A matching file also takes priority over the Gear 360 tag.
                    isPresetFormPackage = true;
                    string fileName = Path.Combine(item.DirectoryName, item.Name);
                    XmlElement preset = GetPresetFromFile(fileName);
                    if (preset == null)
                        continue;
                    foreach (XmlElement ele in preset.ChildNodes)
                    {
                        int paraID = int.Parse(ele.GetAttribute(Braveren.TaltaNia.OperatorXMLTags.UIDesc_Preset_Parameter_ID));

                        // skip in/out
                        if (paraID == 1000 || paraID == 1001)
                            continue;

                        // isKeyframeExist becomes true once any parameter other than in/out
                        // appears in the file. It decides whether the reset is issued as a
                        // sub-command.
                        isKeyframeExist = true;
                        foreach (XmlElement child in ele.ChildNodes)
                        {
                            double value = Convert.ToDouble(child.GetAttribute(Braveren.TaltaNia.OperatorXMLTags.UIDesc_Preset_Keyframe_Value), System.Globalization.CultureInfo.InvariantCulture);
                            // The stored position is a fraction of the effect's duration: 0.25
                            // with a Duration of 8 gives 2, which is then aligned to the movie's
                            // frame length.
                            double pos = Convert.ToDouble(child.GetAttribute(Braveren.TaltaNia.OperatorXMLTags.UIDesc_Preset_Keyframe_Position), System.Globalization.CultureInfo.InvariantCulture) * effect.TheEffectProperty.Duration;
                            string type = child.GetAttribute(Braveren.TaltaNia.OperatorXMLTags.UIDesc_Preset_Keyframe_Interpolation);

                            Braveren.TaltaNia.InterpolationTypes intType = Braveren.TaltaNia.InterpolationTypes.Default;
                            switch (type)
                            {
                                case "Hold":
                                    intType = Braveren.TaltaNia.InterpolationTypes.Hold;
                                    break;
                                case "Linear":
                                    intType = Braveren.TaltaNia.InterpolationTypes.linear;
                                    break;
                                case "Bezier":
                                    intType = Braveren.TaltaNia.InterpolationTypes.spline;
                                    break;
                            }

                            Braveren.TaltaNia.OperatorInterpolationAction action = new Braveren.TaltaNia.OperatorInterpolationAction()
                            {
                                type = Braveren.TaltaNia.OperatorInterpolationActionType.ModifyKeyframe,
                                ParameterID = paraID,
                                key = new Braveren.TaltaNia.Keyframe(new Braveren.TaltaNia.ParameterPoint(new Braveren.TaltaNia.TypedParameterValue<double>(Braveren.TaltaNia.ParameterType.Real, value), new Braveren.TaltaNia.MTime(pos).Align(mmodel.FrameLength)),
                                                                    null,
                                                                    intType)
                            };

                            actions.Add(action);
                        }

                       
                    }

                    
                }
            }

            // A matched file always causes a reset followed by its actions. If the file held only
            // in/out parameters, the action list is empty and the effect ends at its defaults.
            if (isPresetFormPackage)
            {
                SetToDefaultPreset(isKeyframeExist);
                ExecuteModifyKeyframesCommand(actions.ToArray(), true, false);
            }
            else if ((gvi as StateButton).Tag as string == "SamsungGear360")
            {
                ApplySamsungGear360();
            }
            else
            {
                string messageBoxCaption = StringTranslator.GetString("PanoramaPresets.LoadFileFailedCaption");
                string messageBoxText = StringTranslator.GetString("PanoramaPresets.FileDeleted");
                BraverenMessageBox.Show(Application.Current.MainWindow, messageBoxText, messageBoxCaption, MessageBoxButton.OK);

                // The stale item is removed and the handler returns at once, so the drop-down
                // stays open and the selection is not set here.
                PanoramaComboBox.Items.RemoveAt(PanoramaComboBox.Items.IndexOf(gvi));

                return;
            }
            
            // After a preset is applied, the drop-down closes and the clicked item becomes the
            // selected one.
            PanoramaComboBox.IsDropDownOpen = false;
            PanoramaComboBox.SelectedIndex = PanoramaComboBox.Items.IndexOf(gvi);
        }

        /// <summary>
        /// Restores the operator defaults as a top-level command, not a sub-command, and selects
        /// the default item at index 0.
        /// </summary>
        void OnDefaultClick(object sender, RoutedEventArgs e)
        {
            SetToDefaultPreset();
            PanoramaComboBox.IsDropDownOpen = false;
            PanoramaComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Builds one command that returns every parameter except in/out to the operator's
        /// defaults. Keyframes after time zero are deleted, and each keyframe at time zero is
        /// rewritten with the default value at time 0, keeping its interpolation settings.
        /// Parameters with no keyframes add no actions.
        /// </summary>
        void SetToDefaultPreset(bool bSubCommand = false)
        {
            EffectModel effect = this.DataContext as EffectModel;
            if (effect == null)
                return;

            Braveren.TaltaNia.IOperatorManager om = PublicInterface.Get<Braveren.TaltaNia.IOperatorManager>();
            if (om == null)
                return;

            Braveren.TaltaNia.IOperatorProperty property = om.GetOperatorProperties(effect.TheEffectProperty.ID);
            if (property == null)
                return;

            // Copies the effect's duration onto the operator property before default values are
            // read from it.
            property.Duration = effect.TheEffectProperty.Duration;

            List<Braveren.TaltaNia.OperatorInterpolationAction> actions = new List<Braveren.TaltaNia.OperatorInterpolationAction>();
            
            IList<Braveren.TaltaNia.IParameter> parameters = effect.TheEffectProperty.Parameters;
            foreach (var par in parameters)
            {
                // skip in/out
                if (par.ID == 1000 || par.ID == 1001)
                    continue;

                foreach (Braveren.TaltaNia.Keyframe keyframe in par.Keyframes)
                {
                    if (keyframe.key.Time != Braveren.TaltaNia.MTime.Zero)
                    {
                        Braveren.TaltaNia.OperatorInterpolationAction action = new Braveren.TaltaNia.OperatorInterpolationAction()
                        {
                            type = Braveren.TaltaNia.OperatorInterpolationActionType.DeleteKeyframe,
                            ParameterID = par.ID,
                            key = keyframe
                        };

                        actions.Add(action);
                    }
                    else
                    {
                        Braveren.TaltaNia.IParameter operatorParam = property.GetParameter(par.ID);
                        // The default is read as a double, matching the Real values the presets
                        // write.
                        double value = (operatorParam.InterpolatedValue(0) as Braveren.TaltaNia.TypedParameterValue<double>).Value;
                        Braveren.TaltaNia.OperatorInterpolationAction action = new Braveren.TaltaNia.OperatorInterpolationAction()
                        {
                            type = Braveren.TaltaNia.OperatorInterpolationActionType.ModifyKeyframe,
                            ParameterID = par.ID,
                            key = new Braveren.TaltaNia.Keyframe(new Braveren.TaltaNia.ParameterPoint(new Braveren.TaltaNia.TypedParameterValue<double>(Braveren.TaltaNia.ParameterType.Real, value), keyframe.key.Time),
                                                                null,
                                                                keyframe.Interpolation,
                                                                keyframe.TimeInterpolation)
                        };

                        actions.Add(action);
                    }
                }
            }
            
            ExecuteModifyKeyframesCommand(actions.ToArray(), true, bSubCommand);
        }

        /// <summary>
        /// Creates an IEffectInterpolationCommand from the command registry and fills it with the
        /// actions, effect ID, duration and a key snap tolerance of one frame. Simulate is the
        /// inverse of bCommit. If CanDo passes, committing executes the command on the effect's
        /// command sequence, and otherwise it runs asynchronously. Once the command is created, the
        /// method returns true whether or not CanDo passed.
        /// </summary>
        bool ExecuteModifyKeyframesCommand(Braveren.TaltaNia.OperatorInterpolationAction[] actions, bool bCommit, bool bSubCommand = false, bool SyncKeyframes = false)
        {
            EffectModel effect = this.DataContext as EffectModel;
            if (effect == null)
                return false;

            IMovieEditorModel mmodel = effect.FindRootModel() as IMovieEditorModel;
            if (mmodel == null)
                return false;

            Braveren.AppFramework.ICommandRegistry registry = PublicInterface.Get<Braveren.AppFramework.ICommandRegistry>();
            if (registry == null)
                return false;

            Braveren.TaltaNia.IEffectInterpolationCommand command = registry.CreateCommand<Braveren.TaltaNia.IEffectInterpolationCommand>();
            if (command == null)
                return false;

            command.SetActions(actions);

            command.SubCommand = bSubCommand;
            command.SyncKeyframes = SyncKeyframes;
            command.EffectId = effect.TheEffect.ObjectId;
            command.EffectDuration = effect.TheEffectProperty.Duration;

            // One frame of snap tolerance matches the frame alignment used when preset keyframe
            // times are built.
            command.KeySnapTolerance = mmodel.FrameLength;

            command.Simulate = !bCommit;
            if (command.CanDo())
            {
                if (bCommit)
                {
                    effect.CommandSequence.Execute(command);
                }
                else
                {
                    effect.CommandSequence.ExecuteAsync(command, null, null);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the preset folder and creates it if missing. It uses whatever _defaultPath was
        /// last set by CreateDirectoryIfNotExists.
        /// </summary>
        DirectoryInfo GetDefaultFolder()
        {
            if (!Directory.Exists(_defaultPath))
            {
                Directory.CreateDirectory(_defaultPath);
            }
            
            return new DirectoryInfo(_defaultPath);
        }
    }
}
