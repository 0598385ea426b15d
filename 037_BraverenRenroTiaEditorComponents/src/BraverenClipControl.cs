/*
 * Registers timeline clip control factories with the IClipControlRegister service and supplies a
 * time-to-pixel converter for bindings. BasicClipControlRegister names that service as its
 * dependency, and its Init fetches the service and registers three factories. The two factories
 * defined here both build a BasicClipControl: one ranks itself Join for the "TimelineView" view
 * id, and the other does so for "TimelineClipMaskTrackView" and marks each control it creates as a
 * mask clip. Every other view id gets MvRanking.No. TimeFreezeDisplayItem is a plain pair of
 * position and duration values.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    class BasicClipControlRegister : ExtenderRegistration
    {
        /// <summary>
        /// The service names GetDependencies reports: Init reads IClipControlRegister from
        /// AppFramework.PublicInterface, so it is listed here, and the publish list is empty.
        /// </summary>
        static string[] dependon = new string[] { "IClipControlRegister" };
        static string[] publish = new string[] { };
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return Error.NoError;
        }

        public override Error Init()
        {
            // The result of Get is used directly, so the service named in the dependency list has
            // to be obtainable by the time Init runs.
            IClipControlRegister register = AppFramework.PublicInterface.Get<IClipControlRegister>();
            register.Register(new BasicClipControlFactory());
            register.Register(new BasicClipTrackClipControlFactory());
            register.Register(new ViewKeyframeControlFactory());
            return Error.NoError;
        }
    }

    class BasicClipControlFactory : IClipControlFactory
    {
        public MvRanking GetRanking(string viewId)
        {
            if (viewId == "TimelineView")
            {
                return MvRanking.Join;
            }
            else
            {
                return MvRanking.No;
            }
        }

        /// <summary>
        /// True only when the control is a BasicClipControl and the view id is exactly
        /// "TimelineView"; string == is an ordinal, case-sensitive comparison.
        /// </summary>
        public bool IsControlMatchViewId(object control, string viewId)
        {
            if (control is BasicClipControl && viewId == "TimelineView")
                return true;
            else
                return false;
        }

        public ITimelineClipControl Create()
        {
            return new BasicClipControl();
        } 
    }

    class BasicClipTrackClipControlFactory : IClipControlFactory
    {
        public MvRanking GetRanking(string viewId)
        {
            if (viewId == "TimelineClipMaskTrackView")
            {
                return MvRanking.Join;
            }
            else
            {
                return MvRanking.No;
            }
        }

        public bool IsControlMatchViewId(object control, string viewId)
        {
            // Accepts any BasicClipControl for the mask-track view, whether or not its
            // IsClipMaskClip flag is set.
            if (control is BasicClipControl && viewId == "TimelineClipMaskTrackView")
                return true;
            else
                return false;
        }

        public ITimelineClipControl Create()
        {
            // The object initializer sets IsClipMaskClip right after the constructor runs; this is
            // the only difference from BasicClipControlFactory.Create.
            return new BasicClipControl() { IsClipMaskClip = true };
        } 
    }

    public class TimeFreezeDisplayItem
    {
        public double Position
        {
            get;
            set;
        }

        public double Duration
        {
            get;
            set;
        }
    }

    public class ClipTime2PixelsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns 0 unless exactly three values arrive and each is a boxed double, so an int
            // value or an unset binding value fails the check.
            if (values == null || values.Length != 3 || !(values[0] is double) || !(values[1] is double) || !(values[2] is double))
                return 0;
            
            double time = (double)values[0];
            double duration = (double)values[1];
            double width = (double)values[2];

            // Scales time by width over duration: time 2, duration 10 and width 500 give 100
            // pixels. Under double division, a zero duration gives infinity, or NaN when time is
            // also zero.
            return time / duration * width;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter, because the reverse conversion throws.
            throw new NotSupportedException();
        }
    }
}
