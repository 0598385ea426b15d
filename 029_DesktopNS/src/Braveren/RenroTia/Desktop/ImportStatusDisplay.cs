/*
 * Mirrors scene detection during asset import as background jobs. A record entering the
 * DetectingScenes stage starts a removable job captioned with the translated scene-detection text,
 * and its record Id is mapped to the job id. The Completed stage ends that job and drops the
 * mapping.
 */
using System.Collections.Generic;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Desktop
{
    public class ImportStatusDisplay
    {
        IBackgroundJobDisplay _bgDisplay;
        IAssetDbImport _dbImport;
        /// <summary>
        /// Record Id to job id, holding only records whose scene-detection job is still open.
        /// </summary>
        Dictionary<uint, int> _displayJobIds = new Dictionary<uint, int>();

        public ImportStatusDisplay(IBackgroundJobDisplay bgDisplay, IAssetDbImport dbImport)
        {
            _bgDisplay = bgDisplay;
            _dbImport = dbImport;
            _dbImport.ImportStatusChanged += OnImportStatusChanged;
        }

        public void Shutdown()
        {
            _dbImport.ImportStatusChanged -= OnImportStatusChanged;
        }

        void OnImportStatusChanged(object sender, ImportFileStatusEventArgs e)
        {
            if (e.Stage == ImportFileStage.DetectingScenes)
            {
                string caption = StringTranslator.GetString("Desktop.Background.SceneDetection");
                int jobId = _bgDisplay.StartBackgroundJob(caption, "bgscenedetect", BackgroundJobOptions.UserCanRemove);
                // Dictionary.Add throws if the same record Id enters DetectingScenes again before
                // reaching Completed.
                _displayJobIds.Add(e.Record.Id, jobId);
                _bgDisplay.SetProgressText(jobId, e.Record.DisplayName);
            }
            else if (e.Stage == ImportFileStage.Completed && _displayJobIds.ContainsKey(e.Record.Id))
            {
                string endedBy = StringTranslator.GetString("Desktop.Background.Completed");
                // Every import completes, but only a record that started scene detection here
                // has a job to end.
                _bgDisplay.EndBackgroundJob(_displayJobIds[e.Record.Id], endedBy);

                _displayJobIds.Remove(e.Record.Id);
            }
        }
    }
}
