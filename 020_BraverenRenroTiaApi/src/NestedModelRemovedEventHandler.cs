namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Handler of IEditorModel.NestedModelRemoved: the model that was removed.
    /// </summary>
    public delegate void NestedModelRemovedEventHandler(Braveren.AppFramework.WPF.IModel model);
}
