/*
 * A read-only catalogue entry for one operator type. It covers identity, naming, category and
 * ordering data, icon details, a time range, supported source categories, presets and provenance.
 * XMLPath is the only member with a setter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;


namespace Braveren.TaltaNia
{

    public interface IOperatorTypeDescription
    {
        OperatorId ID { get; }
        string name { get; }
        string description { get; }
        OperatorUsage Usage { get; }
        OperatorCategory Category { get; }
        OperatorCategory SubCategory { get; }
        string group { get; }
        int order { get; }
        string piconname { get; }
        int piconindex { get; }
        int piconwitdh { get; }
        MTime Start { get; }
        MTime End { get; }

        /// <summary>
        /// Three separate thumbnail times are kept: a main position, an in position and an out
        /// position.
        /// </summary>
        MTime ThumbnailPosition { get; }      
        MTime ThumbnailInPosition { get; }      
        MTime ThumbnailOutPosition { get; }

        SourceCategories SupportedSourceCategories { get; }
        IList<string> ExternalSourceFiles { get; }
        string Host { get; }
        DateTime TimeStamp { get; }
        IList<string> Presets { get; }
        /// <summary>
        /// Takes an int preset ID, while Presets exposes the presets as a list of strings.
        /// </summary>
        string GetPresetPiconFilename(int PresetID);
        string ExclusivePresenterName { get; }
        string XMLPath { get; set; }
        DateTime CreationTime { get; }
        string ExternalHelp { get; }
        IList<string> SystemTags { get; }
        string ExportGroup { get; }
        string OutTypes { get; }
        int Priority { get; }

    }

}
