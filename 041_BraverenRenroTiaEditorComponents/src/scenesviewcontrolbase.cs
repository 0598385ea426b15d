/*
 * Base list box for the scenes view. It exposes the visible time window, thumbnail source, player
 * position, scrubbing and hiding state as bindable dependency properties, and repaints when the
 * window or its size changes. VisibleStartTime and VisibleTimespan share a callback that
 * invalidates the visual, and IsHidingScenes triggers a new arrange. ThumbnailSource, PlayerPos
 * and IsScrubbing cause no redraw of their own.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
public class ScenesViewControlBase : ListBox, INotifyPropertyChanged
{
  /// <summary>
  /// Both window properties route through OnTimingChanged, so any change repaints. By default the
  /// window starts at 0.0 and spans 10.0.
  /// </summary>
  public static readonly DependencyProperty VisibleStartTimeProperty =
    DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(ScenesViewControlBase),
      new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.None, OnTimingChanged));

  public static readonly DependencyProperty VisibleTimespanProperty =
    DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(ScenesViewControlBase),
      new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.None, OnTimingChanged));

  public static readonly DependencyProperty ThumbnailSourceProperty =
    DependencyProperty.Register("ThumbnailSource", typeof(Braveren.TaltaNia.IImageSource), typeof(ScenesViewControlBase),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

  public static readonly DependencyProperty PlayerPosProperty =
    DependencyProperty.Register("PlayerPos", typeof(double), typeof(ScenesViewControlBase),
      new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.None));

  public static readonly DependencyProperty IsScrubbingProperty =
    DependencyProperty.Register("IsScrubbing", typeof(bool), typeof(ScenesViewControlBase),
   new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

  /// <summary>
  /// AffectsArrange makes a change re-run layout arrange, unlike the window properties, which only
  /// invalidate rendering.
  /// </summary>
  public static readonly DependencyProperty IsHidingScenesProperty =
		DependencyProperty.Register("IsHidingScenes", typeof(bool), typeof(ScenesViewControlBase),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

	public ScenesViewControlBase()
  {
  }
  
  public double VisibleStartTime
{
  get { return (double)GetValue(VisibleStartTimeProperty); }
  set { SetValue(VisibleStartTimeProperty, value); }
}

public double VisibleTimespan
{
  get { return (double)GetValue(VisibleTimespanProperty); }
  set { SetValue(VisibleTimespanProperty, value); }
}

public IImageSource ThumbnailSource
{
  get { return (IImageSource)GetValue(ThumbnailSourceProperty); }
  set { SetValue(ThumbnailSourceProperty, value); }
}

public double PlayerPos
{
  get { return (double)GetValue(PlayerPosProperty); }
  set { SetValue(PlayerPosProperty, value); }
}

public bool IsScrubbing
{
  get { return (bool)GetValue(IsScrubbingProperty); }
  set { SetValue(IsScrubbingProperty, value); }
}

public bool IsHidingScenes
{
  get { return (bool)GetValue(IsHidingScenesProperty); }
  set { SetValue(IsHidingScenesProperty, value); }
}

 /// <summary>
 /// Property callbacks are static, so the owner is cast back to reach Refresh.
 /// </summary>
 private static void OnTimingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
{
  (d as ScenesViewControlBase).Refresh();
}
/// <summary>
/// A resize repaints just as a timing change does.
/// </summary>
protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
{
  base.OnRenderSizeChanged(sizeInfo);
  Refresh();
}

/// <summary>
/// InvalidateVisual schedules a new render pass instead of drawing at once.
/// </summary>
protected void Refresh()
{
  this.InvalidateVisual();
}

public event PropertyChangedEventHandler PropertyChanged;
protected virtual void OnPropertyChanged(string propertyName)
{
  if( PropertyChanged != null ) 
  {
    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
  }
}
}
}
