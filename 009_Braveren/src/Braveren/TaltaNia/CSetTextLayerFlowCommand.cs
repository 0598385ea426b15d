/*
 * Holds a text flow choice for a title command that changes how text flows in a text layer, and
 * reports ready once the choice is assigned. The can-check returns the result of OnDoEditTitle for
 * the same title pointer.
 */
using Braveren.TaltaNia;
using System;
using System.ComponentModel;

namespace Braveren.TaltaNia {
	#region ISetTextLayerFlowCommand Implementation
	
	[Serializable()]
	internal class CSetTextLayerFlowCommand : CBaseTitleCommand, ISetTextLayerFlowCommand
	{
		/// <summary>
		/// Has no explicit initializer, but as a nullable field it still starts as null until
		/// FlowType is set.
		/// </summary>
		protected TextFlowTypes? _FlowType;

		public override Boolean ProvidesProgress { get { return false; } }

		public override Boolean SubCommand { get { return false; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		public override String Name { get { return "\"Set Text Layer Flow\""; } }
        public override String Description { get { return "\"Set Text Layer Flow\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(ISetTextLayerFlowCommand));
		}

		#region Custom Code

		public CSetTextLayerFlowCommand()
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
						
			// Comparing the nullable to null is the same test as the HasValue checks used in the
			// other commands.
			if(_FlowType != null)
			{
				wResult = true;	
			}
			#endregion

			return(wResult);
		}

		#endregion

        #region Custom Code

        public virtual TextFlowTypes FlowType
        {
            set
            {
                _FlowType = value;
            }
        }

        #endregion
    }

    #endregion
}
