/*
 * Previews a clip's still image and edits one part of its stored geometric correction, either the
 * crop or the straighten. RefreshClip loads the full-size image into the image presenter,
 * SyncProperty splits the stored combined geometry effect into rotate, straighten and crop
 * operators for it, and ResetOperation puts a fresh copy of the edited operator into
 * CurrentUserOperations. The ImgCropParameter and StraightenParameter getters build a parameter
 * panel around that operator, and their buttons reach ImgCropParameter_ChangeEvent. That handler
 * clears, cancels, rotates or applies. Applying writes a combined effect back into the source's
 * correction collection. The presenter _ipm, the source _source and the edit type _editType are
 * the state these steps share.
 */
using System.ComponentModel;
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;

using System.Windows.Media.Imaging;
using System;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class ImgCropPreviewModel : CommandEnabledModel,IImgCropPreviewModel
	{
		private IPanZoomModel _panZoomModel = null;
		private ImagePresenterModel _ipm = null;
		private IImageOperatorManager _iom = null;

		private ISource _source = null;

		/// <summary>
		/// Chooses which operator is edited and which parameter bag is shown; RefreshClip replaces
		/// it, and any value other than ImgCrop or Straighten gets no operator and a null bag.
		/// </summary>
		private ImgCorrectionEditType _editType = ImgCorrectionEditType.ImgCrop;
		/// <summary>
		/// Seed value for the frame-grid checkbox when the straighten bag is first built; later
		/// changes come back through ShowFrameGrid.
		/// </summary>
		private bool _showFrameGrid = true;
		#region Constructor
		/// <summary>
		/// Builds the pan-zoom model in Fit mode with no margin and gives the presenter the same
		/// calculator, so the preview and the pan-zoom use one geometry for the image.
		/// </summary>
		public ImgCropPreviewModel()
		{
			_panZoomModel = ClassTypeImplementingInterface.CreateInstance<IPanZoomModel>();
			M_PanZoomModel.PnZCal.ZoomMode = ZoomModes.Fit;
			M_PanZoomModel.PnZCal.FitMargin = new Thickness(0);
			AddNestedModel(_panZoomModel);

			// create our image presenter
			_ipm = new ImagePresenterModel();
			// The `as` cast leaves PnZ null if the calculator is not a PanAndZoomCalculator;
			// ApplyCommandExecute later reads PnZ.OriginalContentSize.
			_ipm.PnZ = M_PanZoomModel.PnZCal as PanAndZoomCalculator;
			_ipm.PropertyChanged += OnMyImagepresenterModelPropertyChanged;
			AddNestedModel(_ipm);
			_iom = ClassTypeImplementingInterface.CreateInstance<IImageOperatorManager>();
		}

		/// <summary>
		/// Detaches the presenter handler and drops the presenter; SetCurrentUserOperations and the
		/// two parameter getters use _ipm without a null check, so they must not run after this.
		/// </summary>
		public override bool Shutdown()
		{
			base.Shutdown();
			// typically, we would undo event binding and nested model hookup here
			if(_ipm != null)
			{
				_ipm.PropertyChanged -= OnMyImagepresenterModelPropertyChanged;
			}
			_ipm = null;
			return true;
		}
        #endregion
        /// <summary>
        /// Returns true only when a new, non-null source was loaded and reset. Calling it again
        /// with the same clip and type re-syncs the presenter from the stored effect and returns
        /// false, without reloading the image or resetting the edited operator. A null clip stores
        /// a null source and returns false.
        /// </summary>
        public bool RefreshClip(IBaseClip clip, ImgCorrectionEditType type)
        {
            var newSource = clip != null ? clip.As<ISource>() : null;

            // Interface references compare by identity here, so only the same source object counts
            // as unchanged.
            if (_source == newSource && _editType == type)
            {
                if (_source != null)
                {
                    SyncProperty();
                }
                return false;
            }

            _editType = type;
            // Assigned before the null test so that a null clip also drops the previous source.
            _source = newSource;

            if (newSource == null)
                return false;

            var imageParameters = new ImageParameters();
            var iCacheDataTarget = new CImageCropCacheTarget();
            var imageSource = _source.As<IImageSource>();
            imageParameters.NoTopFilter = true;
            // Asks for an uncached, maximum-size still image; the pixels arrive in
            // iCacheDataTarget only if the request finishes.
            var iCacheRequest = imageSource.GetImage(iCacheDataTarget,
                                                    imageParameters,
                                        ThumbnailRequestOptions.StillImageHint
                                      | ThumbnailRequestOptions.NoCaching
                                      | ThumbnailRequestOptions.UseMaximumSize,
                                                    null);
            // Only a request already Done fills the presenter; a pending or null request clears
            // OriginalImage, and the later SyncProperty skips the split while it is null.
            if (iCacheRequest != null && iCacheRequest.State == CacheRequestState.Done)
            {
                if (_ipm != null)
                    _ipm.OriginalImage = (BitmapSource)iCacheDataTarget.ResultImage;
            }
            else if (_ipm != null)
            {
                _ipm.OriginalImage = null;
            }
            // Runs before ResetOperation so that the operator it clones comes from the operations
            // just built from the stored effect, not from an older clip.
            SyncProperty();
            ResetOperation();
            return true;
        }

        /// <summary>
        /// Finds the Image2d entry in the source's correction collection and forwards its property
        /// only when the position lies in 0 to Count-1. With a negative or too-large position, the
        /// presenter keeps whatever user operations it already had.
        /// </summary>
        private void SyncProperty()
        {
            var corrPos = EffectCollectionHandler.FindCorrectionPos(
                _source,
                ImageOperator.Image2dID,
                SourceCategories.Effect);
            IEffectCollection effectCollection;

            effectCollection = EffectCollectionHandler.GetCollection(_source, EffectUsage.Correction);
            if (effectCollection != null &&
                corrPos >= 0 && corrPos < effectCollection.Count)
            {
                SyncProperty(effectCollection[corrPos].GetProperty(SourceCategories.Effect));
            }
        }

        /// <summary>
        /// Splits the combined geometry against the original image's pixel size into separate
        /// rotate, straighten and crop operators. It pushes them in that order, the same order
        /// ClearProperty uses. It does nothing until an image is loaded.
        /// </summary>
        private void SyncProperty(IOperatorProperty iop)
        {
            if (_ipm == null || _ipm.OriginalImage == null)
                return;
            ImageCrop crop = new ImageCrop();
            ImageRotate rotate = new ImageRotate();
            ImageStraighten straighten = new ImageStraighten();
            GeometricProcessingHelper.SplitCombinedGeometry(new Size(_ipm.OriginalImage.PixelWidth, _ipm.OriginalImage.PixelHeight), iop,
                crop, rotate, straighten);

            ImageOperations operations = new ImageOperations();
            operations.Add(rotate);
            operations.Add(straighten);
            operations.Add(crop);
            _ipm.AddOperatorToUserOperations(operations);
        }

        /// <summary>
        /// Resets only the operator being edited. Both the stored property and the default Image2d
        /// operator are split, and the stored parts are kept for the other two. In crop mode the
        /// result is stored rotate, stored straighten and default crop. In straighten mode it is
        /// stored rotate, default straighten and stored crop. Any other edit type pushes an empty
        /// operation list.
        /// </summary>
        private void ClearProperty()
        {
            var helper = PublicInterface.Get<IOperatorPropertyHelper>();
            var corrPos = EffectCollectionHandler.FindCorrectionPos(
                _source,
                ImageOperator.Image2dID,
                SourceCategories.Effect);
            IEffectCollection effectCollection;

            effectCollection = EffectCollectionHandler.GetCollection(_source, EffectUsage.Correction);
            if (effectCollection != null &&
                corrPos >= 0 && corrPos < effectCollection.Count)
            {
                IOperatorProperty sourceProperty = effectCollection[corrPos].GetProperty(SourceCategories.Effect);
                IOperatorProperty operatorProperty = helper.GetOperatorByID(ImageOperator.Image2dID);
                ImageCrop sourceCrop = new ImageCrop();
                ImageCrop defaultCrop = new ImageCrop();
                ImageRotate sourceRotate = new ImageRotate();
                ImageRotate defaultRotate = new ImageRotate();
                ImageStraighten sourceStraighten = new ImageStraighten();
                ImageStraighten defaultStraighten = new ImageStraighten();
                GeometricProcessingHelper.SplitCombinedGeometry(new Size(_ipm.OriginalImage.PixelWidth, _ipm.OriginalImage.PixelHeight), sourceProperty,
                    sourceCrop, sourceRotate, sourceStraighten);
                GeometricProcessingHelper.SplitCombinedGeometry(new Size(_ipm.OriginalImage.PixelWidth, _ipm.OriginalImage.PixelHeight), operatorProperty,
                    defaultCrop, defaultRotate, defaultStraighten);

                ImageOperations operations = new ImageOperations();
                switch (_editType)
                {
                    case ImgCorrectionEditType.ImgCrop:
                        operations.Add(sourceRotate);
                        operations.Add(sourceStraighten);
                        operations.Add(defaultCrop);
                        break;
                    case ImgCorrectionEditType.Straighten:
                        operations.Add(sourceRotate);
                        operations.Add(defaultStraighten);
                        operations.Add(sourceCrop);
                        break;
                }
                _ipm.AddOperatorToUserOperations(operations);
            }
        }

        /// <summary>
        /// Takes a copy of the latest T in the presenter's user operations, enables it, drops the
        /// first current operation if there is one, and appends the copy. With at most one entry
        /// beforehand, the list then holds just the new operator. Index 0 is what the parameter
        /// getters and ApplyCommandExecute read.
        /// </summary>
        public void SetCurrentUserOperations<T>() where T : IImageOperator, new()
        {
            IImageOperator newOperator = null;

            newOperator = _ipm.UserOperations.CloneLatestInstance<T>();
            newOperator.IsUserDisabled = false;

            if (_ipm.CurrentUserOperations.Count > 0)
            {
                _ipm.CurrentUserOperations.RemoveAt(0);
            }
            _ipm.CurrentUserOperations.Add(newOperator);
        }

        #region about property
        /// <summary>
        /// Returns the pan zoom model.
        /// </summary>
        public IPanZoomModel M_PanZoomModel
        {
            get { return _panZoomModel; }
        }
        
        /// <summary>
        /// Gets the image presenter model.
        /// </summary>
        public ImagePresenterModel IPM
        {
            get
            {
                return _ipm;
            }
        }

        /// <summary>
        /// The bag shown by the editor for the current edit type; ResetOperation raises a change
        /// for it so the view re-reads it.
        /// </summary>
        public ValuePropertyBag ValuePropertyBagParameter
        {
            get
            {
                switch (_editType)
                {
                    case ImgCorrectionEditType.ImgCrop:
                        return ImgCropParameter;
                    case ImgCorrectionEditType.Straighten:
                        return StraightenParameter;
                }

                return null;
            }
        }
        #endregion

            #region straighten
        private ValuePropertyBag _StraightenParameter = new ValuePropertyBag();
        /// <summary>
        /// Returns null unless the first current operation is an ImageStraighten. The first
        /// successful call builds the bag. Index 0 holds the operator's parameters, followed by the
        /// frame-grid checkbox and the RotateLeft, RotateRight, Clear and Cancel buttons. The
        /// change handler is subscribed only then.
        /// </summary>
        public ValuePropertyBag StraightenParameter
        {
            get
            {
                if (_ipm.CurrentUserOperations.Count > 0)
                {
                    ImageStraighten straighten = _ipm.CurrentUserOperations[0] as ImageStraighten;
                    if (straighten != null)
                    {
                        if (_StraightenParameter.ValuePropertyList.Count == 0)
                        {
                            // Initialize ValuePropertyBag once
                            _StraightenParameter.AddProperty(straighten.Parameters);

                            ValuePropertyTrigger vpTrigger = null;
                            ValuePropertyBool vpBool;
                            vpBool = new ValuePropertyBool("StraightenFrameGrid", string.Empty, string.Empty, _showFrameGrid,
                                true, true, false, "ImgFrameMode");
                            vpBool.Margin = "0, 5, 0, 0";
                            _StraightenParameter.AddProperty(vpBool);
                            vpTrigger = new ValuePropertyTrigger("RotateLeft", string.Empty, StringTranslator.GetString("Corrections.RotateLeft"),
                                StringTranslator.GetString("Corrections.RotateLeft"), true, true, false);
                            vpTrigger.Margin = "0, 5, 0, 0";
                            vpTrigger.CustomizedBottonWidth = 100;
                            _StraightenParameter.AddProperty(vpTrigger);
                            vpTrigger = new ValuePropertyTrigger("RotateRight", string.Empty, StringTranslator.GetString("Corrections.RotateRight"),
                                StringTranslator.GetString("Corrections.RotateRight"), true, true, false);
                            vpTrigger.Margin = "0, 5, 0, 0";
                            vpTrigger.CustomizedBottonWidth = 100;
                            _StraightenParameter.AddProperty(vpTrigger);
                            vpTrigger = new ValuePropertyTrigger("Clear", string.Empty, StringTranslator.GetString("Corrections.Clear"),
                                StringTranslator.GetString("Corrections.Clear"), true, true, false);
                            vpTrigger.Margin = "0, 5, 0, 0";
                            vpTrigger.CustomizedBottonWidth = 100;
                            _StraightenParameter.AddProperty(vpTrigger);
                            vpTrigger = new ValuePropertyTrigger("Cancel", string.Empty, StringTranslator.GetString("Corrections.Cancel"),
                                StringTranslator.GetString("Corrections.Cancel"), true, true, false);
                            vpTrigger.Margin = "0, 5, 0, 0";
                            vpTrigger.CustomizedBottonWidth = 100;
                            _StraightenParameter.AddProperty(vpTrigger);
                            // Both bags share one handler, which dispatches on the ID of the
                            // property that changed.
                            _StraightenParameter.ChangeEvent += ImgCropParameter_ChangeEvent;
                        }
                        else
                        {
                            // After ResetOperation swaps in a new operator, only slot 0 is
                            // replaced with its parameters; the buttons and the handler
                            // subscription stay.
                            if (_StraightenParameter[0] != straighten.Parameters)
                            {
                                _StraightenParameter.RemoveAtProperty(0);
                                _StraightenParameter.InsertProperty(straighten.Parameters, 0);
                            }
                        }
                        return _StraightenParameter;
                    }
                }
                return null;
            }
        }
        #endregion

        #region image crop
        private ValuePropertyBag _ImgCropParameter = new ValuePropertyBag();
        /// <summary>
        /// Follows the straighten getter's pattern for an ImageCrop at index 0, with Clear, Cancel
        /// and Apply buttons after the crop parameters.
        /// </summary>
        public ValuePropertyBag ImgCropParameter
        {
            get
            {
                if (_ipm.CurrentUserOperations.Count > 0)
                {
                    ImageCrop crop = _ipm.CurrentUserOperations[0] as ImageCrop;
                    if (crop != null)
                    {
                        if (_ImgCropParameter.ValuePropertyList.Count == 0)
                        {
                            // Initialize ValuePropertyBag once
                            _ImgCropParameter.AddProperty(crop.Parameters);
                            var vpTrigger = new ValuePropertyTrigger("Clear", string.Empty, StringTranslator.GetString("Corrections.Clear"),
                                StringTranslator.GetString("Corrections.Clear"), true, true, false);
                            vpTrigger.Margin = "0, 5, 0, 0";
                            vpTrigger.CustomizedBottonWidth = 100;
                            _ImgCropParameter.AddProperty(vpTrigger);
                            vpTrigger = new ValuePropertyTrigger("Cancel", string.Empty, StringTranslator.GetString("Corrections.Cancel"),
                                StringTranslator.GetString("Corrections.Cancel"), true, true, false);
                            vpTrigger.Margin = "0, 5, 0, 0";
                            vpTrigger.CustomizedBottonWidth = 100;
                            _ImgCropParameter.AddProperty(vpTrigger);
                            vpTrigger = new ValuePropertyTrigger("Apply", string.Empty, StringTranslator.GetString("Corrections.Apply"),
                                StringTranslator.GetString("Corrections.Apply"), true, true, false);
                            vpTrigger.Margin = "0, 5, 0, 0";
                            vpTrigger.CustomizedBottonWidth = 100;
                            _ImgCropParameter.AddProperty(vpTrigger);
                            _ImgCropParameter.ChangeEvent += ImgCropParameter_ChangeEvent;
                        }
                        else
                        {
                            if (_ImgCropParameter[0] != crop.Parameters)
                            {
                                _ImgCropParameter.RemoveAtProperty(0);
                                _ImgCropParameter.InsertProperty(crop.Parameters, 0);
                            }
                        }
                        return _ImgCropParameter;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Clear restores the edited operator's defaults and Cancel reloads it from the stored
        /// effect; both then reset the current operation. Apply writes the result back and raises
        /// "ApplyCrop". The rotate buttons run the presenter's commands.
        /// </summary>
        void ImgCropParameter_ChangeEvent(ValuePropertyBase sender, String propertyName)
        {
            switch (sender.ID)
            {
                case "Clear":
                    ClearProperty();                    
                    ResetOperation();
                    break;
                case "Cancel":
                    SyncProperty();
                    ResetOperation();
                    break;
                case "Apply":
                    ApplyCommandExecute();
                    OnPropertyChanged("ApplyCrop");
                    break;
                case "RotateLeft":
                    _ipm.RotateLeftCommand.Execute(null);
                    break;
                case "RotateRight":
                    _ipm.RotateRightCommand.Execute(null);
                    break;
                case "StraightenFrameGrid":
                    // The only property with this ID is the checkbox built in StraightenParameter,
                    // so the cast matches it.
                    ShowFrameGrid = (sender as ValuePropertyBool).Value;
                    break;
                case "AngleAfterButtonUp":
                case "Angle":
                    // Writes the angle only when the sender isn't marked Changing and no element
                    // holds mouse capture, so a drag is stored once on release instead of on every
                    // step.
                    if (!sender.Changing && Mouse.Captured == null)
                    {
                        ApplyCommandExecute();
                    }
                    break;
            }
        }

        /// <summary>
        /// Any other edit type leaves CurrentUserOperations untouched, yet the bag change is still
        /// raised. The getter then swaps slot 0 to the new operator's parameters.
        /// </summary>
        private void ResetOperation()
        {
            switch (_editType)
            {
                case ImgCorrectionEditType.ImgCrop:
                    SetCurrentUserOperations<ImageCrop>();
                    break;
                case ImgCorrectionEditType.Straighten:
                    SetCurrentUserOperations<ImageStraighten>();
                    break;
            }
            OnPropertyChanged("ValuePropertyBagParameter");
        }


        /// <summary>
        /// Commits the current operator to the presenter and stores it on the source. A geometry
        /// operator is recombined with all user operations at the original content size into one
        /// effect. Other effect-backed operators store their own effect property, except
        /// ImageCorrection and LensCorrection. Nothing is stored when the combined effect isn't an
        /// RTFxGeometricImageOperator.
        /// </summary>
        private void ApplyCommandExecute()
        {
            if (_ipm == null || _ipm.CurrentUserOperations.Count == 0)
                return;

            IImageOperator oper = _ipm.CurrentUserOperations[0];
            bool temp = false;
            // The flag passed by reference is not read afterwards.
            _ipm.ApplyCurrentUserOperation(oper, ref temp);

            if (oper is IImageGeometryOperator)
            {
                GeometricProcessingHelper helper = new GeometricProcessingHelper(_ipm.UserOperations,
                    _ipm.PnZ.OriginalContentSize, true);
                RTFxGeometricImageOperator geoOper = helper.GetCombinedGeoEffect() as RTFxGeometricImageOperator;
                if (geoOper == null)
                    return;
                EffectCollectionHandler.SetEffectProperty(_source,
                    geoOper.EffectProperty, EffectUsage.Correction, SourceCategories.Effect, CommandSequence);
            }
            else if (oper is RTFxImageOperator && !(oper is ImageCorrection) && !(oper is LensCorrection))
            {
                RTFxImageOperator rtfxOper = oper as RTFxImageOperator;
                EffectCollectionHandler.SetEffectProperty(_source,
                    rtfxOper.EffectProperty, EffectUsage.Correction, SourceCategories.Effect, CommandSequence);
            }
            // With no source kept, the next RefreshClip treats even the same clip as new,
            // reloading the image and syncing from the just-stored effect.
            _source = null;
        }
        /// <summary>
        /// Raises a change only when the value differs, so setting it from the checkbox handler
        /// with an unchanged value raises nothing.
        /// </summary>
        public bool ShowFrameGrid
        {
            get { return _showFrameGrid; }
            set
            {
                if (_showFrameGrid != value)
                {
                    _showFrameGrid = value;
                    OnPropertyChanged("ShowFrameGrid");
                }
            }
        }
        #endregion

        #region Events
        private void OnMyImagepresenterModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// respond to ImagePresenterModel property changes
			var localObj = sender;
			var m = _ipm;
		}
        #endregion
    }
}
