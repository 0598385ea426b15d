/*
 * Asks for a project save path, which the handler may replace through ref.
 */
namespace Braveren.RenroTia.Api
{
    public delegate bool QuerySaveProjectPathHandler(ref string path);
}
