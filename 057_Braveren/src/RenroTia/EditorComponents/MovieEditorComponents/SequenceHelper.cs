using Api = Braveren.RenroTia.Api;
using ElromexTools = Braveren.RenroTia.ElromexTools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;

using PinnacleServices = Braveren.TaltaNia;
using PinnacleServices_Commands = Braveren.TaltaNia.Commands;
using PinnacleServices_AssetDb = Braveren.TaltaNia.AssetDb;
using MTime = Braveren.TaltaNia.MTime;

using AppFramework = Braveren.AppFramework;
using JalreVia = Braveren.RenroTia.ElromexTools.JalreVia;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public static class SequenceHelper
	{
		//Some constant property values
		static readonly Guid			PanoramaViewGuid					= new Guid("{DE117428-A3E9-4BC8-A446-1DD8DB62B986}");
		static readonly Guid			SingleFisheyeToStandardGuid			= new Guid("{17B05C3A-82E5-4BC3-977C-250CF63B00AB}");
		static readonly Guid			DualFisheyeToStandardGuid			= new Guid("{9C932A64-D31A-4995-809A-A479964B2B6B}");
		static readonly Guid			SingleFisheyeToEquirectangularGuid	= new Guid("{A5C63242-8721-4C11-9C87-FF951E3420FE}");
		static readonly Guid			DualFisheyeToEquirectangularGuid	= new Guid("{9AFAFF53-C297-4314-8D7C-750F8CDF09F2}");
		static readonly Guid			EquirectangularToSphericalPanoramaGuid= new Guid("{7C61A739-44F5-4B7A-847D-AD1C28B8818E}");	//stagetool 180VR to spherical pano use this guid.
		static readonly Guid			PanoramaConvertGuid					= new Guid("{050D0C35-B9DB-40CD-97CA-7E14693A5109}");

		public static PinnacleServices.IBaseClip GetRelatedClip(PinnacleServices.ISequence sequence, uint uTrackIndex, uint uClipIndex)
		{
			try
			{
				if (sequence == null || !sequence.Valid)
					return null;

				uint trackCount = sequence.GetTrackCount();

				// An index past the end gives null rather than an exception.
				// InvalidOperationException from the sequence also gives null.
				if (uTrackIndex >= trackCount)
					return null;

				PinnacleServices.ITrack track = sequence.GetTrack(uTrackIndex);

				if (track == null)
					return null;

				return track.GetClip(uClipIndex);
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}
			
		/// <summary>
		/// Retrieves the full media file path for the given media clip. Clip's name is returned
		/// if there is no media file associated with it.
		/// </summary>
		/// <param name="clip"></param>
		/// <returns>Media file path</returns>
		public static string GetClipMediaFullFilename(PinnacleServices.IBaseClip clip)
		{
			if (clip != null)
			{
				PinnacleServices.IMediaExtern ib = clip.As<PinnacleServices.IMediaExtern>();

				PinnacleServices.ICategories category = clip.As<PinnacleServices.ICategories>();
				if (ib != null && category != null)
				{
					PinnacleServices.SourceCategories filter = category.Categories;

					// For a clip that carries video, only the video media object is looked up,
					// even if other categories are also set.
					if ((filter & PinnacleServices.SourceCategories.Video) > 0)
						filter = PinnacleServices.SourceCategories.Video;

					PinnacleServices.IMediaObject obj_media = ib.GetMediaObject(filter);
					if (obj_media != null)
					{
						return obj_media.TargetPath;
					}
				}
				else
				{
					// A soundstage clip has no media file, so its name is returned in place of a
					// path.
					PinnacleServices.ISoundstageVariation soundstage_variation = clip.As<PinnacleServices.ISoundstageVariation>();

					if (soundstage_variation != null)
					{
						return soundstage_variation.Name;
					}
				}
			}

			// A null clip, or one with no media object, gives an empty string rather than null.
			return string.Empty;
		}
		
		/// <summary>
		/// Returns the media guid of the clip at the given index of the track.
		/// </summary>
		/// <param name="track"></param>
		/// <param name="clipIndex"></param>
		/// <returns>Media guid</returns>
		public static Guid GetClipMediaGuid(PinnacleServices.ITrack track, uint clipIndex)
		{
			return GetClipMediaGuid(track.GetClip(clipIndex));
		}

		/// <summary>
		/// Retrieves scene offset of a given clip, if defined.
		/// If clip in/out points lie inside its master clip, for example when trimming is used, then clip in time is returned.
		/// </summary>
		/// <param name="track">Track which clip belongs to.</param>
		/// <param name="clipIndex">Clip index among the track.</param>
		/// <returns>Clip in time, or MTime.Unassigned if the offset is undefined.</returns>
		public static PinnacleServices.MTime GetSceneOffset(PinnacleServices.ITrack track, uint clipIndex)
		{
			PinnacleServices.MTime clipIn = track.GetClipIn(clipIndex);
			PinnacleServices.MTime clipOut = track.GetClipOut(clipIndex);
			// Open or unassigned clip bounds mean no offset can be defined.
			if (clipIn.IsUnassigned || clipIn.IsInfinity || clipOut.IsUnassigned || clipOut.IsInfinity)
				return PinnacleServices.MTime.Unassigned;

			PinnacleServices.AssetDb.IDbObject dbObj = SequenceHelper.GetClipDbObject(track.GetClip(clipIndex));
			if (dbObj != null)
			{
				PinnacleServices.MTime masterClipStart;
				PinnacleServices.MTime masterClipEnd;
				PinnacleServices.AssetDb.IAssetDbQuery assetDbQuery = AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetDbQuery>();
				// When the database has no recorded in/out, the master range is assumed to be 0 up
				// to the record's duration.
				if (assetDbQuery == null ||
					!assetDbQuery.GetRecordClipInOut(dbObj.Record.Guid, out masterClipStart, out masterClipEnd))
				{
					masterClipStart = PinnacleServices.MTime.Zero;
					masterClipEnd = dbObj.Record.Duration;
				}

				// An offset is defined only when the clip is trimmed inside its master clip range.
				// An untrimmed clip returns Unassigned.
				if (clipIn > masterClipStart || clipOut < masterClipEnd)
					return clipIn;
			}

			//offsets are undefined
			return PinnacleServices.MTime.Unassigned;
		}

		/// <summary>
		/// Returns the media guid from the given clip object. Returns
		/// Guid.Empty if the clip is null or no guid can be found for it.
		/// </summary>
		/// <param name="clip"></param>
		/// <returns>Media guid</returns>
		public static Guid GetClipMediaGuid(PinnacleServices.IBaseClip clip)
		{
			// Order of lookup: the external media GUID, then the operator record, then the
			// soundstage name, then the sequence name. The first hit wins.
			if (clip != null)
			{
				PinnacleServices.IMediaExtern media = clip.As<PinnacleServices.IMediaExtern>();
				if (media != null)
					return media.MediaGuid;

				Guid guid;
				if (GetObjectSnapshotGuid(clip, out guid))
					return guid;

				PinnacleServices.ISoundstageVariation soundstage_variation = clip.As<PinnacleServices.ISoundstageVariation>();
				if (soundstage_variation != null)
				{
					return GetDbRecordGuidByPattern(soundstage_variation.Name, ElromexTools.AssetDbHelper.GetTypeId("SoundStage"));//Soundstage
				}

				PinnacleServices.ISequence sequence = clip.As<PinnacleServices.ISequence>();
				if (sequence != null)
				{
					// Sequences ending in .mcam are looked up only as multicam assets. Other
					// sequences try movie project, then template, then montage template.
					if (sequence.Name.ToLower().EndsWith(".mcam"))
						return GetDbRecordGuidByPattern(sequence.Name, ElromexTools.AssetDbHelper.GetTypeId(Api.ProjectFileTypes.ProjectMulticamAssetName));//Multi-cam

					Guid projectGuid = GetDbRecordGuidByPattern(sequence.Name, ElromexTools.AssetDbHelper.GetTypeId("MovieProject"));
					if (projectGuid == Guid.Empty)
						projectGuid = GetDbRecordGuidByPattern(sequence.Name, ElromexTools.AssetDbHelper.GetTypeId(Api.ProjectFileTypes.ProjectTemplateAssetName));
					if (projectGuid != Guid.Empty)
						return projectGuid;
					else
						return GetDbRecordGuidByPattern(sequence.Name, ElromexTools.AssetDbHelper.GetTypeId(Api.ProjectFileTypes.ProjectMontageTemplateAssetName));
				}

			}

			return Guid.Empty;
		}

		/// <summary>
		/// Retrieves the GUID of the given effect's operator property.
		/// </summary>
		/// <param name="effect"></param>
		/// <returns></returns>
		public static Guid GetEffectGuid(PinnacleServices.IEffect effect)
		{
			if (effect == null)
				return Guid.Empty;

			PinnacleServices.IOperatorProperty prop = effect.GetProperty(effect.Categories);
			if (prop != null)
			{
				return GetDbRecordGuidByPattern(prop.ID);
			}

			return Guid.Empty;
		}

		/// <summary>
		/// Returns the guid of the given transition's operator. Returns
		/// Guid.Empty if the transition is null or the guid can't be retrieved.
		/// </summary>
		/// <param name="transition"></param>
		/// <returns>Transition guid</returns>
		public static Guid GetTransitionGuid(PinnacleServices.ITransition transition)
		{
			Guid guid;
			// The out value is already Guid.Empty on failure, so the bool result can be ignored.
			GetObjectSnapshotGuid(transition, out guid);
			return guid;
		}
		
		/// <summary>
		/// Retrieves the guid for given object's operator property.
		/// </summary>
		/// <param name="os"></param>
		/// <param name="guid"></param>
		/// <returns>true if the guid was successfully retrieved</returns>
		public static bool GetObjectSnapshotGuid(PinnacleServices.IObjectSnapshot os, out Guid guid)
		{
			if (os != null)
			{
				PinnacleServices.IAccessProperty property = os.As<PinnacleServices.IAccessProperty>();
				if (property != null)
				{
					PinnacleServices.ICategories category = os.As<PinnacleServices.ICategories>();
					if (category != null)
					{
						PinnacleServices.IOperatorProperty op = property.GetProperty(category.Categories);

						if (op != null)
						{
							// Returns true once an operator is found, even if no database record
							// matches. In that case the guid is Guid.Empty.
							guid = GetDbRecordGuidByPattern(op.ID);
							return true;
						}
					}
				}
			}

			guid = Guid.Empty;
			return false;
		}

		/// <summary>
		/// Retrieves the guid for given effect's operator property.
		/// </summary>
		/// <param name="id">Operator id structure</param>
		/// <returns>The record guid, or Guid.Empty if no record was found</returns>
		public static Guid GetDbRecordGuidByPattern(PinnacleServices.OperatorId id)
		{
			PinnacleServices.AssetDb.IAssetDbQuery assetDB = AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetDbQuery>();
			PinnacleServices.AssetDb.DbRecordKeyPattern pat = new PinnacleServices.AssetDb.DbFxRecordKeyPattern(id.Engine, id.Operator, id.UI);
			Guid retVal;
			// Assumes the asset database service exists. A missing service would throw here.
			if (!assetDB.FindRecord(pat, out retVal))
				return Guid.Empty;
			return retVal;
		}


		public static Guid GetDbRecordGuidByPattern(string name, uint typeId)
		{
			if (string.IsNullOrEmpty(name))
				return Guid.Empty;

			PinnacleServices.AssetDb.IAssetDbQuery assetDB = AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetDbQuery>();

			// The name is XML-escaped because the query is written as XML markup. Only the first
			// matching record is used.
			List<uint> qresult = assetDB.Query("<AND>" + "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + typeId.ToString() + "</SELECT>" +
									 "<SELECT FIELD=\"Name\" CONDITION=\"EQU\">" + System.Security.SecurityElement.Escape(name) + "</SELECT>" + "</AND>");
			if (qresult.Count > 0)
			{
				PinnacleServices.AssetDb.IDbObject val = assetDB.GetDbObject(qresult[0]);
				if (val != null)
					return val.Record.Guid;
			}

			return Guid.Empty;
		}
		
		/// <summary>
		/// Returns the metadata object from a given clip object or null if some of the arguments are null.
		/// </summary>
		/// <param name="clip"></param>
		/// <returns>Metadata associated with the given media</returns>
		public static PinnacleServices.AssetDb.IDbObject GetClipDbObject(PinnacleServices.IBaseClip clip)
		{
			PinnacleServices.AssetDb.IAssetDbQuery assetDB = AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetDbQuery>();
			if (assetDB == null)
				return null;

			Guid mediaGuid = GetClipMediaGuid(clip);

			return assetDB.GetDbObject(mediaGuid);
		}

		private static bool IsTitleType(uint type)
		{
			PinnacleServices.AssetDb.IAssetTypeRegistry assetReg = AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetTypeRegistry>();
			if (type == assetReg.GetTypeIdByName("Title") ||
				type == assetReg.GetTypeIdByName("TitleProject"))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the given clip is a Title clip
		/// </summary>
		/// <param name="clip"></param>
		/// <returns>true if the given clip is Title clip</returns>
		public static bool Is2DTitle(PinnacleServices.IBaseClip clip)
		{
			if (clip == null)
				return false;


			PinnacleServices.AssetDb.IDbObject objDB = GetClipDbObject(clip);
			if (objDB != null)
			{
				if (IsTitleType(objDB.Record.AssetType))
				{
					// A title record whose effect is the 3D title is excluded, so only 2D titles
					// pass.
					PinnacleServices.AssetDb.DbFxRecord fxRecord = objDB.Record as PinnacleServices.AssetDb.DbFxRecord;
					if (fxRecord != null)
					{
						if (fxRecord.EffectGuid == JalreVia.Title3DID)
							return false;
					}
					return true;
				}

				return false;
			}
			else
			{
				// Without a database record, the clip is identified as a title by this
				// engine/operator pair.
				PinnacleServices.IAccessProperty accessProperty = clip.As<PinnacleServices.IAccessProperty>(); 
				PinnacleServices.ICategories categories = clip.As<PinnacleServices.ICategories>();
				if (accessProperty != null && categories != null)
				{
					Guid engineID = new Guid("DE43A45F-212E-41fe-8FFB-0F0203D79579");
					Guid operatorID = new Guid("56DC2C0D-98F9-4508-8DAC-AEA2F11B2229");
					PinnacleServices.IOperatorProperty op = accessProperty.GetProperty(categories.Categories);
					if (op != null)
					{
						PinnacleServices.OperatorId opId = op.ID;
						if (op.ID.Engine == engineID && op.ID.Operator == operatorID)
							return true;
					}
				}
			}

			return false;
		}
		
		
		/// <summary>
		/// Returns the media filename from the given clip object.
		/// </summary>
		/// <param name="clip"></param>
		/// <returns>Media filename</returns>
		public static string GetClipMediaFilename(PinnacleServices.IBaseClip clip)
		{
			return Path.GetFileName(GetClipMediaFullFilename(clip));
		}
				
		/// <summary>
		/// Returns the caption from the given media clip's associated metadata object
		/// or the empty string if the metadata object is null.
		/// </summary>
		/// <param name="clip"></param>
		/// <returns>Media DB caption</returns>
		public static string GetClipDbCaption(PinnacleServices.IBaseClip clip)
		{
			PinnacleServices.AssetDb.IDbObject dbObject = GetClipDbObject(clip);

			if (dbObject == null || dbObject.Record == null)
				return string.Empty;

			return dbObject.Record.DisplayName;
		}

		/// <summary>
		/// Retrieves type of the media clip.
		/// </summary>
		/// <param name="track">Track which clip belongs to.</param>
		/// <param name="clipIndex">Clip index among the track.</param>
		/// <returns>Type name of the clip, or null if the type is unknown.</returns>
		public static string GetClipType(PinnacleServices.ITrack track, uint clipIndex)
		{
			PinnacleServices.IBaseClip clip = track.GetClip(clipIndex);

			if (clip == null)
				return null;

			switch (clip.ObjectType)
			{
				case PinnacleServices.ObjectType.Audio_Clip:
					return "Audio";
				case PinnacleServices.ObjectType.Sequence:
					return "Sequence";
				case PinnacleServices.ObjectType.Montage:
					return "Montage";
				case PinnacleServices.ObjectType.Soundstage:
					return "Soundstage";
				case PinnacleServices.ObjectType.Title:
					return "Title";
				case PinnacleServices.ObjectType.Still:
					return "Still";
				case PinnacleServices.ObjectType.Video_Clip:
				case PinnacleServices.ObjectType.AV_Clip:
					return "Video";
				default:
					return null;
			}
		}

	
		/// <summary>
		/// Checks if the given clip has any color correction.
		/// </summary>
		/// <param name="clip"></param>
		/// <returns></returns>
		public static bool IsClipCorrectionsAssigned(PinnacleServices.IBaseClip clip)
		{
			if (clip == null)
				return false;

			PinnacleServices.ICorrections correction = clip.As<PinnacleServices.ICorrections>();

			if (correction == null)
				return false;

			// A property override alone is also enough to count as a correction.
			return correction.HasCorrection | correction.HasPropertyOverride;
		}

		/// <summary>
		/// Returns true as soon as one entry in the collection has non-default parameters. Entries
		/// without ICategories are skipped. A null or empty collection gives false.
		/// </summary>
		public static bool IsNotCorrectionAllDefalut(PinnacleServices.IEffectCollection ctscategory)
		{
			if (ctscategory!=null)
			{
				for( int j=0; j<ctscategory.Count; j++)
				{
					PinnacleServices.ICategories category = ctscategory[j].As<PinnacleServices.ICategories>();
					if (category != null)
					{	
						if (IsDefaultCorrections(ctscategory[j].GetProperty(category.Categories)) == false)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		public static bool IsClipCorrectionsAssignedExceptDefaultcorrections(PinnacleServices.IBaseClip clip)
		{
			if (clip == null)
				return false;

			PinnacleServices.ICorrections correction = clip.As<PinnacleServices.ICorrections>();

			if (correction == null)
				return false;
			
			// True if either the correction list or the property overrides holds at least one
			// operator whose values differ from its defaults.
			return  IsNotCorrectionAllDefalut(correction.Corrections)||IsNotCorrectionAllDefalut(correction.PropertyOverrides);
		}

		public static bool IsDefaultCorrections(PinnacleServices.IOperatorProperty iEP)
		{
			if (iEP == null )
				return false;

			PinnacleServices.IOperatorManager iOperaorMgr = AppFramework.PublicInterface.Get<PinnacleServices.IOperatorManager>();
			if (iOperaorMgr == null)
				return false;

			PinnacleServices.IOperatorProperty pDefalutEP = iOperaorMgr.GetOperatorProperties(iEP.ID);
			if (pDefalutEP == null)
				return false;

			for (int i = 0; i < iEP.Parameters.Count; ++i)
			{
				// Keyframed parameters are never treated as default. Only the value at MTime.Zero
				// is compared otherwise.
				if (iEP.Parameters[i].KeyframesEnabled)
					return false;

				PinnacleServices.ParameterValue pDefalutValue = pDefalutEP.GetParameter(iEP.Parameters[i].ID).InterpolatedValue(MTime.Zero);
				PinnacleServices.ParameterValue  para = iEP.Parameters[i].InterpolatedValue(MTime.Zero);         
				if (pDefalutValue.EqualValues(para) == false)
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Checks if the given clip has color effect.
		/// </summary>
		/// <param name="clip"></param>
		/// <returns></returns>
		public static bool IsClipColorAssigned(PinnacleServices.IBaseClip clip)
		{
			if (clip == null)
				return false;

			PinnacleServices.IColors color = clip.As<PinnacleServices.IColors>();
			if (color == null)
				return false;

			return color.HasColor;
		}

		public static bool IsClipColorAssignedExceptDefaultColor(PinnacleServices.IBaseClip clip)
		{
			if (clip == null)
				return false;
			int nFlag = 0;


			PinnacleServices.IColors color = clip.As<PinnacleServices.IColors>();
			if (color != null)
			{
				if (color.HasColor)
				{
					PinnacleServices.IEffectCollection colorCollection = color.Colors;
					if (colorCollection != null)
					{
						for (int i = 0; i < colorCollection.Count; i++)
						{
							PinnacleServices.ICategories category = colorCollection[i].As<PinnacleServices.ICategories>();
							if (category != null)
							{
								// An entry that does not carry the full Video category bit counts
								// as an assigned colour without any default check. Only video
								// entries are compared against their operator defaults.
								if ((category.Categories & PinnacleServices.SourceCategories.Video) !=PinnacleServices.SourceCategories.Video)
								{
									nFlag ++;
								}
								else
								{
									if (!IsDefaultColor(colorCollection[i].GetProperty(PinnacleServices.SourceCategories.Video)))
									{
										nFlag ++;
									}
								}
							}
						}
					}
				}
			}
			return nFlag!=0;
		}
		public static bool IsDefaultColor(PinnacleServices.IOperatorProperty iEP)
		{
			if (iEP == null)
				return false;

			PinnacleServices.IOperatorManager iOperaorMgr = AppFramework.PublicInterface.Get<PinnacleServices.IOperatorManager>();
			if (iOperaorMgr == null)
				return false;

			PinnacleServices.IOperatorProperty pDefalutEP = iOperaorMgr.GetOperatorProperties(iEP.ID);
			if (pDefalutEP == null)
				return false;

			// The default property gets the clip's duration before values are interpolated, so
			// that both sides are evaluated over the same length.
			pDefalutEP.Duration = iEP.Duration;
			for (int i = 0; i < iEP.Parameters.Count; ++i)
			{
				// A parameter with keyframes enabled always counts as non-default, whatever its
				// value at time zero.
				if (iEP.Parameters[i].KeyframesEnabled)
					return false;

				PinnacleServices.ParameterValue pDefalutp = pDefalutEP.GetParameter(iEP.Parameters[i].ID).InterpolatedValue(MTime.Zero);
				PinnacleServices.ParameterValue p = iEP.Parameters[i].InterpolatedValue(MTime.Zero);  
				if (p as PinnacleServices.TypedParameterValue<byte[]> != null)
				{					
					byte[] byteArr = (p as PinnacleServices.TypedParameterValue<byte[]>).Value;
					if (iEP.ID == JalreVia.ToneCurveOperatorID)
					{ 
						// Tone-curve parameters are compared byte for byte against a freshly built
						// default curve. The layout built here must stay in step with what the
						// operator stores, or every tone curve will count as non-default.
						byte[] byteDefaultArr = GetDefaultToneCurveValue();
						// An empty byte array is treated as default and is not checked against the
						// reference curve.
						if (byteArr.Length > 0)
						{
							if (byteArr.Length != byteDefaultArr.Length)
								return false;
							for (int k = 0; k < byteArr.Length; k++)
							{
								if (byteArr[k] != byteDefaultArr[k])
									return false;
							}
						}
					}
					else
					{
						// For other byte-array parameters, the default is taken to be all zeros or
						// empty.
						if (byteArr.Length > 0)
						{							
							for (int k = 0; k < byteArr.Length; k++)
							{
								if (byteArr[k] != 0)
									return false;
							}					
						}
					}
	
				}
				else
				{	if (iEP.ID == JalreVia.HSLTuningOperatorID)
				{ 
					// On the HSL tuning operator, parameter 24 is skipped, so its value never
					// makes the colour count as non-default.
					int nHueSecondaryNo = 24;//HueSecondaryReference
					if (iEP.Parameters[i].ID == nHueSecondaryNo)
						continue;
				}
				if (pDefalutp.EqualValues(p) == false)
					{
						return false;
					}

				}
			}       
			return true;
		}

		
		/// <summary>
		/// Builds the default tone curve parameter value.
		/// </summary>
		/// <returns></returns>
		private static byte[] GetDefaultToneCurveValue()
		{
			int overallItemCount = 4;
			int point2fCount = 4;
			int nIndex = 0;

			List<float> pointList = new List<float>() { 0.000000F, 0.000000F, 1.0F, 1.0F };
			List<float> saturationList = new List<float>() { 0.000000F, 0.000000F, 1.0F, 1.0F };
			List<float> labisqsatList = new List<float>() { 0.000000F, 0.000000F, 1.0F, 1.0F };
			List<float> rgbtocolorspaceList = new List<float>() { 0.000000F, 0.000000F, 1.0F, 1.0F }; 			//rec709用色彩空间 --LUT 

			// Buffer size for four lists of four floats each: 4 count headers of 4 bytes (16) plus
			// 4 lists × 2 points × 8 bytes (64), so 80 bytes in total.
			int totalCount = overallItemCount * 4 + pointList.Count / 2 * (2 * point2fCount) + saturationList.Count / 2 * (2 * point2fCount)
							+ labisqsatList.Count / 2 * (2 * point2fCount) + rgbtocolorspaceList.Count / 2 * (2 * point2fCount);
			byte[] newByteArray = new byte[totalCount];
			ToneCurveItemListToByteArray(pointList, ref newByteArray, ref nIndex);
			ToneCurveItemListToByteArray(saturationList, ref newByteArray, ref nIndex);
			ToneCurveItemListToByteArray(labisqsatList, ref newByteArray, ref nIndex);
			ToneCurveItemListToByteArray(rgbtocolorspaceList, ref newByteArray, ref nIndex);
			return newByteArray;
		}
		/// <summary>
		/// Writes one tone-curve list as a 4-byte point count followed by its (x, y) float pairs,
		/// and advances nIndex past them. The list length is expected to be even.
		/// </summary>
		private static void ToneCurveItemListToByteArray(List<float> list, ref byte[] array, ref int nIndex)
		{
			int overallItemCount = 4;
			int point2fCount = 4;
			// The header holds (Count / 2) * 2, so a 4-entry list writes 4. An odd trailing value
			// would be dropped from the count, but the loop below would still read list[i + 1] and
			// go past the end.
			uint[] nKeyframeNun = new uint[1] { Convert.ToUInt32((list.Count / 2) * 2) };

			// Only the first four bytes of the uint array are copied. This is one 32-bit count in
			// machine byte order.
			Buffer.BlockCopy(nKeyframeNun, 0, array, nIndex, overallItemCount);
			nIndex += overallItemCount;

			float[] fPointValue = new float[2];
			for (int i = 0; i < list.Count; i += 2)
			{
				fPointValue[0] = list[i];
				fPointValue[1] = list[i + 1];
				// Each point is two 4-byte floats, which is 8 bytes, so 2 * point2fCount is the
				// byte length of one pair.
				Buffer.BlockCopy(fPointValue, 0, array, nIndex, 2 * point2fCount);
				nIndex += (2 * point2fCount);
			}
		}


		/// <summary>
		/// Checks if the given property operator has only default values
		/// </summary>
		/// <param name="iEP"></param>
		/// <returns></returns>
		public static bool IsDefaultProperty(PinnacleServices.IOperatorProperty iEP)
		{
            // Only the one operator identified here is examined. Any other operator ID, or null,
            // returns false, and so counts as non-default to callers.
            PinnacleServices.OperatorId Property = new PinnacleServices.OperatorId(new Guid("DE43A45F-212E-41fe-8FFB-0F0203D79579"), new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"), new Guid("EF33C5A0-EA2E-4D29-8243-63B1EFB4DA8C"));
            if (iEP == null || iEP.ID != Property)
                return false;
    
			for (int i = 0; i < iEP.Parameters.Count; ++i)
			{				
				double dMinimum, dMaximum, dDefaultValue, dStepSize;
				if (iEP.Parameters[i].KeyframesEnabled)
					 return false;
				
				// A parameter without numeric range info makes the whole property non-default.
				if (!iEP.GetNumericParameterInfo(iEP.Parameters[i].ID, out dMinimum, out dMaximum, out dDefaultValue, out dStepSize))
					return false;

				PinnacleServices.ParameterValue pValue=iEP.Parameters[i].InterpolatedValue(MTime.Zero);

				double dValue=0 ;
				if (pValue is PinnacleServices.TypedParameterValue<double>)
					dValue = (pValue as PinnacleServices.TypedParameterValue<double>).Value;
				else if(pValue is PinnacleServices.TypedParameterValue<int>)
					dValue = (pValue as PinnacleServices.TypedParameterValue<int>).Value;
				else
					continue;

				// The comparison is exact. A value that differs from the default only by
				// floating-point rounding still counts as changed.
				if (dValue != dDefaultValue)
				{
					return false;
				}
			}
			return true;
		}
		public static bool IsClipEffectAssignedExceptDefaultProperty(PinnacleServices.ITrack track, uint clipIndex)
		{
			return IsClipAssigned(track, clipIndex, AssignedType.ExceptDefaultProperty);			
		}
		public static bool IsClipEffectAssignedExceptProperty(PinnacleServices.ITrack track, uint clipIndex)
		{
			return IsClipAssigned(track, clipIndex, AssignedType.ExceptProperty);
		}
		public static bool IsClipPropertyAssigned(PinnacleServices.ITrack track, uint clipIndex)
		{
			return IsClipAssigned(track, clipIndex, AssignedType.Property);
		}
		/// <summary>
		/// The result is true only if the clip has any effect at all (clip or extern) and at least
		/// one effect in the clip list matches the requested kind. Extern effects only open the
		/// gate; they are not counted.
		/// </summary>
		public static bool IsClipAssigned(PinnacleServices.ITrack track, uint clipIndex, AssignedType assignedType)
		{
			PinnacleServices.OperatorId _propertieID = JalreVia.PropertyEffectID;
			bool isCurrentClipAssigned=IsClipEffectAssigned(track, clipIndex) | IsClipExternEffectAssigned(track, clipIndex);

			int nValue = 0;
			PinnacleServices.IEffectCollection effects = track.GetClipEffects(clipIndex);
			if (effects != null)
			{
				for (int i = 0; i < effects.Count; i++)
				{
					PinnacleServices.ICategories category = effects[i].As<PinnacleServices.ICategories>();
					if (category != null)
					{
						PinnacleServices.SourceCategories sourceCategories = category.Categories;
						// An effect that does not include the full Video category counts for both
						// "except" modes, but never for Property or All. With All, nothing is ever
						// counted, so the result is always false.
						if ((sourceCategories & PinnacleServices.SourceCategories.Video) != PinnacleServices.SourceCategories.Video)
						{
							if (assignedType == AssignedType.ExceptDefaultProperty || assignedType ==AssignedType.ExceptProperty)
							{
								nValue++;
							}
							continue;
						}

						//Properties effect Part
						PinnacleServices.IOperatorProperty op = effects[i].GetProperty(PinnacleServices.SourceCategories.Video);
						switch (assignedType)
						{
							case AssignedType.ExceptDefaultProperty:
								// A null operator property fails IsDefaultProperty, so with this
								// mode it is counted as assigned.
								if (!IsDefaultProperty(op))
								{
									nValue++;
								}
								break;
							case AssignedType.ExceptProperty:
								if (op != null && op.ID != _propertieID)
									nValue++;						
								break;
							case AssignedType.Property:
								if (op != null && op.ID == _propertieID)
								{
									if (!IsDefaultProperty(op))
									{
										nValue++;
									}
								}
								break;
						}
					}
				}
			}
			return isCurrentClipAssigned&& nValue != 0;
		}
		public static bool IsClipEffectAssigned(PinnacleServices.ITrack track, uint clipIndex)
		{
			PinnacleServices.IEffectCollection effects = track.GetClipEffects(clipIndex);

			return effects != null && effects.Count > 0;
		}
		public static bool IsClipExternEffectAssigned(PinnacleServices.ITrack track, uint clipIndex)
		{
			PinnacleServices.IEffectCollection externEffects = track.GetClipExternEffects(clipIndex);

			return externEffects != null && externEffects.Count > 0;
		}

		/// <summary>
		/// Checks if the given clip has a panorama effect assigned.
		/// </summary>
		/// <param name="track">Track which the clip belongs to.</param>
		/// <param name="clipIndex">Clip index among the track.</param>
		/// <returns>true if a panorama effect is assigned, false if not.</returns>
		public static bool IsClipPanoramaAssigend(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track.GetClipPanoramaEffect(clipIndex) == null)
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Checks if the given clip has Dynamic Pan and Zoom assigned.
		/// </summary>
		/// <param name="track">Track which the clip belongs to.</param>
		/// <param name="clipIndex">Clip index among the track.</param>
		/// <returns>true if Dynamic Pan and Zoom assigned, false if not.</returns>
		public static bool IsClipPanAndZoomAssignedAssigned(PinnacleServices.ITrack track, uint clipIndex)
		{
			//Check Dynamic Pan and Zoom assigned
			if (track.GetFormatterScalerMode(clipIndex) == PinnacleServices.FormatterScalerModes.DynamicPanZoom)
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Computes a clip time based on a given timeline time and track/clip index,
		/// i.e. converts a time relative to the timeline into a time relative to a clip.
		/// </summary>
		/// <param name="timelineTime">Timeline time to compute.</param>
		/// <param name="track">Track that contains the clip.</param>
		/// <param name="clipIndex">Clip index.</param>
		/// <returns>The computed clip time.</returns>
		public static PinnacleServices.MTime TimelineTimeToClipTime(PinnacleServices.MTime timelineTime, PinnacleServices.ITrack track, uint clipIndex)
		{
			// clip time = timeline time − rec-in + overlap-in. For example, timeline 10 s with
			// rec-in 8 s and overlap-in 1 s gives 3 s. This is the exact inverse of
			// ClipTimeToTimelineTime.
			if (track != null)
				return timelineTime - track.GetRecIn(clipIndex) + track.GetOverlapIn(clipIndex);

			// Without a track, the result is zero rather than unassigned.
			return new PinnacleServices.MTime(0);
		}

		/// <summary>
		/// Computes the timeline time based on a given clip time and track/clip index,
		/// i.e. converts a time relative to a clip into time relative to the timeline.
		/// </summary>
		/// <param name="clipTime">Clip time to compute.</param>
		/// <param name="track">Track that contains the clip.</param>
		/// <param name="clipIndex">Clip index.</param>
		/// <returns>The computed timeline time.</returns>
		public static PinnacleServices.MTime ClipTimeToTimelineTime(PinnacleServices.MTime clipTime, PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null)
				return clipTime + track.GetRecIn(clipIndex) - track.GetOverlapIn(clipIndex);

			return new PinnacleServices.MTime(0);
		}

		/// <summary>
		/// Determines if the track carries both video and audio
		/// </summary>
		/// <param name="trackIndex">Track index.</param>
		/// <returns>True or false.</returns>
		public static bool IsTrackSourceCategoriesConstraintFit(PinnacleServices.ISequence sequence, uint trackIndex)
		{
			if (sequence.GetTrackSourceCategories(trackIndex) == (PinnacleServices.SourceCategories.Video | PinnacleServices.SourceCategories.Audio))
				return true;
			else
				return false;
		}

		/// <summary>
		/// Creates lists of tracks and clips that represent selected clips by user, starting from the first selected
		/// clip after the specified position. If no clips on timeline are selected then <code>false</code> is returned,
		/// and clip and track index pointers will remain intact, which enables caller to quickly increment indexes when
		/// next clip overall is required.
		/// </summary>
		/// <param name="tracks">Receives a list of track indeces.</param>
		/// <param name="clips">Receives a list of clip indeces.</param>
		/// <returns><code>True</code> if there is at least one selected clip, otherwise <code>false</code>.</returns>
		public static bool CreateSelectedLists(PinnacleServices.ISequence sequence, out IList<uint> tracks, out IList<uint> clips)
		{
			bool bSucceeded = false;

			tracks = null;
			clips = null;

			uint nTrackCount = sequence.GetTrackCount();

			// The lists are created on the first hit only, so the outputs stay null when nothing
			// is selected.
			for (uint uTrack = 0; uTrack < nTrackCount; uTrack++)
			{
				PinnacleServices.ITrack track = sequence.GetTrack(uTrack);
				if (track != null)
				{
					uint uClip = 0;
					for (uint nClipCount = track.GetClipCount(); uClip < nClipCount; uClip++)
					{
						if (track.IsSelected(uClip))
						{
							// Initialize lists, if they are not initialized already.
							if (!bSucceeded)
							{
								bSucceeded = true;

								tracks = new List<uint>();
								clips = new List<uint>();
							}

							tracks.Add(uTrack);
							clips.Add(uClip);
						}
					}
				}
			}

			return bSucceeded;
		}

		/// <summary>
		/// Retrieves the selected clip rec-in and duration.
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public static bool GetSelectedClipRec(PinnacleServices.ISequence sequence, out double startTime, out double length)
		{
			startTime = 0;
			length = 0;
			uint nTrackCount = sequence.GetTrackCount();

			for (uint uTrack = 0; uTrack < nTrackCount; uTrack++)
			{
				PinnacleServices.ITrack track = sequence.GetTrack(uTrack);
				if (track != null)
				{
					uint uClip = 0;

					for (uint nClipCount = track.GetClipCount(); uClip < nClipCount; uClip++)
					{
						if (track.IsSelected(uClip))
						{
							// Only the first selected clip is used, in track order and then clip
							// order.
							startTime = (double)track.GetRecIn(uClip);
							length = (double)track.GetDuration(uClip);
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Retrieves the selected clip formatter alpha modes.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns></returns>
		public static PinnacleServices.FormatterAlphaModes GetClipCurrentFormatterAlphaMode(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null)
				return track.GetFormatterAlphaMode(clipIndex);

			return PinnacleServices.FormatterAlphaModes.Keep;
		}

		/// <summary>
		/// Retrieves the selected clip formatter scaler mode.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns></returns>
		public static PinnacleServices.FormatterScalerModes GetClipCurrentFormatterScalerModes(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null)
				return track.GetFormatterScalerMode(clipIndex);

			return PinnacleServices.FormatterScalerModes.FitAspect;
		}

		/// <summary>
		/// Checks if the given clip has FitTo format.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns>true if FitTo, false if not.</returns>
		public static bool IsClipFitChecked(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null && track.GetFormatterScalerMode(clipIndex) == PinnacleServices.FormatterScalerModes.Fit)
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Checks if the given clip has FitToAspect format.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns>true if FitToAspect, false if not.</returns>
		public static bool IsClipFitAspectChecked(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null && track.GetFormatterScalerMode(clipIndex) == PinnacleServices.FormatterScalerModes.FitAspect)
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Checks if the given clip has FitToAspectCrop format.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns>true if FitToAspectCrop, false if not.</returns>
		public static bool IsClipFitAspectCropChecked(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null && track.GetFormatterScalerMode(clipIndex) == PinnacleServices.FormatterScalerModes.FitAspectCrop)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks if the given clip has AlphaKeep alpha channel.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns>true if AlphaKeep, false if not.</returns>
		public static bool IsClipAlphaKeepChecked(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null && track.GetFormatterAlphaMode(clipIndex) == PinnacleServices.FormatterAlphaModes.Keep) // AlphaKeep
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Checks if the given clip has AlphaRemove alpha channel.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns>true if AlphaRemove, false if not.</returns>
		public static bool IsClipAlphaRemoveChecked(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null && track.GetFormatterAlphaMode(clipIndex) == PinnacleServices.FormatterAlphaModes.Remove) // AlphaRemove
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks if the given clip has AlphaGenerate alpha channel.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns>true if AlphaGenerate, false if not.</returns>
		public static bool IsClipAlphaGenerateChecked(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null && track.GetFormatterAlphaMode(clipIndex) == PinnacleServices.FormatterAlphaModes.Generate) // AlphaGenerate
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks if the given clip'belongeds track has audio on.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns></returns>
		public static bool IsClipActiveTrackAudioOn(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null)
			{
				// Assumes GetClip returns a non-null clip for this index. As is called on its
				// result directly.
				PinnacleServices.IBaseClip clip = track.GetClip(clipIndex).As<PinnacleServices.IBaseClip>();
				if (clip != null)
				{
					PinnacleServices.ICategories category = clip.As<PinnacleServices.ICategories>();
					if (category != null)
						return ((category.Categories & PinnacleServices.SourceCategories.Audio) > 0);
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if the selected clip'belongs track has viedo on.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns></returns>        	
		public static bool IsClipActiveTrackVideoOn(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null)
			{
				PinnacleServices.IBaseClip clip = track.GetClip(clipIndex).As<PinnacleServices.IBaseClip>(); 
				   
				if (clip != null)
				{
					PinnacleServices.ICategories category = clip.As<PinnacleServices.ICategories>();
					if (category != null)
						return ((category.Categories & PinnacleServices.SourceCategories.Video) > 0);
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if the selected clip has Panorama effect.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns></returns>		
		public static bool IsPanoramaViewEffect(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null)
			{
				PinnacleServices.IEffect effect = track.GetClipPanoramaEffect(clipIndex);
				if (effect == null)
				{
					return false;
				}
				PinnacleServices.IOperatorProperty prop = effect.GetProperty(effect.Categories);

				if (prop != null)
				{
					PinnacleServices.OperatorId opId = prop.ID;
					Guid operatorId = prop.ID.Operator;
					if (prop.ID.Operator.Equals(SequenceHelper.PanoramaViewGuid))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the selected clip has SingleFisheyeToStandard effect.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns></returns>		
		public static bool IsSingleFisheyeToStandardEffect(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null)
			{
				PinnacleServices.IEffect effect = track.GetClipPanoramaEffect(clipIndex);
				if (effect == null)
				{

					return false;
				}
				PinnacleServices.IOperatorProperty prop = effect.GetProperty(effect.Categories);

				if (prop != null)
				{
					PinnacleServices.OperatorId opId = prop.ID;
					Guid operatorId = prop.ID.Operator;
					if (prop.ID.Operator.Equals(SequenceHelper.SingleFisheyeToStandardGuid))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the selected clip has DualFisheyeToStandard effect.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns></returns>		
		public static bool IsDualFisheyeToStandardEffect(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null)
			{
				PinnacleServices.IEffect effect = track.GetClipPanoramaEffect(clipIndex);
				if (effect == null)
				{
					return false;
				}
				PinnacleServices.IOperatorProperty prop = effect.GetProperty(effect.Categories);

				if (prop != null)
				{
					PinnacleServices.OperatorId opId = prop.ID;
					Guid operatorId = prop.ID.Operator;
					if (prop.ID.Operator.Equals(SequenceHelper.DualFisheyeToStandardGuid))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the selected clip has SingleFisheyeToEquirectangular effect.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns></returns>		
		public static bool IsSingleFisheyeToEquirectangularEffect(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null)
			{
				PinnacleServices.IEffect effect = track.GetClipPanoramaEffect(clipIndex);
				if (effect == null)
				{

					return false;
				}
				PinnacleServices.IOperatorProperty prop = effect.GetProperty(effect.Categories);

				if (prop != null)
				{
					PinnacleServices.OperatorId opId = prop.ID;
					Guid operatorId = prop.ID.Operator;
					if (prop.ID.Operator.Equals(SequenceHelper.SingleFisheyeToEquirectangularGuid))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the selected clip has DualFisheyeToEquirectangular effect.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns></returns>		
		public static bool IsDualFisheyeToEquirectangularEffect(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null)
			{
				PinnacleServices.IEffect effect = track.GetClipPanoramaEffect(clipIndex);
				if (effect == null)
				{

					return false;
				}
				PinnacleServices.IOperatorProperty prop = effect.GetProperty(effect.Categories);

				if (prop != null)
				{
					PinnacleServices.OperatorId opId = prop.ID;
					Guid operatorId = prop.ID.Operator;
					if (prop.ID.Operator.Equals(SequenceHelper.DualFisheyeToEquirectangularGuid))
						return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Checks if the selected clip has Equirectangular To Spherical Panorama effect.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns></returns>		
		public static bool IsEquirectangularToSphericalPanoramaEffect(PinnacleServices.ITrack track, uint clipIndex)
		{
			if (track != null)
			{
				PinnacleServices.IEffect effect = track.GetClipPanoramaEffect(clipIndex);
				if (effect == null)
				{

					return false;
				}
				PinnacleServices.IOperatorProperty prop = effect.GetProperty(effect.Categories);

				if (prop != null)
				{
					Guid operatorId = prop.ID.Operator;
					if (prop.ID.Operator.Equals(EquirectangularToSphericalPanoramaGuid))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the selected clip has PanoramaConvert effect.
		/// </summary>
		/// <param name="track">Track object to be retrieved from.</param>
		/// <param name="clipIndex">Index of the clip to be retrieved.</param>
		/// <returns></returns>
		public static bool IsPanoramaConvertEffect(PinnacleServices.ITrack track, uint clipIndex)
		{
            if (track != null)
            {
                PinnacleServices.IEffect effect = track.GetClipPanoramaEffect(clipIndex);
                if (effect == null)
                {
                    return false;
                }
                PinnacleServices.IOperatorProperty prop = effect.GetProperty(effect.Categories);

                if (prop != null)
                {
                    PinnacleServices.OperatorId opId = prop.ID;
                    Guid operatorId = prop.ID.Operator;
                    if (prop.ID.Operator.Equals(PanoramaConvertGuid))
                        return true;
                }
            }

            return false;
       }
		/// <summary>
		/// Retrieves the index of the clip according to time position, which is shown on the timeline.
		/// </summary>
		/// <param name="time">Timeline time.</param>
		/// <param name="trackIndex">Track index.</param>
		/// <param name="clipIndex">Clip index.</param>
		/// <returns>True or false.</returns>
		public static bool GetClipIndexFromTime(double time, PinnacleServices.ISequence sequence, uint trackIndex, out uint clipIndex)
		{
			if (sequence != null)
			{
				if (trackIndex < sequence.GetTrackCount())
				{
					uint uEndIndex;
					// The start index of the range between time and the next representable time
					// after it is taken as the clip at that time. The method reports success even
					// if no clip is there.
					sequence.GetRange(trackIndex, new PinnacleServices.MTime(time), new PinnacleServices.MTime(time).VariedUp(), out clipIndex, out uEndIndex);
					return true;
				}
			}
			clipIndex = 0;
			return false;
		}
		
		/// <summary>
		/// Retrieves the pannerKeyFrameList according to the media clip index and track index.
		/// </summary>
		/// <param name="trackIndex">Track index.</param>
		/// <param name="clipIndex">Clip index.</param>
		/// <returns>The pannerKeyFrameList.</returns>
		public static PinnacleServices.IPannerKeyFrameList GetPannerKeyFrameList(PinnacleServices.ISequence sequence, uint trackIndex, uint clipIndex)
		{
			if (sequence != null)
			{
				if (trackIndex < sequence.GetTrackCount())
				{
					PinnacleServices.ITrack track = sequence.GetTrack(trackIndex);
					if (track != null)
					{
						if (clipIndex < track.GetClipCount())
						{
							return track.GetPannerKeys(clipIndex);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Determine whether the current clip has fade in and fade out at the same time.
		/// </summary>
		/// <param name="track">track index.</param>
		/// <param name="clipIndex">Index of the media clip.</param>
		/// <returns></returns>
		public static bool HasClipFadeInOutTransition(PinnacleServices.ITrack track, uint clipIndex)
		{			
			if (track != null)
			{
				if (clipIndex < track.GetClipCount())
				{					
					bool fadeInExist = track.GetFadeIn(clipIndex) != null;
					// True only when the clip has both a fade-in and a fade-out.
					bool fadeOutExist = track.GetFadeOut(clipIndex) != null;
					return fadeInExist && fadeOutExist;
				}
			}
			return false;
		}

		/// <summary>
		/// Retrieves the number of selected clips.
		/// </summary>
		/// <returns></returns>
		public static uint GetSelectedClipsCount(PinnacleServices.ISequence sequence)
		{
			uint nSelectedCount = 0;
			if (sequence != null)
			{
				uint nTrackCount = sequence.GetTrackCount();
				for (uint iTrack = 0; iTrack < nTrackCount; ++iTrack)
				{
					PinnacleServices.ITrack track = sequence.GetTrack(iTrack);
					if (track != null)
					{
						uint cliptCount = track.GetClipCount();
						for (uint iClip = 0; iClip < cliptCount; ++iClip)
						{
							if (track.IsSelected(iClip))
								++nSelectedCount;
						}
					}
				}
			}
			return nSelectedCount;
		}

		/// <summary>
		/// Creates lists of track and clip indeces that represent a virtual group of clips that where created 
		/// if new clip is inserted in expanded track.
		/// If parent clip doesn't exist or parent track has only video categories then <code>false</code> is returned,
		/// and clip and track index pointers will remain intact.
		/// </summary>
		/// <param name="trackIndex">Index of track's parent track.</param>
		/// <param name="clipIndex">Index of track's parent clip.</param>
		/// <param name="tracks">>Receives a list of track indeces.</param>
		/// <param name="clips">Receives a list of clip indeces.</param>
		/// <returns><code>True</code> if there is at least one child clip, otherwise <code>false</code>.</returns>
		public static bool CreateVirtualTrackClipLists(PinnacleServices.ISequence sequence, uint trackIndex, uint clipIndex, out IList<uint> tracks, out IList<uint> clips)
		{
			bool bSucceeded = false;

			tracks = null;
			clips = null;
			// The all-ones value marks "no parent found". The check below rejects it because it is
			// never less than the track count.
			uint parentTrackIndex = 0xffffffff;

			if (sequence == null)
				return false;
			uint nTrackCount = sequence.GetTrackCount();

			if (trackIndex >= nTrackCount)
				return bSucceeded;

			PinnacleServices.ITrack parentTrack = sequence.GetTrack(trackIndex);
			if (parentTrack == null)
				return bSucceeded;

			PinnacleServices.IBaseClip parentClip = parentTrack.GetClip(clipIndex);


			// ************************************************************
			//Find parent track
			// ************************************************************
			for (uint uTrack = 0; uTrack < trackIndex; uTrack++)
			{
				// Scans only the tracks before trackIndex. The last expanded sub-virtual,
				// non-audio track wins.
				if (sequence.GetTrackSourceCategories(uTrack) == PinnacleServices.SourceCategories.Audio)
					continue;
				if (sequence.IsSubVirtualTrack(uTrack) && sequence.IsTrackExpanded(uTrack))
				{
					parentTrackIndex = uTrack;
				}
			}

			if (parentTrackIndex < nTrackCount)
			{
				PinnacleServices.ITrack primaryTrack = sequence.GetTrack(parentTrackIndex);
				if (primaryTrack == null)
					return bSucceeded;

				//Find Virtual Clips in PrimaryTrack
				uint cliptCount = primaryTrack.GetClipCount();
				for (uint iClip = 0; iClip < cliptCount; ++iClip)
				{
					PinnacleServices.IBaseClip virtualClip = primaryTrack.GetClip(iClip);
					// A virtual clip belongs to the group when it shares the same database record
					// as the parent clip.
					if (SequenceHelper.CompareRecords(parentClip, virtualClip))
					{
						// Initialize lists, if they are not initialized already.
						if (!bSucceeded)
						{
							bSucceeded = true;

							tracks = new List<uint>();
							clips = new List<uint>();
						}

						tracks.Add(parentTrackIndex);
						clips.Add(iClip);
					}
				}
			}

			return bSucceeded;
		}

		/// <summary>
		/// Compares records of two clips
		/// </summary>
		/// <param name="virtualClip"></param>
		/// <param name="clip"></param>
		/// <returns></returns>
		public static bool CompareRecords(PinnacleServices.IBaseClip virtualClip, PinnacleServices.IBaseClip clip)
		{
			PinnacleServices.AssetDb.IAssetDbQuery assetDB = AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetDbQuery>();

			PinnacleServices.AssetDb.IDbObject virtualDB = GetClipDbObject(virtualClip);
			PinnacleServices.AssetDb.IDbObject db = GetClipDbObject(clip);

			if (virtualDB == null || db == null)
			{
				return false;
			}

			// Records are matched by Id. A missing record on either side never matches.
			if (virtualDB.Record != null && db.Record != null && virtualDB.Record.Id == db.Record.Id)
			{
				return true;
			}

			return false;
		}
		
		public static void GetPropertyValue(PinnacleServices.IParameter param, PinnacleServices.MTime position, int ID, ref double refValue)
		{
			if (param.IsActivated && param.ID == ID)
			{
				PinnacleServices.TypedParameterValue<double> val = param.InterpolatedValue(position) as PinnacleServices.TypedParameterValue<double>;
				if (val != null)
				{
					refValue = val.Value;
				}
			}
		}

		/// <summary>
		/// Retrieve the property parameter in current position
		/// </summary>
		/// <param name="track"></param>
		/// <param name="uClipIndex"></param>
		/// <param name="position"></param>
		/// <param name="para"></param>
		/// <returns></returns>
		public static bool GetProperty(PinnacleServices.ITrack track, uint uClipIndex, PinnacleServices.MTime position, ref Api.PropertyParam para)
		{
			PinnacleServices.IEffectCollection effects = track.GetClipEffects(uClipIndex);
			if (effects == null)
			{
				return false;
			}

			PinnacleServices.IEffect propertyEffect = null;
			if (effects == null)
				return false;

			foreach (var effect in effects)
			{
				var iop = effect.GetProperty(effect.Categories);
				// The first effect whose operator matches the property effect is used. This
				// assumes every effect has an operator property.
				if (iop.ID.Operator.Equals(new Guid("{1AA2AED0-17F4-460C-B1B8-E71DC489EC7D}")))
				{
					propertyEffect = effect;
					break;
				}
			}

			if (propertyEffect == null)
			{
				return false;
			}
			
			PinnacleServices.IOperatorProperty iEP = propertyEffect.GetProperty(propertyEffect.Categories);
			
			if (iEP == null || iEP.Parameters == null) 
				return false;

			//Set change param value 
			iEP.Duration = (PinnacleServices.MTime)(track.GetClipTime(uClipIndex,1) - track.GetClipTime(uClipIndex,0));
			for (int i = 0; i < iEP.Parameters.Count; ++i)
			{
				PinnacleServices.IParameter param = iEP.Parameters[i];

				// Parameter IDs 1 to 5 and 16 to 19 map to position, size, rotation and crops. A
				// field is written only when its parameter is activated and holds a double, so
				// other fields keep the caller's values.
				GetPropertyValue(param, position, 1, ref para.PositionX);
				GetPropertyValue(param, position, 2, ref para.PositionY);

				GetPropertyValue(param, position, 3, ref para.SizeX);
				GetPropertyValue(param, position, 4, ref para.SizeY);

				GetPropertyValue(param, position, 5, ref para.Rotation);

                GetPropertyValue(param, position, 16, ref para.CorpLeft);
                GetPropertyValue(param, position, 17, ref para.CorpTop);
                GetPropertyValue(param, position, 18, ref para.CorpRight);
                GetPropertyValue(param, position, 19, ref para.CorpBottom);
            }

			return true;
		}

		/// <summary>
		/// Fits the clip's source frame into the window and then applies the property values to
		/// produce the PiP rectangle. Sizes, positions and crops are percentages, and x, y are the
		/// window's offset. It returns false when the clip has no resolution info.
		/// </summary>
		public static bool CalcuFrame(PinnacleServices.IBaseClip clip, double x, double y, double windowWidth, double windowHeight, Api.PropertyParam param, ref Api.PipRectParam rectParam, bool IsFillScaling = false)
		{
			PinnacleServices.IResolution resolution = clip.As<PinnacleServices.IResolution>();
			if (resolution == null)
				return false;

			PinnacleServices.VideoSourceInfo sourceInfo;

			if (!resolution.GetVideoSourceInfo(MTime.Zero, out sourceInfo))
				return false;

			var windowW = windowWidth;
			var windowH = windowHeight;
			// The width is multiplied by the pixel aspect so that the frame has square-pixel
			// proportions. For example, 720 × 1.2 gives 864.
			double w = Convert.ToDouble(sourceInfo.VideoFormat.PixelX * sourceInfo.VideoFormat.PixelAspect);
			double h = Convert.ToDouble(sourceInfo.VideoFormat.PixelY);

			if (!IsFillScaling)
			{
				var scaleW = windowW / w;
				var scaleH = windowH / h;

				// Letterbox fit: the smaller of the two scales keeps the whole frame inside the
				// window. A 1920×1080 source in an 800×600 window scales by 0.4167, giving
				// 800×450.
				var scale = Math.Min(scaleW, scaleH);
				w *= scale;
				h *= scale;
			}
			else
			{
				w = windowW;
				h = windowH;
			}
			rectParam.OrigionWidth = w;
			rectParam.OrigionHeight = h;

			// The size percentage is then reduced by the remaining uncropped share, clamped at
			// zero. With w = 800, SizeX = 50, and 10% cropped on each side, the result is 800 ×
			// 0.5 × 0.8 = 320.
			rectParam.Width = w * param.SizeX / 100f * Math.Max(0f, 100f - param.CorpLeft - param.CorpRight) / 100f;
			rectParam.Height = h * param.SizeY / 100f * Math.Max(0f, 100f - param.CorpTop - param.CorpBottom) / 100f;

			// The centre of the uncropped frame. PositionY is subtracted because screen Y grows
			// downward, while the property's Y grows upward.
			Point centerM = new Point(windowW / 2 + windowW * param.PositionX / 100f, windowH / 2 - windowH * param.PositionY / 100f);

			// Shifts the centre by half of the crop difference. For example, a crop of Left 20 and
			// Right 0 on a 400-pixel scaled width moves it 400 × 0.2 / 2 = 40 pixels right.
			rectParam.CenterPoint = new Point(windowW / 2 + windowW * param.PositionX / 100f
				+ w * param.SizeX / 100f * (param.CorpLeft - param.CorpRight) / 100f / 2
				, windowH / 2 - windowH * param.PositionY / 100f + h * param.SizeY / 100f * (param.CorpTop - param.CorpBottom) / 100f / 2);

			// The crop shift is rotated about the uncropped centre, so the cropped rectangle
			// follows the clip's rotation. The angle is negated, degrees are converted to radians,
			// and the sign flips because Y points down.
			Point rotationP = SequenceHelper.RotationPoint(new Point(rectParam.CenterPoint.X - centerM.X, rectParam.CenterPoint.Y - centerM.Y), -param.Rotation / 180.0 * Math.PI);

			// Final centre in the caller's coordinates: the window offset, plus the uncropped
			// centre, plus the rotated crop shift.
			rectParam.CenterPoint = new Point(x + centerM.X + rotationP.X, y + centerM.Y + rotationP.Y);
			return true;
		}

		/// <summary>
		/// Rotation the point around the original point
		/// </summary>
		/// <param name="origionPoint"></param>
		/// <param name="angle"></param>
		/// <returns></returns>
		public static System.Windows.Point RotationPoint(System.Windows.Point origionPoint, double angle)
		{
			//space rotation formula
			double xp = origionPoint.X;
			double yp = origionPoint.Y;
			// Standard 2D rotation about the origin by an angle in radians. In screen coordinates,
			// with Y down, a positive angle turns clockwise.
			return new System.Windows.Point(xp * Math.Cos(angle) - yp * Math.Sin(angle), xp * Math.Sin(angle) + yp * Math.Cos(angle));
		}

		public static PinnacleServices.IEffect GetEffect(PinnacleServices.ISequence Sequence, uint TrackIndex, uint ClipIndex, Guid id)
		{
			PinnacleServices.ITrack track = Sequence.GetTrack(TrackIndex);
			if (track == null)
				return null;

			PinnacleServices.IEffectCollection effects = track.GetClipEffects(ClipIndex);
			if (effects == null)
				return null;

			foreach (var effect in effects)
			{
				var iop = effect.GetProperty(effect.Categories);
				if (iop.ID.Operator.Equals(id))
				{
					return effect;
				}
			}
			return null;
		}

		public static PinnacleServices.IEffect GetEffect(PinnacleServices.ISequence Sequence, uint TrackIndex, Guid id)
		{
			PinnacleServices.ITrack track = Sequence.GetTrack(TrackIndex);
			if (track == null)
				return null;

			PinnacleServices.IEffectCollection effects = track.Effects;
			if (effects == null)
				return null;

			foreach (var effect in effects)
			{
				var iop = effect.GetProperty(effect.Categories);
				if (iop.ID.Operator.Equals(id))
				{
					return effect;
				}
			}
			return null;
		}

		public static PinnacleServices.IOperatorProperty GetEffectProperty(PinnacleServices.ISequence Sequence, uint TrackIndex, uint ClipIndex, Guid id)
		{
			PinnacleServices.IEffect effect = GetEffect(Sequence, TrackIndex, ClipIndex, id);

			if (effect == null)
				return null;

			PinnacleServices.IOperatorProperty prop = effect.GetProperty(effect.Categories); ;
			PinnacleServices.ITrack track = Sequence.GetTrack(TrackIndex);
			// The property duration is set to the clip's duration so that interpolation covers the
			// whole clip.
			prop.Duration = track.GetDuration(ClipIndex);
			return prop;
		}

		public static PinnacleServices.IOperatorProperty GetEffectProperty(PinnacleServices.ISequence Sequence, uint TrackIndex, Guid id)
		{
			PinnacleServices.ITrack track = Sequence == null ? null : Sequence.GetTrack(TrackIndex);
			if (track == null || track.Effects == null)
				return null;
			foreach (var effect in track.Effects)
			{
				var prop = effect.GetProperty(effect.Categories);
				if (prop.ID.Operator.Equals(id))
				{
					// For track-level effects, the duration is the sequence clip duration.
					prop.Duration = Sequence.ClipDuration;
					return prop;
				}
			}
			return null;
		}
				
		/// <summary>
		/// Finds the nearest keyframe strictly before and strictly after pos on one parameter. A
		/// keyframe exactly at pos is counted as neither. The index outputs are left unchanged when
		/// no match is found.
		/// </summary>
		public static void FindPreAndNextKeyframeIndex(PinnacleServices.IOperatorProperty iop, int nParaIndex, PinnacleServices.MTime pos, ref bool isPreExist, ref int nPreIndex, ref bool isNextExist, ref int nNextIndex)
		{
			isPreExist = isNextExist = false;
			if (iop.Parameters.Count <= nParaIndex)
				return;

			PinnacleServices.IParameter param = iop.Parameters[nParaIndex];
			MTime preTime = MTime.PInfinity;
			MTime nextTime = MTime.PInfinity;
			int keyframeCount = param.Keyframes.Count;
			for (int i = 0; i < keyframeCount; i++)
			{
				PinnacleServices.Keyframe k = param.Keyframes[i];
				if (k.key.Time < pos)
				{
					// PInfinity marks that no earlier keyframe has been found yet.
					if (preTime == MTime.PInfinity || k.key.Time > preTime)
					{
						preTime = k.key.Time;
						nPreIndex = i;
						isPreExist = true;
					}
				}
				if (k.key.Time > pos)
				{
					if (nextTime == MTime.PInfinity || k.key.Time < nextTime)
					{
						nextTime = k.key.Time;
						nNextIndex = i;
						isNextExist = true;
					}
				}
			}
		}

		/// <summary>
		/// Matches only a keyframe whose time is exactly equal to pos. The first one found in list
		/// order wins.
		/// </summary>
		public static bool FindKeyframe(PinnacleServices.IOperatorProperty iop, int nParaIndex, PinnacleServices.MTime pos, ref PinnacleServices.Keyframe k, ref int nIndex)
		{
			if (iop.Parameters.Count <= nParaIndex)
			{
				return false;
			}

			PinnacleServices.IParameter param = iop.Parameters[nParaIndex];
			int keyframeCount = param.Keyframes.Count;
			for (int i = 0; i < keyframeCount; i++)
			{
				if (param.Keyframes[i].key.Time == pos)
				{
					k = param.Keyframes[i];
					nIndex = i;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Builds a 20×20 white double-headed arrow cursor, rotated by the given angle in degrees.
		/// The arrow is 20 units long from tip to tip, with heads 8 units wide and a shaft 2 units
		/// thick.
		/// </summary>
		public static Cursor GetResizeCursor(double angle)
		{
			var cross = Cursors.Arrow;

			double length1 = 10;
			double length2 = 6;
			double thickness1 = 4;
			double thickness2 = 1;

			var p1 = new Point(-length1, 0);
			var p2 = new Point(-length2, thickness1);
			var p3 = new Point(-length2, thickness2);
			var p4 = new Point(length2, thickness2);
			var p5 = new Point(length2, thickness1);
			var p6 = new Point(length1, 0);
			var p7 = new Point(length2, -thickness1);
			var p8 = new Point(length2, -thickness2);
			var p9 = new Point(-length2, -thickness2);
			var p10 = new Point(-length2, -thickness1);

			p1 = RotationPoint(p1, angle / 180.0 * Math.PI);
			p2 = RotationPoint(p2, angle / 180.0 * Math.PI);
			p3 = RotationPoint(p3, angle / 180.0 * Math.PI);
			p4 = RotationPoint(p4, angle / 180.0 * Math.PI);
			p5 = RotationPoint(p5, angle / 180.0 * Math.PI);
			p6 = RotationPoint(p6, angle / 180.0 * Math.PI);
			p7 = RotationPoint(p7, angle / 180.0 * Math.PI);
			p8 = RotationPoint(p8, angle / 180.0 * Math.PI);
			p9 = RotationPoint(p9, angle / 180.0 * Math.PI);
			p10 = RotationPoint(p10, angle / 180.0 * Math.PI);

			// The rotation is done around the origin first, then every point is moved by 10 to
			// centre the arrow inside the 20×20 cursor. Swapping these two steps would rotate the
			// arrow about a corner.
			p1 = new Point(p1.X + 10, p1.Y + 10);
			p2 = new Point(p2.X + 10, p2.Y + 10);
			p3 = new Point(p3.X + 10, p3.Y + 10);
			p4 = new Point(p4.X + 10, p4.Y + 10);
			p5 = new Point(p5.X + 10, p5.Y + 10);
			p6 = new Point(p6.X + 10, p6.Y + 10);
			p7 = new Point(p7.X + 10, p7.Y + 10);
			p8 = new Point(p8.X + 10, p8.Y + 10);
			p9 = new Point(p9.X + 10, p9.Y + 10);
			p10 = new Point(p10.X + 10, p10.Y + 10);



			StreamGeometry sg = new StreamGeometry();
			using (StreamGeometryContext ccc = sg.Open())
			{
				ccc.BeginFigure(p1, true, true);
				ccc.LineTo(p2, false, false);
				ccc.LineTo(p3, false, false);
				ccc.LineTo(p4, false, false);
				ccc.LineTo(p5, false, false);
				ccc.LineTo(p6, false, false);
				ccc.LineTo(p7, false, false);
				ccc.LineTo(p8, false, false);
				ccc.LineTo(p9, false, false);
				ccc.LineTo(p10, false, false);
			}
			// The geometry is frozen before it is handed to the cursor helper.
			sg.Freeze();

			return AppFramework.WPF.CursorHelper.CreateCursor(new System.Windows.Shapes.Path
			{
				Data = sg,
				Width = 20,
				Height = 20,
				Fill = new SolidColorBrush(Colors.White),
				StrokeThickness = 1,
				Stroke = new SolidColorBrush(Colors.White),
				Margin = new Thickness(10, 10, 0, 0)
			}, 20, 20, true);
		}
		
		public static ViewKeyFrameListAction GetTransparencyEffectKey(PinnacleServices.ISequence Sequence, uint TrackIndex, uint ClipIndex, PinnacleServices.MTime position)
		{
			try
			{
				bool isPreExist = false, isNextExist = false;
				int preIndex = 0, nextIndex = 0;

				PinnacleServices.IOperatorProperty prop = SequenceHelper.GetEffectProperty(Sequence, TrackIndex, ClipIndex, new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"));
				if (prop == null)
					return ViewKeyFrameListAction.Level;

					// Parameter index 6 of the property operator is used as the transparency
					// value.
					FindPreAndNextKeyframeIndex(prop, 6, position, ref isPreExist, ref preIndex, ref isNextExist, ref nextIndex);

				if (isPreExist && isNextExist)
				{
					// The result is Ramp only when the keyframes on either side of the position
					// differ by at least 1. Equal or nearly equal neighbours give Level.
					if (Math.Abs((prop.Parameters[6].Keyframes[preIndex].key.Value as PinnacleServices.TypedParameterValue<double>).Value - (prop.Parameters[6].Keyframes[nextIndex].key.Value as PinnacleServices.TypedParameterValue<double>).Value) >= 1)
						return ViewKeyFrameListAction.Ramp;
				}
				return ViewKeyFrameListAction.Level;
			}
			catch (Exception)
			{
				// Any failure, including a non-double keyframe value, falls back to Level.
				return ViewKeyFrameListAction.Level;
			}
		}

		public static PinnacleServices.ISequence GetSequence(PinnacleServices.IDocument doc)
		{
			if (doc == null)
				return null;

			PinnacleServices.IObjectSnapshot rootObject = doc.GetObject(doc.RootObjectId);

			// For DVD projects, the sequence of the first bucket is used. It is null when the
			// project has no buckets.
			if (rootObject.Is<PinnacleServices.IDVDProject>())
			{
				PinnacleServices.IDVDProject project = rootObject.As<PinnacleServices.IDVDProject>();
				if (project.BucketCount > 0)
					return project.GetBucket(0).GetSequence();
			}
			else if (rootObject.Is<PinnacleServices.ISequence>())
				return rootObject.As<PinnacleServices.ISequence>();

			return null;
		}
		
		/// <summary>
		/// 获取当前item的Timer
		/// </summary>
		/// <param name="clipIndex"></param>
		/// <returns></returns>
		public static PinnacleServices.TimeFreezeItem[] GetTimeFreeze(PinnacleServices.ITrack track, uint clipIndex)
		{
			List<PinnacleServices.TimeFreezeItem> itemList = new List<PinnacleServices.TimeFreezeItem>();

			PinnacleServices.ISpeed speedObj = track.GetClipTimeFreeze(clipIndex);
			if (speedObj == null)
				return itemList.ToArray();

			// Time-freeze segments take four keyframes: a speed-1 key followed by a near-zero key
			// and two more. The bound Count - 3 keeps i + 3 in range. When a pattern matches, all
			// four keys are consumed.
			for (int i = 0; i < speedObj.Keyframes.Count - 3; )
			{
				if (speedObj.Keyframes[i].Speed == 1 && speedObj.Keyframes[i + 1].Speed < 0.1)
				{
					PinnacleServices.TimeFreezeItem item = new PinnacleServices.TimeFreezeItem();
					item.Start = speedObj.Keyframes[i].TLPos;
					// The stored timeline span is divided by the minimum freeze speed to give the
					// frozen duration.
					item.Duration = (speedObj.Keyframes[i + 3].TLPos - speedObj.Keyframes[i].TLPos) / PinnacleServices.Commands.Sequence.SpeedSetCommandBase.TimeFreezeMinSpeed;

					itemList.Add(item);
					i += 4;
				}
				else
					i++;
			}

			return itemList.ToArray();
		}
		
		public static bool IsDefaultSplitScreenSequence(this PinnacleServices.ISequence sequence)
		{
			if (sequence == null)
				return false;

			if (sequence.GetTrackCount() != 1)
				return false;

			var track = sequence.GetTrack(0);
			if (track == null)
				return false;

			if (track.GetClipCount() != 1)
				return false;

			var clip = track.GetClip(0);
			if (clip == null)
				return false;

			var dbObj = GetClipDbObject(clip);
			if (dbObj == null)
				return false;

			var fileRecord = dbObj.Record as PinnacleServices.AssetDb.DbFileRecord;
			if (fileRecord == null)
				return false;

			// A default split-screen sequence is exactly one track holding one clip that refers to
			// this file name.
			return fileRecord.FileName == "creative frame.png";
		}
		
		public static bool IsSoundStageExtClip(PinnacleServices.ISequence sequence, uint trackIndex, uint clipIndex)
		{
			if (sequence == null)
				return false;

			if (sequence.GetTrackCount() <= trackIndex)
				return false;

			var track = sequence.GetTrack(trackIndex);
			if (track == null)
				return false;

			if (track.GetClipCount() <= clipIndex)
				return false;

			var clip = track.GetClip(clipIndex);
			if (clip == null)
				return false;

			var svdClip = clip.As<PinnacleServices.ISoundstageVariation>();
			if (svdClip != null && AppFramework.PublicInterface.Get<PinnacleServices.ISoundstageService>().IsExternalUiProvider(svdClip.ProviderID))
			{
				return true;
			}

			return false;
		}

		public static bool IsEditEableSplitScreenProject(PinnacleServices.ISequence sequecne)
		{
			if (sequecne == null)
				return false;

			if (IsDefaultSplitScreenSequence(sequecne))
				return true;


			uint nTrackCount = sequecne.GetTrackCount();			
			if (nTrackCount < 1 )
				return false;

			PinnacleServices.ITrack videoTrack = sequecne.GetTrack(0);
			if (videoTrack == null )
				return false;

			PinnacleServices.IOperatorProperty op = null;
			// The first track that carries a geometry mask effect is used.
			for (uint uTrack = 0; uTrack < nTrackCount; uTrack++)
			{
				op = GetEffectProperty(sequecne, uTrack, ElromexTools.JalreVia.GeometryMaskOperatorID.Operator );
				if (op != null)
					break;
			}

			if (op == null)
				return false;

			// Parameter 12 of the geometry mask must hold a non-empty byte array for the project
			// to count as editable.
			PinnacleServices.IParameter param = op.GetParameter(12);

			if (param == null )
				return false;

			PinnacleServices.ParameterValue val = param.InterpolatedValue(MTime.Zero);
			if (val == null)
				return false;

			PinnacleServices.TypedParameterValue<byte[]> typedVal = val as PinnacleServices.TypedParameterValue<byte[]>;
			if (typedVal == null || typedVal.Value == null || typedVal.Value.Length == 0)
				return false;

			return true;
		}

		public static bool IsEditSplitScreenProject(PinnacleServices.ISequence sequecne)
		{
			if (sequecne == null)
				return false;

			PinnacleServices.IBaseClip clip = sequecne.As<PinnacleServices.IBaseClip>();
			var dbObj = clip == null ? null : GetClipDbObject(clip);
			var typeReg = AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetTypeRegistry>();
			return dbObj != null && dbObj.Record.AssetType == typeReg.GetTypeIdByName(Api.ProjectFileTypes.ProjectMontageTemplateAssetName);

		}

		public static bool IsAudioClip(PinnacleServices.IBaseClip clip)
		{
			if (clip == null)
				return false;

			PinnacleServices.AssetDb.IDbObject dbObj = GetClipDbObject(clip);
			if (dbObj == null || dbObj.Record == null)
				return false;

			var typeReg = AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetTypeRegistry>();
			return dbObj.Record.AssetType == typeReg.GetTypeIdByName("Audio");
		}

		public static bool IsVideoClip(PinnacleServices.IBaseClip clip)
		{
			if (clip == null)
				return false;

			var dbObj = GetClipDbObject(clip);
			if (dbObj == null || dbObj.Record == null)
				return false;

			var typeReg = AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetTypeRegistry>();
			return dbObj.Record.AssetType == typeReg.GetTypeIdByName("Video");
		}

		public static bool IsPictureClip(PinnacleServices.IBaseClip clip)
		{
			if (clip == null)
				return false;

			var dbObj = GetClipDbObject(clip);
			if (dbObj == null || dbObj.Record == null)
				return false;
			
			var typeReg = AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetTypeRegistry>();
			return dbObj.Record.AssetType == typeReg.GetTypeIdByName("Picture");
		}

		public static bool GetResolutionWidthAndHeight(PinnacleServices.IResolution resolution, ref double width, ref double height)
		{
			if (resolution == null)
				return false;

			PinnacleServices.VideoSourceInfo sourceInfo;

			if(!resolution.GetVideoSourceInfo(MTime.Zero, out sourceInfo))
				return false;

			width = Convert.ToDouble(sourceInfo.VideoFormat.PixelX * sourceInfo.VideoFormat.PixelAspect);
			height = Convert.ToDouble(sourceInfo.VideoFormat.PixelY);
			return true;
		}

		public static PinnacleServices.AssetDb.IDbObject GetDefaultTitle()
		{
			var assetDB = AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetDbQuery>();
			Guid titlerGuid = new Guid("{44c41490-277e-be61-a36c-790b4e764b5d}");
			uint titleTypeId = ElromexTools.AssetDbHelper.GetTypeId(Api.TitleEditorAssetTypes.Title);
			// Titles are queried by data type. The first one whose UI GUID matches the titler is
			// returned.
			List<uint> qresult = assetDB.Query("<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + titleTypeId.ToString() + "</SELECT>");
			if (qresult.Count > 0)
			{
				for (int i = 0; qresult != null && i < qresult.Count; i++)
				{
					PinnacleServices.AssetDb.IDbObject obj = assetDB.GetDbObject(qresult[i]);
					if (obj != null && obj.Record != null && obj.Record.AssetType == titleTypeId)
					{
						PinnacleServices.AssetDb.DbFxRecord dbFxObj = obj.Record as PinnacleServices.AssetDb.DbFxRecord;
						if (dbFxObj != null && dbFxObj.UIGuid == titlerGuid)
						{
							return obj;
						}
					}
				}
			}
			return null;
		}
		
		 
	
 
		/// <summary>
		/// Searches from the last child down to the first and recurses into groups. Only text and
		/// leader-string layers can match, and -1 means none is selected.
		/// </summary>
		static int GetSelectTextLayer(Api.IIMGAdapterModel Adapter, int objID)
		{
			uint childCount = Adapter.Titler.GetChildCount(objID);

			int selectID = -1;
			for (int i = (int)childCount - 1; i >= 0; --i)
			{
				int childID = Adapter.Titler.GetChild(objID, (uint)i);
				Braveren.TaltaNia.TitlerObjectTypes childType = Adapter.Titler.GetObjectType(childID);

				if (childType == PinnacleServices.TitlerObjectTypes.Text || childType == Braveren.TaltaNia.TitlerObjectTypes.LeaderString) //leader 
				{
					if (Adapter.Titler.IsObjectSelected(childID))
					{
						return childID;
					}
				}
				else if (childType == PinnacleServices.TitlerObjectTypes.Group)
				{
					int rtext = GetSelectTextLayer(Adapter, childID);
					if (rtext != -1)
					{
						return rtext;
					}
				}
			}
			return selectID;

		}

		public static int GetSelectTextLayer(Api.IIMGAdapterModel Adapter)
		{
			if (Adapter == null || Adapter.Titler == null)
			{
				return -1;
			}
			int mIndex = Adapter.Titler.GetScene();
			if (mIndex < 0)
			{
				return -1;
			}
			return GetSelectTextLayer(Adapter, mIndex);
		}
		
		/// <summary>
		/// whether effect has path
		/// </summary>
		/// <param name="effect"></param>
		/// <returns></returns>
		public static bool IsEffectHasPath(PinnacleServices.IEffect effect)
		{
			if (effect == null)
				return false;

			var property = effect.GetProperty(effect.Categories);
			var op = AppFramework.PublicInterface.Get<PinnacleServices.IEffectManager>().GetEditorDescription(property.ID);
			if (op == null || op.Elements == null || op.PathGroups == null)
				return false;
			
			foreach (var pathGroup in op.PathGroups)
			{
				// A path group is active when its parameter is 1 at time zero.
				int activeOp = property.InterpolatePositions<int>(pathGroup.ParameterID, MTime.Zero, 0);
				if (activeOp == 1)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// //遍历Effect列表，搜索含Path的
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public static PinnacleServices.ID GetEffectCollectionPathEffectID(PinnacleServices.IEffectCollection c)
		{
			if (c == null)
				return PinnacleServices.ID.InvalidId;

			foreach (var effect in c)
			{
				if (IsEffectHasPath(effect))
				{
					return effect.ObjectId;
				}
			}
			return PinnacleServices.ID.InvalidId;
		}
		
		public static PinnacleServices.ID GetClipPathEffectID(PinnacleServices.ISequence seq, PinnacleServices.ITrack track, PinnacleServices.IBaseClip clip, uint uTrackIndex, uint uClipIndex)
		{
			return GetEffectCollectionPathEffectID(track.GetClipEffects(uClipIndex));
		}

		public static int GetTrackClipMaskMaxCount(PinnacleServices.ITrack track)
		{
			int maxClipMaskCount = 0;
			if (track == null)
				return maxClipMaskCount;

			uint clipCount = track.GetClipCount();
			for (uint clipIndex = 0; clipIndex < clipCount; ++clipIndex)
			{
				PinnacleServices.IClipMaskCollection clipMask = track.GetClipMaskEffects(clipIndex);

				if (clipMask != null)
				{
					// Returns the largest mask count on any clip in the track. It is 0 for a null
					// track.
					maxClipMaskCount = Math.Max(maxClipMaskCount, clipMask.Count);
				}
			}

			return maxClipMaskCount;
		}

		public static PinnacleServices.AssetDb.DbFileRecord GetMaskRecordInfo()
		{
			PinnacleServices.AssetDb.IAssetDbQuery assetDB = AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetDbQuery>();
			if (assetDB != null)
			{
				UriBuilder path = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
				// Looks up the placeholder image record by its path beside the executing assembly.
				// The CodeBase URI is unescaped so that spaces in the path resolve.
				PinnacleServices.AssetDb.DbFileRecordKeyPattern pat = new PinnacleServices.AssetDb.DbFileRecordKeyPattern(Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(path.Path)), "resource\\PlaceHolderBlack.jpg"));
				Guid retVal = Guid.Empty;
				if (assetDB.FindRecord(pat, out retVal))
				{
					return (assetDB.GetDbObject(retVal).Record as PinnacleServices.AssetDb.DbFileRecord);
				}
			}
			return null;
		}
		public enum AssignedType
		{
			All,
			ExceptDefaultProperty,
			ExceptProperty,
			Property,
		}
	}
}
