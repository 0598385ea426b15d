/*
 * Marks an effect editor change as Start, Value or End.
 */
namespace Braveren.TaltaNia
{
    public enum eEffectEditorChangedType
    {
        Start,
        Value,
        End
    }
}
