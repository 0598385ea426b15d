/*
 * Holds the chosen export target as a Guid and answers which export type applies, possibly none,
 * which are supported, and whether a MyDVD or disc file is exported.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector
{
    public interface IExportTypeSelectorModel :
        IModel,
        INotifyPropertyChanged
    {
        Guid TargetType { get; set; }
        bool Is360Video { get; }

        Guid? GetExportType();
        IEnumerable<ExportType> GetSupportedExportTypes();
        bool IsExportMyDVDFile();
        bool IsExportDiscFile();
    }
}
