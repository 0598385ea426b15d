namespace Braveren.TaltaNia
{
    /// <summary>
    /// Members take implicit values from Layer as 0 up to None as 5, so reordering or inserting
    /// members changes any stored or cast numeric value.
    /// </summary>
    public enum FillSpreadTypes
    {
        Layer,	// This generates a separate fill pass for each layer.
        Line,	// This generates a separate fill pass for each line within a block of text
        Word,	// This generates a separate fill pass for each word within a line of text.
        Letter,	// This generates a separate fill pass for each character within a word of text.
        Detail,	// This generates a separate fill pass for each detail, of each character, of each word, of each line.  See the "Advanced" topic for more information about fill detaling.
        None, //this generates one over fill for a quic object
        // The IMG titler's default spread (009 CIRTTitler maps it to a whole-layer fill).
        FS_Default,
        // A gradient's spread beyond its ends.
        Pad,
        // No spread found for a detail.
        Unknown
    }

    /// <summary>
    /// Implementers expose only a read-only sequence.
    /// </summary>
    public interface IEWPInputPlayee
    {
        ISequence DisplaySequence { get; }
    };
}
