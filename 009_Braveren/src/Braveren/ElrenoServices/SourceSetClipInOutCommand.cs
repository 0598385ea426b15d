/*
 * Sets a source's clip-in and clip-out times. Either or both can be assigned, and the command is
 * ready once at least one has a value. The source edit itself is the inherited OnDoEditSource.
 */
using System;
using Braveren.ElrenoServices;
using Braveren.ElrenoServices.Commands;
using vfcore;

namespace Braveren.ElrenoServices
{
	[Serializable]
	internal class SourceSetClipInOutCommand : BaseSourceCommand, ISourceSetClipInOutCommand
	{
		private MTime? _ClipIn;
		private MTime? _ClipOut;
		
		public override Boolean ProvidesProgress { get { return false; } }
		public override Boolean ProtectDocumentVesion { get { return false; } }
		
		public override String Name { get { return "\"Set source ClipInOut\""; } }
		public override String Description { get { return "\"Set source ClipInOut\""; } }
		
		public override Type GetPublicType()
		{
			return typeof(ISourceSetClipInOutCommand);
		}
		
		public SourceSetClipInOutCommand() : base()
		{
		}
		
		/// <summary>
		/// Runs the edit through OnDoEditSource and reports its result, so asking whether the edit
		/// can be done already applies it.
		/// </summary>
		public  unsafe override Boolean OnCanDoEditSource(TileRef* iSource)
		{
			if ( OnDoEditSource(iSource) == true )
				return (true);
			else
				return (false);
		}
		
		public override Boolean OnIsInitialized()
		{
			// Both times are optional: with only ClipIn set, the command is still ready.
			if ( false == _ClipIn.HasValue &&  false == _ClipOut.HasValue  )
				return (false);
			return true;
		}

		public override Boolean SubCommand
		{
			get
			{
				return false;
			}
		}

		public virtual MTime ClipIn
		{
			set { _ClipIn = value; }
		}

		public virtual MTime ClipOut
		{
			set { _ClipOut = value; }
		}
	} // end of class SourceSetClipInOutCommand

} // end of namespace Braveren.ElrenoServices
