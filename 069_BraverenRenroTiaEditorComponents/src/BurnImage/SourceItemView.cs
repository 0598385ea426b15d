/*
 * Adapts an ISourceItem for list binding: it exposes the item's Name, FullPath and IsSelected and
 * re-raises every PropertyChanged from the item under the same name. Its RemoveCommand calls the
 * item's Remove.
 */
namespace Braveren.RenroTia.EditorComponents.Export.BurnImage {
  using System.Collections.Generic;
  using System.ComponentModel;

  using Braveren.AppFramework.WPF;

  public class SourceItemView : INotifyPropertyChanged {

    public SourceItemView(ISourceItem sourceItem) {
      this._sourceItem = sourceItem;
      this._sourceItem.PropertyChanged += _sourceItem_PropertyChanged;
      this.RemoveCommand = new ModelCommand(this.ExecuteRemoveCommand);
    }

    /// <summary>
    /// Every name is forwarded unchanged, including names this class does not expose, such as Size
    /// raised by SourceItem.
    /// </summary>
    void _sourceItem_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      switch(e.PropertyName) {
        default:
          this.OnPropertyChanged(e.PropertyName);
          break;
      }
    }

    public string Name {
      get { return this.SourceItem.Name; }
    }

    public string FullPath {
      get { return this.SourceItem.FullPath; }
    }

    public bool IsSelected {
      get { return this.SourceItem.IsSelected; }
      // Writes go straight to the item. For a SourceItem, the resulting notification comes back
      // through the forwarding handler.
      set { this.SourceItem.IsSelected = value; }
    }

    public ISourceItem SourceItem
    {
      get { return this._sourceItem; }
    }

    public ModelCommand RemoveCommand { get; private set; }

    private void ExecuteRemoveCommand(object parameter) {
      this.SourceItem.Remove();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName) {
      if(this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    private readonly ISourceItem _sourceItem;
  }
}
