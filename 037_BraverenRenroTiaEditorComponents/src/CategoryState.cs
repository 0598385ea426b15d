namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The values of EffectCategory.State: the selected child of a category is Activated (1),
    /// every other child DeActivated (0).
    /// </summary>
    public static class CategoryState
    {
        public const int DeActivated = 0;
        public const int Activated = 1;
    }
}
