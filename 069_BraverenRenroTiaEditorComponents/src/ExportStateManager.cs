/*
 * Tracks an export as a three-state machine driven by the transformer service's events.
 * Initialization looks up the service and subscribes to it, and it must run before Start, which
 * calls the service directly. Start asks the service to run; its TransformationStarted event moves
 * State to Running. Stop marks a cancel request, which Update passes back to the transformer.
 * TransformationFinished records the outcome and returns to Stopped. Only State raises
 * PropertyChanged; LastExportResult and IsExportSucceed change silently.
 */
using System;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export
{
	[Flags]
	public enum ExportState
	{
		Stopped,
		Running,
		Cancelling,
	}
    [Flags]
    public enum LastExportResult
    {
        None,
        Success,
        Failed,
        Cancel,
    }
	public class ExportStateManager : IExportStateManager, INotifyPropertyChanged, IPublicInterface
	{
        private ITransformerService _transformerService;
        private ExportState _exportState;
        private bool _isExportSucceed;
		private LastExportResult _lastExportResult = LastExportResult.None;


		public ExportStateManager()
        {
            _transformerService = null;
			_exportState = ExportState.Stopped;
		}
        public void Initialization()
        {
            // The null check makes repeated calls harmless, so handlers are never subscribed
            // twice.
            if (_transformerService == null)
            {
                ITransformerService transformerService = PublicInterface.Get<ITransformerService>();

                if (transformerService == null)
                    throw new InvalidOperationException("Can not find transformer service");

                _transformerService = transformerService;
                _transformerService.TransformationStarted += OnTransformerServiceTransformationStarted;
                _transformerService.TransformationFinished += OnTransformerServiceTransformationFinished;
                _transformerService.Update += OnTransformerServiceUpdate;
            }
        }
        public void DeInitialization()
        {
            if (_transformerService != null)
            {
                // Stopped is set before detaching so that listeners on State see the export end
                // even if no finished event arrives.
                this.State = ExportState.Stopped;
                _transformerService.TransformationStarted -= OnTransformerServiceTransformationStarted;
                _transformerService.TransformationFinished -= OnTransformerServiceTransformationFinished;
                _transformerService.Update -= OnTransformerServiceUpdate;
                // Clearing the reference lets a later Initialization look the service up and
                // subscribe again.
                _transformerService = null;
            }
        }

		public event EventHandler ExportStarted;
		public void Start()
		{
			if (this.State == ExportState.Stopped)
			{
				// The previous result is cleared before ExportStarted fires, so handlers never see
				// the outcome of an earlier run. State stays Stopped here until the transformer
				// raises TransformationStarted.
				_lastExportResult = LastExportResult.None;
				if (this.ExportStarted != null)
					this.ExportStarted(this, EventArgs.Empty);

				_transformerService.Do(true);
			}
		}
		public void Stop()
		{
			// Only a running export can be stopped; the request is recorded as Cancelling and
			// takes effect through OnTransformerServiceUpdate.
			if (this.State == ExportState.Running)
				this.State = ExportState.Cancelling;
		}
		public void Cancel()
		{
			// Drops straight from Cancelling to Stopped without waiting for the transformer, so a
			// later finished event finds Stopped and leaves LastExportResult unchanged.
			if (this.State == ExportState.Cancelling)
			{
				this.State = ExportState.Stopped;
			}
		}

        private void OnTransformerServiceUpdate(Object sender, UpdateEventArgs e)
        {
            // Each progress update while Cancelling asks the transformer to abort by setting
            // CancelTransform.
            if (this.State == ExportState.Cancelling)
                e.CancelTransform = true;
        }
        private void OnTransformerServiceTransformationFinished(Object sender, TransformationFinishedEventArgs e)
        {
            if (e.IsSucceed == true)
                IsExportSucceed = e.IsSucceed;

            // The result depends on the state when the run ends: Running with IsSucceed false
            // gives Failed, Cancelling gives Cancel, and Stopped keeps whatever was stored before.
            if (this.State == ExportState.Running)
            {
				this.LastExportResult = e.IsSucceed ? LastExportResult.Success : LastExportResult.Failed;
			}
			else if (this.State == ExportState.Cancelling)
            {
				this.LastExportResult = LastExportResult.Cancel;
			}

			this.State = ExportState.Stopped;
        }
        private void OnTransformerServiceTransformationStarted(Object sender, System.EventArgs e)
        {
            this.State = ExportState.Running;
        }

        public string Description
        {
            get 
            {
                return "Export state manager";
            }
        }

        public ExportState State
        {
            get
            {
                return _exportState;
            }

            private set
            {
                if (_exportState != value)
                {
                    _exportState = value;
                    OnPropertyChanged("State");
                }
            }
        }

        public bool IsExportSucceed
        {
            get { return _isExportSucceed; }
            private set { _isExportSucceed = value; }
        }

		public LastExportResult LastExportResult
		{
			get { return _lastExportResult; }
			private set { _lastExportResult = value; }
		}

		public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
