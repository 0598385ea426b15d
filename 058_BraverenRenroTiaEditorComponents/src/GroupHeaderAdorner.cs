/*
 * Draws and hosts the header bar of a group in the media browser. GroupHeader paints a skinned bar
 * with an expand arrow, the group name or rating stars, an optional parent path and an item and
 * selection count, and records where the arrow landed for hit testing. GroupHeaderAdorner overlays
 * one such header on the adorned element, copies the group's state from the BrowserGroupPanel by
 * group index, and hosts an ActiveGroupHeaderControl as its single visual child. Layout and
 * rendering read only the copied state, so UpdateFromGroupInfo or GroupIndex must run before the
 * header shows current data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.IO;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser {
	internal class GroupHeader {
		private Brush _strokeBrush;
		private Brush _bgBrush;
		private Brush _activeStrokeBrush;
		private Brush _activeBgBrush;
		private Brush _shadowBrush;
		private Brush _text1Brush;
		private Brush _text2Brush;
		private Brush _expandArrowBrush;
		private StreamGeometry _collapsedGeometry;
		private StreamGeometry _expandedGeometry;
		/// <summary>
		/// Arrow hit area in the coordinates of the last Draw call; it stays zero-sized until the
		/// first Draw.
		/// </summary>
		private Rect _expandArrowRect;
		/// <summary>
		/// Union of both arrow shapes' bounds, so the hit area stays the same whether the group is
		/// collapsed or expanded.
		/// </summary>
		private Rect _expandArrowBounds;
		private Pen _borderPen;
		private Typeface _headerTypeFace;
		private Typeface _subHeaderTypeFace;
		private double _headerFontSize;
		private double _subHeaderFontSize;
		private bool _isActive;
		private bool _drawShadow;
		private RatingStars _ratingStars = new RatingStars();

		public bool IsActive {
			get { return _isActive; }
			set { _isActive = value; }
		}
		public bool DrawShadow {
			get { return _drawShadow; }
			set { _drawShadow = value; }
		}

		/// <summary>
		/// Every brush, font and size comes from application resources, and FindResource throws
		/// when a key is missing, so all these keys must be defined before a header is created.
		/// </summary>
		public GroupHeader() {
			_activeStrokeBrush = (Brush) Application.Current.FindResource( "Skin02_GroupheaderStrokeActive_Brush" );
			_activeBgBrush = (Brush) Application.Current.FindResource( "Skin02_GroupHeaderActiveBackground_Brush" );
			_strokeBrush = (Brush) Application.Current.FindResource( "Skin02_GroupheaderStroke_Brush" );
			_bgBrush = (Brush) Application.Current.FindResource( "Skin02_GroupHeaderBackground_Brush" );
			_shadowBrush = (Brush) Application.Current.FindResource( "Skin02_BevelShadow_Brush" );
			_text1Brush = (Brush) Application.Current.FindResource( "Skin02_GroupheaderText1_Brush" );
			_text2Brush = (Brush) Application.Current.FindResource( "Skin02_GroupheaderText2_Brush" );
			_expandArrowBrush = (Brush) Application.Current.FindResource( "Skin02_GeneralAppHighlight_Brush" );
			_borderPen = new Pen( _strokeBrush, 0 );

			FontFamily fontFamily = (FontFamily) Application.Current.FindResource( "Skin02_Header_FontFamily" );
			FontWeight fontWeight = (FontWeight) Application.Current.FindResource( "Skin02_Default_FontWeight" );
			FontStyle fontStyle = (FontStyle) Application.Current.FindResource( "Skin02_GroupHeader_FontStyle" );
			_headerFontSize = (double) Application.Current.FindResource( "Skin02_GroupHeader_FontSize" );
			_headerTypeFace = new Typeface( fontFamily, fontStyle, fontWeight, FontStretches.Medium );

			fontFamily = (FontFamily) Application.Current.FindResource( "Skin02_Default_FontFamily" );
			fontWeight = (FontWeight) Application.Current.FindResource( "Skin02_Default_FontWeight" );
			fontStyle = (FontStyle) Application.Current.FindResource( "Skin02_Default_FontStyle" );
			_subHeaderFontSize = (double)Application.Current.FindResource( "Skin02_Propertyview_FontSize" );
			_subHeaderTypeFace = new Typeface( fontFamily, fontStyle, fontWeight, FontStretches.Medium );

			_collapsedGeometry = new StreamGeometry();
			using( StreamGeometryContext sgc = _collapsedGeometry.Open() ) {
				// Collapsed arrow: a filled triangle pointing right, centred on the origin so a
				// translation can place it.
				sgc.BeginFigure( new Point( 0, -5 ), true, true );
				sgc.LineTo( new Point( 5, 0 ), false, false );
				sgc.LineTo( new Point( 0, 5 ), false, false );
			}
			// Freezing makes the geometry unmodifiable, so every Draw can reuse it without change
			// tracking.
			_collapsedGeometry.Freeze();

			_expandedGeometry = new StreamGeometry();
			using( StreamGeometryContext sgc = _expandedGeometry.Open() ) {
				// Expanded arrow: a filled triangle pointing down, 10 wide and 5 tall.
				sgc.BeginFigure( new Point( -5, -2.5 ), true, true );
				sgc.LineTo( new Point( 5, -2.5 ), false, false );
				sgc.LineTo( new Point( 0, 2.5 ), false, false );
			}
			_expandedGeometry.Freeze();

			_expandArrowBounds = _collapsedGeometry.Bounds;
			_expandArrowBounds.Union( _expandedGeometry.Bounds );
		}

		/// <summary>
		/// Uses the rectangle stored by the most recent Draw, so the result reflects where the
		/// arrow was last painted.
		/// </summary>
		public bool IsPointOverExpandArrow( Point p ) { return _expandArrowRect.Contains( p ); }

		/// <summary>
		/// Paints in order: optional shadow, background, arrow, then either rating stars or the
		/// name, parent path and count. verticalOffset shifts everything down, so the same header
		/// can be painted at any scroll position.
		/// </summary>
		public void Draw( DrawingContext dc, BrowserSortKey groupKey, string groupDesc, bool isCollapsed,
						 int itemCount, int selectedCount, Size size, double verticalOffset ) {
			// A zero width or height draws nothing and leaves the previous arrow rectangle in
			// place.
			if( size.Width == 0 || size.Height == 0 ) return;
			// Backslashes are passed to the display-name call, and any forward slashes left
			// afterwards become the platform separator, which the splitting below relies on.
			groupDesc = FilePathHelper.GetDisplayPathName(groupDesc.Replace('/', '\\'));
			groupDesc = groupDesc.Replace('/', System.IO.Path.DirectorySeparatorChar);

			Brush bgBrush = IsActive ? _activeBgBrush : _bgBrush;
			Brush strokeBrush = IsActive ? _activeStrokeBrush : _strokeBrush;

			double topMargin = 0;
			double bottomMargin = 2;
            // Start of header text
            double leftMargin = 0;

			double rightMargin = 0;
			Size drawnSize = new Size( Math.Max( 0, size.Width - rightMargin ), Math.Max( 0, size.Height - topMargin - bottomMargin ) );
			double shadowY = verticalOffset + topMargin;
			if( _drawShadow ) {
				dc.DrawRectangle( _shadowBrush, null, new Rect( new Point( leftMargin + rightMargin, verticalOffset + topMargin + rightMargin ), drawnSize ) );
			}
			dc.DrawRectangle( bgBrush, _borderPen, new Rect( new Point( leftMargin, verticalOffset + topMargin ), drawnSize ) );

			// Draw expand arrow
			Point arrowOrigin = new Point( leftMargin + 15, shadowY + 0.5 * drawnSize.Height );
			// Stored for IsPointOverExpandArrow; arrowOrigin lies 15 in from the left and
			// vertically centred in the bar.
			_expandArrowRect = new Rect( arrowOrigin.X + _expandArrowBounds.X, arrowOrigin.Y + _expandArrowBounds.Y,
										 _expandArrowBounds.Width, _expandArrowBounds.Height );
			TranslateTransform transform = new TranslateTransform( arrowOrigin.X, arrowOrigin.Y );
			transform.Freeze();
			dc.PushTransform( transform );
			dc.DrawGeometry( _expandArrowBrush, null, isCollapsed ? _collapsedGeometry : _expandedGeometry );
			dc.Pop();

			double headerTextHeight;
			int rating = 0;
			string groupName1Attr = "";
			// Non-numeric text leaves rating at 0 and, like an explicit 0, shows the localized
			// not-rated string.
			if( groupKey == BrowserSortKey.Rating ) {
				try { rating = int.Parse( groupDesc ); } catch( FormatException ) { }
				if( rating == 0 ) {
					groupDesc = (string) Application.Current.FindResource( "notRatedString" );
				}
			} else if( groupKey == BrowserSortKey.Folder || groupKey == BrowserSortKey.Bin || groupKey == BrowserSortKey.Collection ) {
				// Trailing separators are trimmed so the last separator splits parent from leaf;
				// "A\B\C\" gives parent "A\B" and name "C". Without a separator the whole text
				// stays the name and no parent is shown.
				groupDesc = groupDesc.TrimEnd( new char[] { Path.DirectorySeparatorChar } );

				int bn = groupDesc.LastIndexOf( Path.DirectorySeparatorChar );
				if( 0 <= bn && bn < groupDesc.Length - 1 ) {
					groupName1Attr = groupDesc.Substring( 0, bn );
					groupDesc = groupDesc.Substring( bn + 1 );
				}
			} else if( groupKey == BrowserSortKey.Account || groupKey == BrowserSortKey.Location ) {
				// Needs exactly two non-empty segments and shows them swapped, so "x\y" becomes "y
				// x"; any other count shows "????".
				string[] primAccOwner = groupDesc.Split( new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries );
				if( primAccOwner.Length == 2 ) {
					groupDesc = primAccOwner[ 1 ] + " " + primAccOwner[ 0 ];
				} else {
					// unknown
					groupDesc = "????";
				}
			}

			FormattedText groupNameFt = null;
			double headerTextWidth = 0;

			// Stars take 14 units each on one 14-high line, so rating 3 reserves a width of 42;
			// this width decides whether the count still fits.
			if ( rating > 0 ) {
				// Reserve space for rating stars
				headerTextHeight = 14;
				headerTextWidth = headerTextHeight * rating;
			} else {
				groupNameFt = new FormattedText(groupDesc, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _headerTypeFace, _headerFontSize, _text1Brush );
				headerTextHeight = groupNameFt.Height;
				headerTextWidth = groupNameFt.Width;
			}

			// The localized format gets the item count as {0} and the selected count as {1}.
			string itemCountString = String.Format(StringTranslator.GetString("groupHeaderStatusString"), itemCount, selectedCount);
			FormattedText itemCountFt = new FormattedText(
				itemCountString, 
				CultureInfo.CurrentCulture, 
				FlowDirection.LeftToRight, 
				_subHeaderTypeFace, 
				_subHeaderFontSize,
				_text2Brush );

			// The gap between the two font sizes pushes the smaller sub-header text down toward
			// the header text's line.
			double heightMargin = _headerFontSize - _subHeaderFontSize;
			// Header content starts 15 right of the arrow centre and is vertically centred on the
			// header text height.
			Point groupModeIconStartPoint = new Point( arrowOrigin.X + 15, shadowY + 0.5 * (drawnSize.Height - headerTextHeight - 0) );
			Point nameStartPoint = new Point( groupModeIconStartPoint.X, groupModeIconStartPoint.Y + itemCountFt.Height + heightMargin );

			// Right-aligns the count 10 in from the edge and leaves it out when it would overlap
			// the name or stars.
			double itemCountX = drawnSize.Width - itemCountFt.Width - 10;
			if( ( itemCountX > ( groupModeIconStartPoint.X + headerTextWidth ) ) ) {
				dc.DrawText( itemCountFt, new Point( itemCountX, groupModeIconStartPoint.Y + heightMargin ) );
			}

			if( rating > 0 ) {
				// Stars are drawn 4 smaller than the reserved line height.
				_ratingStars.Height = headerTextHeight - 4;
				_ratingStars.Draw( dc, new Point( groupModeIconStartPoint.X, groupModeIconStartPoint.Y ), rating, _text1Brush, null );
			} else {
				// The name is clipped to the remaining width and to about one and a half lines of
				// height.
				groupNameFt.MaxTextWidth = Math.Max( 0, drawnSize.Width - groupModeIconStartPoint.X );
				groupNameFt.MaxTextHeight = 1.5 * _headerFontSize;
				dc.DrawText( groupNameFt, groupModeIconStartPoint );

				if( groupName1Attr.Length > 0 ) {
					FormattedText groupName1Ft = new FormattedText( groupName1Attr, 
						CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _subHeaderTypeFace, _subHeaderFontSize, _text2Brush );
					groupName1Ft.MaxTextHeight = 1.5 * _subHeaderFontSize;

					// The parent path starts at the later of 30% across the bar from the content
					// start or 10 past the name, and must end before the count; with less than 10
					// of room it is left out.
					double groupName1Left = groupNameFt.Width + groupModeIconStartPoint.X + 10;
					double groupName1X = Math.Max( 0.3 * drawnSize.Width + groupModeIconStartPoint.X, groupName1Left );
					double groupName1Width = drawnSize.Width - groupName1X - itemCountFt.Width - 10;
					if( groupName1Width > 10 ) {
						groupName1Ft.MaxTextWidth = groupName1Width;
						dc.DrawText( groupName1Ft, new Point( groupName1X, groupModeIconStartPoint.Y + heightMargin ) );
					}
				}
			}
		}
	}

	/// <summary>
	/// Adorns group header buttons in browser group
	/// </summary>
	internal class GroupHeaderAdorner : Adorner {
		private BrowserSortKey _groupKey;
		private string _groupName;
		private bool _isCollapsed;
		private int _itemCount;
		private int _selectedCount;
		private Size _headerSize;
		private double _verticalOffset;
		private AdornerLayer _adornerLayer;
        private int _groupIndex;

		ActiveGroupHeaderControl _child;
		GroupHeader _groupHeader = new GroupHeader();
		private BrowserGroupPanel _groupPanel;

		/// <summary>
		/// Finds the adorner layer on first use and adds this adorner to it; while no layer is
		/// found above the adorned element the result stays null and later calls try again.
		/// </summary>
		private AdornerLayer TargetAdornerLayer {
			get {
				if( _adornerLayer == null ) {
					_adornerLayer = AdornerLayer.GetAdornerLayer( AdornedElement );
					if( _adornerLayer != null ) {
						_adornerLayer.Add( this );
					}
				}
				return _adornerLayer;
			}
		}

		public int GroupIndex {
			get {
				return _groupIndex ;
			}
			// The child gets the new index before the group state is reloaded.
			set {
				_groupIndex = value;
                _child.GroupIndex = _groupIndex;
                UpdateFromGroupInfo(); 
			}
		}
		public bool DrawShadow { set { _groupHeader.DrawShadow = value; } }
		/// <summary>
		/// Only stores the offset; it takes effect at the next arrange and render, and hit testing
		/// uses it to map points into header coordinates.
		/// </summary>
		public double VerticalOffset {
			set { _verticalOffset = value; }
		}

		/// <summary>
		/// Switches the bar colours and the child's buttons, then asks for new layout only once an
		/// adorner layer exists.
		/// </summary>
		public bool IsActive {
			set {
				_groupHeader.IsActive = value;
				_child.ShowButtons = value;
				if( TargetAdornerLayer != null ) {
					InvalidateMeasure();
					TargetAdornerLayer.Update();
				}
			}
		}
		public bool IsShowing {
			get { return Visibility == Visibility.Visible; }
		}

		/// <summary>
		/// The child is added as both visual and logical child so it renders and joins resource
		/// lookup; the adorner starts hidden, and reaching TargetAdornerLayer adds it to a layer if
		/// one is already available.
		/// </summary>
		public GroupHeaderAdorner( UIElement adornedElement, IMediaLibraryModel libModel,
															  BrowserGroupPanel groupPanel ) : base( adornedElement ) {
			_child = new ActiveGroupHeaderControl( this, libModel, groupPanel );
			_groupPanel = groupPanel;
			AddVisualChild( _child );
			AddLogicalChild( _child );

			Hide();
			if( TargetAdornerLayer != null ) {
				TargetAdornerLayer.Update();
			}
		}

		/// <summary>
		/// Copies a snapshot of the group's state from the panel; when the panel returns no info,
		/// the previous values stay. The child gets the group's first item index and item count
		/// last.
		/// </summary>
		public void UpdateFromGroupInfo() {
			BrowserGroupInfo groupInfo = _groupPanel.GetGroupInfo(_groupIndex);
			if (groupInfo == null) return;
			
			_groupKey = groupInfo.GroupKey;
			_groupName = groupInfo.GroupName;
			_isCollapsed = groupInfo.IsCollapsed;
			_itemCount = groupInfo.ItemCount;
			_selectedCount = groupInfo.SelectedCount;
			_headerSize = groupInfo.HeaderSize;
			if (TargetAdornerLayer != null) {
				InvalidateMeasure();
				TargetAdornerLayer.Update();
			}

            _child.GroupItemStartIndex = groupInfo.Index;
            _child.GroupItemCount = groupInfo.ItemCount;
		}
		public void Show() {
			Visibility = Visibility.Visible;
		}
		public void Hide() {
			Visibility = Visibility.Collapsed;
		}
		/// <summary>
		/// Hides first, then removes the adorner from its layer if one was found.
		/// </summary>
		public void Detach() {
			Hide();
			if( TargetAdornerLayer != null ) {
				TargetAdornerLayer.Remove( this );
			}
		}

		/// <summary>
		/// Adds the current vertical offset so a point in adorner coordinates matches the shifted
		/// arrow rectangle recorded by Draw.
		/// </summary>
		public bool IsPointOverExpandArrow( Point p ) { return _groupHeader.IsPointOverExpandArrow( new Point( p.X, p.Y + _verticalOffset ) ); }

		/// <summary>
		/// The child is measured at the header size from the group info, whatever the constraint.
		/// </summary>
		protected override Size MeasureOverride( Size constraint ) {
			_child.Measure( _headerSize );
			return base.MeasureOverride( constraint );
		}

		/// <summary>
		/// The child covers the header area, shifted down by the same vertical offset the drawing
		/// uses.
		/// </summary>
		protected override Size ArrangeOverride( Size finalSize ) {
			_child.Arrange( new Rect( 0,
								_verticalOffset,
								_headerSize.Width,
								 _headerSize.Height ) );
			return base.ArrangeOverride( finalSize );
		}

		protected override void OnRender( DrawingContext drawingContext ) {
			_groupHeader.Draw( drawingContext, _groupKey, _groupName, _isCollapsed, _itemCount, _selectedCount, _headerSize, _verticalOffset );
			base.OnRender( drawingContext );
		}

		/// <summary>
		/// The ActiveGroupHeaderControl is the only visual child; the bar itself is painted in
		/// OnRender.
		/// </summary>
		protected override int VisualChildrenCount {
			get { return 1; }
		}
		protected override Visual GetVisualChild( int index ) {
			if( index != 0 ) {
				throw new ArgumentOutOfRangeException( "GroupHeaderAdorner child index must be 0" );
			}
			return _child;
		}
	}
}
