/*
 * Second collection wrapper over RtiCollectionBase. It adds only a constructor that passes a
 * native object pointer to the base, plus a parameterless constructor.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using vfcore;

	#region -- class rtiBase<class INGCollection> --

	public unsafe  class rtiSmartCollection : RtiCollectionBase
	{
                public rtiSmartCollection(ChannelHandle* pObj) : base(pObj)
		{
		}
        
        public rtiSmartCollection()
        {
        }


	}
	
	
	#endregion -- class rtiBase<class INGCollection> --
