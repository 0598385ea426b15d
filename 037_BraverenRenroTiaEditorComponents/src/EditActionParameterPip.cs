/*
 * Holds a list of PipInfo entries and a flag for editing in preview. Both the constructor and the
 * List setter copy the given list into a new List, so later adds or removes on the caller's list
 * do not reach this object. Passing null to either one throws.
 */
using System.Collections.Generic;

using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterPip : EditActionParameterBase
    {
        List<PipInfo> _list;
        bool _bEditInPreview;

        public List<PipInfo> List
        {
            get
            {
                // Returns the stored list itself, so changes made through it do alter this
                // parameter's contents.
                return _list;
            }
            set
            {
                _list = new List<PipInfo>(value);
            }
        }

        public bool BEditInPreview
        {
            get { return _bEditInPreview; }
            set { _bEditInPreview = value; }
        }

        public EditActionParameterPip(List<PipInfo> list, bool bEditInPreview)
        {
            _list = new List<PipInfo>(list);
            _bEditInPreview = bEditInPreview;
        }
    }
}
