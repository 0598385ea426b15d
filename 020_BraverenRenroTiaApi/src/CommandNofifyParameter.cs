using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The user data a select command carries when a clip is clicked on the timeline: the ID of
    /// that clip, which the title editor then opens on instead of the current clip.
    /// </summary>
    public class CommandNofifyParameter
    {
        public ID EditID { get; set; }
    }
}
