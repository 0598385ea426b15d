/*
 * Internal parameter kinds: None at zero, IntRange at one.
 */
namespace Braveren.TaltaNia
{
    internal enum TitlerParameterType
    {
        None,
        IntRange
    }
}
