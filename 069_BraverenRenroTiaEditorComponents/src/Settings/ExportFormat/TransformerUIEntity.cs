/*
 * Display item pairing an operator id with a name, a sub index and a list of preset names, for use
 * in export format settings lists.
 */
using Braveren.TaltaNia;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
    public class TransformerUIEntity
    {
        private int _subIndex;
        private string _name;
        private OperatorId _operatorId;
        private IList<String> _presets;

        /// <summary>
        /// The presets list is stored as given and may be null; the operator id is fixed, while the
        /// name and sub index can be changed later.
        /// </summary>
        public TransformerUIEntity( int subIndex, string name, OperatorId operatorId, IList<String> presets )
        {
            _subIndex = subIndex;
            _name = name;
            _operatorId = operatorId;
            _presets = presets;
        }

        /// <summary>
        /// Returns the stored list itself, so changes made through the caller's reference show up
        /// here.
        /// </summary>
        public IEnumerable<String> Presets
        {
            get
            {
                return _presets;
            }
        }

        public int SubIndex
        {
            get
            {
                return _subIndex;
            }

            set
            {
                _subIndex = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        public OperatorId OperatorId
        {
            get
            {
                return _operatorId;
            }
        }

        /// <summary>
        /// Lists show the name when it is set; a null or empty name falls back to the type name
        /// from object.ToString.
        /// </summary>
        public override string ToString()
        {
            if(!String.IsNullOrEmpty(_name))
            {
                return _name;
            }
            return base.ToString();
        }

    }
}
