/*
 * Repair or recovery prompt control, plus a radio-button converter and a skin inspector model. The
 * constructor sets the control as its own DataContext so XAML bindings reach its dependency
 * properties. Result defaults to Continue and switches to ContinueOpening when a different,
 * non-bundle project is being opened. IsCheckedConverter maps Result to radio buttons, one button
 * per QuestionResult given as the converter parameter. SkinInspectorControlPanelModel lists the
 * skin names as one selectable property and writes the choice to the skin service.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using System.Windows.Data;

namespace DesktopNS
{
    /// <summary>
    /// Interaction logic for RepairMsgControl.xaml
    /// </summary>
    public partial class RepairMsgControl : UserControl
    {
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(RepairMsgControl));

        /// <summary>
        /// Holds the file name (the file being repaired / scratch loaded)
        /// </summary>
        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        /// <summary>
        /// Holds the project name we are currently opening, for example "untitled_1", this is needed to differentiate if we are actually opening a project, or if this is a recovery file from another project (bundle.zip) is being opend instead
        /// </summary>
        public static readonly DependencyProperty OpeningProjectNameProperty = DependencyProperty.Register("OpeningProjectName", typeof(string), typeof(RepairMsgControl));
        public string OpeningProjectName
        {
            get { return (string)GetValue(OpeningProjectNameProperty); }
            set { SetValue(OpeningProjectNameProperty, value); }
        }

        /// <summary>
        /// Set only by the constructor, when the file being opened is a plain project different
        /// from the last edited one.
        /// </summary>
        public static readonly DependencyProperty IsOpeningFromProjectProperty = DependencyProperty.Register("IsOpeningFromProject", typeof(bool), typeof(RepairMsgControl));
        public bool IsOpeningFromProject
        {
            get { return (bool)GetValue(IsOpeningFromProjectProperty); }
            set { SetValue(IsOpeningFromProjectProperty, value); }
        }

        /// <summary>
        /// Defaults to None until the constructor sets Continue or ContinueOpening.
        /// </summary>
        public static readonly DependencyProperty ResultProperty = DependencyProperty.Register("Result", typeof(QuestionResult), typeof(RepairMsgControl), new UIPropertyMetadata(QuestionResult.None));
        public QuestionResult Result
        {
            get { return (QuestionResult)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        public RepairMsgControl(string fileName)

        {
            if (string.IsNullOrEmpty(fileName))
            {
                // Both null and "" are rejected before any XAML is loaded.
                throw new ArgumentNullException("fileName is null or empty");
            }

            InitializeComponent();

            // the datacontext helps us to use binding to access the objects our DependencyProperties
            this.DataContext = this;


            Result = QuestionResult.Continue;
            FileName = fileName;

            string lastEditedProject = "";
            if (null != EditorHelper.OpeningProjectPath)
            {
                // The path is lowercased, and the bundle extensions are lowercased too, so the
                // suffix checks ignore case.
                lastEditedProject = EditorHelper.OpeningProjectPath.ToLower();
            }

            if (!string.IsNullOrEmpty(EditorHelper.OpeningProjectName) && !lastEditedProject.EndsWith(ProjectFileTypes.ProjectBundleTypeExtended.ToLower()) && !lastEditedProject.EndsWith(ProjectFileTypes.DVDBundleFileTypeExtended.ToLower()))
            {
                // Example: opening "untitled_2" after last editing "Untitled_1" sets
                // ContinueOpening; after "UNTITLED_2" the names match ignoring case and Result
                // stays Continue.
                if (!string.IsNullOrEmpty(EditorHelper.LastEditedProject) && !string.Equals(EditorHelper.OpeningProjectName, EditorHelper.LastEditedProject, StringComparison.InvariantCultureIgnoreCase))
                {
                    // this is a project NOT a project bundle
                    IsOpeningFromProject = true;
                    OpeningProjectName = EditorHelper.OpeningProjectName;
                    this.Result = QuestionResult.ContinueOpening;
                }
            }
        }
    }

    public class IsCheckedConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value or parameter that is not a QuestionResult is treated as the enum value 0.
            QuestionResult radioButtonValue = (QuestionResult)(value is QuestionResult ? (int)(QuestionResult)value : 0);
            QuestionResult targetValue = (QuestionResult)(parameter is QuestionResult ? (int)(QuestionResult)parameter : 0);
            // A button is checked only when its parameter equals the current result and that
            // result is not None, so None checks no button.
            return radioButtonValue == targetValue && radioButtonValue != QuestionResult.None ? true : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Nullable<bool> rbValue = (System.Nullable<bool>)value;
            // A checked button yields its parameter as the new result; an unchecked or null state
            // yields None.
            return ((rbValue != null) && (bool)rbValue == true) ? (QuestionResult)(parameter is QuestionResult ? (int)(QuestionResult)parameter : 0) : QuestionResult.None;
        }
    }

    public class SkinInspectorControlPanelModel : global::Braveren.RenroTia.EditorComponents.ControlPanelComponents.InspectorControlPanelModel
    {
        private global::Braveren.AppFramework.WPF.Skins.ISkin _skin;

        public SkinInspectorControlPanelModel()
        {
            _skin = global::Braveren.AppFramework.PublicInterface.Get<global::Braveren.AppFramework.WPF.Skins.ISkin>();
            global::Braveren.AppFramework.ValuePropertyBag propertyBag = new global::Braveren.AppFramework.ValuePropertyBag("Skin");
            // A single list property named "Skin" whose change handler applies the selection
            // immediately.
            global::Braveren.AppFramework.ValuePropertyItemList skinProperty = new global::Braveren.AppFramework.ValuePropertyItemList("Skin", "Skin", true, true, false, null, new global::Braveren.AppFramework.ValuePropertyBase.ChangeEventHandler(OnSkinChange));
            foreach (string skinName in _skin.SkinNames)
            {
                skinProperty.Value.ItemList.Add(skinName);
            }
            // Preselects the second skin name; the OnClose call below then applies it to the skin
            // at once.
            skinProperty.SelectedItem = 1;
            propertyBag.Add(skinProperty);

            this.PropertyBag = propertyBag;
            OnClose(true);
        }

        public override Guid Id
        {
            // Builds the same fixed Guid on every call, so the id stays stable for this panel.
            get { return new Guid("7E7AE639-661A-4445-9E6C-1280583326E0"); }
        }

        private void OnSkinChange(global::Braveren.AppFramework.ValuePropertyBase sender, string propertyName)
        {
            _skin.SkinIndex = (sender as global::Braveren.AppFramework.ValuePropertyItemList).SelectedItem;
        }

        /// <summary>
        /// Writes the current selection to the skin whatever the apply flag says.
        /// </summary>
        public override void OnClose(bool apply)
        {
            _skin.SkinIndex = (PropertyBag[0] as Braveren.AppFramework.ValuePropertyItemList).SelectedItem;
        }
    }
}
