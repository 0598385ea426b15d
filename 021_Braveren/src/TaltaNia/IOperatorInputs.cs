using System.Xml;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Operator inputs with required flags, default paths and section timing.
    /// </summary>
    public interface IOperatorInputs
    {
        /// <summary>
        /// Whether inputs support random access.
        /// </summary>
        bool HasRandomAccess { get; }

        XmlDocument XML { get; }

        /// <summary>
        /// Per-index methods take 0 to InputCount - 1.
        /// </summary>
        uint InputCount { get; }

        bool IsRequired(uint index);

        string DefaultPath(uint index);

        string Name(uint index);

        int Id(uint index);

        /// <summary>
        /// Section boundary times between MarkIn and MarkOut.
        /// </summary>
        MTime[] SectionTimes(MTime MarkIn, MTime MarkOut);

        /// <summary>
        /// Checks possible input channels against input id. Returns true if found.
        /// </summary>
        bool GetChannels(int InputID, ref bool bVideo, ref bool bAudio);

        /// <summary>
        /// Checks input sections against input id. Returns true if found.
        /// </summary>
        bool GetSectionAdjustable(int sectionID);
    }
}
