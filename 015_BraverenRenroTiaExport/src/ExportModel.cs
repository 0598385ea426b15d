/*
 * Holds the state behind an export screen: the document to export, the target kind, the exporters
 * and presets that fit it, and the output folder and file name. Changing Document or ExportType
 * first saves the folder and file name under the current target's settings section. It then takes
 * the transformer service, fills the exporter list and reloads the settings for the new target.
 * The service asks for file names, paths and folders through events, which are answered with
 * Windows Forms dialogs. Do hands the run to the service.
 */
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework.WPF.Controls;
using Braveren.AppFramework.WPF.Shell;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;

namespace Braveren.RenroTia.Export
{
	public class ExportModel : Model, IExportModel
	{
        IDocument m_Document = null;

        #region IModel Implementation

        public string Description
        {
            get { return "Export Model"; }
        }

        /// <summary>
        /// Needs Exporter to have been set by UpdateExporter, which happens only once a Document is
        /// assigned and the service is available.
        /// </summary>
        public bool Do()
        {
            return Exporter.Do(true);
        }

        #endregion

        #region IExportModel Implementation

        public IDocument Document
        {
            get { return m_Document; }
            set
            {
                // The order matters: settings are saved while the old document and section are
                // still current, and reloaded after the switch.
                if (m_Document != value)
                {
                    WillUpdateExporter();
                    m_Document = value;
                    UpdateExporter();
                    OnPropertyChanged("Document");
                }
            }
        }
        TransformType _exportType;
        IList<TransformType> _supportedExportTypes = null;
        /// <summary>
        /// Built once on first read, in a fixed order; Initialize picks the first entry, File, as
        /// the starting export type.
        /// </summary>
        public IList<TransformType> SupportedExportTypes
        {
            get
            {
                if (_supportedExportTypes == null)
                {
                    _supportedExportTypes = new List<TransformType>();
                    _supportedExportTypes.Add(TransformType.File);
                    _supportedExportTypes.Add(TransformType.Dvd);
                    _supportedExportTypes.Add(TransformType.Web);
                    _supportedExportTypes.Add(TransformType.MobileDevice);
                    _supportedExportTypes.Add(TransformType.XML);
                }
                return _supportedExportTypes;
            }
        }

        public TransformType ExportType
        {
            get { return _exportType; }
            set
            {
                // Same save, switch, reload sequence as Document. Switching from File to Dvd
                // writes to section "Export_File", then reads from "Export_Dvd".
                if (_exportType != value)
                {
                    WillUpdateExporter();
                    _exportType = value;
                    UpdateExporter();
                    OnPropertyChanged("ExportType");
                }
            }
        }

        private ITransformerService m_Exporter = null;
        public ITransformerService Exporter
        {
            get { return m_Exporter; }
            private set
            {
                // UpdateExporter fetches the service on every refresh, so if it returns the same
                // instance this check keeps the handlers from being added a second time.
                if (m_Exporter != value)
                {
                    // Handlers are taken off the previous service so it no longer opens dialogs
                    // for this model.
                    if (m_Exporter != null)
                    {
                        m_Exporter.QueryFilename -= new EventHandler<QueryFilenameEventArgs>(OnQueryFilename);
                        m_Exporter.QueryPathname -= new EventHandler<QueryPathnameEventArgs>(OnQueryPathname);
                        m_Exporter.QueryFolder -= new EventHandler<QueryFolderEventArgs>(OnQueryFolder);
                        m_Exporter.Update -= new EventHandler<UpdateEventArgs>(OnUpdate);
                        m_Exporter.DisplayError -= new EventHandler<DisplayErrorEventArgs>(OnDisplayError);
                      
                        m_Exporter = null;
                    }
                    m_Exporter = value;
                    m_Exporter.QueryFilename += new EventHandler<QueryFilenameEventArgs>(OnQueryFilename);
                    m_Exporter.QueryPathname += new EventHandler<QueryPathnameEventArgs>(OnQueryPathname);
                    m_Exporter.QueryFolder += new EventHandler<QueryFolderEventArgs>(OnQueryFolder);
                    m_Exporter.Update += new EventHandler<UpdateEventArgs>(OnUpdate);
                    m_Exporter.DisplayError += new EventHandler<DisplayErrorEventArgs>(OnDisplayError);
                    OnPropertyChanged("Exporter");
                }
            }
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            
            if (SupportedExportTypes.Count > 0)
            {
                ExportType = SupportedExportTypes[0];
            }
        }

        /// <summary>
        /// Runs before Document or ExportType changes, so ExportType here still names the section
        /// being left.
        /// </summary>
        private void WillUpdateExporter()
        {
            SaveExporterSpecificSettings();
        }

        #region Event Handlers

        void OnQueryFilename(object sender, QueryFilenameEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            // With a DefaultExtension of "mp4" the filter becomes "mp4|*.mp4". If the user
            // cancels, FileName is left as the service set it.
            dlg.Filter = e.DefaultExtension + @"|*." + e.DefaultExtension;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                e.FileName = dlg.FileName;
            }
        }

