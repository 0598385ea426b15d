/*
 * Wraps one operator's XML record, holding native handles for the root and the UI description and
 * caching descriptions built from them. TypeDescription is built from the root on first valid
 * access and is cached only when the result is valid. Inputs and InitializationData return their
 * cached fields. Each accessor clears its cache and returns null while the record is invalid, and
 * Dispose releases both native handles.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

/// <summary>

/// Encapsulate an operator in the form of an XML record.

/// </summary>
public partial class CvfXMLOperatorRecord : IDisposable
{
    #region Declarations and Potentially Important Constructors
    private Boolean		_valid;
    private DateTime	_timeStamp;
    private readonly NativeHandle	_root;
    private readonly NativeHandle	_UIDescription;

    private OperatorId			_id;
    private IOperatorTypeDescription			_typeDesc;
    private List<IOperatorEditorDescription>		_editorDescs;
    private bool									_editorDescsParsed;
    private IOperatorInputs						_inputsDesc;
    private IOperatorInitializationData			_initializationDataDesc;
    private string						_xmlname;
    #endregion

    #region Vigil Methods

    public bool IsValid
    {
        get { return _valid; }
    }

    public OperatorId ID
    {
        get { return _id; }
    }

    public unsafe IOperatorTypeDescription TypeDescription
    {
        get
        {
            if (!_valid)
            {
                // Clearing the field on an invalid record drops any description cached while it
                // was valid.
                _typeDesc = null;
                return _typeDesc;
            }

            IOperatorTypeDescription opTypeDesc = _typeDesc;
            if (opTypeDesc != null) { return opTypeDesc; }

            CXMLOperatorTypeDescription typeDesc = new CXMLOperatorTypeDescription(
                (vfcore.CXMLObject*)_root, _id, _timeStamp, _xmlname);
            // An invalid description is not cached, so the next access tries to build it again.
            if (!typeDesc.IsValid) { return null; }

            _typeDesc = typeDesc;
            return typeDesc;
        }
    }

    public IOperatorInputs Inputs
    {
        get
        {
            if (!_valid)
            {
                _inputsDesc = null;
                return _inputsDesc;
            }

            // Only what is already stored in the field is returned; null when nothing is cached.
            IOperatorInputs inputs = _inputsDesc;
            if (inputs != null) { return inputs; }

            return inputs;
        }
    }

    public IOperatorInitializationData InitializationData
    {
        get
        {
            if (!_valid)
            {
                _initializationDataDesc = null;
                return _initializationDataDesc;
            }

            IOperatorInitializationData initData = _initializationDataDesc;
            if (initData != null) { return initData; }

            return initData;
        }
    }


    #endregion

    #region Methods Associated with IOperatorEditorDescription
    public IOperatorEditorDescription GetEffectEditorDescription()
    {
        // Prefers the description for index 0; when that lookup gives null, it falls back to the
        // first parsed editor description, and to null when the list is empty.
        IOperatorEditorDescription result = GetEffectEditorDescription(0);
        if (result != null) { return result; }
        if (_editorDescs.Count > 0) { return _editorDescs[0]; }
        return null;
    }
    #endregion

    public void Touch() { }
    #region IDisposable Members
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                // The finally block releases the root handle even when releasing the UI
                // description throws.
                _UIDescription.Dispose();
            }
            finally
            {
                _root.Dispose();
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
