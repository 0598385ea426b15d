using System;
using _PS = Braveren.TaltaNia;
using _MEC = Braveren.RenroTia.EditorComponents.MovieEditorComponents;

using Braveren.AppFramework.WPF;
using System.ComponentModel;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using _CE = Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using System.Windows.Media.Imaging;
using _VA_EC = Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using _NGAP = Braveren.RenroTia.Api;
using Braveren.RenroTia.Api;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using Braveren.AppFramework;

namespace MediaEditor
{
	// ****************************************************
	// IMediaEditorSubEditorModel.cs
	// ****************************************************
	public interface IMediaEditorSubEditorModel : IModel, INotifyPropertyChanged, _NGAP.ICommandSequenceHolder


	{
		#region events 
		event System.Action<object> ViewModeChanged;
		#endregion

		#region methods 
		// sets the asset to the model
		void SetAsset(IDbObject dbObject);

		IDbObject CurrentAsset { get; }
		// set the asset or document to the model
		void SetAssetID(Guid DBMainGuid, int[] DBSubPath);
		/// <summary>
		/// The flag decides whether the document is closed when the editor exits.
		/// </summary>
		void SetDocument(_PS.IDocument doc, _PS.ID objectID, bool bCloseDocumentOnExit);

		// set the clip/asset to the model
		void SetClip(_PS.IBaseClip clip);

		// apply static corrections from a given clip
		void ApplyStaticCorrections(_PS.IBaseClip clip);

		// check weather the data was modified by the user
		bool IsDirty { get; }

		// save the asset/doc
		bool SaveDocument();
		// save variation
		bool SaveDocumentVariation();

		// get source
		_PS.ISource Source { get; }
		_PS.MTime Duration { get; }

		void SetParentTrack(_PS.ITrack track);
		_PS.ITrack GetParentTrack();
		void SetParentSequence(_PS.ISequence Sequence);
		_PS.ISequence GetParentSequence();

		/// <summary>
		/// Position the view should show when it first opens.
		/// </summary>
		void SetInitialViewPos(_PS.MTime pos);

		// get corrections
		_PS.IEffectCollection Corrections { get; }
		_PS.IEffectCollection SourceEffects { get; }
		_PS.IEffectCollection Effects { get; }

		bool HasEffect { get; }
		bool HasProperty { get; }

		/// <summary>
		/// These mode flags can only be set; the model decides what each mode shows.
		/// </summary>
		bool IsEffectEditorMode { set; }
		bool IsTransitionInMode { set; }
		bool IsTransitionOutMode { set; }

		bool HasFadeIn { get; }
		bool HasFadeOut { get; }

		//
		// The FX editor for whatever effect the user happens to be viewing. This swaps
		// in/out of categories, properties, corrections, source effects, track effects, clip effects,
		// fade effects, etc.
		//
		IEffectModel EffectEditor { get; }

		//
		// True if current effect editor is either FX or property; False if corrections, source effects, track effects, or clip effects.
		// This allows users to edit effects while using the Prog mixer.
		// 
		bool IsEditingEffect { get; }

		//
		// True if corrections effect editor, too. So you can differentiate accordingly.
		//
		bool IsEditingCorrection { get; }

		// pass in the effect to edit and the editor to edit it with.
		void EditEffect(_PS.IEffect effect, _NGAP.IEffectModel EffectEditor);

		/// Refresh the currently active effect editor.
		void RefreshEffectEditor();
		void RebuildEffectEditor();
		void RebuildFxStack();

		/// <summary>
		/// Selection indexes within the corrections, source effects and effects stacks; the
		/// property index is read only.
		/// </summary>
		int SelectedCorrectionIdx { get; set; }
		int SelectedSourceEffectIdx { get; set; }
		int SelectedEffectIdx { get; set; }
		int SelectedPropertyIdx { get; }

		// returns true, if "Save Composition" to set is supported by feature matrix
		bool FeatureMatrixSaveComposition { get; }

		// notification that thye mouse has left the effect library
		void OnEffectLibMouseLeave();

		// for IMedia Browser Information
		bool EffectsActive { get; set; }
		bool SourceEffectsActive { get; set; }
		bool CorrectionsActive { get; set; }
		/// <summary>
		/// Moves one effect inside the given stack from the old index to the new one.
		/// </summary>
		void MoveFxStackEffect(FxStackEffectsCollection fx_col, int iOldIdx, int iNewIdx);

		FxStackEffectsCollection FxCorrections { get; }
		FxStackEffectsCollection FxPropertyOverrides { get; }
		FxStackEffectsCollection FxSourceEffects { get; }
		FxStackEffectsCollection FxEffects { get; }
		FxStackEffectsCollection FxProperty { get; }

		_MEC.FxCategoriesCollection Categories { get; }
		#endregion methods

		#region properties
		// gets the bitmap source frame to paint during preview
		BitmapSource PreviewFrame { get; }

		bool AllowZooming { get; }


		_PS.SourceCategories EffectCategories { get; }

		// returns the string for header text bar
		string Caption { get; set; }

		bool ShowVAswitch { get; }

		//StartType for IMedia Browser Information
		StartTypeEnum StartType { get; set; }
		StartParamBase StartParam { get; set; }

		// returns the model for FullScreenButton command
		StateModelCommand FullscreenCommand { get; }
		// returns the model for IMB 
		StateModelCommand RotateLeftCommand { get; }
		// returns the model for IMB
		StateModelCommand RotateRightCommand { get; }
		_NGAP.IPanZoomModel M_PanZoomModel { get; }
		/// <summary>
		/// Model for 360-degree video, typed as a pan and zoom model.
		/// </summary>
		_NGAP.IPanZoomModel M_Video360Model { get; }


		#endregion properties
	}
}
