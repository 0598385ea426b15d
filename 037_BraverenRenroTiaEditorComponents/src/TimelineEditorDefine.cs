/*
 * Holds layout widths shared by the timeline editor: two adjustable list widths that are clamped
 * to a minimum and raise change notifications, and fixed widths exposed as read-only properties. A
 * static field keeps the most recently constructed instance, which Instance hands out.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Linq;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TimelineEditorDefine : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by every constructor call, so the last instance created wins.
        /// </summary>
        static TimelineEditorDefine _instance = null;      
		
        public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        private double _minEffectListWidth = 454;
        private double _effectListWidth = 454;
        public double EffectListWidth
        {
            get
            {
                return _effectListWidth;
            }
            set
            {
                // Widths below the minimum are raised to it; e.g. setting 300 stores 454, and
                // because that equals the starting value no notification is raised.
                value = Math.Max(value, _minEffectListWidth);
                if (_effectListWidth != value)
                {
                    _effectListWidth = value;
                    OnPropertyChanged("EffectListWidth");
                }
            }
       }

        private double _minTransitionEffectListWidth = 320;
        private double _transitioneffectListWidth = 320;
        public double TransitionEffectListWidth
        {
            get
            {
                return _transitioneffectListWidth;
            }
            set
            {
                // Same clamping as EffectListWidth, with a floor of 320.
                value = Math.Max(value, _minTransitionEffectListWidth);
                if (_transitioneffectListWidth != value)
                {
                    _transitioneffectListWidth = value;
                    OnPropertyChanged("TransitionEffectListWidth");
                }
            }
        }

        /// <summary>
        /// These fixed widths never change, so they raise no notifications.
        /// </summary>
        public double ScrollGridWidth
        {
            get
            {
                return 17.0;
            }
        }

        public double ShadowGridWidth
        {
            get
            {
                return 34.0;
            }
        }
        public double MinKeyframeListWidth
        {
            get
            {
                return 30.0;
            }
        }

        

        public static TimelineEditorDefine Instance
        {
            get
            {
                // When no instance exists yet, a new one is created; its constructor stores it, so
                // later calls return that same object.
                if (_instance == null)
                {
                    return new TimelineEditorDefine();
                }
                else
                {
                    return _instance;
                }
            }
        }
        public TimelineEditorDefine()
        {
            _instance = this;
        }
    }
}
