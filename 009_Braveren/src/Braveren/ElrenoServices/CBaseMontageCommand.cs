using System;

using Braveren.AppFramework;
using Braveren.ElrenoServices;
using Braveren.ElrenoServices.Commands;
using vfcore;

namespace Braveren.ElrenoServices
{
	[Serializable]
	internal abstract class CBaseMontageCommand : BaseSingleObjectCommand
	{
		public unsafe virtual Boolean OnCanDoEditMontage(ColorPair* iScene) { return OnDoEditMontage(iScene); }
		public unsafe virtual Boolean OnDoEditMontage(ColorPair* iScene) { return NativeEdit.Apply(this, iScene); }
		// The target object resolved by BaseSingleObjectCommand is handed on as this level's native type.
		public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnCanDoEditMontage((ColorPair*)cpTarget) ? cpTarget : null; }
		public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditMontage((ColorPair*)cpTarget) ? cpTarget : null; }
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
		
		// The montage object is the target of the edit.
		public new virtual ID TargetObjectId
		{
			set { _idTargetObject = value as NGID; }
		}

		public  override Boolean OnIsSimulateAbsolute()
		{
			// Montage commands always report absolute simulation.
			return true;
		}
		
	} // end of class CBaseMontageCommand

} // end of namespace Braveren.ElrenoServices
