/*
 * A callback carrying an info kind and an untyped payload.
 */
namespace Braveren.TaltaNia
{
    public delegate void InfoProc(IPType eType, object Info);
}
