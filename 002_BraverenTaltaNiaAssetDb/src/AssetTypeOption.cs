using System;

namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// Flags: a type may combine a kind bit with the Playable and Previewable UI bits.
	/// </summary>
	[Flags]
	public enum AssetTypeOption
	{
		None =					0x00000000,
		FxAsset =				0x00000001,
		FileAsset =				0x00000002,
		ProjectAsset =			0x00000004, // Project, Composite Clips
		/// <summary>
		/// Includes the FileAsset bit, so a test for FileAsset is also true for documents.
		/// </summary>
		DocumentAsset =			FileAsset | 0x00000008, // Any document stored in the Database
		
		///<summary>
		///Indicates to the UI that this Item is playable.
		///It must also be configured with the MATCHING type in the AssetControl.xml
		///as both specify the Action as 'Play'.
		///</summary>		
		Playable =				0x00000100, 
		///<summary>
		///Indicates to the UI that this Item has a custom 'Preview' behavior.
		///It must also be configured with the MATCHING type in the AssetControl.xml
		///as both specify the Action as 'Preview'.
		///</summary>		
		Previewable =			0x00000200, 
	}
}
