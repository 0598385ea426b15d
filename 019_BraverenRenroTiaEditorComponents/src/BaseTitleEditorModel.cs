/*
 * Wraps a document and an adapter for title editors and moves their change events onto the
 * application's UI thread. Each change handler queues a call to a virtual UIThread method through
 * Dispatcher.BeginInvoke, and derived classes override those methods. Once both Document and
 * Adapter are non-null, InitializeModel runs. It runs again whenever either one is reassigned
 * while the other is still set. Title commands come from a command registry fetched in the
 * constructor and carry the adapter's ids. A cancel flag is cleared on each creation, and
 * AllowCancel must set it before CancelLastSimulationCommand does anything.
 */
using System.Windows;
using System.Windows.Threading;   // Dispatcher

using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// This class is a simple proxy for the Document so that custom code behind can attach 
    /// </summary>
    public abstract class BaseTitleEditorModel : CommandEnabledModel,IPublicInterface, IBaseTitleEditorModel
    {
        #region Variable

        /// <summary>
        /// Filled on the first read of AppDispatcher and reused after that.
        /// </summary>
        private Dispatcher _appDispatcher;
        private IDocument _document;
        private bool _isMenuMode;
        protected ICommandRegistry _cmdReg;
        private IIMGAdapterModel _adapter;
        /// <summary>
        /// Cleared by every CreateTitleCommand call and set only by AllowCancel; it gates
        /// CancelLastSimulationCommand.
        /// </summary>
        private bool _canCancel;

        #endregion

        #region Delegates

        protected delegate void OnDocumentChangedDelegate(IDocument Document, DocumentChangedEventArgs changedArgs);
        protected delegate void OnTitleChangedDelegate(TitleChangedEventArgs changedArgs);

        #endregion
        #region Interfaces

        public abstract string Description { get; }

        /// <summary>
        /// We don't know which changes are important, just turn over everything.
        /// </summary>
        protected abstract void ForceDocumentUpdate();
        #endregion

        #region Properties

        protected Dispatcher AppDispatcher
        {
            get
            {
                // If no dispatcher is cached yet, the application's dispatcher is stored; later
                // reads return the stored one.
                if (_appDispatcher == null)
                {
                    _appDispatcher = Application.Current.Dispatcher;
                }
                return _appDispatcher;
            }
        }
        #endregion

        /// <summary>
        /// Remove all event handlers that we added to an old document
        /// </summary>
        public void UnHookDocumentChanges()
        {
            if (_document != null)
            {
                _document.Changed -= OnDocumentChanged;
            }
        }

        /// <summary>
        /// Attach handlers to currently hooked document
        /// </summary>
        public void HookDocumentChanges()
        {
            // Unhooking first stops repeated calls from subscribing OnDocumentChanged twice,
            // because += does not check for duplicates.
            UnHookDocumentChanges();

            if (_document != null)
            {
                _document.Changed += OnDocumentChanged;
                // Derived classes refresh from the whole document here, and only when a document
                // is present.
                ForceDocumentUpdate();
            }
        }

        public IDocument Document
        {
            get
            {
                return _document;
            }
            set
            {
                // The old document is unsubscribed before the swap. OnDocumentSet then runs even
                // when the new value is null, and it runs before the new document is subscribed.
                if (_document != null)
                {
                    _document.Changed -= OnDocumentChanged;
                }

                _document = value;
                OnDocumentSet();

                if (_document != null)
                {
                    _document.Changed += OnDocumentChanged;
                    // Initialization waits for the adapter as well, so whichever of Document and
                    // Adapter is set second triggers it.
                    TryInitializeModel();
                }
            }
        }

        /// <summary>
        /// All Document.Changed events come to this one spot
        /// </summary>
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            // Events whose sender is not an IDocument are dropped.
            if (AppDispatcher != null && sender is IDocument)
            {
                IDocument doc = (sender as IDocument);

                // BeginInvoke returns at once. The override runs later on the dispatcher thread at
                // Send priority, so by then the document may have changed again.
                AppDispatcher.BeginInvoke(DispatcherPriority.Send,
                    new OnDocumentChangedDelegate(OnDocumentChangedUIThread), doc, e);
            }
        }

        /// <summary>
        /// Called on UIThread
        /// </summary>
        public virtual void OnDocumentChangedUIThread(IDocument SenderDocument, DocumentChangedEventArgs changedArgs)
        {
            // Override in derived class
        }

        public IIMGAdapterModel Adapter
        {
            get
            {
                return _adapter;
            }
            set
            {
                if (_adapter != null)
                {
                    // The old adapter's titler is unsubscribed before the swap, so no handler is
                    // left on an adapter that is no longer used.
                    _adapter.Titler.Changed -= OnTitlerChanged;
                }

                _adapter = value;

                if (_adapter != null)
                {
                    _adapter.Titler.Changed += OnTitlerChanged;
                }

                // OnAdapterSet runs before initialization, so derived classes can act on the new
                // adapter first. Setting null still calls it, but initialization is skipped.
                OnAdapterSet();
                TryInitializeModel();

            }
        }

        private void TryInitializeModel()
        {
            if (Adapter != null && Document != null)
            {
                InitializeModel();
            }
        }

        public virtual void OnAdapterSet()
        {
        }

        /// <summary>
        /// All Titler.Changed events come to this one spot
        /// </summary>
        private void OnTitlerChanged(object sender, TitleChangedEventArgs e)
        {
            AppDispatcher.BeginInvoke(DispatcherPriority.Send,
                      new OnTitleChangedDelegate(OnTitleChangedUIThread), e);
        }

        /// <summary>
        /// Called on UIThread
        /// </summary>
        public virtual void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs)
        {
            // Override in derived class
        }

        #region ITitleCommand helpers

        public T CreateTitleCommand<T>() where T : class, ITitleCommand
        {
            // With no adapter, null is returned and no command is created.
            if (Adapter == null)
            {
                // Derived classes to check for null
                return null;
            }

            T c = _cmdReg.CreateCommand<T>();
            c.SourceId = Adapter.SourceID;
            c.InstanceId = Adapter.IMGInstanceID;

            // Each new command withdraws cancel permission, so AllowCancel has to be called after
            // creation for a cancel to take effect.
            _canCancel = false;
            return c;
        }

        public void AllowCancel()
        {
            _canCancel = true;
        }

        public void CancelLastSimulationCommand()
        {
            if (_canCancel)
            {
                // The flag is not reset here, so repeated calls keep cancelling until the next
                // CreateTitleCommand.
                CommandSequence.CancelSimulation();
            }
        }

        #endregion
        #region Mode Handling

        public bool IsMenuMode
        {
            get
            {
                return _isMenuMode;
            }
            set
            {
                // The hook and the PropertyChanged notification both fire even when the value is
                // unchanged.
                _isMenuMode = value;
                OnMenuModeChanged(_isMenuMode);
                OnPropertyChanged("IsMenuMode");
            }
        }

        protected virtual void OnMenuModeChanged(bool isMenuMode)
        {
        }

        #endregion
        #region virtuals

        public abstract void InitializeModel();
        public abstract void ResetModel();

        public abstract void OnDocumentSet();

        #endregion

        public BaseTitleEditorModel()
        {
            // The registry is looked up once; CreateTitleCommand relies on it.
            _cmdReg = PublicInterface.Get<ICommandRegistry>();
        }

        public override bool Shutdown()
        {
            // If the base refuses to shut down, nothing is detached and false is returned.
            if (!base.Shutdown())
            {
                return false;
            }

            if (_adapter != null)
            {
                _adapter.Titler.Changed -= OnTitlerChanged;
                _adapter = null;
            }

            if (_document != null)
            {
                _document.Changed -= OnDocumentChanged;
            }

            // This goes through the Document setter, which calls OnDocumentSet with null. Removing
            // the already-removed handler again does nothing.
            this.Document = null;
            return true;
        }

        public bool IsObjectLayerType(int ID)
        {
            // No adapter means no layer is treated as an object layer.
            if (Adapter == null)
                return false;

            return Adapter.Titler.IsObjectLayerType(ID);
        }

		private IPixieHelper _isFeatureEnabled;
		public IPixieHelper IsFeatureEnabled
		{
			get {
				// Looked up on first use and cached. A null result is not cached, so the lookup is
				// retried on the next read.
				return _isFeatureEnabled ?? (_isFeatureEnabled = PublicInterface.Get<IPixieHelper>());
			}
		}

        /// <summary>
        /// The range the given keyframe item may be dragged by, from the manipulator. NaN in min
        /// and max means no range: no manipulator, an item that is not an
        /// ExtendedParameterValueProperty, or a bound the manipulator leaves open.
        /// </summary>
        public void GetDragRange(object item, double frameLength, double duration, KeyframeMunipulatorBase munipulator, out double min, out double max)
        {
            // NaN is the "no range" result, returned when there is no manipulator, when the item
            // has the wrong type, or when a bound is open.
            min = double.NaN;
            max = double.NaN;
            if (munipulator == null)
                return;

            ExtendedParameterValueProperty tppItem = item as ExtendedParameterValueProperty;
            if (tppItem != null)
            {
                // The item takes the effect's duration before the range is queried.
                tppItem.Duration = duration;

                // If either bound is NaN, both outputs stay NaN. For example, Min -2 with Max NaN
                // gives NaN for both.
                Braveren.RenroTia.EditorComponents.Util.DragRange ranges = munipulator.GetDragRange(tppItem, frameLength);
                if (double.IsNaN(ranges.MaxShiftTime) || double.IsNaN(ranges.MinShiftTime))
                    return;

                min = ranges.MinShiftTime;
                max = ranges.MaxShiftTime;
            }
        }
    }
}
