/*
 * Represents one burn source identified by its file path, raising PropertyChanged for a property
 * only when its value actually changes. Setting FullPath also derives Name as the file name
 * without extension, so 'D:\clips\intro.mp4' yields 'intro'. Equality and hashing compare paths
 * while ignoring letter case. Remove takes the item out of the collection it was constructed with.
 */
namespace Braveren.RenroTia.EditorComponents.Export.BurnImage {
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.IO;

  public class SourceItem : ISourceItem, System.IEquatable<SourceItem> {

    public SourceItem(string fullPath, IList<ISourceItem> parentCollection) {
      this.FullPath = fullPath;
      this._parentCollection = parentCollection;
    }

    public string Name {
      get { return this._name; }
      set { if(this._name != value) { this._name = value; this.OnPropertyChanged("Name"); } }
    }

    public string FullPath {
      get { return this._fullPath; }
      set {
        if(this._fullPath != value) {
          this._fullPath = value;
          // Name changes and is notified before FullPath's own notification.
          this.Name = Path.GetFileNameWithoutExtension(this._fullPath);
          this.OnPropertyChanged("FullPath");
        }
      }
    }

    public bool IsSelected {
      get { return this._isSelected; }
      set { if(this._isSelected != value) { this._isSelected = value; this.OnPropertyChanged("IsSelected"); } }
    }

    public long Size {
      get { return this._size; }
      set { if(this._size != value) { this._size = value; this.OnPropertyChanged("Size"); } }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName) {
      if(this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }


    public void Remove() {
      this._parentCollection.Remove(this);
    }

    public bool Equals(SourceItem other) {
      if(ReferenceEquals(null, other)) return false;
      if(ReferenceEquals(this, other)) return true;
      // Paths that are equal when letter case is ignored, under the invariant culture, make two
      // items equal.
      return string.Equals(other._fullPath, this._fullPath, System.StringComparison.InvariantCultureIgnoreCase);
    }

    public override bool Equals(object obj) {
      if(ReferenceEquals(null, obj)) return false;
      if(ReferenceEquals(this, obj)) return true;
      // Requires the exact type, so a subclass instance never equals a SourceItem.
      if(obj.GetType() != typeof(SourceItem)) return false;
      return Equals((SourceItem)obj);
    }

    public override int GetHashCode() {
      // Lower-casing makes paths that differ only in letter case hash alike, matching Equals; a
      // null path hashes to 0.
      return this._fullPath != null ? this._fullPath.ToLowerInvariant().GetHashCode() : 0;
    }

    private string _name;
    private string _fullPath;
    private bool _isSelected;
    private long _size;
    private ICollection<ISourceItem> _parentCollection;
  }
}
