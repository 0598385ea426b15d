using Braveren.TaltaNia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

namespace S_TransformService
{
    public abstract class BaseTransformerEnumerator : ITransformerEnumerator
    {
        private string _xMLCustomSetList;
        protected ITransformerEnumeratorHost _host;
        protected OperatorId _currentTransformerID;
        protected int _currentTransformerIndex;
        protected IList<IOperatorTypeDescription> _transformers;
        protected IList<IOperatorProperty> _supportedTransformParameterSets;
        protected IList<IOperatorEditorDescription> _supportedTransformEditorDescriptions;
        protected IList<Guid> _compatibleEngines;
        protected string _xMLCustomSet;

        public abstract IList<IOperatorTypeDescription> CompatibleTransformers { get; }
        public abstract IList<IOperatorEditorDescription> CompatibleEditorDescriptions { get; }
        public abstract OperatorId CurrentTransformer { get; set; }
        public abstract IOperatorEditorDescription CurrentTransformerEditorDescription { get; }
        public abstract IOperatorTypeDescription CurrentTransformerTypeDescription { get; }
        public abstract IOperatorProperty CurrentTransformerParameterSet { get; set; }

        /// <summary>
        /// Bools are marshalled as a single byte so native callers of these members read them
        /// correctly.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool Init(ITransformerEnumeratorHost host);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool CanDo(ref PluginMediaInfo pluginInfo);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool Do([MarshalAs(UnmanagedType.U1)] bool isSourcesChanged);
        #region ITransformer Members

        /// <summary>
        /// The base has no presets. Callers must treat null as "none" rather than as an empty list.
        /// </summary>
        public virtual IList<IOperatorPreset> CurrentTransformerPresets
        {
            get { return null; }
        }

        public virtual IList<Guid> CompatibleEngines
        {
            // This returns the field itself, which stays null until a derived class fills it.
            get { return _compatibleEngines; }
        }

        /// <summary> Adds an optional XML framework to the transformer. </summary>
        /// <param name="initialTag"> The initial tag. </param>
        /// <returns> true if the tag was appended, otherwise false. </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool XMLCustomSet(string initialTag)
        {
            // Clearing the list first makes this call start a new set, so tags from earlier calls
            // are dropped. If initialTag is null or empty, the list is still cleared, but
            // _xMLCustomSet keeps its previous content and false is returned.
            _xMLCustomSetList = string.Empty;
            return AppendXMLCustomSet(initialTag);
        }

        /// <summary>  Adjust parameters. </summary>
        /// <param name="arguments"> The arguments. </param>
        /// <returns> null. </returns>
        public virtual string AdjustParameters(string arguments)
        {
            return null;
        }

        /// <summary> Estimates disk space. </summary>
        /// <param name="estimationType"> Type of the estimation. </param>
        /// <returns> null. </returns>
        public virtual IDiskSpaceEstimation EstimateDiskSpace(DiscSpaceEstimationType estimationType)
        {
            // Null means no estimate is available. Derived classes that can size their output
            // override this.
            return null;
        }

        /// <summary> Gets the current parameter set description. </summary>
        /// <returns> null if it fails, else the current transformer parameter set description. </returns>
        public virtual IOperatorPropertyDescription GetCurrentTransformerParameterSetDescription()
        {
            return null;
        }

        /// <summary> Gets the current transformer media information. </summary>
        /// <returns> null. </returns>
        public virtual IOperatorPropertyDescription GetCurrentTransformerParameterMediaDetails()
        {
            return null;
        }

        /// <summary> Gets the export mode. </summary>
        /// <returns> The export mode. </returns>
        public virtual PreProcessingType GetExportMode()
        {
            // The base enumerator reports that pre-processing is not allowed. SetExportMode below
            // ignores its argument, so this value stays the same unless a derived class overrides
            // both methods.
            return PreProcessingType.Off;

        }

