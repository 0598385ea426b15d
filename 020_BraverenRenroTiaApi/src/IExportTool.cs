/*
 * Export tool service that can be disposed. It opens a document for export, checks whether a
 * document is valid, burns asset lists to DVD with an optional image type, and uploads database
 * objects to a named provider. It raises a Shutdown event that carries no arguments.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    public interface IExportTool : IPublicInterface, IDisposable
    {
        void Open(IDocument document);

        void BurnDVD(IList<string> assets);

        void BurnDVD(IList<string> assets, Export.BurnImageType burnImageType);

        bool CheckDocumentValid(IDocument document);

        void UploadFiles(IList<IDbObject> assets, string UploadProviderName);

        event Action Shutdown;
    }
}
