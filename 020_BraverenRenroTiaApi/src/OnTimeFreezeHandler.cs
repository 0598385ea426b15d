/*
 * Callback for a time freeze, taking one untyped parameter.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void OnTimeFreezeHandler(object Parameter);
}
