/*
 * Holds one surround panner choice: a display caption, a panner mode and a focus value. Each
 * property raises PropertyChanged on every assignment, even when the value is unchanged.
 * GetSurroundModes builds the fixed list of choices for a selector. ToString returns the caption,
 * so controls that call ToString show the translated text.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class SurroundItem : INotifyPropertyChanged
	{
		private uint _focus;
		private PannerMode _pannerMode;
		private string _caption;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Builds three items in a fixed order, from centre-off to surround 5.1 to dialog mode.
		/// Their focus values are 0, 20000 and 100000. Each caption is looked up through
		/// StringTranslator whenever the list is built.
		/// </summary>
		public static IEnumerable<SurroundItem> GetSurroundModes()
		{
			var surroundModes = new List<SurroundItem>(3);

			surroundModes.Add(new SurroundItem { Caption = StringTranslator.GetString("MECNS.SurroundPanel.PannerMode.centerOff"), Focus = 0, PannerMode = PannerMode.CenterOff });
			surroundModes.Add(new SurroundItem { Caption = StringTranslator.GetString("MECNS.SurroundPanel.PannerMode.surr51"), Focus = 20000, PannerMode = PannerMode.Surround51 });
			surroundModes.Add(new SurroundItem { Caption = StringTranslator.GetString("MECNS.SurroundPanel.PannerMode.dialogMode"), Focus = 100000, PannerMode = PannerMode.DialogMode });

			return surroundModes;
		}
		public uint Focus
		{
			set
			{
				_focus = value;
				OnPropertyChanged("Focus");
			}
			get { return _focus; }
		}

		public PannerMode PannerMode
		{
			set
			{
				_pannerMode = value;
				OnPropertyChanged("PannerMode");
			}
			get { return _pannerMode; }
		}

		public override string ToString()
		{
			return Caption;
		}

		public string Caption
		{
			set
			{
				_caption = value;
				OnPropertyChanged("Caption");
			}
			get { return _caption; }
		}


		/// <summary>
		/// Copies nothing and checks for subscribers first, so raising the event with no listeners
		/// does nothing.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
