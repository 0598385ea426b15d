using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>Interaction logic for InsertScrubberControl.xaml</summary>
	public partial class InsertScrubberControl : BasicScrollControl
	{
		/// <summary>Gets or sets the value of the ScrubberMargin dependency property. This is a observable property.</summary>
		public double ScrubberMargin
		{
			get { return (double)GetValue(ScrubberMarginProperty); }
			private set { SetValue(ScrubberMarginProperty, value); }
		}

		/// <summary>Identifies the ScrubberMargin dependency property.</summary>
		public static readonly DependencyProperty ScrubberMarginProperty =
			DependencyProperty.Register("ScrubberMargin", typeof(double), typeof(InsertScrubberControl),
				new PropertyMetadata(0.0)
				);

		/// <summary>
		/// Offsets by half the control width so the marker's center lies on the scrubber time.
		/// </summary>
		private void Update()
		{
			ScrubberMargin = GetXFromTime(this.ScrubberTime) - this.ActualWidth / 2;
		}

		public InsertScrubberControl()
		{
			InitializeComponent();

			// For differences in assets across resolutions. To use it on BasicSingleTrackControl and on BasicScrubberControl.
			this.ClipToBounds = true;


		}

		/// <summary>
		/// Every input to the position (time, start, span, size, visibility) calls Update, so the
		/// margin never lags any of them.
		/// </summary>
		protected override void OnScrubberTimeChanged()
		{
			this.Update();
		}

		protected override void OnStartTimeChanged()
		{
			base.OnStartTimeChanged();
			this.Update();
		}

		protected override void OnTimeSpanChanged()
		{
			base.OnTimeSpanChanged();
			this.Update();
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			this.Update();
		}

		protected override void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			base.OnIsVisibleChanged(sender, e);
			this.Update();
		}

		public static readonly DependencyProperty IsGlowingGreenProperty =
			DependencyProperty.Register("IsGlowingGreen", typeof(bool), typeof(InsertScrubberControl), new UIPropertyMetadata(true));

		/// <summary>
		/// Gets or sets whether the scrubber should "glow" green when the mouse moves below/left of it.
		/// <para>Default: true.</para>
		/// </summary>
		/// <value>
		/// true if the scrubber should glow; otherwise false.
		/// </value>
		public bool IsGlowingGreen
		{
			get { return (bool)GetValue(IsGlowingGreenProperty); }
			set { SetValue(IsGlowingGreenProperty, value); }
		}
	}
}
