namespace Braveren.RenroTia.EditorComponents.Smart
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using Braveren.AppFramework.WPF;

    /// <summary>
    /// SmartMediaEditView.
    /// </summary>
    public partial class SmartMediaEditView : UserControlView, IModelChangeTrackerTarget<SmartMediaEditView>
    {
        private ModelChangeTracker<SmartMediaEditView> _libModelTracker;

        /// <summary>
        /// Picks which list and selection model the view works on; set only when the model handler
        /// is installed, and false until then, so video is the default.
        /// </summary>
        private bool _isAudioEditing;

        /// <summary>
        /// Initializes static members of the <see cref="SmartMediaEditView"/> class.
        /// </summary>
        static SmartMediaEditView()
        {
            ModelChangeTracker<SmartMediaEditView>.Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartMediaEditView"/> class.
        /// </summary>
        public SmartMediaEditView()
        {
            this.InitializeComponent();

            this._libModelTracker = new ModelChangeTracker<SmartMediaEditView>(this, this.OnModelPropertyChanged);
            this._libModelTracker.ModelHandlerInstalled += this.OnModelHandlerInstalled;
            this._libModelTracker.ModelHandlerReleased += this.OnModelHandlerReleased;
        }

        /// <summary>
        /// Gets the smart model.
        /// </summary>
        /// <returns>SmartModel</returns>
        private SmartModel SmartModel
        {
            get { return this.DataContext as SmartModel; }
        }

        /// <summary>
        /// Gets the selection model.
        /// </summary>
        /// <returns>SelectionModel</returns>
        private SelectionModel<uint> SelectionModel
        {
            get
            {
                // Audio and video each keep their own selection model, so handlers must be added
                // and removed on the same one; changing the editing type between install and
                // release would leave a handler on the other model.
                if (this.SmartModel == null)
                {
                    return null;
                }

                if (this._isAudioEditing)
                {
                    return this.SmartModel.SelectionAudioModel;
                }

                return this.SmartModel.SelectionVideoModel;
            }
        }

        /// <summary>
        /// Gets the items list.
        /// </summary>
        /// <returns>List object</returns>
        private System.Collections.Generic.List<MediaItem> ItemsList
        {
            get
            {
                // Follows the same flag as SelectionModel, so the strip clips and the selection
                // always come from the same kind of media.
                if (this._isAudioEditing)
                {
                    return this.SmartModel.AudioList;
                }

                return this.SmartModel.VideoList;
            }
        }

        /// <summary>
        /// Handles the OnLoaded event of the SmartMediaEditView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The instance containing the event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            this.CenterSelectedItem();
        }

        /// <summary>
        /// Gets the view name.
        /// </summary>
        /// <returns>A string, the view name.</returns>
        public override string ViewName
        {
            get { return "Smart MediaEditView" ; }
        }

        /// <summary>
        /// HandleLibModelProperty Changed.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">PropertyChangedEventArgs e.</param>
        [SuppressMessage(
            "Microsoft.Usage",
            "CA1801:ReviewUnusedParameters",
            MessageId = "sender",
            Justification = "Prototype.")]
        [SuppressMessage(
            "Microsoft.Usage",
            "CA1801:ReviewUnusedParameters",
            MessageId = "e",
            Justification = "Prototype.")]
        public void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Initialize.
        /// </summary>
        /// <param name="info">info.</param>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            // The view can be initialized before its data context is a SmartModel; media editing
            // is then left off for this view.
            if (this.SmartModel != null)
            {
                this.EnableMediaEditing();
            }
        }

        /// <summary>
        /// Shutdown.
        /// </summary>
        public override void Shutdown()
        {
            this.mediaBox.DeinitSelectionLogic();
            base.Shutdown();
        }

        /// <summary>
        /// Gets ChangeTracker.
        /// </summary>
        public ModelChangeTracker<SmartMediaEditView> ChangeTracker
        {
            get { return this._libModelTracker; }
        }

        /// <summary>
        /// Handle the library model handler installed.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">The event args.</param>
        private void OnModelHandlerInstalled(object sender, System.EventArgs e)
        {
            // The editing type must be fixed before the selection model is read below, since that
            // property depends on it.
            this.SetEditingType();

            if (this.SelectionModel != null)
            {
                this.SelectionModel.PropertyChanged += this.OnSelectionModelPropertyChanged;
            }
            
            // Gives the model this view's dispatcher so model work can be marshalled back to the
            // UI thread.
            this.SmartModel.UiDispatcher = this.Dispatcher;
        }

        /// <summary>
        /// Handle the library model handler released.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">The event args.</param>
        private void OnModelHandlerReleased(object sender, System.EventArgs e)
        {
            if (this.SelectionModel != null)
            {
                this.SelectionModel.PropertyChanged -= this.OnSelectionModelPropertyChanged;
            }
        }

        /// <summary>
        /// Handles property changes of the selection model.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">The event args.</param>
        private void OnSelectionModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // CurrentItem means the user picked a new clip to edit and is forwarded to the model;
            // ActiveItem only moves the strip to keep that clip centred.
            if (e.PropertyName == "CurrentItem")
            {
                Dbg.Write(DbgLevel.General, "SMART: MediaEditorBottomControl -> CurrentItem changing", "Started");
                this.SmartModel.OnEditingObjectChanged(this.SelectionModel.CurrentItem, this._isAudioEditing);
                Dbg.Write(DbgLevel.General, "SMART: MediaEditorBottomControl -> CurrentItem changing", "Finished");
            }
            else if (e.PropertyName == "ActiveItem")
            {
                this.CenterSelectedItem();
            }
        }

        /// <summary>
        /// Set the editing type.
        /// </summary>
        private void SetEditingType()
        {
            // Video editing is chosen only when the video selection has items and a current item;
            // every other case, including an empty selection, falls back to audio.
            if (this.SmartModel.SelectionVideoModel.SelectedItems.Count > 0 
                && this.SmartModel.SelectionVideoModel.HasCurrentItem)
            {
                this._isAudioEditing = false;
            }
            else
            {
                this._isAudioEditing = true;
            }
        }

        private void EnableMediaEditing()
        {
            // The strip and its selection logic are set up only for two or more clips; with zero
            // or one clip the control is left as it is.
            if (this.ItemsList.Count > 1)
            {
                // The container type must be set before Clips and InitSelectionLogic so the
                // control treats the list as audio or video from the start.
                this.mediaBox.IsAudioContainer = this._isAudioEditing;
                this.mediaBox.Clips = this.ItemsList;
                this.mediaBox.InitSelectionLogic();
            }
        }

        private void CenterSelectedItem()
        {
            // Centring is skipped when there is no selection model or its current item is not
            // active, so OnLoaded before a model is attached does nothing.
            if (this.SelectionModel != null && this.SelectionModel.IsCurrentItemActive)
            {
                this.mediaBox.CenterItemHorizontally(this.SelectionModel.ActiveItem);
            }
        }
    }
}
