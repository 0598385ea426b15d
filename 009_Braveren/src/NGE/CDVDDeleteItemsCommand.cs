/*
 * Collects a set of item IDs to delete from the DVD stitch board and refuses to report itself
 * initialized while that set is empty. ItemId replaces the stored list wholesale, converting each
 * ID to NGID. OnIsInitialized and the IsInitialized override both test the count, so either path
 * rejects an empty deletion.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using System.Collections.Generic;
 
namespace NGE
{
    [Serializable]
    class CDVDDeleteItemsCommand : CBaseDVDCommand, IDVDDeleteItemsCommand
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
            get { return "\"Delete Items\"";}
        }

        public override string Description
        {
            get { return "\"Delete items from DVD Stitch Board\""; }
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDDeleteItemsCommand);
        }

        #endregion

        /// <summary>
        /// Readonly and created inline, so it is never null; ItemId refills it in place rather than
        /// replacing it.
        /// </summary>
        private readonly List<NGID> _idList = new List<NGID>();

        public CDVDDeleteItemsCommand()
        {
        }

        #region CBaseCommand Members

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        /// <summary>
        /// Ready once there is at least one item to delete; IsInitialized adds the base checks.
        /// </summary>
        public override bool OnIsInitialized()
        {
            return _idList.Count > 0;
        }
        #endregion        

        public override bool IsInitialized
        {
            get
            {
                // Repeats the non-empty test on top of base.IsInitialized, so an empty list fails
                // here whatever the base check returns.
                return (base.IsInitialized && _idList.Count > 0);
            }
        }

        protected int? _instanceID;

        public virtual int InstanceID
        {
            set { _instanceID = value; }
        }

        /// <summary>
        /// The items to delete; each replaces the earlier list.
        /// </summary>
        public virtual IList<ID> ItemId
        {
            set
            {
                _idList.Clear();
                // A null list throws NullReferenceException here after the old entries are already
                // cleared; an ID that is not an NGID becomes null through the as cast and is still
                // added and counted.
                foreach (ID id in value)
                    _idList.Add(id as NGID);
            }
        }
    }
}
