/*
 * Holds the inputs for a title command that creates media layers: a list of per-layer parameter
 * objects plus an optional parent id and an after-object id, all filled through write-only
 * properties. OnIsInitialized requires only the list to be set. OnCanDoEditTitle passes the title
 * pointer to OnDoEditTitle and returns that same result.
 */
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Braveren.TaltaNia {
    #region ICreateMediaLayersTitleCommand Implementation
	
	[Serializable()]
	internal class CCreateMediaLayersTitleCommand : CBaseTitleCommand, ICreateMediaLayersTitleCommand
	{
		/// <summary>
		/// Null until the setter runs; an empty list still counts as set, because only the
		/// reference is tested.
		/// </summary>
		protected IList<IMediaLayerParameters> _MediaLayersParameters = null;
		/// <summary>
		/// Nullable so an unset parent id can be told apart from 0; neither this nor _AfterObjectId
		/// affects OnIsInitialized.
		/// </summary>
		protected Int32? _ParentId = null;
		protected Int32? _AfterObjectId = null;

		public override Boolean ProvidesProgress { get { return false; } }

		public override Boolean SubCommand { get { return false; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		public override String Name { get { return "\"Create Media Layers\""; } }
        public override String Description { get { return "\"Create Media Layers\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(ICreateMediaLayersTitleCommand));
		}

		#region Custom Code

		public CCreateMediaLayersTitleCommand()
		{
		}
        public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
        {
            return OnDoEditTitle(iTitle);
        }

        #endregion

        #region CBaseTitleCommand Call Backs

        public override Boolean OnIsInitialized() 
		{
			Boolean wResult = false;

			#region OnIsInitialized
						
			if(_MediaLayersParameters != null)
			{
				wResult = true;	
			}
			#endregion

			return(wResult);
		}

		#endregion


        #region Custom Code

        public virtual IList<IMediaLayerParameters> MediaLayersParameters
        {
            set
            {
                _MediaLayersParameters = value;
            }
        }
        public virtual Int32 ParentId
        {
            set
            {
                _ParentId = value;
            }
        }
        public virtual Int32 AfterObjectId
        {
            set
            {
                _AfterObjectId = value;
            }
        }

        #endregion
    }

	#endregion
}
