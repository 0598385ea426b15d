/*
 * Declares a delegate type for methods that take no arguments and return nothing.
 */
namespace System
{
    public delegate void Action();
}
