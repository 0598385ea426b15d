/*
 * Code-behind of the smart control: it reads its SmartModel from the DataContext and refreshes it
 * when loaded. It traces tool opening and closing, then forwards them to its info, settings and
 * media selector child controls. The video settings handler picks the preset to show in the
 * resolution dialog and stores the dialog's result as the model's video settings, and the clear
 * handler empties the model.
 */
using System.Diagnostics;


using System.Windows;
using System.Windows.Controls;

using System.Windows.Input;

using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Smart.Controls;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.AppFramework;
using Braveren.TaltaNia;

using Braveren.LocalizationTools;


namespace Braveren.RenroTia.EditorComponents.Smart
{
	/// <summary>
	/// Interaction logic for SmartControl.xaml
	/// </summary>
	public partial class SmartControl : IToolObserver
    {
        public SmartControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SmartModel.Refresh(false);
        }

        #region IToolObserver
        public void Opening()
        {
            UEIPCS.UEIPAdapter.Trace("Smart Movie", "Open");
            infoControl.Opening();
            settingsControl.Opening();
            mediaSelectorControl.Opening();
        }

        public void Closing()
        {
            UEIPCS.UEIPAdapter.Trace("Smart Movie", "Close");
            infoControl.Closing();
            settingsControl.Closing();
            mediaSelectorControl.Closing();
        }
        #endregion IToolObserver

        private SmartModel SmartModel
        {
            // Yields null when there is no DataContext or it is not a SmartModel.
            get { return this.DataContext == null ? null : this.DataContext as SmartModel; }
        }

        private void OnVideoSettings_Click(object sender, RoutedEventArgs e)
        {
            IProjectSettingsInspectorControlPanelModel psDialog = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            // The preset starts as the one chosen in project settings. It is replaced by the
            // preset matching the current settings when the model already has settings, or has
            // clips and the project uses first-clip settings, and a match exists. For example,
            // with preset 2 selected and settings matching preset 4, the dialog opens on preset 4;
            // with no match, preset 2 stays.
            int currentPreset = psDialog.SelectedPresetNumber;

            if (SmartModel.IsVideoSettingsDefined || (SmartModel.VideoList.Count > 0 && psDialog.IsUseFirstClipSettings))
            {
                VideoFormat currentVideoSettings = SmartModel.VideoSettings;
                int currentPresetIndex = VideoFormatPresets.Presets.FindIndex(preset => preset.IsVideoFormat(currentVideoSettings));
                if (currentPresetIndex > -1)
                    currentPreset = currentPresetIndex;
            }
            // The settings are marked defined even when the index check below skips the dialog.
            SmartModel.IsVideoSettingsDefined = true;
            if (VideoFormatPresets.Presets.Count > currentPreset)
            {
                bool useVideoCompression = false;
                // The compression flag returned by the dialog is not used afterwards.
                SmartModel.VideoSettings = ResolutionControlDialog.RunDialog(VideoFormatPresets.Presets[currentPreset].VideoSourceInfo.VideoFormat, SmartModel, ref useVideoCompression);
            }
        }

        private void OnClearProject_Click(object sender, MouseButtonEventArgs e)
        {
            SmartModel.ClearContent();
        }
    }
}
