namespace Api
{
    /// <summary>
    /// The title document the panels edit, handed in by the host: its length (keyframe times are
    /// fractions of it) and the undo step each edit opens.
    /// </summary>
    public interface IDocument
    {
        double DocumentLength { get; }

        void PrepareDoAction();
    }
}
