using System;

using Braveren.AppFramework;
using Braveren.BaseTools.Debug;
using Braveren.ElrenoServices;
using Braveren.ElrenoServices.Commands;
using Braveren.ElrenoServices.Commands.Montage;
using vfcore;

namespace Braveren.ElrenoServices
{
	[Serializable]
	internal abstract class CBaseMontageCommand : BaseSingleObjectCommand
	{
		public abstract unsafe Boolean OnCanDoEditMontage(ColorPair* iScene);
		public abstract unsafe Boolean OnDoEditMontage(ColorPair* iScene);
		public abstract Boolean OnIsInitialized();
		public CBaseMontageCommand() : base()
		{
		}
		
		public unsafe override Boolean IsInitialized
		{
			get
			{
				// Ready only when both the base checks and the subclass's OnIsInitialized succeed;
				// the base is checked first.
				if( true == base.IsInitialized &&
				    true == OnIsInitialized())
				{
					return (true);
				}
				
				return (false);
			}
		}
		
		public  override Boolean OnIsSimulateAbsolute()
		{
			// Montage commands always report absolute simulation.
			return true;
		}
		
	} // end of class CBaseMontageCommand

} // end of namespace Braveren.ElrenoServices
