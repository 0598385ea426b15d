/*
 * Sets the volume of a source. Volume stores the value, OnIsInitialized reports ready once a value
 * is stored, and OnDoEditSource passes that value to the native source.
 */
using System;
using Braveren.ElrenoServices;
using Braveren.ElrenoServices.Commands;
using vfcore;

namespace Braveren.ElrenoServices
{
	[Serializable]
	internal class SourceSetVolumeCommand : BaseSourceCommand, ISourceSetVolumeCommand
	{
		/// <summary>
		/// Nullable, so an unset volume differs from an explicit 0.0.
		/// </summary>
		protected double? _Volume;
		

		public override Boolean ProvidesProgress { get { return false; } }
		public override Boolean ProtectDocumentVesion { get { return false; } }
		public override String Name { get { return "\"Set source volume\""; } }
		public override String Description { get { return "\"Set source volume\""; } }

		public override Type GetPublicType()
		{
			return typeof(ISourceSetVolumeCommand);
		}

		public SourceSetVolumeCommand() : base()
		{
		}

		public virtual Double Volume
		{
			set
			{
				_Volume = value;
			}
		}
		
		/// <summary>
		/// Delegates to OnDoEditSource, so the check already sets the volume on the source.
		/// </summary>
		public  unsafe override Boolean OnCanDoEditSource(TileRef* iSource)
		{
			if ( OnDoEditSource(iSource) == true )
				return (true);
			else
				return (false);
		}

		// The native part of the edit: the source takes the volume.
		public unsafe override Boolean OnDoEditSource(TileRef* iSource)
		{
			// _Volume.Value throws InvalidOperationException if no volume was set. OnIsInitialized
			// reports false in that case.
			iSource->SetVolume(_Volume.Value);
			return true;
		}

		public override Boolean OnIsInitialized()
		{
			return  (_Volume.HasValue);
		}

		public override Boolean SubCommand
		{
			get
			{
				return false;
			}
		}
	} // end of class SourceSetVolumeCommand

} // end of namespace Braveren.ElrenoServices
