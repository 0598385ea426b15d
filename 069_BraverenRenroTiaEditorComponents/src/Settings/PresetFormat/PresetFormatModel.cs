using System;
using System.Collections.Generic;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.PresetFormat
{
    /// <summary>
    /// Model of the current preset's settings: the export collection's parameter set, shown
    /// through the transformer's editor description as a property bag. Edits go back to the
    /// export model as interpolation commands.
    /// </summary>
    public class PresetFormatModel : Model, IPresetFormatModel
    {
        IExportModel _exportModel;
        IExportFormatModel _exportFormatModel;
        OperatorPropertyBag _propertyBag = new OperatorPropertyBag();
        IOperatorEditorDescription _editorDescription;

        public string Description
        {
            get { return "Preset format model"; }
        }

        public OperatorPropertyBag PropertyBag
        {
            get { return _propertyBag; }
        }

        public IOperatorProperty OperatorProperty
        {
            get
            {
                IExportCollection collection = _exportModel == null ? null : _exportModel.ExportCollection;
                return collection == null ? null : collection.ParameterSet;
            }
        }

        public IOperatorPreset OperatorPreset
        {
            get { return _exportFormatModel == null ? null : _exportFormatModel.GetPreset(); }
        }

        public IOperatorEditorDescription OperatorEditorDescription
        {
            get { return _editorDescription; }
        }

        public override void Initialize(MVCInfo info)
        {
            _exportModel = FindParentModel(typeof(IExportModel)) as IExportModel;
            if (_exportModel == null)
                throw new InvalidOperationException("Can't get ExportModel");
            _exportFormatModel = _exportModel.ExportFormatModel;
            _exportModel.ExportDocumentChanged += OnExportDocumentChanged;
            UpdatePropertyBag();
            base.Initialize(info);
        }

        public override bool Shutdown()
        {
            _exportModel.ExportDocumentChanged -= OnExportDocumentChanged;
            _propertyBag.BagChanged -= OnBagChanged;
            return base.Shutdown();
        }

        /// <summary>
        /// Runs the actions on the export collection; uncommitted while a value is still changing.
        /// </summary>
        public void Interpolation(OperatorInterpolationAction[] actions, bool commit)
        {
            if (_exportModel == null || actions == null)
                return;
            bool modifiedByValidation = false;
            _exportModel.ExecuteInterpolationCommand(actions, commit, ref modifiedByValidation);
        }

        void OnExportDocumentChanged(object sender, EventArgs e)
        {
            UpdatePropertyBag();
        }

        /// <summary>
        /// A value changed in the bag goes to the export collection, committed once it has stopped changing.
        /// </summary>
        void OnBagChanged(ValuePropertyBase sender, string propertyName)
        {
            object action, paramIds;
            _propertyBag.GetActionsForModifiedProperty(sender, out action, out paramIds);
            if (action is OperatorInterpolationAction[])
                Interpolation((OperatorInterpolationAction[])action, !sender.Changing);
        }

        /// <summary>
        /// Builds the bag from the parameter set and the editor description of the transformer
        /// chosen for the export collection; without either the bag stays empty.
        /// </summary>
        void UpdatePropertyBag()
        {
            IList<IOperatorEditorDescription> descriptions = _exportFormatModel == null ? null : _exportFormatModel.GetEditorDescriptions();
            IExportCollection collection = _exportModel.ExportCollection;
            _editorDescription = null;
            if (descriptions != null && collection != null)
            {
                foreach (IOperatorEditorDescription description in descriptions)
                {
                    if (description != null && description.ID == collection.Transformer)
                    {
                        _editorDescription = description;
                        break;
                    }
                }
            }
            _propertyBag.BagChanged -= OnBagChanged;
            OperatorPropertyBag bag = new OperatorPropertyBag();
            bag.BagChanged += OnBagChanged;
            IOperatorProperty property = OperatorProperty;
            if (property != null && _editorDescription != null)
                bag.Init(property, _editorDescription, false, false);
            _propertyBag = bag;
            OnPropertyChanged("PropertyBag");
            OnPropertyChanged("OperatorPreset");
            OnPropertyChanged("OperatorEditorDescription");
        }
    }
}
