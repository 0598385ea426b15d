/*
 * Generic callback carrying one untyped object; handlers must cast it themselves.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void NormalEventHandler(object data);
}
