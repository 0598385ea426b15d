/*
 * Callback that opens the given objects as a sub-project and returns a bool.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.TaltaNia;


    public delegate bool OpenSubProjectHandler(IObjectsInDocument ids);
}
