/*
 * Title command for editing a text layer's text that carries no parameters. OnIsInitialized always
 * reports ready, and its OnDoEditTitle override returns true without reading the title pointer.
 * Because OnCanDoEditTitle forwards to that override, the can-check also always succeeds.
 */
using Braveren.TaltaNia;
using System;
using System.ComponentModel;

namespace Braveren.TaltaNia {
	#region IEditTextLayerTextTitleCommand Implementation
	
	[Serializable()]
	internal class CEditTextLayerTextTitleCommand : CBaseTitleCommand, IEditTextLayerTextTitleCommand
	{
		public override Boolean ProvidesProgress { get { return false; } }

		public override Boolean SubCommand { get { return false; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		public override String Name { get { return "\"Edit Text Layer\""; } }
        public override String Description { get { return "\"Edit Text Layer\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(IEditTextLayerTextTitleCommand));
		}

		#region Custom Code

		public CEditTextLayerTextTitleCommand()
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
						
			wResult = true;	
			#endregion

			return(wResult);
		}

        /// <summary>
        /// Replaces the base edit step with one that succeeds without acting, so the pointer is
        /// never dereferenced here, whatever its value.
        /// </summary>
        public override unsafe Boolean OnDoEditTitle(ColorPair* iTitle)
        {
            return true;
        }

        #endregion
    }

	#endregion
}
