namespace Braveren.RenroTia.Api
{
    using Braveren.TaltaNia;


    /// <summary>
    /// selection changed 的事件句柄
    /// </summary>
    public delegate void SelectionChangedHandler(SelectionType selectionType,
                                                      uint trackIndex ,
                                                      MTime position);
}
