namespace MovieEditorNS
{
    /// <summary>
    /// The standard document of the movie editor, handed to IDocumentManager.NewSequenceDocument
    /// for a new movie when an AME feature is on (else ElromexTools.DocumentType.ProjectIsMovie).
    /// </summary>
    public enum DocumentStandardType : uint
    {
        DOCUMENT_MOVIE_EDITOR = 4
    }
}