        /// <summary> Sets an export mode. </summary>
        /// <param name="processingType"> Type of the processing. </param>
        public virtual void SetExportMode(PreProcessingType processingType)
        {
        }

        /// <summary>
        /// Gets the designated handler, e.g. IPersistence.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public virtual object Get(Type type)
        {
            return null;
        }

        /// <summary>Saves a preset.</summary>
        /// <param name="presetName">Name of the preset.</param>
        /// <param name="iop">The iop.</param>
        /// <returns>false </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SavePreset(string presetName, IOperatorProperty iop)
        {
            // Saving presets is unsupported by default, so false is returned without storing
            // anything.
            return false;
        }

        /// <summary>Queries a  file extension.</summary>
        /// <param name="extension">The file extension.</param>
        /// <returns>false.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool QueryExtension(ref string extension)
        {
            // The extension is left untouched, and false signals that no extension is offered.
            return false;
        }
        #endregion
        /// <summary> Appends an XML custom set. </summary>
        /// <param name="newTag"> The new tag. </param>
        /// <returns> true if it succeeds, false if it fails. </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool AppendXMLCustomSet(string newTag)
        {
            // A null or empty tag leaves both the tag list and the built block unchanged and
            // returns false. Otherwise the whole block is rebuilt from the accumulated list, so
            // _xMLCustomSet always holds exactly one CustomSet element wrapping every tag appended
            // so far.
            if ((newTag != null) && !newTag.Equals(string.Empty))
            {
                _xMLCustomSet = CXML_Marks.OpenMark + Convert.ToString("CustomSet") + CXML_Marks.CloseMark;
                // Tags accumulate in order. After XMLCustomSet("A") then AppendXMLCustomSet("B"),
                // the list is "AB" and the block is OpenMark + "CustomSet" + CloseMark + "AB" +
                // OpenMark + EndMark + "CustomSet" + CloseMark.
                _xMLCustomSetList += newTag;
                _xMLCustomSet += _xMLCustomSetList;
                _xMLCustomSet += CXML_Marks.OpenMark + CXML_Marks.EndMark + Convert.ToString("CustomSet")
                    + CXML_Marks.CloseMark;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Derived classes release their resources here. The disposing flag is true only when
        /// called from Dispose(), never from a finalizer in this class.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Finalization is suppressed once cleanup has run, so derived finalizers do not repeat
            // it.
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// This reports a transform's progress within [MinPos, MaxPos] together with its status and
    /// stage. The setters do not check that CurrentPos lies inside that range.
    /// </summary>
    public class TransformationChangedEventArgs : ITransformationChangedEventArgs
    {
        uint _currentPos;
        uint _maxPos;
        uint _minPos;
        uint _status;
        uint _stage;

        public TransformationChangedEventArgs(uint stage)
        {
            CurrentPos = 0;
            // The default range 0..100 lets CurrentPos be read directly as a percentage. For
            // example, CurrentPos 25 means a quarter done.
            MaxPos = 100;
            MinPos = 0;
            Status = 0;
            Stage = stage;
        }
        /// <summary>
        /// Stage is left at its default of 0 here. Use the other constructor to report a specific
        /// stage.
        /// </summary>
        public TransformationChangedEventArgs()
        {
            CurrentPos = 0;
            MaxPos = 100;
            MinPos = 0;
            Status = 0;
        }
        #region ITransformationChangedEventArgs Members

        public virtual uint CurrentPos
        {
            get
            {
                return _currentPos;
            }
            set
            {
                _currentPos = value;
            }
        }

        public virtual uint MaxPos
        {
            get
            {
                return _maxPos;
            }
            set
            {
                _maxPos = value;
            }
        }

        public virtual uint MinPos
        {
            get
            {
                return _minPos;
            }
            set
            {
                _minPos = value;
            }
        }

        public virtual uint Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        public virtual uint Stage
        {
            get
            {
                return _stage;
            }
            set
            {
                _stage = value;
            }
        }

        #endregion
    }
}
