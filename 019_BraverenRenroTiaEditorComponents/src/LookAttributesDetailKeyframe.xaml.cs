/*
 * Forwards four keyframe routed events raised by TitlerKeyframeControl elements to matching
 * handlers on the control's LookAttributesDetailKeyframeView DataContext, attaching them on Loaded
 * and detaching them on Unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
	public partial class LookAttributesDetailKeyframe : UserControl
	{
		public LookAttributesDetailKeyframe()
		{
			InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			var dataContext = this.DataContext as LookAttributesDetailKeyframeView;
			// AddHandler receives these routed events as they pass through this control, so the
			// handlers react to keyframe controls anywhere inside it.
			this.AddHandler(TitlerKeyframeControl.TitleKeyFrameControlAddToSelectList, new RoutedEventHandler(dataContext.AddToSelectKeyFrames));
			this.AddHandler(TitlerKeyframeControl.SelectChangedKeyframeEvent, new RoutedEventHandler(dataContext.OnSelectChangedKeyframeEvent));
			this.AddHandler(TitlerKeyframeControl.ResetSelectListByTimeLineItemEvent, new RoutedEventHandler(dataContext.OnResetSelectListByTimeLineItem));
			this.AddHandler(TitlerKeyframeControl.RefreshCanGroupAndCanUnGroupEvent, new RoutedEventHandler(dataContext.OnRefreshCanGroupAndCanUnGroup));
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			var dataContext = this.DataContext as LookAttributesDetailKeyframeView;
			// RemoveHandler matches by delegate equality, so new delegates built from the same
			// DataContext methods detach the ones added on Loaded, as long as the DataContext is
			// still the same object.
			this.RemoveHandler(TitlerKeyframeControl.TitleKeyFrameControlAddToSelectList, new RoutedEventHandler(dataContext.AddToSelectKeyFrames));
			this.RemoveHandler(TitlerKeyframeControl.SelectChangedKeyframeEvent, new RoutedEventHandler(dataContext.OnSelectChangedKeyframeEvent));
			this.RemoveHandler(TitlerKeyframeControl.ResetSelectListByTimeLineItemEvent, new RoutedEventHandler(dataContext.OnResetSelectListByTimeLineItem));
			this.RemoveHandler(TitlerKeyframeControl.RefreshCanGroupAndCanUnGroupEvent, new RoutedEventHandler(dataContext.OnRefreshCanGroupAndCanUnGroup));
		}
	}
}
