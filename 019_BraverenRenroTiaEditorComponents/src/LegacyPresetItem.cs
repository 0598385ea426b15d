/*
 * Bindable state for one motion preset slot: whether a preset exists, and its name. While
 * HasPreset is false and an application is running, the name getter returns the localized
 * select-preset resource instead of the stored name. For that reason, changing HasPreset raises
 * change notices for both properties.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
  public class LegacyPresetItem : INotifyPropertyChanged, ILegacyPresetItem
  {
    bool _hasPreset;
    string _presetName;

    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion INotifyPropertyChanged

    public string PresetName
    {
      get 
      {
        // The stored name is kept while hidden, so setting HasPreset back to true shows it again.
        if (!HasPreset && Application.Current != null)
          return Application.Current.FindResource("LegacyPresets.SelectPreset") as String;

        return _presetName; 
      }
      set
      {
        if (_presetName != value)
        {
          _presetName = value;
          OnPropertyChanged("PresetName");
        }
      }
    }

    public bool HasPreset
    {
      get { return _hasPreset; }
      set 
      {
        if (_hasPreset != value)
        {
          _hasPreset = value;
          OnPropertyChanged("HasPreset");
          OnPropertyChanged("PresetName");
        }
      }
    }
  }
}
