/*
 * Holds a mute flag and a float level as dependency properties, defaulting to unmuted and 0.5, so
 * XAML and callers can bind them.
 */
using Braveren.AppFramework.WPF;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public partial class SpeakerControl : UserControl
	{
		public static readonly DependencyProperty IsMutedProperty = DependencyProperty.Register("IsMuted", typeof(bool), typeof(SpeakerControl), new UIPropertyMetadata(false));
		public static readonly DependencyProperty LevelProperty = DependencyProperty.Register("Level", typeof(float), typeof(SpeakerControl), new UIPropertyMetadata(0.5f));

		public SpeakerControl()
		{
			InitializeComponent();
		}

		public bool IsMuted
		{
			get { return (bool)GetValue(IsMutedProperty); }
			set { SetValue(IsMutedProperty, value); }
		}

		/// <summary>
		/// Flips IsMuted through the dependency property, so any binding on IsMuted sees the
		/// change.
		/// </summary>
		void speakerButton_Click(object sender, RoutedEventArgs e)
		{
			IsMuted = !IsMuted;
		}


		public float Level
		{
			get { return (float)GetValue(LevelProperty); }
			set { SetValue(LevelProperty, value); }
		}
	}
}
