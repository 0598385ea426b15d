/*
 * Code behind for one clip mask item. Delete and edit read the item model from the clicked
 * button's DataContext, while save reads the control's own DataContext. Save finds the clip's
 * track, measures the clip's span and passes it to the mask editor. Each handler returns quietly
 * when a needed object is missing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.MaskEditor
{
	/// <summary>
	/// ClipMaskItemControl.xaml 的交互逻辑
	/// </summary>
	public partial class ClipMaskItemControl : UserControl
	{
		public ClipMaskItemControl()
		{
			InitializeComponent();
		}

		private void deleteButton_Click(object sender, RoutedEventArgs e)
		{
			// The cast fails softly to null when another sender raises the event, so the handler
			// returns.
			Button btn = sender as Button;
			if (btn == null)
				return;

			//获取 对象
			IClipMaskItemModel delModel = btn.DataContext as IClipMaskItemModel;
			if (delModel != null)
			{
				delModel.Delete();
			}
		}

		//点击按钮后，切换到编辑Mask 界面， 并且获取所选择的mask 元素
		private void EditClipMaskButtonClik(object sender, RoutedEventArgs e)
		{
			Button btn = sender as Button;
			if (btn != null)
			{
				// The concrete ClipMaskItemModel is needed here, unlike delete, which works
				// through the interface.
				ClipMaskItemModel editModel = btn.DataContext as ClipMaskItemModel;
				if (editModel != null)
				{
					editModel.Select();
				}
			}
		}

		private void SaveClipMaskButtonClick(object sender, RoutedEventArgs e)
		{
			ClipMaskItemModel saveModel = this.DataContext as ClipMaskItemModel;
			if (saveModel == null)
			{
				return;
			}

			MaskEditorModel curEditor = saveModel.CurMaskEditorModel;
			if (curEditor == null)
			{
				return;
			}

			Braveren.TaltaNia.ITrack track = curEditor.TimelineModel.Sequence.GetTrack(saveModel.TrackIndex);
			if (track == null)
			{
				return;
			}
			// The clip's span as time at point 1 minus time at point 0 on the track, e.g. 12.0 -
			// 4.5 = 7.5.
			double duration = track.GetClipTime(saveModel.ClipIndex, 1) - track.GetClipTime(saveModel.ClipIndex, 0);

			curEditor.SaveClipMask(saveModel, duration);
		}
	}
}
