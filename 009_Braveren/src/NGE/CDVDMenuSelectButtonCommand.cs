/*
 * Describes a menu button selection, either by a reference ID or by menu, page and button indexes,
 * together with the selection type to apply. Setters store each value into a nullable field, and
 * OnIsInitialized decides whether enough of them are present; InstanceID is stored but plays no
 * part in that decision.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
 
namespace NGE
{
    [Serializable]
    class CDVDMenuSelectButtonCommand : CBaseDVDCommand, IDVDMenuSelectButtonCommand
    {
        public override bool ProvidesProgress
        {
            get { return false; }
        }

        public override bool SubCommand
        {
            get { return false; }
        }

        public override bool ProtectDocumentVesion
        {
            get { return false; }
        }

        public override string Name
        {
            get { return "\"Select Menu Button\"";}
        }

        public override string Description
        {
            get { return "\"Select Menu Button\""; }
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDMenuSelectButtonCommand);
        }

        #endregion

        public CDVDMenuSelectButtonCommand()
        {
        }

        #region CBaseCommand Members

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        public override bool OnIsInitialized()
        {
            // Two ways to address the button: _refID alone, or all three of menu, page and button
            // index, and either way _buttonSelectionType is also required. Example: RefID 5 with a
            // selection type passes with no indexes, while menu 0 and page 1 without a button
            // index fail.
            return (((_refID.HasValue || ((_menuIndex.HasValue && _pageIndex.HasValue) && _buttonIndex.HasValue)) && _buttonSelectionType.HasValue));
        }

        #endregion

        /// <summary>
        /// Each field stays empty until its setter runs, so index 0 is distinguishable from no
        /// index.
        /// </summary>
        protected uint? _menuIndex;
        protected int? _refID;
        protected SelectionType? _buttonSelectionType;
        protected int? _instanceID;
        protected uint? _pageIndex;
        protected uint? _buttonIndex;
    
        public virtual uint MenuIndex
        {
            set { _menuIndex = value; }
        }

        public virtual int RefID
        {
            set { _refID = value; }
        }

        public virtual SelectionType ButtonSelectionType
        {
            set { _buttonSelectionType = value; }
        }

        public virtual int InstanceID
        {
            set { _instanceID = value; }
        }

        public virtual uint PageIndex
        {
            set { _pageIndex = value; }
        }

        public virtual uint ButtonIndex
        {
            set { _buttonIndex = value; }
        }

    }
}
