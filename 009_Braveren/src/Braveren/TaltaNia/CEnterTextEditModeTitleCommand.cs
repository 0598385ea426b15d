/*
 * Records the id of an object for a title command that enters text edit mode, and reports ready
 * once that id is set. It marks itself as a sub-command, and its can-check forwards to
 * OnDoEditTitle.
 */
using Braveren.TaltaNia;
using System;
using System.ComponentModel;

namespace Braveren.TaltaNia {
	#region IEnterTextEditModeTitleCommand Implementation
	
	[Serializable()]
	internal class CEnterTextEditModeTitleCommand : CBaseTitleCommand, IEnterTextEditModeTitleCommand
	{
		/// <summary>
		/// Nullable so that an id of 0 still counts as set; OnIsInitialized returns false only when
		/// the id was never assigned.
		/// </summary>
		protected Int32? _ObjectId = null;

		public override Boolean ProvidesProgress { get { return false; } }

		/// <summary>
		/// Returns true, unlike the other commands alongside it.
		/// </summary>
		public override Boolean SubCommand { get { return true; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		public override String Name { get { return "\"Enter Text Edit Mode\""; } }
        public override String Description { get { return "\"Enter Text Edit Mode\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(IEnterTextEditModeTitleCommand));
		}

		#region Custom Code

		public CEnterTextEditModeTitleCommand()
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
						
			if(_ObjectId.HasValue == true)
			{
				wResult = true;	
			}
			#endregion

			return(wResult);
		}

		#endregion


        #region Custom Code
        public virtual Int32 ObjectId
        {
            set
            {
                _ObjectId = value;
            }
        }
        #endregion
    }

    #endregion
}
