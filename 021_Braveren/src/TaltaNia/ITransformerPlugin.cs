/*
 * Declares an export plugin: a host binds it with SetDocument, names the output and calls Do,
 * while the Query events ask the host for names, folders and previews and Update and DisplayError
 * push progress and errors.
 */
namespace Braveren.TaltaNia
{
    using System;

    public interface ITransformerPlugin
    {
        bool Do();

        bool SetDocument(uint documentId);

        string XMLCustomSet(string arguments);

        string AdjustParameters(string arguments);

        void SetOutputFileName(string outputFileName);

        event EventHandler<QueryFilenameEventArgs> QueryFilename;
        event EventHandler<QueryFolderEventArgs> QueryFolder;
        event EventHandler<QueryPathnameEventArgs> QueryPathname;
        event EventHandler<QueryPreviewEventArgs> QueryPreview;
        event EventHandler<UpdateEventArgs> Update;
        event EventHandler<DisplayErrorEventArgs> DisplayError;
        event EventHandler<XMLEventArgs> XMLCustomEvent;
    }
}
