/*
 * Code-behind for a resource dictionary whose menu-opened handler passes its sender and arguments
 * unchanged to ExportPlugin.UploadMainMenuOpened.
 */
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export
{
    public partial class ExportCommands : ResourceDictionary
    {
        public void UploadMainMenuOpened(object sender, EventArgs e) { ExportPlugin.UploadMainMenuOpened( sender, e ); }
    }
}
