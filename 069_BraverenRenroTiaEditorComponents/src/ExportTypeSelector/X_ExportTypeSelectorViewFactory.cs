/*
 * Lets the view framework pair ExportTypeSelectorView with export type selector models, and
 * defines the immutable list entry the view shows.
 */
using System;
using Braveren.AppFramework.WPF;


namespace Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector
{
  public class ExportTypeSelectorViewFactory : IViewFactory
  {
    public IView Create(IModel model, MvViewHint hint)
    {
      return new ExportTypeSelectorView();
    }

    public MvRanking GetRanking(IModel model, MvViewHint hint)
    {
      // Ranks ExportTypeSelectorModel and its subclasses Best and every other model Impossible.
      if (!typeof(ExportTypeSelectorModel).IsAssignableFrom(model.GetType()))
        return MvRanking.Impossible;

      return MvRanking.Best;
    }
  }

  public class ExportTypeUIEntity
  {
    private string _name;
    private Guid _guid;
    private string _toolTip;

    /// <summary>
    /// Takes the display name and the target Guid from the API export type.
    /// </summary>
    public ExportTypeUIEntity(Api.ExportType exportType, string tooltip) : this(exportType.DisplayName, exportType.TargetGuid, tooltip) { }

    public ExportTypeUIEntity(string name, Guid guid, string tooltip)
    {
      _name = name;
      _guid = guid;
      _toolTip = tooltip;
    }

    public string Name
    {
      get { return _name; }
    }

    public Guid Guid
    {
      get { return _guid; }
    }

    public string ToolTip
    {
        get { return _toolTip; }
    }
  }
}
