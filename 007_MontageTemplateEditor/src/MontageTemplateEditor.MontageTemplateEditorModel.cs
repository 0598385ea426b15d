/*
 * Keeps the montage template editor's state for zoom, preview canvas, saving and the left property
 * panel. Zoom presets become scale factors, and the preview canvas size and scroll bars come from
 * those factors, the pan/zoom calculator and the canvas rectangle. Saving first renames every
 * track and shifts clips back toward time zero through sequence commands. It then uses the base
 * save, writes a copy to the stored path and imports it into the asset database, or runs a Save As
 * dialog. The left panel's two property bags, one for the split shape and one for its clip, are
 * built here, and lock state and size ratios are read back from them.
 */
#region MontageTemplateEditorModel

using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using System.Reflection;

namespace MontageTemplateEditor
{
	using Braveren.TaltaNia.AssetDb;
	using System.Windows;
	using System.Windows.Controls;
	
	public partial class MontageTemplateEditorModel : EditorModel, IPublicInterface, IMontageTemplateEditorModel
	{
		#region ZoomControl
		/// <summary>
		/// Maps a zoom preset to a scale factor. fit returns -1, which is not a scale: callers test
		/// for a value above zero to tell fixed zoom from fit mode. persent_10 returns
		/// MinClipSizeValue rather than a literal, and any unlisted value falls back to 1.
		/// </summary>
		public double FitZoomEnum2Double(FitZoomEnum value)
		{
			switch (value)
			{
				case FitZoomEnum.fit:
					return -1;
				case FitZoomEnum.persent_10:
					return (MinClipSizeValue);
				case FitZoomEnum.persent_25:
					return (0.25);
				case FitZoomEnum.persent_50:
					return (0.5);
				case FitZoomEnum.persent_75:
					return (0.75);
				case FitZoomEnum.persent_100:
					return (1);
				case FitZoomEnum.persent_200:
					return (2);
				case FitZoomEnum.persent_400:
					return (4);
				default:
					return (1);
			}
		}

		/// <summary>
		/// The selected combo entry's Tag must hold a FitZoomEnum, or the cast of the null nullable
		/// throws. At a fixed zoom or in free zoom mode, the width is the larger of the content and
		/// canvas widths, so the scroll area covers all the content. In fit mode it is just the
		/// canvas width. Example: content 1920, canvas 1280 at 100% gives 1920; in fit mode it
		/// gives 1280.
		/// </summary>
		public double PreviewCanvasWidth
		{
			get
			{
				FitZoomEnum? rateSize = FitZoomComboList[FitZoomSelectedIndex].Tag as FitZoomEnum?;
				double zoomvalue = FitZoomEnum2Double((FitZoomEnum)rateSize);
				if (zoomvalue > 0 || PanZoomModel.PnZCal.ZoomMode == ZoomModes.Free)
				{
					return (Math.Max(PanZoomModel.PnZCal.ContentRect.Width, _canvasRectWidth));
				}
				else
				{
					return (_canvasRectWidth);
				}
			}
		}

        /// <summary>
        /// Same rule as PreviewCanvasWidth, applied to heights: the larger of content and canvas
        /// height at a fixed zoom or in free mode, otherwise the canvas height alone.
        /// </summary>
        public double PreviewCanvasHeight
        {
			get
			{
                FitZoomEnum? rateSize = FitZoomComboList[FitZoomSelectedIndex].Tag as FitZoomEnum?;
                double zoomvalue = FitZoomEnum2Double((FitZoomEnum)rateSize);
                if (zoomvalue > 0 || PanZoomModel.PnZCal.ZoomMode == ZoomModes.Free)
                {
                    return (Math.Max(PanZoomModel.PnZCal.ContentRect.Height, _canvasRectHeight));
                }
                else
                {
                    return (_canvasRectHeight);
                }
            }
        }

