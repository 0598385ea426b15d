namespace Braveren.TaltaNia
{
    /// <summary>
    /// None is last, so Layer is the default value, not None.
    /// </summary>
    public enum Motion3DSelectType : int
    {
        Layer,
        Line,
        Word,
        Letter,
        None,
        // The whole clip, besides its layers, lines, words and letters.
        Clip,

        // Spellings used by several parts.
        Character = Letter
    }
}
