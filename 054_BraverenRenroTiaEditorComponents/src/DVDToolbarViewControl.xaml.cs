/*
 * Declares the contracts for menu items and button-overlay info items, the toolbar user control,
 * and a text control with an extra bindable string. The toolbar control takes its model as
 * DataContext before loading its XAML, so bindings resolve against that model from the start.
 * EditButtonNameTextControl registers EditModeOffText as a dependency property and routes its
 * changes through a static callback to a virtual instance hook that subclasses can override.
 */
using System;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public interface IDVDMenuItem
    {
        string Name { get; set; }
        Braveren.TaltaNia.IDVDMenu Menu { get; set; }
    }

    /// <summary>
    /// A overlay Info Item interface
    /// </summary>
    public interface IOverlayInfoItem
    {
        double X { get; set; }
        double Y { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        bool IsMouseInRect { get; set; }
        IList<IDVDMenuItem> GetMenus();
        bool MoreThanOneMenu { get; set; }
        System.Windows.Media.Brush BackgroundColor { get; set; }
        string Info { get; set; }
        bool IsLinked { get; set; }
        string ToolTip { get; set; }
        string LinkedToolTip { get; set; }
        Braveren.TaltaNia.eMenuButtonType ButtonType { get; set; }
        // Member methods
        void LinkButtontoMenuCommand(Braveren.TaltaNia.IDVDMenu menu);
        string ButtonName { get; set; }
        int ButtonId { get; set; }
        int ButtonRefId { get; set; }


    }

    public partial class DVDToolbarViewControl : UserControl
    {
        public DVDToolbarViewControl(IModel model)
        {
            DataContext = model;
            InitializeComponent();
        }
    }

    public class EditButtonNameTextControl : EditTextControl
    {
        /// <summary>
        /// Defaults to an empty string; each change is routed by casting the owner to
        /// EditButtonNameTextControl and calling its virtual hook.
        /// </summary>
        public static readonly DependencyProperty EditModeOffTextProperty = DependencyProperty.Register(
            "EditModeOffText", typeof(string), typeof(EditButtonNameTextControl),
            new FrameworkPropertyMetadata(String.Empty, new PropertyChangedCallback(OnEditModeOffTextChanged)));


        public string EditModeOffText
        {
            get { return (string)GetValue(EditModeOffTextProperty); }
            set { SetValue(EditModeOffTextProperty, value); }
        }

        private static void OnEditModeOffTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EditButtonNameTextControl)d).OnEditModeOffTextChanged(e);
        }
        protected virtual void OnEditModeOffTextChanged(DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
