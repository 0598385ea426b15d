/*
 * Model contract for an editor's bottom bar. Initialize takes the owning editor model. Properties
 * connect pan and zoom, context navigation and library models, and Elements holds an
 * EditorBottomBarElements value. Each button is a settable StateModelCommand, and CaptionChanged
 * passes a string.
 */
using System;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    public interface IEditorBottomBarModel : IModel, INotifyPropertyChanged, IPublicInterface
    {
        void Initialize(IEditorModel ownerModel);

        IPanZoomModel PanZoomModel { get; set; }

        IModel ContextNavigationModel { get; set; }

        IRichLibraryModel LibraryModel { get; set; }

        EditorBottomBarElements Elements { get; set; }

        String Caption { get; set; }

        StateModelCommand SaveAsCommand { get; set; }

        /// <summary>
        /// Every command has a setter, so callers can supply or replace each one.
        /// </summary>
        StateModelCommand OkCommand { get; set; }
        StateModelCommand CancelCommand { get; set; }
        StateModelCommand AdvanceCommand { get; set; }
        StateModelCommand InfoCommand { get; set; }
        StateModelCommand RotateLeftCommand { get; set; }
        StateModelCommand RotateRightCommand { get; set; }
        StateModelCommand FullScreenCommand { get; set; }
        StateModelCommand ShowGridCommand { get; set; }
        StateModelCommand SplitCommand { get; set; }
        StateModelCommand SplitVertical2WindowsCommand { get; set; }
        StateModelCommand SplitHorizontal2WindowsCommand { get; set; }

        Boolean NavigationDisplayEnable { get; set; }

        event Action<string> CaptionChanged;
    }
}
