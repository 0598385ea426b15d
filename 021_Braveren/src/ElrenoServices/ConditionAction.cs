/*
 * What a condition does to its target: nothing, hide, or disable.
 */
namespace Braveren.TaltaNia
{
    public enum ConditionAction
    {
        None, Hide,Disable
    }
}
