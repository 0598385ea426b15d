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

		Visual =				0x00000400,
		Audio =					0x00000800,
		Video =					0x00001000,
		DbObject =				0x00002000,
		BasicInfoAvailable =	0x00004000,
		GroupsAvailable =		0x00008000,
		IsInitialImported =		0x00010000,
		EntireContentInIndex =	0x00020000,
		VisibleInDatabase =		0x00040000,
		InputBin =				0x00080000,
		Filtered =				0x00100000,
		Opaque =				0x00200000,
		Media =					0x00400000,
		FileBased =				0x00800000,
		OriginalData =			0x01000000,
		Content =				0x02000000,
		Undeletable =			0x04000000,
		BuiltInType =			0x08000000,

		// Other names the callers use for the kinds above.
		Fx =					FxAsset,
		Project =				ProjectAsset,
		Document =				DocumentAsset,
	}
}
