/*
 * Title command for selecting a line in a text layer, with no fields of its own. It reports itself
 * ready as soon as it is built. Its can-check delegates to OnDoEditTitle, whose behavior comes
 * from the base class, since this type does not override it.
 */
using Braveren.TaltaNia;
using System;
using System.ComponentModel;

namespace Braveren.TaltaNia {
	#region ISelectTextLayerLineTitleCommand Implementation
	
	[Serializable()]
	internal class CSelectTextLayerLineTitleCommand : CBaseTitleCommand, ISelectTextLayerLineTitleCommand
	{
		public override Boolean ProvidesProgress { get { return false; } }

		public override Boolean SubCommand { get { return false; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		public override String Name { get { return "\"Select Text Layer Line\""; } }
        public override String Description { get { return "\"Select Text Layer Line\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(ISelectTextLayerLineTitleCommand));
		}

		#region Custom Code

		public CSelectTextLayerLineTitleCommand()
		{
		}
        /// <summary>
        /// Passes the title pointer unchanged to the base edit step.
        /// </summary>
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
						
			// Nothing is required, so readiness is unconditional.
			wResult = true;	
			#endregion

			return(wResult);
		}

		#endregion
	}

	#endregion
}
