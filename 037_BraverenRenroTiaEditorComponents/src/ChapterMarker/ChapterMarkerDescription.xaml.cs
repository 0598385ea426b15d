/*
 * Window model for editing one chapter marker's name and description, with buttons to step to the
 * neighbouring chapter. Its state sits in static fields, so every open instance shares the same
 * chapter, index and model. The constructor copies the model's selected item into those fields
 * before InitializeComponent, so bindings see them at load. The ChapterName and Description
 * setters write through to ChapterList[SelectIndex] and to the model, which makes SelectIndex the
 * anchor every edit relies on. ForwardClick and AfterwardClick set SelectIndex first, then name,
 * description and time, so those writes land on the newly shown entry.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.ChapterMarker
{
    public partial class ChapterMarkerDescription : BraverenWindow,INotifyPropertyChanged
    {

        #region Fields
        /// <summary>
        /// Static, so a second window overwrites the values the first one shows and edits.
        /// </summary>
        public static string _ChapterName;     

        public static string _Description;

        public static MTime _StartTime;

        public static string _myTime;

        public static ChapterMarkerModel _model;

        public static Int32 _SelectIndex;
        #endregion
        public  ChapterMarkerDescription(ChapterMarkerModel model)
        {
            _model = model;
            _ChapterName = model.SelectItem.ChapterName;

            // A null description is shown as a localized placeholder text; the model's entry keeps
            // its null until the user edits the field.
            if(model.SelectItem.Description == null )
            {
                _Description = StringTranslator.GetString("ChapterMarkerDescription.Description");
            }
            else
            {
                _Description = model.SelectItem.Description;
            }

            _StartTime = model.SelectItem.StartTime;
            // MyTime holds the display form of StartTime and must be kept in step with it; the
            // StartTime setter does that after construction.
            _myTime = ConverterMtimeToString(model.SelectItem.StartTime);
            // The cast to Int32 lets the value index ChapterList; ForwardClick and AfterwardClick
            // rely on it when they search.
            _SelectIndex = (Int32)model.SelectItem.Index;

            InitializeComponent();


        }
        #region Property
        public string ChapterName
        {
            get
            {
                return _ChapterName;
            }
            set
            {
                if (_ChapterName != value)
                {
                    _ChapterName = value;
                    // Uses the current SelectIndex, so the navigation handlers set SelectIndex
                    // before ChapterName, or the name would land on the old entry.
                    _model.ChapterList[SelectIndex].ChapterName = value;
                    // Passes the entry's stored description, not the displayed _Description, so a
                    // null description stays null in the model.
                    _model.SetChapterNameDescription(value, _model.ChapterList[SelectIndex].Description);
                    OnPropertyChanged("ChapterName");
                }
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (_Description != value)
                {
                   
                    _Description = value;
                    // Same write-through as ChapterName: the entry at SelectIndex and the model
                    // are both updated, and the name is re-read from the list.
                    _model.ChapterList[SelectIndex].Description = value;

                    _model.SetChapterNameDescription(_model.ChapterList[SelectIndex].ChapterName, value);
                    OnPropertyChanged("Description");
                }
            }
        }

        public MTime StartTime
        {
            get
            {
                return _StartTime;
            }
            set
            {
                if (_StartTime != value)
                {
                    _StartTime = value;
                    // Goes through the MyTime setter so bindings to the formatted text get their
                    // own change notice.
                    MyTime = ConverterMtimeToString(_StartTime);
                    OnPropertyChanged("StartTime");
                }
            }
        }

        public string MyTime
        {
            get
            {
                return _myTime;
            }
            set
            {
                if (_myTime != value)
                {
                    _myTime = value;
                    
                    OnPropertyChanged("MyTime");
                   

                }
            }
        }

        public Int32 SelectIndex
        {
            get
            {
                return _SelectIndex;
            }
            set
            {
                if (_SelectIndex != value)
                {
                    _SelectIndex = value;
                    OnPropertyChanged("SelectIndex");
                }
            }
        }

        /// <summary>
        /// Auto-property with its own backing store; the constructor and PutoutModel use the static
        /// _model instead.
        /// </summary>
        public ChapterMarkerModel Model { get; set; }
        #endregion

        private string ConverterMtimeToString(MTime time)
        {
            // Treats time as seconds. Adding 0.5 before truncation rounds to the nearest
            // millisecond for non-negative values, e.g. 3725.5004 s gives 3725500.9, truncated to
            // 3725500.
            Int64 tmpTime = (Int64)(((double)(time * 1000d + 0.5)));

            // Peels off units from the smallest: for 3725500 ms, ms = 500, then 3725 s gives s =
            // 5, 62 min gives m = 2, and h = 1.
            Int64 ms = tmpTime % 1000;
            tmpTime = tmpTime / 1000;

            Int64 s = tmpTime % 60;
            tmpTime = tmpTime / 60;

            Int64 m = tmpTime % 60;
            tmpTime = tmpTime / 60;
            // Hours are not wrapped at 24, so long times show hours as large as needed.
            Int64 h = tmpTime;

            // D2/D3 pad with zeros, and the separator before the milliseconds follows the current
            // culture; the example gives "01:02:05.500", or "01:02:05,500" where a comma is used.
            string str = string.Format("{0:D2}:{1:D2}:{2:D2}" + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "{3:D3}", h, m, s, ms);

            return str;
        }
      
        #region INotifyPropertyChanged group
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

         
        //点击向前按钮,将名称，描述，时间更新到编辑框中
        private void ForwardClick(object sender, RoutedEventArgs e)
        {
            Int32 chapterIndex = 0;
            // Finds the current chapter by name. With duplicate names the first match at or after
            // SelectIndex wins; with no match chapterIndex ends at Count, so nothing moves.
            for (chapterIndex = 0; chapterIndex < _model.ChapterList.Count; chapterIndex++)
            {
                if (chapterIndex >= SelectIndex && _model.ChapterList[chapterIndex].ChapterName == _ChapterName)
                { 
                    break; 
                }

            }
            // Moves only when the current chapter was found and is not the first. For example, a
            // match at index 3 selects index 2, while a match at 0 or no match (index == Count)
            // changes nothing.
            if (chapterIndex > 0 && chapterIndex < _model.ChapterList.Count)
            {
                SelectIndex = chapterIndex - 1;
                // Assigning ChapterName and Description writes the entry's own values back to it
                // and notifies the view; StartTime then refreshes MyTime.
                ChapterName = _model.ChapterList[chapterIndex - 1].ChapterName;
                Description = _model.ChapterList[chapterIndex - 1].Description;
                StartTime = _model.ChapterList[chapterIndex - 1].StartTime;
            }
        }

        //点击向后按钮，将名称，描述，时间更新到编辑框中
        private void AfterwardClick(object sender, RoutedEventArgs e)
        {
            Int32 chapterIndex = 0;
            // Same search as in ForwardClick: the first entry at or after SelectIndex whose name
            // matches the current one.
            for (chapterIndex = 0; chapterIndex < _model.ChapterList.Count; chapterIndex++)
            {
                if (chapterIndex >= SelectIndex && _model.ChapterList[chapterIndex].ChapterName == _ChapterName)
                {
                    break;
                }
            }
            // No match leaves chapterIndex at Count, and the last entry gives Count-1, so neither
            // moves. With an empty list Count-1 is -1 and the test fails too.
            if (chapterIndex < _model.ChapterList.Count - 1)
            {
                SelectIndex = chapterIndex + 1;
                ChapterName = _model.ChapterList[chapterIndex + 1].ChapterName;
                Description = _model.ChapterList[chapterIndex + 1].Description;
                StartTime = _model.ChapterList[chapterIndex + 1].StartTime;
            }
        }
        //将Model 传值出去
        public void PutoutModel(out ChapterMarkerModel model)
        {
            // Hands out the shared static model, which already holds every edit made through the
            // setters.
            model = _model;
        }


        #region INotifyPropertyChanged 相关
        /// <summary>
        /// Copies nothing; when no handler is attached the change is not announced.
        /// </summary>
        private void OnPropertyChanged(string PropertyName)
        {
            
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));

                }

            
        }
        #endregion

    }
}
