/*
 * Carries a cursor move type and a select flag for a title command that moves the cursor in a text
 * layer. Both are held in nullable fields filled by write-only setters, and OnIsInitialized
 * requires both. As a result, DoSelect = false must be set explicitly rather than left unset.
 * OnCanDoEditTitle returns whatever OnDoEditTitle returns.
 */
using Braveren.TaltaNia;
using System;
using System.ComponentModel;

namespace Braveren.TaltaNia {
	#region IMoveTextLayerCursorTitleCommand Implementation
	
	[Serializable()]
	internal class CMoveTextLayerCursorTitleCommand : CBaseTitleCommand, IMoveTextLayerCursorTitleCommand
	{
		protected CursorMoveTypes? _CursorMoveType = null;
		protected Boolean? _DoSelect = null;

		public override Boolean ProvidesProgress { get { return false; } }

		public override Boolean SubCommand { get { return false; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		public override String Name { get { return "\"Move Text Layer Cursor\""; } }
        public override String Description { get { return "\"Move Text Layer Cursor\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(IMoveTextLayerCursorTitleCommand));
		}

		#region Custom Code
		
		public CMoveTextLayerCursorTitleCommand()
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
						
			// Setting only CursorMoveType returns false. Assigning DoSelect = false as well makes
			// it true, since HasValue checks presence, not the flag's value.
			if((_CursorMoveType.HasValue == true) &&
				(_DoSelect.HasValue == true))
			{
				wResult = true;	
			}
			#endregion

			return(wResult);
		}

		#endregion


        #region Custom Code

        public virtual CursorMoveTypes CursorMoveType
        {
            set
            {
                _CursorMoveType = value;
            }
        }
        public virtual Boolean DoSelect
        {
            set
            {
                _DoSelect = value;
            }
        }

        #endregion
    }

	#endregion
}
