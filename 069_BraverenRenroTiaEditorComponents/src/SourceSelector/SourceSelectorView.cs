/*
 * Shows a fixed list of five source groups, each with an icon geometry taken from the control's
 * resources, and selects the first. The view itself is the control's data context, so bindings
 * reach SourceUIEntities and SelectedSourceUIEntity directly, while the model is exposed but not
 * read.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.SourceSelector
{
  public class SourceSelectorView : View
  {
    public const string ViewId = "DeviceSelectorView";
    private SourceSelectorControl _userControl;

    public SourceSelectorView()
    {
      _userControl = new SourceSelectorControl();
    }

    public ObservableCollection<SourceUIEntity> SourceUIEntities { get { return _sourceUIEntities; } }

    public SourceUIEntity SelectedSourceUIEntity
    {
      get { return _selectedSourceUIEntity; }
      // The setter raises no change notification.
      set { if (value != _selectedSourceUIEntity) _selectedSourceUIEntity = value; }
    }

    #region View implementation

    public override string ViewName
    {
      get { return ViewId; }
    }

    public ISourceSelectorModel DeviceSelectorModel
    {
      get { return Model as ISourceSelectorModel; }
    }

    public override FrameworkElement UIElement
    {
      get { return _userControl; }
    }

    #endregion View implementation

    #region Common methodes

    public override void Initialize(MVCInfo info)
    {
      // The data context is set before the list is filled; the ObservableCollection reports each
      // Add to the bound control.
      _userControl.DataContext = this;
      InitializeDevices();
      base.Initialize(info);
    }

    private void InitializeDevices()
    {
      // FindResource throws when a key is not in the control's resources; every entry has
      // Guid.Empty, so entries differ only by name and icon.
      SourceUIEntities.Add(new SourceUIEntity("Group 1", Guid.Empty, (Geometry)_userControl.FindResource("SkinDVDGeometry")));
      SourceUIEntities.Add(new SourceUIEntity("Group 2", Guid.Empty, (Geometry)_userControl.FindResource("SkinImageGeometry")));
      SourceUIEntities.Add(new SourceUIEntity("Group 3", Guid.Empty, (Geometry)_userControl.FindResource("SkinProjectGeometry")));
      SourceUIEntities.Add(new SourceUIEntity("Group 4", Guid.Empty, (Geometry)_userControl.FindResource("SkinVideoGeometry")));
      SourceUIEntities.Add(new SourceUIEntity("Group 5", Guid.Empty, (Geometry)_userControl.FindResource("SkinSearchGeometry")));

      // Entries are appended without clearing the collection first.
      if (SourceUIEntities.Count > 0) SelectedSourceUIEntity = SourceUIEntities[0];
    }

    public override void CreateChildViews()
    {
      base.CreateChildViews();
    }

    private ObservableCollection<SourceUIEntity> _sourceUIEntities = new ObservableCollection<SourceUIEntity>();
    private SourceUIEntity _selectedSourceUIEntity;
    #endregion Common methodes
  }
}
