/*
 * Callback for a timeline transition edit, carrying untyped data.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void TimelineTranstionEditEventHandler(object data);
}