        void OnQueryPathname(object sender, QueryPathnameEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = e.DefaultExtension + @"|*." + e.DefaultExtension;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                e.PathName = dlg.FileName;
            }
        }

        void OnQueryFolder(object sender, QueryFolderEventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            // On cancel the Folder value is left unchanged.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                e.Folder = dlg.SelectedPath;
            }
        }

        void OnUpdate(object sender, UpdateEventArgs e)
        {
        }

        void OnDisplayError(object sender, DisplayErrorEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Any early return leaves Exporters, ExportFolderPath and ExportFileName holding their
        /// previous values.
        /// </summary>
        private void UpdateExporter()
        {
            if (Document == null)
                return;

            ITransformerService exporter = PublicInterface.Get<ITransformerService>();
            if (exporter == null)
                return;

            // Exporter must be assigned before GetExporters, because that method reads m_Exporter
            // directly.
            Exporter = exporter;
            Exporters = GetExporters(ExportType);

            bool success = exporter.SetDocument(Document.DocumentId);

            // If the service rejects the document, the saved folder and file name are not
            // reloaded.
            if (!success)
                return;

            LoadExporterSpecificSettings();
        }

        /// <summary>
        /// Maps each export type to its target id. Any other value gives null, which clears
        /// Exporters.
        /// </summary>
        private List<string> GetExporters(TransformType type)
        {
            switch (type)
            {
                case TransformType.Dvd:
                    return GetExporters(ExporterDefines.DvdTargetGuid);
                case TransformType.File:
                    return GetExporters(ExporterDefines.FileTargetGuid);
                case TransformType.MobileDevice:
                    return GetExporters(ExporterDefines.MobileDeviceTargetGuid);
                case TransformType.Web:
                    return GetExporters(ExporterDefines.WebTargetGuid);
                case TransformType.XML:
                    return GetExporters(ExporterDefines.XMLTargetGuid);
                default:
                    return null;
            }
        }
            
        /// <summary>
        /// Side effect: this sets TargetType on the shared service before reading its Transformers.
        /// Only transformers whose engine is EngineGuid are kept, and they stay in service order.
        /// SelectedExporter relies on this same filter to map indexes back.
        /// </summary>
        private List<string> GetExporters(Guid id)
        {
            List<string> exporters = new List<string>();
            m_Exporter.TargetType = id;
            
            foreach(var op in m_Exporter.Transformers)
            {
                 if (op.ID.Engine == ExporterDefines.EngineGuid)
                 {
                    exporters.Add(op.name);
                 }
            }

            return exporters;
        }

        private void LoadExporterSpecificSettings()
        {
            ITransformerService exporter = Exporter;
            if (exporter == null)
                return;

            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings == null)
                return;

            // Each export type has its own section, for example "Export_Web", so each type keeps
            // its own folder and name.
            string section_name = "Export_" + ExportType.ToString();

            // The buffer holds 260 characters, the usual Windows path limit that SHGetFolderPath
            // writes into.
            StringBuilder my_documents_path = new StringBuilder(260);
            ShellAPI.SHGetFolderPath(IntPtr.Zero, ShellAPI.CSIDL.MYVIDEO, IntPtr.Zero, 0, my_documents_path);
            // The user's Videos folder is used as the default when no folder has been stored for
            // this section. The default file name is "Untitled".
            ExportFolderPath = settings.ReadSettingString(section_name, "ExportFolder", my_documents_path.ToString());
            ExportFileName = settings.ReadSettingString(section_name, "ExportFileName", "Untitled");
        }

        private void SaveExporterSpecificSettings()
        {
            ITransformerService exporter = Exporter;
            if (exporter == null)
                return;

            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings == null)
                return;

            string section_name = "Export_" + ExportType.ToString();

            // Null or empty values are skipped, so a blank field does not overwrite a value
            // already stored.
            if (!string.IsNullOrEmpty(ExportFolderPath))
            {
                settings.WriteSettingString(section_name, "ExportFolder", ExportFolderPath);
            }
            
            if (!string.IsNullOrEmpty(ExportFileName))
            {
                settings.WriteSettingString(section_name, "ExportFileName", ExportFileName);
            }
        }

        string m_ExportFolderPath = null;
        public string ExportFolderPath
        {
            get { return m_ExportFolderPath; }
            set
            {
                if (m_ExportFolderPath != value)
                {
                    m_ExportFolderPath = value;
                    OnPropertyChanged("ExportFolderPath");
                }
            }
        }
        string m_ExportFileName = null;
        public string ExportFileName
        {
            get { return m_ExportFileName; }
            set
            {
                if (m_ExportFileName != value)
                {
                    m_ExportFileName = value;
                    OnPropertyChanged("ExportFileName");
                }
            }
        }

        IList<string> _exporters = null;
        public IList<string> Exporters
        {
            get { return _exporters; }
            set
            {
                if (_exporters != value)
                {
                    _exporters = value;
                    OnPropertyChanged("Exporters");
                }
            }
        }

        int _currentExporterIndex = -1;
        public int SelectedExporter
        {
            get { return _currentExporterIndex; }
            set
            {
                if (_currentExporterIndex != value)
                {
                    // The index refers to the filtered Exporters list, so it is mapped to the
                    // matching position in the full Transformers list.
                    var operators = Exporter.Transformers;
                    _currentExporterIndex = value;
                    int index = -1;
                    // Counts only the transformers that pass the same engine filter as
                    // GetExporters. n is increased only for those, because && stops before n++
                    // otherwise. With Transformers [A other engine, B, C] and value 1, B counts as
                    // 0 and C as 1, so index is 2.
                    for (int i = 0, n = 0; i < operators.Count; i++)
                    {
                        if (operators[i].ID.Engine == ExporterDefines.EngineGuid && n++ == value)
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index >= 0)
                    {
                        ExporterPresets = operators[index].Presets;
                    }
                    else
                    {
                        // An index outside the filtered list, -1 for example, gives an empty
                        // preset list instead of keeping stale presets.
                        ExporterPresets = new List<string>();
                    }
                    OnPropertyChanged("SelectedExporter");
                }
            }
        }

        IList<string> _exporterPresets = null;
        public IList<string> ExporterPresets
        {
            get { return _exporterPresets; }
            set
            {
                if (_exporterPresets != value)
                {
                    _exporterPresets = value;
                    OnPropertyChanged("ExporterPresets");
                }
            }
        }
        #endregion
        
    }
}
