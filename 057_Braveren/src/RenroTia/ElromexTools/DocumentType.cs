namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>
    /// Kinds of project document, handed to IDocumentManager.NewSequenceDocument when a new
    /// project is made.
    /// </summary>
    public enum DocumentType : uint
    {
        ProjectIsMovie = 4
    }
}
