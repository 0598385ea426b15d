/*
 * Stores a start index and a count for a title command that selects a span of text in a text
 * layer. Both values come in through write-only setters and must be present before OnIsInitialized
 * reports ready. The can-check returns the result of OnDoEditTitle.
 */
using Braveren.TaltaNia;
using System;
using System.ComponentModel;

namespace Braveren.TaltaNia {
	#region ISelectTextLayerTextTitleCommand Implementation
	
	[Serializable()]
	internal class CSelectTextLayerTextTitleCommand : CBaseTitleCommand, ISelectTextLayerTextTitleCommand
	{
		/// <summary>
		/// Nullable so that a start of 0 differs from an unset start.
		/// </summary>
		protected Int32? _SelectStart = null;
		protected Int32? _SelectCount = null;

		public override Boolean ProvidesProgress { get { return false; } }

		public override Boolean SubCommand { get { return false; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		public override String Name { get { return "\"Select Text Layer Text\""; } }
        public override String Description { get { return "\"Select Text Layer Text\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(ISelectTextLayerTextTitleCommand));
		}

		#region Custom Code

		public CSelectTextLayerTextTitleCommand()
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
						
			// Only presence is tested, so SelectStart = 0 with SelectCount = 0 passes, and neither
			// value gets a range or sign check.
			if((_SelectStart.HasValue == true) &&
				(_SelectCount.HasValue == true))
			{
				wResult = true;	
			}
			#endregion

			return(wResult);
		}

		#endregion


        #region Custom Code

        public virtual Int32 SelectStart
        {
            set
            {
                _SelectStart = value;
            }
        }
        public virtual Int32 SelectCount
        {
            set
            {
                _SelectCount = value;
            }
        }

        #endregion
    }

    #endregion
}
