/*
 * Code-behind for reordering the effect stack in a SettingsAccordion by drag and drop. BeginDrag
 * packs the dragged item's index into a one-element list under the FxStackEffect format. CanDrop
 * refuses drops that would leave the item where it already is. Dropped converts the target index
 * into a destination index and asks the model's MoveFxStackEffect to move the item within the
 * accordion's TimelineFxCollection.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media.Animation;
using Braveren.AppFramework.WPF;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Interaction logic for TimelineEffectEditControl.xaml
	/// </summary>
	public partial class TimelineEffectEditControl : UserControl
	{
		public TimelineEffectEditControl()
		{
			InitializeComponent();
		}

		void effectsLB_BeginDrag(object sender, DraggingEventArgs e)
		{
			int idx = (sender as SettingsAccordion).ItemContainerGenerator.IndexFromContainer(e.RelatedSource as DependencyObject);

			IList<int> obj = new List<int>();
			obj.Add(idx);
			
			e.DataObject = new DataObject("FxStackEffect", obj);
			e.AllowedEffects = e.AllowedEffects = DragDropEffects.All;

		}
		
		void effectsLB_CanDrop(object sender, DropEventArgs e)
		{
			DragDropEffects effects = DragDropEffects.None;
			if (e.DragEventArgs.Data.GetDataPresent("FxStackEffect"))
			{
				int idx = (sender as SettingsAccordion).ItemContainerGenerator.IndexFromContainer(e.RelatedTarget as DependencyObject) ;

				object soureData = e.DragEventArgs.Data.GetData("FxStackEffect");
				int sourceIdx = (soureData as IList<int>)[0];
				
				// With source index 3, flag 0x8000 rejects targets 2 and 3 and flag 0x4000 rejects
				// targets 3 and 4; each of these would leave the item in place, so Effects stays
				// None.
				if ((int)e.DropFlags == 0x8000)
				{
					if (idx > sourceIdx || idx < (sourceIdx - 1))
					{
						effects = DragDropEffects.All;
					}
				}
				if ((int)e.DropFlags == 0x4000)
				{
					if (idx > (sourceIdx + 1) || idx < sourceIdx)
					{
						effects = DragDropEffects.All;
					}
				}

			}
			e.DragEventArgs.Effects = effects;
		}

		void effectsLB_Dropped(object sender, DropEventArgs e)
		{

			if (e.DragEventArgs.Data.GetDataPresent("FxStackEffect"))
			{

				object soureData = e.DragEventArgs.Data.GetData("FxStackEffect");
				int sourceIdx = (soureData as IList<int>)[0];

				int idx = (sender as SettingsAccordion).ItemContainerGenerator.IndexFromContainer(e.RelatedTarget as DependencyObject);

				// Shifts the target to match the rule in CanDrop: source 3 dropped on 0 with flag
				// 0x8000 moves to 1, and source 3 dropped on 5 with flag 0x4000 moves to 4.
				if ((int)e.DropFlags == 0x8000 && idx < sourceIdx)
				{
					idx++;
				}
				else if ((int)e.DropFlags == 0x4000 && idx > sourceIdx)
				{
					idx--;
				}

				// Drops that land back on the source index after the shift, such as 3 onto 2 with
				// flag 0x8000, make no move.
				if ( idx != sourceIdx)
				{
					TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
					model.MoveFxStackEffect((sender as SettingsAccordion).ItemsSource as TimelineFxCollection, sourceIdx, idx);
				}
				
			}

		}
		
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Marks the click handled so it stops bubbling to parent elements.
			e.Handled = true;
		}
	}
}
