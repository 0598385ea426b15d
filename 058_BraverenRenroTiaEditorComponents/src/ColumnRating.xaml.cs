using System;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class ColumnRatingFieldViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new ColumnRatingFieldView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // If the model is a rating column, this is the most ranked object being views.
            if (model is RatingColumnModel)
            {
                // Exclusive makes this view the one used for rating column models; every other
                // model is refused.
                return MvRanking.Exclusive;
            }

            return MvRanking.Excluded;
        }
    }

    public partial class ColumnRatingFieldView : UserControlView, IBrowserColumnFieldView
    {
		WeakReference _libraryModelWeakRef;
		uint _recordId;

		public ColumnRatingFieldView()
        {
            InitializeComponent();
        }



		#region IBrowserColumnFieldView Members



		public void UpdateContent(IBrowserItemModel itemModel)
		{
			IBrowserColumnModel model = Model as IBrowserColumnModel;

			// The reference is cleared before Value is set so that the ValueChanged raised by this
			// programmatic update does not write a rating back.
			_libraryModelWeakRef = null;
			ratingControl.Value = (int)model.GetFieldContent(itemModel.Record);
			// A weak reference keeps a pooled or recycled cell from keeping the library model
			// alive.
			_libraryModelWeakRef = new WeakReference(itemModel.LibraryModel);
			_recordId = itemModel.RecordId;

			if (itemModel.IsSelected || itemModel.IsCurrent)
			{
				ratingControl.Tag = "Active";
			}
			else
			{
				ratingControl.Tag = "";
			}
		}



		#endregion



		void OnRatingValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Signal the library model that the rating has changed. The model will update this item or all of the selected objects.
			if (_libraryModelWeakRef != null && _libraryModelWeakRef.IsAlive)
			{
				IMediaLibraryModel libModel = _libraryModelWeakRef.Target as IMediaLibraryModel;
				
				// Add this item to selection if it is not already there.
				if (!libModel.SelectedRecords.Contains(_recordId))
				{
					libModel.SelectedRecords.Clear();
					libModel.SelectedRecords.Add(_recordId);
				}
				// The rating control's double value is cut to an int before it is applied.
				libModel.ApplyRatingToSelectedItems((int)e.NewValue);
			}
		}



		void OnRatingMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Eat this, or custom tooltip cannot be hovered.
			e.Handled = true;
		}
	}
}
