/*
 * Collection wrapper that adds nothing to RtiCollectionBase beyond two constructors: one passes a
 * native object pointer to the base, the other takes no arguments.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using vfcore;

	#region -- class rtiBase<class INGCollection> --

	public unsafe  class rtiExportCollection : RtiCollectionBase
	{
                public rtiExportCollection(ChannelHandle* pObj) : base(pObj)
		{
		}
        
        public rtiExportCollection()
        {
        }


	}
	
	
	#endregion -- class rtiBase<class INGCollection> --
