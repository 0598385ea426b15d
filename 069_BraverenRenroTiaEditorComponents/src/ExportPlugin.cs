using System;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.ULServices;

namespace Braveren.RenroTia.EditorComponents.Export
{
    /// <summary>
    /// The export part's running side: it holds the cloud upload service open while the program
    /// runs, keeps the upload menu entry in step with it, and records the project's make-up for
    /// the usage report of an export.
    /// </summary>
    public class ExportPlugin
    {
        private IULSCloudConnector _cloudConnector;

        public ExportPlugin()
        {
            _cloudConnector = PublicInterface.Get<IULSCloudConnector>();
            if (_cloudConnector != null && !_cloudConnector.CloudManagerActive)
                _cloudConnector.InitCloudManager();
        }

        public void Shutdown()
        {
            if (_cloudConnector != null && _cloudConnector.CloudManagerActive)
                _cloudConnector.ReleaseCloudManager();
            _cloudConnector = null;
        }

        /// <summary>
        /// The upload menu entry can be used only while the cloud service runs and the internet
        /// is reachable.
        /// </summary>
        public static void UploadMainMenuOpened(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
                return;
            IULSCloudConnector connector = PublicInterface.Get<IULSCloudConnector>();
            item.IsEnabled = connector != null && connector.CloudManagerActive && connector.InternetOnline;
        }

        /// <summary>
        /// Writes the track and clip counts of the movie being edited into the export's usage
        /// record.
        /// </summary>
        public void GetInfoOfMedia()
        {
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            IMovieEditorModel editor = desktop == null ? null : desktop.CurrentEditor as IMovieEditorModel;
            ISequence sequence = editor == null ? null : editor.Sequence;
            if (sequence == null)
                return;
            uint trackCount = sequence.GetTrackCount();
            uint clipCount = 0;
            for (uint i = 0; i < trackCount; i++)
                clipCount += sequence.GetClipCount((int)i);
            JalreVia.exportAccess.TrackNumber = trackCount;
            JalreVia.exportAccess.VideoCountInTrack = clipCount;
        }
    }
}