        /// <summary>
        /// Raises no change for CanvasRectWidth itself, only for the three derived properties that
        /// read _canvasRectWidth. Assigning the same value raises nothing.
        /// </summary>
        public double CanvasRectWidth
		{
			get { return (_canvasRectWidth); }
			set 
			{
				if (_canvasRectWidth != value)
				{
					_canvasRectWidth = value;
					OnPropertyChanged("PreviewCanvasWidth");
					OnPropertyChanged("PreviewCanvasHeight");
					OnPropertyChanged("PreviewScrollBarVis");
				}
			}
        }

        /// <summary>
        /// Mirrors CanvasRectWidth: a real change notifies the preview size and scroll bar
        /// properties, which read _canvasRectHeight.
        /// </summary>
        public double CanvasRectHeight
		{
			get { return (_canvasRectHeight); }
			set
			{
				if (_canvasRectHeight != value)
				{
					_canvasRectHeight = value;
					OnPropertyChanged("PreviewCanvasWidth");
					OnPropertyChanged("PreviewCanvasHeight");
					OnPropertyChanged("PreviewScrollBarVis");
				}
			}
        }

		/// <summary>
		/// Reports Disabled when there is no pan/zoom calculator yet. Otherwise it reports Visible
		/// if either dimension overflows. Example: content 800x1200 on a 1000x900 canvas is Visible
		/// because the height exceeds 900.
		/// </summary>
		public ScrollBarVisibility PreviewScrollBarVis
		{
			get
			{
				// visible when the content is wider or higher than the canvas
				if (PanZoomModel.PnZCal != null)
				{
					if (PanZoomModel.PnZCal.ContentRect.Width <= _canvasRectWidth && PanZoomModel.PnZCal.ContentRect.Height <= _canvasRectHeight)
					{
						return ScrollBarVisibility.Disabled;
					}
					else
					{
						return ScrollBarVisibility.Visible;
					}
				}
				return ScrollBarVisibility.Disabled;
			}

		}
        #endregion

        #region EditCommand

        private void CancelCommandExecute(object parameter)
		{
			CancelAndClose();
		}

		private void OkCommandExecute(object parameter)
		{
			SaveAndClose(false);
		}

