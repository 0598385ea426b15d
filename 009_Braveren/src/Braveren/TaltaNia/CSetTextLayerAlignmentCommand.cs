/*
 * Holds a text alignment choice for a title command that sets a text layer's alignment. The value
 * is set through a write-only property into a nullable field, and OnIsInitialized returns true
 * only once it has been assigned. The can-check forwards to OnDoEditTitle.
 */
using Braveren.TaltaNia;
using System;
using System.ComponentModel;

namespace Braveren.TaltaNia {
	#region ISetTextLayerAlignmentCommand Implementation
	
	[Serializable()]
	internal class CSetTextLayerAlignmentCommand : CBaseTitleCommand, ISetTextLayerAlignmentCommand
	{
		/// <summary>
		/// Null means no alignment has been chosen yet, which keeps even the enum's zero value
		/// apart from unset.
		/// </summary>
		protected TextAlignTypes? _AlignmentType = null;

		public override Boolean ProvidesProgress { get { return false; } }

		public override Boolean SubCommand { get { return false; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		public override String Name { get { return "\"Set Text Layer Alignment\""; } }
        public override String Description { get { return "\"Set Text Layer Alignment\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(ISetTextLayerAlignmentCommand));
		}

		#region Custom Code

		public CSetTextLayerAlignmentCommand()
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
						
			// Any assigned enum value passes; no check limits it to named members.
			if(_AlignmentType.HasValue == true)
			{
				wResult = true;	
			}
			#endregion

			return(wResult);
		}

		#endregion

        #region Custom Code
        public virtual TextAlignTypes AlignmentType
        {
            set
            {
                _AlignmentType = value;
            }
        }
        #endregion
    }

    #endregion
}
