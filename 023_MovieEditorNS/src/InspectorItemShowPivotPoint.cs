/*
 * A check box whose state is kept in ISettings under the MovieEditorTimelineEditorPreviewView
 * section. The constructor loads the state. Every later check or uncheck writes it back and raises
 * the bubbling ShowPivotPointChanged event. The _isReading flag keeps the initial load from
 * counting as a user change.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;

namespace MovieEditorNS
{
    /// <summary>
    /// The inspector's "show pivot point" check box: it keeps the choice in the setting the
    /// timeline preview reads, and raises ShowPivotPointChangedEvent so the editor redraws the
    /// pivot.
    /// </summary>
    public class InspectorItemShowPivotPoint : CheckBox
    {
        private const string SettingsSection = "MovieEditorTimelineEditorPreviewView";
        private const string SettingsKey = "IsCheckShowPivotPoint";

        public static readonly RoutedEvent ShowPivotPointChangedEvent = EventManager.RegisterRoutedEvent(
            "ShowPivotPointChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InspectorItemShowPivotPoint));

        public event RoutedEventHandler ShowPivotPointChanged
        {
            add { AddHandler(ShowPivotPointChangedEvent, value); }
            remove { RemoveHandler(ShowPivotPointChangedEvent, value); }
        }

        /// <summary>
        /// True only inside the constructor; a readonly field may still be assigned there.
        /// </summary>
        private readonly bool _isReading;

        public InspectorItemShowPivotPoint()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            _isReading = true;
            // With no settings service, or no stored key, the box starts checked. Setting it to
            // true here fires OnChecked, which _isReading turns into a no-op. Starting unchecked
            // fires nothing, because false is already the default.
            IsChecked = settings == null || settings.ReadSettingBool(SettingsSection, SettingsKey, true);
            _isReading = false;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            OnShowPivotPointChanged(true);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            OnShowPivotPointChanged(false);
        }

        private void OnShowPivotPointChanged(bool show)
        {
            if (_isReading)
                return;

            // The setting is written only when a settings service exists, but the event is raised
            // either way.
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                settings.WriteSettingBool(SettingsSection, SettingsKey, show);
            }
            // Bubble routing lets any ancestor element handle the change.
            RaiseEvent(new RoutedEventArgs(ShowPivotPointChangedEvent, this));
        }
    }
}