		/// <summary>
		/// Walks _inputPropList backwards against the tracks: entry i belongs to track Count-1-i,
		/// so with 3 entries, entry 0 drives track 2. It acts only where the entry has a non-zero
		/// Position, IsModifyPosition is set, and the track exists and has clips. A track with one
		/// clip is handled by a select-then-move command pair; a track with several clips is
		/// handled by RebaseClip.
		/// </summary>
		private void ResetClip()
		{
			for (int i = 0; i < _inputPropList.Count; ++i)
			{
				InputValueproperty trackProp = _inputPropList[i];
				if (trackProp.Position != new MTime(0))
				{ 
					// Cannot go negative because i is below Count, so the conversion to uint does
					// not overflow.
					uint uTrackIndex = Convert.ToUInt32(_inputPropList.Count - 1 - i);
					ITrack iTrack = _sequence.GetTrack(uTrackIndex);
					if (iTrack == null) continue;
					uint uClipCount = iTrack.GetClipCount();
					if (uClipCount != 0 && trackProp.IsModifyPosition)
					{
						if (uClipCount == 1)
						{
							ISequenceSelectCommand sequenceSelectCommand = CreateCommand<ISequenceSelectCommand>();
							sequenceSelectCommand.SetSequence(_sequence.ObjectId);
							sequenceSelectCommand.SetEditMode(SequenceEditMode.Overwrite);
							// In and out of the region are the same time, one frame after the
							// first clip's In time. This makes the exclusive selection a single
							// point on this one track, which picks that clip for the move below.
							sequenceSelectCommand.SetRegion(uTrackIndex, uTrackIndex,
								iTrack.GetClipTime(0, (int)TimePropertyType.In)  + VideoFormat.FrameLength,
								iTrack.GetClipTime(0, (int)TimePropertyType.In) + VideoFormat.FrameLength,
								SelectionType.Exclusive, false);
							ExecuteCommand(sequenceSelectCommand);

							Document.Refresh();

							ISequenceMoveSelectedCommand sequenceMoveSelectedCmd = CreateCommand<ISequenceMoveSelectedCommand>();
							// Negating Position moves the clip back by its recorded offset, and
							// aligning to the frame length keeps the shift in whole frames.
							sequenceMoveSelectedCmd.TimeShift = (-trackProp.Position).Align(VideoFormat.FrameLength);
							sequenceMoveSelectedCmd.TrackShift = 0;
							// A move, not a duplicate: Copy false, no frame snapping, no track
							// change, overwrite mode.
							sequenceMoveSelectedCmd.Copy = false;
							sequenceMoveSelectedCmd.SnapFrames = 0;
							sequenceMoveSelectedCmd.SetEditMode(SequenceEditMode.Overwrite);
							sequenceMoveSelectedCmd.SetSequence(_sequence.ObjectId);
							sequenceMoveSelectedCmd.EditTool = TimelineEditTools.Normal;
							ExecuteCommand(sequenceMoveSelectedCmd);
						}
						else
						{
							// Position is passed as a double here and RebaseClip converts it back
							// to MTime.
							RebaseClip(uTrackIndex, (double)trackProp.Position);
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the whole track's range value to Position in Vary mode. If the command cannot be
		/// created, it returns without doing anything.
		/// </summary>
		private void RebaseClip(uint uTrackIndex, double Position)
        {
			ISetTrackRangeCommand rebaseCommand = CreateCommand<ISetTrackRangeCommand>();
			if (rebaseCommand == null) return;
			rebaseCommand.SetSequence(_sequence.ObjectId);
			rebaseCommand.SetEditMode(SequenceEditMode.Vary);
			rebaseCommand.TrackIndex = uTrackIndex;
			rebaseCommand.Value = (MTime)Position;
			ExecuteCommand(rebaseCommand);       
		}

		/// <summary>
		/// Order matters: track names and clip positions are fixed before anything is written, so
		/// every save path stores them, and the editing flag is cleared before the write. Documents
		/// not opened from the library set _saved and use the base save. With a stored path, a copy
		/// is saved and imported. With an empty path, Save As runs with closeDocument true.
		/// </summary>
		public override bool Save()
		{
			ModifyTrackName();
			ResetClip();
			SetIsEditing(false);
			if (_openInLibrary == false)
			{
				_saved = true;
				return base.Save();
			}
			if (_filePath != String.Empty)
			{
				IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();				
				// Works on a copy of the open document, which is closed right after the save, so
				// the open document itself is not the one written.
				uint newDocId = docManager.CopyDocument(Document.DocumentId);
				bool ret = docManager.SaveDocument(newDocId, _filePath, false, true, false);
				docManager.CloseDocument(newDocId);
				IAssetDbImport assetDb = PublicInterface.Get<IAssetDbImport>();
				DbFileRecord record = null;
				// The import's outcome and record are not used; the method returns only the
				// SaveDocument result.
				assetDb.ImportFile(_filePath, true, new ImportInfo(), ref record);
				return ret;
			}
			else
			{
				return DoSaveAs(true);
			}
		}


        #endregion

        #region 变更AV轨道名称
        /// <summary>
        /// Names every track "A/V Track (n)". The first _graphShapeCount tracks count down from
        /// trackCount, and the rest count up from 1. Example: 5 tracks with _graphShapeCount 3
        /// gives indexes 0 to 4 the numbers 5, 4, 3, 1, 2.
        /// </summary>
        public void ModifyTrackName()
		{
			uint trackCount = Sequence.GetTrackCount();

			for (uint i = 0; i < trackCount; i++)
			{
				uint realIndex;
				if (i < _graphShapeCount)
				{
					realIndex = (trackCount - i);
				}
				else
				{
					realIndex = (i - _graphShapeCount + 1);
				}
				
				string trackName = "A/V Track " + "(" + realIndex + ")";
				ISequenceModifyTrackCommand modifyTrackCommand = CreateCommand<ISequenceModifyTrackCommand>();
				modifyTrackCommand.TrackIndex = i;
				modifyTrackCommand.TrackName = trackName;
				modifyTrackCommand.SetSequence(Sequence.ObjectId);
				modifyTrackCommand.SetEditMode(SequenceEditMode.Vary);
				IEditActionResult validEditResult = EditActionResultBase.ErrorResult;
				validEditResult.CanDo = ExecuteCommand(modifyTrackCommand, false, false);
			}			
		}
        #endregion

		#region 另存为
		/// <summary>
		/// Returns a file name with no folder and no extension. It tries the translated base name
		/// first, then "name (1)", "name (2)" and so on until no file with the template extension
		/// exists. Example: if "X" and "X (1)" exist, it returns "X (2)". A missing folder means
		/// nothing exists there, so the base name is returned.
		/// </summary>
		private string GetNewFileName(string folder)
        {
			folder = folder.EndsWith("\\") ? folder : folder + "\\";
			string name = StringTranslator.GetString("SplitScreen.NewProjectName");
			string newName = name;
			string newFilePath = folder + newName + ProjectFileTypes.MontageTemplateExt;
			int newnameindex = 1;
			while (File.Exists(newFilePath))
			{
				newName = name + " (" + newnameindex + ")";
				newFilePath = folder + newName + ProjectFileTypes.MontageTemplateExt;
				++newnameindex;
			}
			return newName;
		}
		private void SaveAsCommandExecute(object parameter)
        {
			DoSaveAs(false);
		}

        /// <summary>
        /// Returns false when folder settings are unavailable, the dialog is cancelled or the save
        /// fails. It returns true only after a successful write and import. The dialog opens in the
        /// movie documents folder with a free name already filled in.
        /// </summary>
        private bool DoSaveAs(bool closeDocument)
        {
			System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = StringTranslator.GetString("SplitScreen.Project") + "|*" + ProjectFileTypes.MontageTemplateExt;
            saveFileDialog.OverwritePrompt = true;

            var folderSettingsInspectorControlPanelModel = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            if (folderSettingsInspectorControlPanelModel == null)
            {
                return false;
            }

            saveFileDialog.InitialDirectory = folderSettingsInspectorControlPanelModel.MovieDocumentsFolder;
            saveFileDialog.FileName = GetNewFileName(folderSettingsInspectorControlPanelModel.MovieDocumentsFolder);

            // Creates the start folder if it is missing. Only IOException is swallowed; other
            // exceptions from Directory calls propagate.
            try { if (!Directory.Exists(saveFileDialog.InitialDirectory)) { Directory.CreateDirectory(saveFileDialog.InitialDirectory); } }
            catch (System.IO.IOException) { }
            

            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
				// Stored before the write is attempted, so later Save calls target this path.
				_filePath = saveFileDialog.FileName;
				IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
				uint newId = 0;
				// A library-opened template is copied whole. Otherwise a new document is built
				// around the sequence's object id.
				if (_openInLibrary)
				{
					newId = docManager.CopyDocument(Document.DocumentId);
				}
				else
				{
					newId = docManager.NewObjectIDDocument(_sequence.ObjectId);
				}
				IDocument document = docManager.GetDocument(newId);
				// Clears the editing flag on the new document's root before it is saved, so the
				// written file carries the cleared flag.
				SetIsEditing(document, document.RootObjectId, false);
				bool ret = docManager.SaveDocument(newId, saveFileDialog.FileName, false, true, false);
				docManager.CloseDocument(newId);
				if (!ret)
				{
					return false;
				}
				// Save passes true here, and then the editor's own document is closed once the
				// copy has been written.
				if (closeDocument)
				{
					docManager.CloseDocument(_document.DocumentId);
				}

				//自动导入
				IAssetDbImport assetDb = PublicInterface.Get<IAssetDbImport>();
				DbFileRecord record = null;
				ImportInfo imInfo = new ImportInfo();
				// Imports into the group path made of the translated templates node and
				// my-templates node, joined by "/".
				imInfo.GroupPath = StringTranslator.GetString("SplitScreen.TemplatesNode") + "/" + StringTranslator.GetString("SplitScreen.MyTemplatesNode");
                assetDb.ImportFile(saveFileDialog.FileName, true, imInfo, ref record);

                // After the import, the library view's selection switches to this tag.
                _compactLibraryModel.SelectTag("CEMontageMontageTemplateProject");

                return true;
            }
            return false;
        }

        #endregion

        #region FullScreen & Grid Control

        /// <summary>
        /// Forwards the parameter unchanged to the preview player's full screen command.
        /// </summary>
        private void FullScreenCommandExecute(object parameter)
        {
            _previewModel.M_Player.FullScreenCommand.Execute(parameter);
        }

		public bool IsShowGrid
        {
			get { return _isShowGrid; }
            set
            { 
				if(_isShowGrid != value)
                {
					_isShowGrid = value;
					OnPropertyChanged("IsShowGrid");
				}
			}
        }

        private void ShowGridCommandExecute(object parameter)
        {
			// Flips the shared command's State and copies the new value into IsShowGrid in one
			// chained assignment. The setter raises a change only when the value differs.
			IsShowGrid = _editorBBModel.ShowGridCommand.State = !_editorBBModel.ShowGridCommand.State;
		}
        #endregion

        #region DeleteShape&Locks
        public System.Windows.Input.ICommand DeleteShapeCommand
		{
			get
			{
				return _deleteshapeCommand;
			}
		}
		
		/// <summary>
		/// A selectIndex of -1 or lower means no shape is selected, and the call does nothing.
		/// </summary>
		public void DeleteShapeCommandFunc(object parameter)
		{
			if(selectIndex <= -1)
            {
				return;
            }
			DeleteGraphCommand();
		}
		public ValuePropertyBag TheSplitGraphBag
		{
			get { return (_theSplitGraphBag); }
		}
		public ValuePropertyBag TheClipPropertyBag
		{
			get { return (_theClipPropertyBag); }
		}

		/// <summary>
		/// Reads the lock of the shape bag's horizontal size entry. Both size entries are created
		/// with DefalutLock true and LockID 0. The cast throws if that entry is not a
		/// ValuePropertyDouble.
		/// </summary>
		public bool IsShapeLocked
		{
			get {
				return (((ValuePropertyDouble)TheSplitGraphBag.GetProperty(PropertyID.SizeH.GetStringValue())).PropertyLocking.IsLocked);
			}
		}

		/// <summary>
		/// Same as IsShapeLocked, but reads the clip bag's horizontal size entry.
		/// </summary>
		public bool IsVideoLocked
		{
			get
			{
				return (((ValuePropertyDouble)TheClipPropertyBag.GetProperty(PropertyID.SizeH.GetStringValue())).PropertyLocking.IsLocked);
			}
		}

		/// <summary>
		/// Turns the stored lockRatio into a pixel ratio by scaling with the original content's
		/// width over height. Example: lockRatio 1 on 1920x1080 content gives about 1.778. A zero
		/// content height yields infinity or NaN.
		/// </summary>
		public double LockRatio
		{
			get
			{
				return (((ValuePropertyDouble)TheClipPropertyBag.GetProperty(PropertyID.SizeH.GetStringValue())).PropertyLocking.lockRatio * (MaxSizeH) / MaxSizeV);
			}
		}

		/// <summary>
		/// When isLinkSize is false, this is the clip's LockRatio. When it is true, it is the
		/// shape's current pixel aspect: SizeH times width over SizeV times height. Example: 50 and
		/// 100 on 1920x1080 gives 960/1080, about 0.889.
		/// </summary>
		public double LinkLockRatio
        {
			get
            {
				if (isLinkSize == false)
				{
					return LockRatio;
				}
				return ((ValueProperty<double>)TheSplitGraphBag.GetProperty(PropertyID.SizeH.GetStringValue())).Value * MaxSizeH / (((ValueProperty<double>)TheSplitGraphBag.GetProperty(PropertyID.SizeV.GetStringValue())).Value * MaxSizeV);

			}
        }

		/// <summary>
		/// Raises change notices for both bags so bound views re-read them after the bags are
		/// rebuilt.
		/// </summary>
		public void RefreshValuePropertyBag()
		{
			OnPropertyChanged("TheSplitGraphBag");
			OnPropertyChanged("TheClipPropertyBag");
		}
		/// <summary>
		/// The original, unzoomed content size is the reference that LockRatio and LinkLockRatio
		/// scale by.
		/// </summary>
		public double MaxSizeH
        {
			get
			{
				return (_panZoomModel.OriginalContentSize.Width);
			}
		}

		public double MaxSizeV
        {
			get
			{ 
				return (_panZoomModel.OriginalContentSize.Height);
			}
		}

		#endregion

		#region Left Panel

		/// <summary>
		/// Builds a new shape bag from six groups in fixed order: position, size, rotation, aspect
		/// ratio, border and stereoscopic. Each group calls CreateLocks after its own entries are
		/// added and before the group joins the bag.
		/// </summary>
		private void InitSplitGraphBag()
		{ 
			_theSplitGraphBag = new ValuePropertyBag();
			string toolTip = StringTranslator.GetString("MontageTemplate.PropertyBag.ToolTip");
			string expression = string.Empty;
			ValuePropertyBase vBase;

			ValuePropertyBag positionBag = new ValuePropertyBag(StringTranslator.GetString("MontageTemplate.PropertyBag.Position"));
			positionBag.IsExpanded = true;

			vBase = new ValuePropertyDouble(PropertyID.PositionH.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Horizontal"), expression, MinPositionValue,
				200, 0, MinClipSizeValue, true, true, false, null, null, toolTip);
			positionBag.AddProperty(vBase);

			vBase = new ValuePropertyDouble(PropertyID.PositionV.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Vertical"), expression, MinPositionValue,
				200, 0, MinClipSizeValue, true, true, false, null, null, toolTip);
			positionBag.AddProperty(vBase);
			positionBag.CreateLocks();
			_theSplitGraphBag.AddProperty(positionBag);

			ValuePropertyBag sizeBag = new ValuePropertyBag(StringTranslator.GetString("MontageTemplate.PropertyBag.Size"));
			sizeBag.IsExpanded = true;
			vBase = new ValuePropertyDouble(PropertyID.SizeH.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Horizontal"), expression, 1, 200,
				100, MinClipSizeValue, true, true, false, null, null, toolTip);
			vBase.DefalutLock = true; //horizontal default lock
			vBase.LockID = 0;
			sizeBag.AddProperty(vBase);

			vBase = new ValuePropertyDouble(PropertyID.SizeV.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Vertical"), expression, 1, 200,
				100, MinClipSizeValue, true, true, false, null, null, toolTip);
			vBase.DefalutLock = true; //vertical default lock
			vBase.LockID = 0;
			sizeBag.AddProperty(vBase);
			sizeBag.CreateLocks();
			_theSplitGraphBag.AddProperty(sizeBag);

			ValuePropertyBag rotationBag = new ValuePropertyBag(StringTranslator.GetString("MontageTemplate.PropertyBag.Rotation"));
			rotationBag.IsExpanded = true;
			vBase = new ValuePropertyDouble(PropertyID.RotateAngle.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Rotation"), expression, MinRotateAngle,
				MaxRotateAngle, 0, MinClipSizeValue, true, true, false, "SplitScreenRotate", null, toolTip);
			rotationBag.AddProperty(vBase);
			rotationBag.CreateLocks();
			_theSplitGraphBag.AddProperty(rotationBag);

			ValuePropertyBag ratioBag = new ValuePropertyBag(StringTranslator.GetString("MontageTemplate.PropertyBag.AspectRatio"));
			ratioBag.IsExpanded = true;
			ValuePropertyItemList aratio = new ValuePropertyItemList(PropertyID.AspectRatio.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.AspectRatio"), expression, true, true,
				false, null, OnSplitGraphAspectRatioChange);
			// Must run before the loop, which copies the dictionary's keys into the list in
			// enumeration order. Picking an item calls OnSplitGraphAspectRatioChange.
			InitAspectRatioDictionary();
            foreach (var kvp in _aspectRatioDictionary)
            {
				aratio.Value.ItemList.Add(kvp.Key);
            }
			ratioBag.AddProperty(aratio);
			ratioBag.CreateLocks();
			_theSplitGraphBag.AddProperty(ratioBag);

			ValuePropertyBag boderBag = new ValuePropertyBag(StringTranslator.GetString("MontageTemplate.PropertyBag.Border"));
			boderBag.IsExpanded = true;
			vBase = new ValuePropertyDouble(PropertyID.BorderWidth.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Width"), expression, 0, 100, 2, 1, true, true,
				false, null, null, toolTip);
			boderBag.AddProperty(vBase);
			System.Drawing.Color BorderColorInitValue = ParamsToColor(string.Empty, false, 255, 0, 0, 0);
			vBase = new ValuePropertyColor(PropertyID.BorderColor.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Color"), expression,
				BorderColorInitValue, true, true, false, false, null, null);
			boderBag.AddProperty(vBase);
			vBase = new ValuePropertyDouble(PropertyID.OpacityValue.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Opacity"), expression, 0, 100, 100, 1, true,
				true, false, null, null);
			boderBag.AddProperty(vBase);
			// The apply-to-all toggle starts false and sits in the border group next to width,
			// color and opacity.
			vBase = new ValuePropertyBool(PropertyID.ApplytoAll.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.ApplyToAll"), expression,
				false, true, true, false, null, null);
			boderBag.AddProperty(vBase);
			boderBag.CreateLocks();
			_theSplitGraphBag.AddProperty(boderBag);

			ValuePropertyBag streBag = new ValuePropertyBag(StringTranslator.GetString("MontageTemplate.PropertyBag.Stereoscopic"));
			streBag.IsExpanded = true;
			vBase = new ValuePropertyDouble(PropertyID.SwivelAngle.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Swivel"), expression, MinRotateAngle,
				MaxRotateAngle, 0, 1, true, true, false, "SplitScreenPan", null, toolTip);
			streBag.AddProperty(vBase);
			vBase = new ValuePropertyDouble(PropertyID.TiltAngle.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Tilt"), expression, MinRotateAngle,
				MaxRotateAngle, 0, 1, true, true, false, "SplitScreenTilt", null, toolTip);
			streBag.AddProperty(vBase);
			streBag.CreateLocks();
			// The stereoscopic group is always added, but it is shown only when the feature check
			// passes.
			IPixieHandler PixieHandler = PublicInterface.Get<IPixieHandler>();
			streBag.Visible = PixieHandler.IsFeatureEnabled(PixieFeatureenum.GFDesktopEditorSupport);
			_theSplitGraphBag.AddProperty(streBag);
		}

		/// <summary>
		/// Builds the clip bag with the same layout as the shape bag, plus a lateral position
		/// entry. Position, size and rotation each get a link-with-shape toggle that starts true.
		/// It adds an opacity group whose link toggle starts false, and the rotation and opacity
		/// groups start collapsed.
		/// </summary>
		private void InitClipPropertyBag()
		{ 
			_theClipPropertyBag = new ValuePropertyBag();
			string toolTip = StringTranslator.GetString("MontageTemplate.PropertyBag.ToolTip");
			string expression = string.Empty;
			ValuePropertyBase vBase;

			ValuePropertyBag positionBag = new ValuePropertyBag(StringTranslator.GetString("MontageTemplate.PropertyBag.Position"));
			positionBag.IsExpanded = true;

			vBase = new ValuePropertyDouble(PropertyID.PositionH.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Horizontal"), expression, MinPositionValue,
				200, 0, MinClipSizeValue, true, true, false, null, null, toolTip);
			positionBag.AddProperty(vBase);

			vBase = new ValuePropertyDouble(PropertyID.PositionV.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Vertical"), expression, MinPositionValue,
				200, 0, MinClipSizeValue, true, true, false, null, null, toolTip);
			positionBag.AddProperty(vBase);

			vBase = new ValuePropertyDouble(PropertyID.PositionZ.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.lateral"), expression, MinPositionValue,
				200, 0, MinClipSizeValue, false, true, false, null, null, toolTip);
			positionBag.AddProperty(vBase);

			vBase = new ValuePropertyBool(PropertyID.LinkWithSplitShape_Position.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.LinkWithSplitShape"), expression, 
				true, true, true, false, null, null);
			positionBag.AddProperty(vBase);

			positionBag.CreateLocks();
			_theClipPropertyBag.AddProperty(positionBag);

			ValuePropertyBag sizeBag = new ValuePropertyBag(StringTranslator.GetString("MontageTemplate.PropertyBag.Size"));
			sizeBag.IsExpanded = true;
			vBase = new ValuePropertyDouble(PropertyID.SizeH.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Horizontal"), expression, MinClipSizeValue,
				200, 100, MinClipSizeValue, true, true, false, null, null, toolTip);
            vBase.DefalutLock = true; //horizontal default lock
            vBase.LockID = 0;
			sizeBag.AddProperty(vBase);

			vBase = new ValuePropertyDouble(PropertyID.SizeV.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Vertical"), expression, MinClipSizeValue,
				200, 100, MinClipSizeValue, true, true, false, null, null, toolTip);
			vBase.DefalutLock = true; //vertical default lock
			vBase.LockID = 0;
			sizeBag.AddProperty(vBase);

			vBase = new ValuePropertyBool(PropertyID.LinkWithSplitShape_Size.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.LinkWithSplitShape"), expression,
				true, true, true, false, null, null);
			sizeBag.AddProperty(vBase);
			sizeBag.CreateLocks();
			_theClipPropertyBag.AddProperty(sizeBag);

			ValuePropertyBag rotationBag = new ValuePropertyBag(StringTranslator.GetString("MontageTemplate.PropertyBag.Rotation"));
			rotationBag.IsExpanded = false;
			vBase = new ValuePropertyDouble(PropertyID.RotateAngle.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Rotation"), expression, MinRotateAngle,
				MaxRotateAngle, 0, MinClipSizeValue, true, true, false, "SplitScreenRotate", null, toolTip);
			rotationBag.AddProperty(vBase);
			vBase = new ValuePropertyBool(PropertyID.LinkWithSplitShape_Rotation.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.LinkWithSplitShape"), expression, 
				true, true, true, false, null, null);
			rotationBag.AddProperty(vBase);
			rotationBag.CreateLocks();
			_theClipPropertyBag.AddProperty(rotationBag);
			

			ValuePropertyBag opacityBag = new ValuePropertyBag(StringTranslator.GetString("MontageTemplate.PropertyBag.Opacity"));
			opacityBag.IsExpanded = false;
			vBase = new ValuePropertyDouble(PropertyID.OpacityValue.GetStringValue(),
				StringTranslator.GetString("MontageTemplate.PropertyBag.Opacity"), expression, 0, 100, 100, 1, true, true, false, null, null, toolTip);
			opacityBag.AddProperty(vBase);

            vBase = new ValuePropertyBool(PropertyID.LinkOpacity.GetStringValue(),
                StringTranslator.GetString("MontageTemplate.PropertyBag.LinkOpacity"), expression,
                false, true, true, false, null, null);
            opacityBag.AddProperty(vBase);
            opacityBag.CreateLocks();
			_theClipPropertyBag.AddProperty(opacityBag);
		}

		/// <summary>
		/// Both bags must exist before RefreshValuePropertyBag notifies the views.
		/// </summary>
		private void InitBag()
		{
			InitSplitGraphBag();
			InitClipPropertyBag();
			RefreshValuePropertyBag();
		}

		/// <summary>
		/// The shape bag is shown only while a graph is selected.
		/// </summary>
		public bool IsSplitGraphPropertyBagVisible
		{
			get{return SelectedGraph != null;}
		}

		/// <summary>
		/// The clip bag is shown only when the selected track index is a real track. Example: with
		/// 4 tracks, 0 to 3 show it, while -1 (no selection) or 4 hide it.
		/// </summary>
		public bool IsClipPropertyBagVisible
		{
			get
			{
				int nSelectedGraphTrackIndex = GetSelectedTrackIndex();
				return nSelectedGraphTrackIndex >= 0 && nSelectedGraphTrackIndex < _sequence.GetTrackCount();
			}
		}


        #endregion Left Panel

	}
}

#endregion
