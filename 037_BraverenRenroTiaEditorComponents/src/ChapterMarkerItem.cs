/*
 * Holds one chapter marker's state as properties a bound view can watch. Every setter compares the
 * new value with the stored one and raises PropertyChanged with that property's name only when
 * they differ, so assigning an unchanged value notifies nobody. The delete command is not stored
 * here but read from the ChapterMarkerModel given at construction, so every marker built on one
 * model exposes that model's single command object.
 */
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

using Braveren.RenroTia.Api.MovieEditor;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  /// <summary>
  /// One chapter marker of the sequence as the chapter track shows it; its delete command is the
  /// model's delete-selected-chapters command.
  /// </summary>
  public class ChapterMarkerItem : IChapterMarkerItem
  {
    /// <summary>
    /// Not null-checked: with a null model the object is still built, but reading
    /// DeleteSelectedChaptersCommand throws a NullReferenceException.
    /// </summary>
    private readonly ChapterMarkerModel _model;
    private bool _isUpdated;
    private uint _index;
    private string _chapterName;
    private uint _uid;
    private MTime _startTime;
    private bool _isSelected;
    private SolidColorBrush _color;
    private SolidColorBrush _selectedColor;
    private string _toolTip;
    private string _label;
    private string _description;
    private bool _isCustomizeChapterName;

    public ChapterMarkerItem(ChapterMarkerModel model)
    {
      _model = model;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Sends this item as sender; with no subscriber nothing happens.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// The same command instance for every marker of the model, so running it from one marker is
    /// not limited to that marker.
    /// </summary>
    public ICommand DeleteSelectedChaptersCommand { get { return _model.DeleteSelectedChaptersCommand; } }

    public bool IsUpdated { get { return _isUpdated; } set { if (_isUpdated != value) { _isUpdated = value; OnPropertyChanged("IsUpdated"); } } }

    public uint Index { get { return _index; } set { if (_index != value) { _index = value; OnPropertyChanged("Index"); } } }

    /// <summary>
    /// Strings compare by value, so assigning an equal but separate string raises no ChapterName
    /// change.
    /// </summary>
    public string ChapterName { get { return _chapterName; } set { if (_chapterName != value) { _chapterName = value; OnPropertyChanged("ChapterName"); } } }

    public uint UID { get { return _uid; } set { if (_uid != value) { _uid = value; OnPropertyChanged("UID"); } } }

    public MTime StartTime { get { return _startTime; } set { if (_startTime != value) { _startTime = value; OnPropertyChanged("StartTime"); } } }

    public bool IsSelected { get { return _isSelected; } set { if (_isSelected != value) { _isSelected = value; OnPropertyChanged("IsSelected"); } } }

    /// <summary>
    /// SolidColorBrush is compared by reference, so a new brush of the same colour still counts as
    /// a change and raises Color; SelectedColor behaves the same way.
    /// </summary>
    public SolidColorBrush Color { get { return _color; } set { if (_color != value) { _color = value; OnPropertyChanged("Color"); } } }

    public SolidColorBrush SelectedColor { get { return _selectedColor; } set { if (_selectedColor != value) { _selectedColor = value; OnPropertyChanged("SelectedColor"); } } }

    public string ToolTip { get { return _toolTip; } set { if (_toolTip != value) { _toolTip = value; OnPropertyChanged("ToolTip"); } } }

    public string Label { get { return _label; } set { if (_label != value) { _label = value; OnPropertyChanged("Label"); } } }

    public string Description { get { return _description; } set { if (_description != value) { _description = value; OnPropertyChanged("Description"); } } }

    public bool IsCustomizeChapterName { get { return _isCustomizeChapterName; } set { if (_isCustomizeChapterName != value) { _isCustomizeChapterName = value; OnPropertyChanged("IsCustomizeChapterName"); } } }
  }
}
