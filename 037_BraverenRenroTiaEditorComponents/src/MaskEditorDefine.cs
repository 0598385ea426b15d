/*
 * Holds shared layout sizes for the mask editor as bindable properties, reached through a static
 * instance. Only the effect list width can change; it is clamped to a minimum, and each change
 * notifies both itself and the mask link maximum width derived from it. The other sizes are fixed
 * constants.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    // Singleton definition
    internal class MaskEditorDefine : INotifyPropertyChanged
    {

        /* ************************************************************
        * Singleton management
        ************************************************************ */

        static MaskEditorDefine _instance = null;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// The first read builds an instance whose constructor stores itself in _instance, so later
        /// reads return that same object; any later constructor call replaces it.
        /// </summary>
        public static MaskEditorDefine Instance => _instance == null ? new MaskEditorDefine() : _instance;

        /* ************************************************************
        * Layout management
        ************************************************************ */

        private double _minEffectListWidth = 420;
        private double _effectListWidth = 420;

        public MaskEditorDefine()
        {
            _instance = this;
        }

        public double EffectListWidth
        {
            get
            {
                return _effectListWidth;
            }
            set
            {
                // Widths below the minimum are raised to it, so setting 300 stores 420 and, if 420
                // is already held, raises no event.
                value = Math.Max(value, _minEffectListWidth);
                if (_effectListWidth != value)
                {
                    _effectListWidth = value;
                    OnPropertyChanged("EffectListWidth");
                    // Raised as well because MaskLinkMaxWidth is computed from EffectListWidth and
                    // has no setter of its own.
                    OnPropertyChanged("MaskLinkMaxWidth");
                }
            }
        }

        public double ScrollGridWidth { get { return 17; } }

        public double ShadowGridWidth { get { return 20; } }

        public double MaskButtonWidth { get { return 235; } }

        public double MaskLinkButtonWidth { get { return 16; } }

        public Thickness MaskButtonPanelMargin { get { return new Thickness(30, 30, 0, 0); } }

        public double MaskLinkMaxWidth
        {
            get
            {
                double tolerance = 40;
                // With the default width: 420 - 235 - 30 - 16 - 40 = 99.
                return EffectListWidth - MaskButtonWidth - MaskButtonPanelMargin.Left - MaskLinkButtonWidth - tolerance;
            }
        }

        public double MinKeyframeListWidth { get { return 30; } }
    }
}
