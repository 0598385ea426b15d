/*
 * Runs scene detection or scene removal through the SceneDetectionModel in DataContext and queues
 * the work on the thread pool. On load, the window attaches to the model. It then either handles a
 * result that already arrived, or sets its prompt and, in auto mode, starts at once. One button
 * toggles between starting and a confirmed cancel. Every terminal outcome ends by closing the
 * window.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// Interaction logic for SceneDetectionWindow.xaml
	/// </summary>
	public partial class SceneDetectionWindow : BraverenWindow
	{
		/// <summary>
		/// Set before loading. When true, the prompt asks about removal and DetectionType is forced
		/// to None. The scenes-view checkbox is disabled, and Start runs RemoveScenes.
		/// </summary>
		public bool RemoveScenes { get; set; }

		private SceneDetectionModel DetectionModel
		{
			get { return DataContext as SceneDetectionModel; }
		}

		public SceneDetectionWindow()
		{
			this.InitializeComponent();
			startStopButton.Content = StringTranslator.GetString("SceneDetection.StartButtonString");
		}

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
        	DetectionModel.DetectionEnded -= OnDetectionEnded;
        }

		void OnLoaded(object sender, RoutedEventArgs e)
		{
			ResDebug.wPrintf(6u, 23u, "Scene detection: window loaded\n");

			// The handler is attached before DetectionEndedWithReason is checked, so an end
			// reported after this point still reaches OnDetectionEnded.
			DetectionModel.UiDispatcher = Dispatcher;
			DetectionModel.DetectionEnded += OnDetectionEnded;

			// See if the detection ended before this window was loaded. It can happen on a fast machine
			// that the detection window takes long to load, but the detection is fast and ends before this
			// point.
			if (DetectionModel.DetectionEndedWithReason != DetectionEndedReason.None)
			{
				ResDebug.wPrintf(6u, 23u, "Scene detection: already finished\n");
				HandleDetectionEnded(DetectionModel.DetectionEndedWithReason);
				return;
			}

			if (RemoveScenes)
			{
				detectScenesQuestion.Text = StringTranslator.GetString("SceneDetection.RemoveScenesQuestionString");
				DetectionModel.DetectionType = SceneDetectionType.None;
			}
			else
			{
				// Types not listed below leave this empty, so the question's placeholder is filled
				// with nothing.
				string detectionType = "";
				switch (DetectionModel.DetectionType)
				{
					case SceneDetectionType.Content:
						detectionType = StringTranslator.GetString("SceneDetection.ContentString");
						break;
					case SceneDetectionType.DateAndTime:
						detectionType = StringTranslator.GetString("SceneDetection.DateAndTimeString");
						break;
					case SceneDetectionType.Interval:
						detectionType = String.Format(StringTranslator.GetString("SceneDetection.TimeIntervalString"),
						                              TimeStringFormatter.SecondsToTimeStringWithFrames(DetectionModel.TimeIntervalSeconds, DetectionModel.TimeIntervalFrameRate));
						break;
				}

                // If auto-detecting, start scene detect automatically and change the window
                // description message.
                if (DetectionModel.IsAutoDetecting)
                {
                    this.detectScenesQuestion.Text = StringTranslator.GetString("SceneDetection.DetectingScenesString");
                }
                else
                {
                    // The window text offers to detect specific type of scenes.
				    detectScenesQuestion.Text = String.Format(StringTranslator.GetString("SceneDetection.DetectScenesQuestionString"), detectionType);
                }
			}

			// Entering the scenes view is offered only when detecting and when the model says that
			// view is available.
			enterScenesViewCheckBox.IsEnabled = !RemoveScenes && DetectionModel.IsScenesViewAvailable;
            if (DetectionModel.IsAutoDetecting)
            {
                this.Start();
            }
        }

        void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        	if (DetectionModel != null && DetectionModel.IsDetectionRunning)
        	{
        		// Vetoing the close keeps the window open during work. Posting Stop lets the
        		// confirmation appear after Closing returns. Answering No leaves detection and the
        		// window running.
        		e.Cancel = true;
				Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Stop));
        	}
        }

		void OnStartStopClicked(object sender, RoutedEventArgs e)
		{
			if (DetectionModel.IsDetectionRunning)
			{
				Stop();
			}
			else
			{
				Start();
			}
		}

		private void Start()
		{
			// Start detection work on another thread, just to not block the UI.
			var model = DetectionModel;

			if (RemoveScenes)
			{
				ThreadPool.QueueUserWorkItem(o => model.RemoveScenes());
			}
			else
			{
				ThreadPool.QueueUserWorkItem(o => model.DetectScenes());
			}

			startStopButton.Content = StringTranslator.GetString("SceneDetection.CancelButtonString");
			progressBar.Visibility = Visibility.Visible;
		}

		private void Stop()
		{
            MessageBoxResult result = BraverenMessageBox.Show(this, StringTranslator.GetString("SceneDetection.DetectScenesCancelQuestionString"), StringTranslator.GetString("SceneDetection.DetectScenesCancelCaptionString"), MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // This only requests cancellation. The window closes when DetectionEnded later
                // reports Canceled, and disabling the button blocks a second prompt meanwhile.
                DetectionModel.CancelDetection();
                startStopButton.IsEnabled = false;
            }
		}

		void OnDetectionEnded(object sender, DetectionEndedEventArgs e)
		{
			ResDebug.wPrintf(6u, 23u, String.Format("Scene detection: got DetectionEnded event: {0}\n", e.Reason));
			HandleDetectionEnded(e.Reason);
		}

		private void HandleDetectionEnded(DetectionEndedReason reason)
		{
			switch (reason)
			{
				case DetectionEndedReason.Failed:
					BraverenMessageBox.Show(this, StringTranslator.GetString("SceneDetection.DetectScenesFailedString"));
					Close();
					break;
				case DetectionEndedReason.AllSucceeded:
					// IsChecked is nullable, so an indeterminate state counts as unchecked.
					if (enterScenesViewCheckBox.IsChecked == true)
					{
						DetectionModel.EnterScenesView();
					}
					Close();
					break;
				case DetectionEndedReason.Canceled:
					Close();
					break;
				case DetectionEndedReason.FileSucceeded:
					// FileSucceeded keeps the window open until a later reason arrives.
					break;
			}
		}
	}
}
