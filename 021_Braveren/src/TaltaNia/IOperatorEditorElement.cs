/*
 * Base for editor elements: a name, a description, and a condition check against a property,
 * position and environment.
 */
namespace Braveren.TaltaNia
{
    public interface IOperatorEditorElement
    {
        string name { get; }
        string description { get; }
        ConditionAction CheckConditions(IOperatorProperty iOP, MTime pos, IConditionEnvironment env);
    }
}
