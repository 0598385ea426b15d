/*
 * Holds layout widths for the title editor's bindings. There is one adjustable effect list width,
 * which raises PropertyChanged and never falls below 430, and there are fixed widths for the
 * scroll, shadow and keyframe list areas. The constructor stores each new object as the shared
 * instance. Instance creates one on first use.
 */
using Braveren.AppFramework.WPF;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    class TitleEditorDefine : System.ComponentModel.INotifyPropertyChanged
    {
        public TitleEditorDefine() { _instance = this; }
        private static TitleEditorDefine _instance;
        public static TitleEditorDefine Instance { get {
            if (_instance == null)
            {
                return new TitleEditorDefine();
            }
            return _instance;
        }}

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
        #endregion

        double _minEffectListWidth = 430;
        double _effectListWidth = 430;
        /// <summary>
        /// Values below the minimum are raised to it, so setting 300 stores 430. Writing the
        /// current value again raises no event.
        /// </summary>
        public double EffectListWidth { get { return _effectListWidth; } set { value = Math.Max(value, _minEffectListWidth); if (_effectListWidth != value) { _effectListWidth = value; OnPropertyChanged("EffectListWidth"); } } }

        public double ScrollGridWidth { get { return 17; } }

        public double ShadowGridWidth { get { return 20; } }

        public double MinKeyframeListWidth { get { return 30; } }
    }
}
