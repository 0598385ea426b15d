/*
 * Maps view-name strings carried in a view hint's config to concrete preview and transport views.
 * GetRanking and Create work as a pair: the ranking returns Good only when the model is one of six
 * accepted model types and the name is in SupportedViews. Create then builds the view from the
 * name alone and ignores the model. Both members must list the same names; at present each holds
 * the same eighteen.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class GenericPreviewFactory : IViewFactory
	{
		#region Supported View Types
		
		/// <summary>
		/// Adding a view means adding its name here and a matching case in Create; a name present
		/// only here would rank Good but Create would return null.
		/// </summary>
		private static readonly List<string> SupportedViews = new List<string>
			{
				"SourcePreview",
				"TimelinePreview",
				"SourceTransport",
				"TimelineTransport",
				"TimelineEditorPreview",
				"PanoramaPreview",
				"PanoPreview",
				"PAZPreview",
				"SeamlessTransitionView",
				"FishEyeEditView",
				"MaskSourcePreviewView",
				"MaskPreviewView",
				"MaskAssetPreviewView",
				"GenericTransportView",
				"MaskTransportView",
				"ImgCropView",
				"PathPreviewView",
				"ColorGradeView",
			};

		#endregion


		#region IViewFactory implementation
		
		public IView Create(IModel model, MvViewHint hint)
		{
			// A config that is not a string becomes null, which matches no case and falls through
			// to the default null result.
			switch (hint.config as string)
			{
				case "ColorGradeView":
					return new ColorGradeView();
				case "GenericTransportView":
					return new GenericTransportView();
				case "SourcePreview":
					return new SourcePreviewView();
				case "TimelinePreview":
					return new TimelinePreviewView();
				case "SourceTransport":
					return new SourceTransportView();
				case "TimelineTransport":
					return new TimelineTransportView();
				case "TimelineEditorPreview":
					return new TimelineEditorPreviewView();
				case "PanoramaPreview":
					return new PanoramaPrevieView();
				case "PanoPreview":
					return new PanoPreview();
				case "PAZPreview":
					return new PAZPreviewView();
				case "SeamlessTransitionView":
					return new SeamlessTransitionView();
				case "FishEyeEditView":
					return new FishEyeEditView();
				case "MaskSourcePreviewView":
					return new MaskSourcePreviewView();
				case "MaskPreviewView":
					return new MaskPreviewView();
				case "MaskAssetPreviewView":
					return new MaskAssetPreviewView();
				case "MaskTransportView":
					return new MaskTransportView();
				// The hint name "ImgCropView" creates an ImgCropPreviewView, so the hint name and
				// the class name differ here.
				case "ImgCropView":
					return new ImgCropPreviewView();
				case "PathPreviewView":
					return new PathPreviewView();
				default:
					return null;
			}
		}

		public MvRanking GetRanking(IModel model, MvViewHint hint)
		{
			// The model check is not tied to the name: for example, an IPanoPreviewModel with hint
			// "ColorGradeView" still ranks Good.
			if (model is IGenericPreviewModel 
				|| model is IPanoramaPreviewModel 
				|| model is IPanoPreviewModel 
				|| model is IPAZPreviewModel
				|| model is SeamlessTransitionModel
				|| model is ImgCropPreviewModel)
			{	
				// A null config is not found in the list, so it falls through to NoMatch.
				if (SupportedViews.Contains(hint.config as string))
				{
					return MvRanking.Good;
				}
			}
			return MvRanking.NoMatch;
		}

		#endregion
	}
}
