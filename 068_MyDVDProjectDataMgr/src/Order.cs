/*
 * Names the order choices: none, to front, forward, backward and to back.
 */
namespace MyDVDProjectDataMgr
{
    public enum Order
    {
        None,
        BringtoFront,
        BringForward,
        BringBackward,
        BringtoBack
    }
}
