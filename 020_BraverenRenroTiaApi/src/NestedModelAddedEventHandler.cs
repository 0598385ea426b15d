namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Handler of IEditorModel.NestedModelAdded: the model that was added.
    /// </summary>
    public delegate void NestedModelAddedEventHandler(Braveren.AppFramework.WPF.IModel model);
}
