/*
 * Title command for selecting a word in a text layer. It has no parameters, so OnIsInitialized
 * always returns true. Its can-check passes the title pointer to OnDoEditTitle and returns that
 * result, which comes from the base class because no override appears here.
 */
using Braveren.TaltaNia;
using System;
using System.ComponentModel;

namespace Braveren.TaltaNia {
	#region ISelectTextLayerWordTitleCommand Implementation
	
	[Serializable()]
	internal class CSelectTextLayerWordTitleCommand : CBaseTitleCommand, ISelectTextLayerWordTitleCommand
	{
		public override Boolean ProvidesProgress { get { return false; } }

		public override Boolean SubCommand { get { return false; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		public override String Name { get { return "\"Select Text Layer Word\""; } }
        public override String Description { get { return "\"Select Text Layer Word\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(ISelectTextLayerWordTitleCommand));
		}

		#region Custom Code

		public CSelectTextLayerWordTitleCommand()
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
						
			// No field has to be set first, so a newly built instance is already ready.
			wResult = true;	
			#endregion

			return(wResult);
		}

		#endregion
	}

    #endregion
}
