/*
 * Hosts one sub-editor for whatever the library or timeline hands over: picture correction,
 * pan-and-zoom, 360 video or the audio/video clip editor. It mirrors that sub-editor's caption,
 * zoom, rotate and fullscreen state onto a nested bottom-bar model. Setting objData or a context
 * navigation change funnels into SetObjData. SetObjData classifies the input (asset database
 * objects, a clip snapshot or objects in a document), picks an edit mode, replaces the sub-editor
 * when its type no longer fits, then hands it the asset, document or clip. The Mode setter can
 * re-enter SetObjData to swap sub-editors. After each load the multistream routing lists are
 * rebuilt from the source, and routing changes run as commands on the command sequence.
 */
#region Using directives

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

#endregion


namespace MediaEditor
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class MediaEditorModel : Braveren.RenroTia.ElromexTools.EditorModel, IMediaEditorModel, IFeatureService
	{
		/// <summary>
		/// Created in the constructor and nested as a child model. It receives commands and models
		/// taken from the current sub-editor, and Shutdown clears those references again.
		/// </summary>
		private IEditorBottomBarModel _editorBottomBarModel;                   
                                             
        /// <summary>
        /// Assign only through the SubEditorModel property, so the PropertyChanged hook, the
        /// bottom-bar commands and the TAU registrations stay in step with the instance held here.
        /// </summary>
        private IMediaEditorSubEditorModel _SubEditorModel;

        /// <summary>
        /// Becomes true at the end of Initialize. SetObjData calls Initialize on a newly created
        /// sub-editor only when this is already true.
        /// </summary>
        bool _bInitialized = false;
		/// <summary>
		/// Asset type ids are resolved once in the constructor and compared with
		/// DbFileRecord.AssetType in SetObjData to classify database assets.
		/// </summary>
		private uint _pictureAssetType;
		private uint _videoAssetType;
		private uint _audioAssetType;
		/// <summary>
		/// These preset and solo-mode flags count as enabled when no IPixieHandler is registered;
		/// only FeatureMatrixWaveformFrequency below treats a missing handler as disabled.
		/// </summary>
		public virtual bool FeatureMatrixDeEsserPresets
		{
			get
			{
				IPixieHandler handler = PublicInterface.Get<IPixieHandler>();
				return handler == null || handler.IsFeatureEnabled(PixieFeatureenum.ksMusicTrackDeEsserMatrixPreset);
			}
		}

		public virtual bool FeatureMatrixDenoiserPresets
		{
			get
			{
				IPixieHandler handler = PublicInterface.Get<IPixieHandler>();
				return handler == null || handler.IsFeatureEnabled(PixieFeatureenum.ksDenoiserMatrixPreset);
			}
		}

		public virtual bool FeatureMatrixExpandPresets
		{
			get
			{
				IPixieHandler handler = PublicInterface.Get<IPixieHandler>();
				return handler == null || handler.IsFeatureEnabled(PixieFeatureenum.ksMusicTrackExpandMatrixPreset);
			}
		}

		public virtual bool FeatureMatrixSoloMode
		{
			get
			{
				IPixieHandler handler = PublicInterface.Get<IPixieHandler>();
				return handler == null || handler.IsFeatureEnabled(PixieFeatureenum.ksExtractVocalsMatrixPreset);
			}
		}

		/// <summary>
		/// Unlike the preset flags above, this returns false when no IPixieHandler is registered.
		/// </summary>
		public virtual bool FeatureMatrixWaveformFrequency
		{
			get
			{
				IPixieHandler handler = PublicInterface.Get<IPixieHandler>();
				return handler != null && handler.IsFeatureEnabled(PixieFeatureenum.ksWaveformStatistics);
			}
		}

		public override bool IsActive
		{
			get
			{
				return base.IsActive;
			}
			set
			{
				base.IsActive = value;
			}
		}

		public string Description
		{
			get
			{
				return "Media Editor model";
			}
		}

		/// <summary>
		/// SetObjData and the Mode setter map these values to sub-editor types: Correction on a
		/// picture uses ClipEditorImgModel, PanAndZoom uses PanAndZoomModel, Video360 uses
		/// Video360Model, and the rest use ClipEditorAVModel.
		/// </summary>
		internal enum EditMode
		{
			Correction = 0,
			PanAndZoom = 1,
			Effects = 2,
			TransitionsIn = 3,
			TransitionsOut = 4,
			Video360 = 5,
		}

		/// <summary>
		/// These are fields rather than locals because the Mode setter reads them after SetObjData
		/// to decide whether the current sub-editor still fits the new mode.
		/// </summary>
		internal bool bIsPicture = false;
		internal bool bIsVideo = false;

		bool _IsVariationSaved = false;

		public MediaEditorModel()
		{
			using (GBMess am = new GBMess(DebugUser.Perf.Misc.OpenEditor, "MediaEditorModel()"))
			{
				_pictureAssetType = AssetDbHelper.GetTypeId("Picture");
				_videoAssetType = AssetDbHelper.GetTypeId("Video");
				_audioAssetType = AssetDbHelper.GetTypeId("Audio");

				// The CanExecute delegate reads sub-editor and mode state each time it is queried,
				// so this single instance serves every asset loaded later.
				_SaveVariationCommand = new ModelCommand(SaveVariationCommandExecute, SaveVariationCommandCanExecute);

				_editorBottomBarModel = ClassTypeImplementingInterface.CreateInstance<IEditorBottomBarModel>();

				this.AddNestedModel(_editorBottomBarModel);

				// Starts from the default element set, then clears only the save-variation bit
				// with AND-NOT when the image variation feature is off.
				_editorBottomBarModel.Elements = EditorBottomBarElements.MediaEditorDefault;

				if (!IsFeatureEnabled[PixieFeatureenum.ksImageVariation.ToString()])
				{
					_editorBottomBarModel.Elements &= ~EditorBottomBarElements.SaveVariationButton;
				}
			}
		}

		/// <summary>
		/// Base initialization runs first. The bottom bar is then initialized with this model as
		/// its owner, and the flag is set last, so sub-editors created from here on get Initialize
		/// in SetObjData.
		/// </summary>
		public override void Initialize(MVCInfo info)
		{
			base.Initialize(info);

			_editorBottomBarModel.Initialize(this);

			_bInitialized = true;
		}

		/// <summary>
		/// Detaches the caption handler and nulls every bottom-bar reference taken from the
		/// sub-editor. It clears both stream lists and sets SubEditorModel to null through the
		/// property, which unhooks PropertyChanged and unregisters both TAU names. It returns true
		/// whatever base.Shutdown reports.
		/// </summary>
		public override bool Shutdown()
		{
			MemDebug.ShouldCollect(this, typeof(MediaEditorModel).Name, "Model");
           
            if (_editorBottomBarModel != null)
			{
				_editorBottomBarModel.CaptionChanged -= _editorBottomBarModel_CaptionChanged;
				//move back active panels
				_editorBottomBarModel.LibraryModel = null;
				_editorBottomBarModel.PanZoomModel = null;
				_editorBottomBarModel.FullScreenCommand = null;
				_editorBottomBarModel.RotateLeftCommand = null;
				_editorBottomBarModel.RotateRightCommand = null;

				//all no dangling references.
			}

			_videoMultistreamComboBoxItem.Clear();
			_audioMultistreamComboBoxItem.Clear();

			SubEditorModel = null;

			base.Shutdown();

			return true;
		}

		public IEditorBottomBarModel EditorBottomBarModel
		{
			get { return _editorBottomBarModel; }
		}

		/// <summary>
		/// When the sub-editor allows zooming, both magnify control bits are OR-ed into the bar
		/// elements; otherwise the minus control bit is cleared. Nothing happens without a
		/// sub-editor or a bar.
		/// </summary>
		private void UpdateZoomVisibility()
		{
			if (SubEditorModel != null && _editorBottomBarModel != null)
			{
				if (SubEditorModel.AllowZooming)
				{
					_editorBottomBarModel.Elements |= EditorBottomBarElements.MagnifyMinusControl;
					_editorBottomBarModel.Elements |= EditorBottomBarElements.MagnifyPlusControl;
				}
				else
				{
					_editorBottomBarModel.Elements &= ~EditorBottomBarElements.MagnifyMinusControl;
				}
			}
		}

		public IMediaEditorSubEditorModel SubEditorModel
		{
			get
			{
				return _SubEditorModel;
			}
			set
			{
				// Assigning the same reference is a no-op. Otherwise the order is: unhook the old
				// instance, hook the new one, notify, then push its commands to the bar and update
				// the TAU registrations.
				if (value != _SubEditorModel)
				{
					if (_SubEditorModel != null)
					{
						((INotifyPropertyChanged)_SubEditorModel).PropertyChanged -= _SubEditorModel_PropertyChanged;
					}

					_SubEditorModel = value;

					if (_SubEditorModel != null)
					{
						((INotifyPropertyChanged)_SubEditorModel).PropertyChanged += _SubEditorModel_PropertyChanged;
					}

					OnPropertyChanged("SubEditorModel");

					// A null sub-editor leaves PanZoomModel and FullScreenCommand on the bar
					// untouched here; Shutdown clears them.
					if (_SubEditorModel != null && _editorBottomBarModel != null)
					{
						_editorBottomBarModel.PanZoomModel = _SubEditorModel.M_PanZoomModel;
						_editorBottomBarModel.FullScreenCommand = _SubEditorModel.FullscreenCommand;
					}

					UpdateZoomVisibility();

					// The rotate controls are shown only when the sub-editor supplies both
					// commands. If either is missing, both controls are hidden and both bar
					// commands are cleared.
					if (_SubEditorModel == null || _SubEditorModel.RotateLeftCommand == null || _SubEditorModel.RotateRightCommand == null)
					{
						_editorBottomBarModel.Elements &= ~EditorBottomBarElements.RotateLeftControl;
						_editorBottomBarModel.Elements &= ~EditorBottomBarElements.RotateRightControl;
						_editorBottomBarModel.RotateLeftCommand = null;
						_editorBottomBarModel.RotateRightCommand = null;
					}
					else
					{
						_editorBottomBarModel.Elements |= EditorBottomBarElements.RotateLeftControl;
						_editorBottomBarModel.Elements |= EditorBottomBarElements.RotateRightControl;
						_editorBottomBarModel.RotateLeftCommand = _SubEditorModel.RotateLeftCommand;
						_editorBottomBarModel.RotateRightCommand = _SubEditorModel.RotateRightCommand;
					}

					if (_SubEditorModel == null)
					{
						TAUManager.UnregisterObject("ClipEditorModel");
						TAUManager.UnregisterObject("ImageEditorModel");
					}
					else
					{
						// The same sub-editor instance is registered under both names, and both
						// names are unregistered when it goes away.
						TAUManager.RegisterObject("ClipEditorModel", _SubEditorModel);
						TAUManager.RegisterObject("ImageEditorModel", _SubEditorModel);
					}
				}
			}
		}

		/// <summary>
		/// IsDirty is relayed as "Dirty" because the Dirty getter reads SubEditorModel.IsDirty. A
		/// Caption change is copied to Name and to the bar caption. AllowZooming refreshes the
		/// magnify controls.
		/// </summary>
		void _SubEditorModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsDirty" )
			{
                this.OnPropertyChanged("Dirty");
			}
            else if (e.PropertyName == "Caption")
            {
                Name = SubEditorModel.Caption;
                _editorBottomBarModel.Caption = Name;
            }
			else if (e.PropertyName == "AllowZooming")
			{
				UpdateZoomVisibility();
			}
		}

		/// <summary>
		/// Height of the FX category pane. SetObjData resets it to 0 on each call and sets it to 50
		/// for pictures; EditorCatogoryControlHeight exposes it.
		/// </summary>
		private double _editorCatogoryControlHeight = 0;

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		internal void SetObjData(object value, EditMode? enStartMode)
		{
			using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MediaEditor.SetObjData"))
			{
				_editorCatogoryControlHeight = 0;

				// create new command sequence
				if (CommandSequence == null || CommandSequence.UndoCount != 0 || CommandSequence.RedoCount != 0)
				{
					using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "create sub sequence"))
						CreateCommandSequence("Media editor command sequence", ParentCommandSequence);
				}

				// With the same object and no mode, all of the sub-editor handling is skipped and
				// only the multistream refresh at the end runs.
				if (objData != value || enStartMode.HasValue)
				{
					base.objData = value;
					object item = null;
					bIsPicture = false;
					bIsVideo = false;
					bool bIsAudio = false;
					bool bIsClip = false;
					// The effect editor is the default; only the timeline analysis or an explicit
					// start mode below turns it off.
					bool bIsEffectEditor = true;
					bool bIsPanAndZoomEditor = false;
					bool bIsVideo360Editor = false;
					bool bIsTransitionInEditor = false;
					bool bIsTransitionOutEditor = false;

					DbFileRecord file = null;
					DbSubRecord subRecord = null;
					MTime viewtime = MTime.Unassigned;

					if (objData != null)
					{
						// If the given object is a list of DbObjects (from SnapshotBrowser etc.), try to extract something usable out of that
						if ((objData is IList<IDbObject> && (objData as IList<IDbObject>).Count > 0) ||
							(objData is IList<object> && (objData as IList<object>).Count > 1 &&
								(objData as IList<object>)[0] is IList<IDbObject> && ((objData as IList<object>)[0] as IList<IDbObject>).Count > 0 &&
								(objData as IList<object>)[1] is MTime))
						{
							using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "initializing for DB objects"))
							{
								IList<IDbObject> objsList = null;

								if (objData is IList<IDbObject>)
								{
									objsList = objData as IList<IDbObject>;
								}
								else
								{
									objsList = (objData as IList<object>)[0] as IList<IDbObject>;
									viewtime = (MTime)((IList<object>)objData)[1];
								}

								item = objsList[0];

								IDbObject dbobj = item as IDbObject;
								// The record is either a file record or a sub record whose
								// SuperRecord is the file. Anything else returns from SetObjData
								// with the sub-editor unchanged.
								subRecord = dbobj.Record as DbSubRecord;
								file = dbobj.Record as DbFileRecord;

								if (file == null && subRecord != null)
								{
									file = subRecord.SuperRecord as DbFileRecord;
								}
								if (file == null)
								{
									// unsupported type, bail...
									return;
								}

								// Classification compares the file's asset type with the three ids
								// from the constructor; bIsClip is true for any of the three.
								bIsPicture = file.AssetType == _pictureAssetType;
								bIsVideo = file.AssetType == _videoAssetType;
								bIsAudio = file.AssetType == _audioAssetType;
								bIsClip = bIsPicture || bIsVideo || bIsAudio;

								// initializing
								Name = dbobj.Record.DisplayName;
								_editorBottomBarModel.Elements |= EditorBottomBarElements.FilenameLabel;
							}
						}

						// If the given object is a asset snapshot or an object list (from timeline), try to extract something usable out of that
						if (objData is IBaseClip || objData is ObjectsInDocument)
						{
							using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "initializing for IBaseClip or ObjectsInDocument"))
							{
								// if objects-in-document, get root object first
								item = objData;
								IBaseClip foo = null;

								if (objData is ObjectsInDocument)
								{
									ObjectsInDocument objectsInDocument = objData as ObjectsInDocument;
									// A null ObjectID falls back to the document's root object.
									foo = objectsInDocument.Document.GetObject(objectsInDocument.ObjectID == null ? objectsInDocument.Document.RootObjectId : objectsInDocument.ObjectID).As<IBaseClip>();
								}
								else
								{
									foo = objData as IBaseClip;
								}

								IMediaObject media = null;

								// Media-Offline and Title dont have an asset
								bIsClip = foo.Is<IMediaExtern>();
								ICategories ctr = foo.As<ICategories>();
								if (ctr != null)
								{
									item = objData;

									// determine is-picture by checking infinity as duration
									MTime baseClipDuration = foo.ClipDuration;
									// A picture is recognized by an infinite clip duration on a
									// media-backed clip.
									bIsPicture = baseClipDuration.IsInfinity && bIsClip;

									// determine other flags by proper categories
									bIsVideo = (ctr.Categories & SourceCategories.Video) != 0;
									// Video is set when the Video bit is present, but audio only
									// when the categories are exactly Audio. Example: Video|Audio
									// gives video true and audio false.
									bIsAudio = (ctr.Categories == SourceCategories.Audio);

									// get the media, this is basically the file-ref into the asset-db
									IMediaExtern extern1 = foo.As<IMediaExtern>();
									if (extern1 != null && ctr != null)
									{
										SourceCategories categories = ctr.Categories;
										// Whenever the Video bit is set, the media lookup uses
										// Video alone, so a combined audio/video clip resolves to
										// its video media object.
										if ((categories & SourceCategories.Video) > 0)
										{
											categories = SourceCategories.Video;
										}
										media = extern1.GetMediaObject(categories);
									}
								}

								// get display name of clip
								string name = "";
								if (media != null)
								{
									name = Path.GetFileName(media.TargetPath);
								}
								else
								{
									name = foo.Name;
								}

								Name = name;

								// check AssetSupplied and specifically show/hide corresponding name-label
								_editorBottomBarModel.Elements &= ~EditorBottomBarElements.FilenameLabel;
							}
						}
					}
					else
					{
						Name = "Empty";
					}

					// set FX pane to static size if is a picture
					if (bIsPicture)
					{
						_editorCatogoryControlHeight = 50;
					}

					//check objData might be the same as before because of filename change/ objdata changes- id changes
					if (item is IDbObject && SubEditorModel != null && SubEditorModel.CurrentAsset != null &&
						(item as IDbObject).Record.Id == SubEditorModel.CurrentAsset.Record.Id)
					{
						return;
					}

					//save old stuff
					if (SubEditorModel != null && SubEditorModel.CurrentAsset != null && Dirty)
					{
						using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "saving old state"))
						{
							Save();
							// Reset sequence.
							CreateCommandSequence("Media editor command sequence", ParentCommandSequence);
						}
					}

					if (item != null)
					{
						IObjectsInDocument objectsInDocument = null;
						IDocument document = null;
						bIsEffectEditor = true;

						bool bIsAvClip = false;
						bool bIsVideoDoc = false;
						bool bIsVideo360Doc = false;

						ISequence sequence = null;
						ITrack track = null;
						IEffect effect = null;

						if (item is IObjectsInDocument)
						{
							using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "analyzing IObjectsInDocument"))
							{
								// document + clip, we need a track and a sequence too while editing FX on Timeline
								// the document object can be the first, so skip it in this loop
								// The document object will usually be the master clip sequence that contains FX tracks.
								// So we don't break out of the loop if we find the first sequence,
								// instead look for a Track object with the right number.
								// We also save an Effect object if one was found so we could open it in the proper
								// editor view.
								objectsInDocument = item as IObjectsInDocument;
								document = PublicInterface.Get<IDocumentManager>().GetDocument(objectsInDocument.Document.DocumentId);

								// Index 0 is skipped. When several objects match the same
								// interface, the last one wins for sequence, track and effect.
								for (int i = 1; i < objectsInDocument.AllObjects.Length; i++)
								{
									if (null != objectsInDocument.AllObjects[i])
									{
										IObjectSnapshot snapshot1 = document.GetObject(objectsInDocument.AllObjects[i]);
										if (snapshot1 != null)
										{
											ISequence sequence1 = snapshot1.As<ISequence>();
											if (sequence1 != null)
											{
												sequence = sequence1;
											}
											ITrack track1 = snapshot1.As<ITrack>();
											if (track1 != null)
											{
												track = track1;
											}
											IEffect effect1 = snapshot1.As<IEffect>();
											if (effect1 != null)
											{
												effect = effect1;
											}
										}
									}
								}

								// check stuff to decide can change
								if (sequence != null && track != null)
								{
									bIsEffectEditor = false;
									bIsAvClip = bIsPicture ? false : true;
									if (bIsVideo)
									{
										bIsVideoDoc = bIsPicture ? false : true;
										// check if it is first clip
										ID firstClipID = track.GetFormatter(track.GetClipIndex(objectsInDocument.ObjectID));
										for (int i = 1; !bIsPanAndZoomEditor && i < objectsInDocument.AllObjects.Length; i++)
										{
											if (null != objectsInDocument.AllObjects[i])
											{
												IObjectSnapshot snapshot1 = document.GetObject(objectsInDocument.AllObjects[i]);
												if (snapshot1 != null)
												{
													if (snapshot1.ObjectId == firstClipID)
													{
														bIsPanAndZoomEditor = true;
													}
												}
											}
										}
										// Every video clip on a timeline makes the 360 mode
										// available; the feature gate in CanVideo360EditorMode
										// still applies.
										bIsVideo360Doc = true;
									}
								}
							}
						}

						// test to view what start param is
						if (enStartMode.HasValue)
						{
							bIsEffectEditor = enStartMode.Value == EditMode.Correction && bIsClip;
							bIsPanAndZoomEditor = enStartMode.Value == EditMode.PanAndZoom && (bIsPicture || bIsVideo);
							bIsVideo360Editor = enStartMode.Value == EditMode.Video360 && (bIsPicture || bIsVideo);
							bIsTransitionInEditor = enStartMode.Value == EditMode.TransitionsIn && bIsClip;
							bIsTransitionOutEditor = enStartMode.Value == EditMode.TransitionsOut && bIsClip;
						}

						// These three decide the sub-editor type; when none is true,
						// ClipEditorAVModel is used.
						bool bIsPictureSubmodel = bIsPicture && bIsEffectEditor;
						bool bIsPanAndZoomSubmodel = (bIsPicture || bIsVideo) && bIsPanAndZoomEditor;
						bool bIsVideo360Submodel = (bIsPicture || bIsVideo) && bIsVideo360Editor;

						if (SubEditorModel != null)
						{
							// A sub-editor whose type no longer matches the chosen kind is shut
							// down and cleared through the property, which also unhooks its
							// events.
							if ((SubEditorModel is ClipEditorImgModel && !bIsPictureSubmodel) ||
								(SubEditorModel is PanAndZoomModel && !bIsPanAndZoomSubmodel) ||
								(SubEditorModel is Video360Model && !bIsVideo360Submodel) ||
								(SubEditorModel is ClipEditorAVModel && (bIsPictureSubmodel || bIsPanAndZoomSubmodel)) ||
								(SubEditorModel is ClipEditorAVModel && (bIsPictureSubmodel || bIsVideo360Submodel)))
							{
								using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "shutting down former sub model"))
								{
									SubEditorModel.Shutdown();
									SubEditorModel = null;
								}
							}
						}

						if (SubEditorModel == null)
						{
							using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "creating new sub model"))
							{
								// Precedence is picture, then pan-and-zoom, then 360, then
								// audio/video. Only the audio/video editor receives StartType and
								// StartParam.
								if (bIsPictureSubmodel) SubEditorModel = new ClipEditorImgModel();
								else if (bIsPanAndZoomSubmodel) SubEditorModel = new PanAndZoomModel();
								else if (bIsVideo360Submodel) SubEditorModel = new Video360Model();
								else
								{
									SubEditorModel = new ClipEditorAVModel();
									SubEditorModel.StartType = this.StartType;
									SubEditorModel.StartParam = this.StartParam;
								}
							}

							using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "nest new sub model"))
								this.AddNestedModel(SubEditorModel);

							using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "init new sub model"))
							{
								if (_bInitialized)
								{
									SubEditorModel.Initialize(default(MVCInfo));
								}
							}

							// initialize new submodel
							CanEffectEditorMode = bIsAvClip;
						}

						// Always fall back to effect editor when Fx are not supported
						Mode = bIsEffectEditor ? EditMode.Correction : bIsPanAndZoomEditor ? EditMode.PanAndZoom : bIsVideo360Editor ? EditMode.Video360 : bIsTransitionInEditor ? EditMode.TransitionsIn : bIsTransitionOutEditor ? EditMode.TransitionsOut : EditMode.Effects;
						CanPanAndZoomEditorMode = bIsVideoDoc;
						CanVideo360EditorMode = bIsVideo360Doc;
						CanCorrectionEditorMode = bIsClip;

						using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "sub model set asset ID"))
							SubEditorModel.SetAssetID(file == null ? Guid.Empty : file.Guid, subRecord == null ? null : subRecord.SubIdPath);

						// set initial view position
						SubEditorModel.SetInitialViewPos(viewtime);

						// Exactly one source is handed over: a database asset, a document with its
						// parent track and sequence, or a bare clip.
						if (item is IDbObject)
						{
							SubEditorModel.SetAsset(item as IDbObject);
						}
						else if (objectsInDocument != null)
						{
							// editing document?
							using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "sub model set document"))
							{
								if (track != null)
								{
									SubEditorModel.SetParentTrack(track);
								}
								if (sequence != null)
								{
									SubEditorModel.SetParentSequence(sequence);
								}
	            
								if (objectsInDocument is ObjectsInDocument)
								{
									SubEditorModel.SetInitialViewPos(((ObjectsInDocument)objectsInDocument).ViewTime);
								}
								else
								{
									SubEditorModel.SetInitialViewPos(MTime.Unassigned);
								}

								// ... and actually set the doc
								SubEditorModel.SetDocument(document, objectsInDocument.ObjectID, false);
							}
						}
						else if (item is IBaseClip)
						{
							IBaseClip baseclip = item as IBaseClip;
							// editing master clip
							SubEditorModel.ApplyStaticCorrections(baseclip); // cannot be stored in any object: use static static var
							SubEditorModel.SetClip(baseclip);
						}

						// The audio/video editor switches to video unless the asset is audio or
						// the selected timeline effect is in the Audio category.
						if (SubEditorModel is ClipEditorAVModel)
						{
							bool bFxTimeline = false;
							if (effect != null)
							{
								bFxTimeline = (effect.Categories & SourceCategories.Audio) == SourceCategories.Audio;
							}
							(SubEditorModel as ClipEditorAVModel).SwitchMode(!(bIsAudio || bFxTimeline));
						}

						using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "sub model RebuildFxStack"))
							SubEditorModel.RebuildFxStack();

						// The matching effect is selected only after RebuildFxStack, because its
						// index comes from the rebuilt stack; -1 means it was not found.
						if (objectsInDocument != null && effect != null)
						{
							// select matching effect
							int idx = SubEditorModel.FxEffects.GetEffectIndex(effect.ObjectId);
							if (idx != -1)
							{
								SubEditorModel.SelectedEffectIdx = idx;
								SubEditorModel.RebuildEffectEditor();
							}
						}

						if (_editorBottomBarModel != null)
						{
							// The handler is detached while the caption is written, so this update
							// does not reach _editorBottomBarModel_CaptionChanged or set
							// OkButtonClicked.
							_editorBottomBarModel.CaptionChanged -= _editorBottomBarModel_CaptionChanged;
							_editorBottomBarModel.Caption = SubEditorModel.Caption;
							_editorBottomBarModel.CaptionChanged += _editorBottomBarModel_CaptionChanged;
						}
					}
					else
					{
						// A null item ends editing: the current sub-editor is shut down and
						// cleared.
						if (SubEditorModel != null)
						{
							SubEditorModel.Shutdown();
							SubEditorModel = null;
						}
					}
				}
			}

			// reset stream combo data items
			_videoMultistreamComboBoxItem.Clear();
			_audioMultistreamComboBoxItem.Clear();
			// extract multistream link from source
			ExtractMultistreams();
		}

		/// <summary>
		/// Extract multi-stream property from source object.
		/// Known issue/limitation.  Where there's multiple source (eg. when source is a master clip mob) that's selected, we assume that they are identical for now.
		/// </summary>
		private void ExtractMultistreams()
		{
			// A routing value is listed when all of its bits lie inside the allowed mask, tested
			// as (allowed | b) == allowed. Example: allowed A|B lists A, B and any defined A|B
			// value. Setting the current index runs ChangeStream when the index differs. A list
			// with one entry or none is cleared.
			if (Source != null)
			{
				Routings availableVideoMuxRoutings = Source.GetAllowedRoutings(SourceCategories.Video);
				Routings availableAudioMuxRoutings = Source.GetAllowedRoutings(SourceCategories.Audio);

				// enumerate all bitmasks        
				foreach (Routings bitmask in Enum.GetValues(typeof(Routings)))
				{
					if (bitmask == Routings.None) continue;

					// if found, it void over to the collection
					if ((availableVideoMuxRoutings | bitmask) == availableVideoMuxRoutings) _videoMultistreamComboBoxItem.Add(bitmask);
					if ((availableAudioMuxRoutings | bitmask) == availableAudioMuxRoutings) _audioMultistreamComboBoxItem.Add(bitmask);
				}

				// get current bitmask
				Routings currentVideoMask = Source.GetRoutings(SourceCategories.Video);
				if (currentVideoMask != Routings.None)
				{
					CurrentVideoStreamIndex = _videoMultistreamComboBoxItem.IndexOf(currentVideoMask);
				}

				Routings currentAudioMask = Source.GetRoutings(SourceCategories.Audio);
				if (currentAudioMask != Routings.None)
				{
					CurrentAudioStreamIndex = _audioMultistreamComboBoxItem.IndexOf(currentAudioMask);
				}

				// hide the combo box, not found any or only one
				if (_videoMultistreamComboBoxItem.Count <= 1)
				{
					_videoMultistreamComboBoxItem.Clear();
					OnPropertyChanged("videoMultistreamComboBoxItem");
				}

				if (_audioMultistreamComboBoxItem.Count <= 1)
				{
					_audioMultistreamComboBoxItem.Clear();
					OnPropertyChanged("audioMultistreamComboBoxItem");
				}
			}
		}

		/// <summary>
		/// Set only when the caption is edited through the bottom bar while a sub-editor exists.
		/// </summary>
		bool _okButtonClicked = false;
		public bool OkButtonClicked
		{
			get { return _okButtonClicked; }
		}

        void _editorBottomBarModel_CaptionChanged(string obj)
        {
            if (SubEditorModel != null)
            {
                _okButtonClicked = true;
                SubEditorModel.Caption = _editorBottomBarModel.Caption;
            }
        }

		/// <summary>
		/// Goes through SetObjData without a mode, so assigning the same object only refreshes the
		/// stream lists.
		/// </summary>
		public override object objData
		{
			set
			{
				SetObjData(value, null);
			}
		}

		/// <summary>
		/// The library is handed to the bar. A media library hides the project only in Correction
		/// mode and shows it in every other mode; the Mode setter applies the same rule again.
		/// </summary>
		public override IModel ContextNavigationModel
		{
			get { return base.ContextNavigationModel; }
			protected set
			{
				base.ContextNavigationModel = value;
                _editorBottomBarModel.LibraryModel = ContextNavigationModel as IRichLibraryModel;

				if (ContextNavigationModel != null && ContextNavigationModel is IMediaLibraryModel)
				{
					if (Mode == EditMode.Correction && (ContextNavigationModel as IMediaLibraryModel) is IMediaLibraryModel)
					{
						(ContextNavigationModel as IMediaLibraryModel).DisplayProject = false;
					}
					else
					{
						(ContextNavigationModel as IMediaLibraryModel).DisplayProject = true;
					}
				}
			}
		}

		/// <summary>
		/// Returns false for null input, and false when any item in a database list is purchase
		/// music that has not been purchased. Every other input, including an empty list, returns
		/// true.
		/// </summary>
		bool CheckPurchaseMusicPurchased(object objData)
		{
			if (objData == null)
			{
				return false;
			}
			IList<IDbObject> list = objData as IList<IDbObject>;
			if (list != null)
			{
				foreach (IDbObject dbo in list)
				{
					PurchaseMusicItem item = PurchaseMusicItem.Create(dbo);
					if (item != null && item.IsPurchaseMusicPurchased() == false)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Null input, empty database lists and malformed object lists are ignored. The current
		/// Mode is passed along, so an accepted object always reloads, even when it equals the
		/// current one.
		/// </summary>
		protected override void OnEditingObjectChanged(IContextNavigationModel sender, object _objData, string hint)
		{
            if (_objData == null)
            {
                return;
            }
            else if ((_objData is IList<IDbObject>) &&
                ((_objData as IList<IDbObject>).Count == 0))
            {
                return;
            }
            else if (_objData is IList<object>)
            {
                IList<object> objDataList = _objData as IList<object>;
                if (objDataList.Count > 1 && objDataList[0] is IList<IDbObject>)
                {
                    if ((objDataList[0] as IList<IDbObject>).Count == 0 || !(objDataList[1] is MTime))
                    {
                        return;
                    }
                }
            }
			if (!CheckPurchaseMusicPurchased(_objData))
			{
				return;
			}
			SetObjData(_objData, Mode);
		} // editingObjectChanged

		private void OnBrowserSelectionChanged(object sender, NotifyBraverenCollectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Sets a new multistream combo value
		/// </summary>
		private void ChangeStream(Routings? routingVideo, Routings? routingAudio)
		{
			ISourceSetRoutingCommand command = PublicInterface.Get<ICommandRegistry>().CreateCommand<ISourceSetRoutingCommand>();

			if (routingVideo != null)
			{
				command.RoutingVideo = (int)routingVideo;
			}

			if (routingAudio != null)
			{
				command.RoutingAudio = (int)routingAudio;
			}

			if (Source != null)
			{
				command.SourceId = Source.ObjectId;
			}

			try
			{
			    CommandSequence.Execute(command);
			}
			catch (Exception )
			{ // ignore errors here
			}
		}

		public override bool Dirty
		{
			get { return SubEditorModel != null && SubEditorModel.IsDirty; }
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so nothing is saved and false is returned when the
		/// sub-editor is not dirty.
		/// </summary>
		public override bool Save()
		{
			return SubEditorModel.IsDirty && SubEditorModel.SaveDocument();
		}

		/// <summary>
		/// Null when there is no sub-editor, which makes ExtractMultistreams do nothing.
		/// </summary>
		private ISource Source
		{
			get 
			{
				if (SubEditorModel == null)
				{
					return null;
				}
				return SubEditorModel.Source;
			}
		}

	    /// <summary>
	    /// These Can flags start as true, and SetObjData overwrites them whenever it loads an item.
	    /// </summary>
	    bool _CanEffectEditorMode = true;
		public bool CanEffectEditorMode
		{
			get { return _CanEffectEditorMode; }
			set
			{
				if (value != _CanEffectEditorMode)
				{
					_CanEffectEditorMode = value;
					OnPropertyChanged("CanEffectEditorMode");
				}
			}
		}

        bool _CanPanAndZoomEditorMode = true;
		public bool CanPanAndZoomEditorMode
		{
			get { return _CanPanAndZoomEditorMode; }
			set
			{
				if (value != _CanPanAndZoomEditorMode)
				{
					_CanPanAndZoomEditorMode = value;
					OnPropertyChanged("CanPanAndZoomEditorMode");
				}
			}
		}

        bool _CanVideo360EditorMode = true;
		public bool CanVideo360EditorMode
		{
			get
			{
				// The ksVideo360WOS feature overrides the stored flag; with the feature off this
				// reads false whatever SetObjData stored.
				if (!PublicInterface.Get<IPixieHandler>().IsFeatureEnabled(PixieFeatureenum.ksVideo360WOS)) return false;
				else return _CanVideo360EditorMode;
			}
			set
			{
				if (value != _CanVideo360EditorMode)
				{
					_CanVideo360EditorMode = value;
					OnPropertyChanged("CanVideo360EditorMode");
				}
			}
		}

	    bool _CanCorrectionEditorMode = true;
		public bool CanCorrectionEditorMode
		{
			get { return _CanCorrectionEditorMode; }
			set
			{
				if (value != _CanCorrectionEditorMode)
				{
					_CanCorrectionEditorMode = value;
					OnPropertyChanged("CanCorrectionEditorMode");
				}
			}
		}

		public bool IsCategoriesVisible
		{
			get { return _EditorMode == EditMode.Effects || _EditorMode == EditMode.TransitionsIn || _EditorMode == EditMode.TransitionsOut; }
		}

		/// <summary>
		/// The setter stores the mode, falling back to Correction for TransitionsIn when
		/// ksMasterImageMatte is off. It then pushes the mode flags to the sub-editor and raises
		/// all dependent property names.
		/// </summary>
		EditMode _EditorMode = EditMode.Correction;
		internal EditMode Mode
		{
			get { return _EditorMode; }
			set
			{

				IPixieHandler pix = PublicInterface.Get<IPixieHandler>();
				//during trial period, fallback to the catageory view if not allow
				if (value == EditMode.TransitionsIn && pix.IsFeatureEnabled(PixieFeatureenum.ksMasterImageMatte) == false)
				{
					_EditorMode = EditMode.Correction;
				}
				else
				{
					_EditorMode = value;
				}

				//This is useful for things like drawing.
				SubEditorModel.IsTransitionInMode = (value == EditMode.TransitionsIn);
				OnPropertyChanged("IsTransitionsInMode");

				SubEditorModel.IsTransitionOutMode = (value == EditMode.TransitionsOut);
				OnPropertyChanged("IsTransitionsOutMode");

				SubEditorModel.IsEffectEditorMode = (value == EditMode.Effects);
				OnPropertyChanged("IsEffectEditorMode");
				OnPropertyChanged("IsPanAndZoomEditorMode");
				OnPropertyChanged("IsVideo360EditorMode");
				OnPropertyChanged("IsCorrectionEditorMode");
				OnPropertyChanged("IsCategoriesVisible");
				OnPropertyChanged("IsEffectSoloMode");

				// This is an ugly hack to work around the 'off timeline AVDE limitation
				// The submodel shuts down when you enter a different mode so we need to be sure to pass in the proper mode to SetObjData
				if (!bIsPicture)
				{
					if (bIsVideo)
					{
						if (SubEditorModel is ClipEditorAVModel &&
							_EditorMode != EditMode.Effects && _EditorMode != EditMode.TransitionsIn &&
							_EditorMode != EditMode.TransitionsOut && _EditorMode != EditMode.Correction ||
							SubEditorModel is PanAndZoomModel && _EditorMode != EditMode.PanAndZoom ||
							SubEditorModel is Video360Model && _EditorMode != EditMode.Video360)
						{
							SetObjData(objData, _EditorMode);
						}
					}
				}
				else
				{
					// Pictures add the rule that ClipEditorImgModel serves only Correction.
					// Example: Correction to PanAndZoom reloads into PanAndZoomModel. The
					// recursion ends because the new sub-editor fits the mode.
					if (SubEditorModel is ClipEditorAVModel &&
						_EditorMode != EditMode.Effects && _EditorMode != EditMode.TransitionsIn && _EditorMode != EditMode.TransitionsOut ||
						SubEditorModel is PanAndZoomModel && !(SubEditorModel is Video360Model) && _EditorMode != EditMode.PanAndZoom ||
						SubEditorModel is ClipEditorImgModel && _EditorMode != EditMode.Correction ||
						SubEditorModel is Video360Model && _EditorMode != EditMode.Video360)
					{
						SetObjData(objData, _EditorMode);
					}
				}
				if (ContextNavigationModel != null && ContextNavigationModel is IMediaLibraryModel)
				{
					if (Mode == EditMode.Correction && (ContextNavigationModel as IMediaLibraryModel) is IMediaLibraryModel)
					{
						(ContextNavigationModel as IMediaLibraryModel).DisplayProject = false;
					}
					else
					{
						(ContextNavigationModel as IMediaLibraryModel).DisplayProject = true;
					}
				}
			}
		}

	    StartTypeEnum _startType;
        public StartTypeEnum StartType
        {
            get { return _startType; }
            set { _startType = value; }
        }
        public StartParamBase StartParam
        {
            get;
            set;
        }

		/// <summary>
		/// Setting false returns to Correction rather than to the previous mode.
		/// </summary>
		public bool IsTransitionsInMode
		{
			get
			{
				return _EditorMode == EditMode.TransitionsIn;
			}
			set
			{
				Mode = value ? EditMode.TransitionsIn : EditMode.Correction;
			}
		}

		/// <summary>
		/// The in-transition editor is refused only for an audio/video sub-editor whose clip has an
		/// overlap in or sits on a virtual track. Every other sub-editor allows it.
		/// </summary>
		public bool CanTransitionInMode
		{
			get
			{
				ClipEditorAVModel model = SubEditorModel as ClipEditorAVModel;

				//Is there a better logic to allow in transition editor, text clip and video clip with a transition in attached?
				if ((model != null) && (model.HasOverlapIn || model.IsVirtualTrack))
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Full opacity when the mode is available, 0.6 to dim the control when it is not.
		/// </summary>
		public double CanTransitionInModeOpacity
		{
			get
			{
				if (CanTransitionInMode)
				{
					return 1;
				}
				return 0.6;
			}
		}

		/// <summary>
		/// Same rule as CanTransitionInMode, applied to an overlap out.
		/// </summary>
		public bool CanTransitionOutMode
		{
			get
			{
				ClipEditorAVModel model = SubEditorModel as ClipEditorAVModel;

				//Is there a better logic to allow out transition editor, text clip and video clip with a transition out attached?
				if ((model != null) && (model.HasOverlapOut || model.IsVirtualTrack))
				{
					return false;
				}
				return true;
			}
		}

		public double CanTransitionOutModeOpacity
		{
			get
			{
				if (CanTransitionOutMode)
				{
					return 1;
				}
				return 0.6;
			}
		}

		public bool IsTransitionsOutMode
		{
			get
			{
				return _EditorMode == EditMode.TransitionsOut;
			}
			set
			{
				Mode = value ? EditMode.TransitionsOut : EditMode.Correction;
			}
		}

		public double EditorCatogoryControlHeight
		{
			get { return _editorCatogoryControlHeight; }
		}

		public bool IsTransitionInOrOutMode
		{
			get { return _EditorMode == EditMode.TransitionsIn || _EditorMode == EditMode.TransitionsOut; }
		}

		/// <summary>
		/// Setting false falls back to Correction.
		/// </summary>
		public bool IsEffectEditorMode
		{
			get
			{
				return _EditorMode == EditMode.Effects;
			}
			set
			{
				if (value)
				{
					Mode = EditMode.Effects;
				}
				else
				{
					Mode = EditMode.Correction;
				}
			}
		}

		public bool IsPanAndZoomEditorMode
		{
			get
			{
				return _EditorMode == EditMode.PanAndZoom;
			}
		}

		public bool IsVideo360EditorMode
		{
			get
			{
				return _EditorMode == EditMode.Video360;
			}
		}

		public bool IsCorrectionEditorMode
		{
			get
			{
				return _EditorMode == EditMode.Correction;
			}
		}

		public bool IsVariationSaved
		{
			get { return _IsVariationSaved; }
			set
			{
				_IsVariationSaved = value;
				OnPropertyChanged("IsVariationSaved");
			}
		}

		string _savingMessageText = String.Empty;
		public string SavingMessageText
		{
			get { return _savingMessageText; }
			set
			{
				_savingMessageText = value;
				OnPropertyChanged("SavingMessageText");
			}
		}

		#region combo menu items
		/// <summary>
		/// Routing values offered by the stream combo boxes; ExtractMultistreams leaves a list
		/// empty unless it has more than one entry.
		/// </summary>
		private ObservableCollection<Routings> _videoMultistreamComboBoxItem = new ObservableCollection<Routings>();
		private ObservableCollection<Routings> _audioMultistreamComboBoxItem = new ObservableCollection<Routings>();


		public ObservableCollection<Routings> VideoMultistreamComboBoxItem
		{
			get { return _videoMultistreamComboBoxItem; }
		}

		int _CurrentVideoStreamIndex;
		public int CurrentVideoStreamIndex
		{
			get { return _CurrentVideoStreamIndex; }
			set
			{
				if (_CurrentVideoStreamIndex != value)
				{
					// extract out the value
					Routings nt = _videoMultistreamComboBoxItem.ElementAtOrDefault(value);

					// perform the actions on the underlying object, this is the only line needed for function
					ChangeStream(nt, null);

					_CurrentVideoStreamIndex = value;
					OnPropertyChanged("CurrentVideoStreamIndex");
				}
			}
		}

		public ObservableCollection<Routings> AudioMultistreamComboBoxItem
		{
			get { return _audioMultistreamComboBoxItem; }
		}

		int _CurrentAudioStreamIndex;
		public int CurrentAudioStreamIndex
		{
			get { return _CurrentAudioStreamIndex; }
			set
			{
				if (_CurrentAudioStreamIndex != value)
				{
					// extract out the value
					Routings nt = _audioMultistreamComboBoxItem.ElementAtOrDefault(value);

					// perform the actions on the underlying object, this is the only line needed for function
					ChangeStream(null, nt);

					_CurrentAudioStreamIndex = value;
					OnPropertyChanged("CurrentAudioStreamIndex");
					//refresh the waveform because the streams ' index have changed
					ClipEditorAVModel model = SubEditorModel as ClipEditorAVModel;
					if (model != null)
						model.RefreshWaveform();
				}
			}
		}
		#endregion

		#region save media variation
		ModelCommand _SaveVariationCommand;
		public ModelCommand SaveVariationCommand
		{
			get { return _SaveVariationCommand; }
		}

		/// <summary>
		/// The CanExecute conditions are partly checked again here. IsVariationSaved is reset first
		/// so it turns true only after a successful save with its message.
		/// </summary>
		void SaveVariationCommandExecute(object Parameter)
		{
			if (SubEditorModel == null || IsEffectEditorMode || !IsFeatureEnabled[PixieFeatureenum.ksSaveImageVariation.ToString()])
			{
				return;
			}
			IsVariationSaved = false;
			if (SubEditorModel.SaveDocumentVariation())
			{
				SavingMessageText = StringTranslator.GetString("MediaEditor.SavedAsShortcutMessage.Text");
				IsVariationSaved = true;
			}
		}

		bool SaveVariationCommandCanExecute(object Parameter)
		{
			// CanEffectEditorMode mirrors bIsAvClip from SetObjData, so a timeline audio/video
			// clip cannot save a variation. The effect editor mode and a disabled
			// ksSaveImageVariation feature block it as well.
			return SubEditorModel != null && !IsEffectEditorMode && !CanEffectEditorMode && IsFeatureEnabled[PixieFeatureenum.ksSaveImageVariation.ToString()];
		}
		#endregion

        /// <summary>
        /// Explicit implementation exposing the inherited IsFeatureEnabled helper to
        /// IFeatureService callers.
        /// </summary>
        IPixieHelper IFeatureService.IsFeatureEnabled { get { return IsFeatureEnabled; } }
    }
}
