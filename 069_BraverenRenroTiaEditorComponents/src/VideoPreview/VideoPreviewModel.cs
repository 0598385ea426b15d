using System;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.VideoPreview
{
    /// <summary>
    /// Model of the export's preview player: it plays the project being exported, and its mark
    /// in and out set the part of the project the export writes.
    /// </summary>
    public class VideoPreviewModel : Model, IVideoPreviewModel
    {
        private IExportModel _exportModel;
        private IPreviewMediaPlayerModel _previewMediaPlayerModel;
        private IDocument _document;

        public string Description
        {
            get { return "Export video preview model"; }
        }

        public IPreviewMediaPlayerModel PreviewMediaPlayerModel
        {
            get { return _previewMediaPlayerModel; }
        }

        public override void Initialize(MVCInfo info)
        {
            _exportModel = FindParentModel(typeof(IExportModel)) as IExportModel;
            if (_exportModel == null)
                throw new InvalidOperationException("Can't get ExportModel");
            _previewMediaPlayerModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
            if (_previewMediaPlayerModel != null)
            {
                AddNestedModel(_previewMediaPlayerModel);
                _previewMediaPlayerModel.Initialize(info);
            }
            _exportModel.SourceChanged += OnExportModelSourceChanged;
            ReloadPlayer();
            base.Initialize(info);
        }

        public override bool Shutdown()
        {
            if (_exportModel != null)
                _exportModel.SourceChanged -= OnExportModelSourceChanged;
            UnloadPlayer();
            return base.Shutdown();
        }

        /// <summary>
        /// Leaves the player empty, so an export does not share the project with it.
        /// </summary>
        public void UnloadPlayer()
        {
            if (_previewMediaPlayerModel == null || _document == null)
                return;
            _previewMediaPlayerModel.Stop();
            _previewMediaPlayerModel.CloseDocument();
            _document = null;
        }

        /// <summary>
        /// Loads the export's source project into the player again.
        /// </summary>
        public void ReloadPlayer()
        {
            if (_previewMediaPlayerModel == null)
                return;
            IDocument source = GetSourceDocument();
            if (source == null || source == _document)
                return;
            _document = source;
            _previewMediaPlayerModel.SetDocument(source, false);
            _previewMediaPlayerModel.EnableMarkInOut = true;
        }

        /// <summary>
        /// Hands the player's mark in and out to the export collection.
        /// </summary>
        public void ForceSetMarkInOut()
        {
            if (_previewMediaPlayerModel == null || _document == null)
                return;
            _exportModel.ExecuteSelectMarkInOutCommand(_previewMediaPlayerModel.MarkIn, _previewMediaPlayerModel.MarkOut);
        }

        private void OnExportModelSourceChanged(object sender, EventArgs e)
        {
            UnloadPlayer();
            ReloadPlayer();
        }

        private IDocument GetSourceDocument()
        {
            IExportCollection collection = _exportModel.ExportCollection;
            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
            if (collection == null || documentManager == null)
                return null;
            return documentManager.GetDocument(collection.SourceDocumentId);
        }
    }
}
