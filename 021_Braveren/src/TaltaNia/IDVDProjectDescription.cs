/*
 * Produces a DVD project description, optionally excluding unlinked buttons, and a validation
 * string.
 */
namespace Braveren.TaltaNia
{
    public interface IDVDProjectDescription : IObjectSnapshot
    {
        string GetDVDProjectDescription(bool bExcludeUnlinkedButtons);
        string GetDVDProjectValidation();
    }
}
