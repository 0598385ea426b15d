/*
 * Hosts a MultiCamEditorControl as an editor view and turns the control's result into either a run
 * of the multi-camera SDK or a cancel. The Model setter keeps the `_model` field and its event
 * subscriptions in step with the base model. On a positive result, OnResult saves and closes the
 * model and fills a MULTICAM_DB_PARAM with track limits chosen by SKU, the language, the input
 * XML, a working folder, an output path and an import location. It then queues MultiCamCallback on
 * the control's dispatcher. MultiCamCallback opens the SDK command and passes any output XML files
 * to MultiCameraConversion. Shutdown detaches the media-library hooks before calling
 * base.Shutdown.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;
using Braveren.TaltaNia.Commands.MultiCamSDK;  
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.Editors.MultiCamEditor
{
    internal class MultiCamEditorView : EditorView, IMultiCamEditorView
    {
        private MultiCamEditorControl _uiElement;
        private MultiCamEditorModel _model;

        /// <summary>
        /// Set only by the constructor that takes objectData; it keeps the same object that was
        /// passed to the control.
        /// </summary>
        private object _object = null;
        private IMediaLibraryView _mediaLibraryView =null;
        private IMediaLibraryModel libmodel = null;
        private IView mediaLibraryView = null;

        public MultiCamEditorView()
        {
            using ( new GBMess ( DebugUser.Perf.Misc.OpenEditor , "MultiCamEditorView::MultiCamEditorView ()" ) )
            {
                _uiElement = new MultiCamEditorControl();

                // Every outcome of the control arrives through OnResult: a true result launches
                // the SDK flow and anything else cancels and closes the model.
                _uiElement.OnResultEvent += OnResult;
            }
        }

        public MultiCamEditorView( object objectData )
        {
            using ( new GBMess( DebugUser.Perf.Misc.OpenEditor , "MultiCamEditorView::MultiCamEditorView ()" ) )
            {
                _uiElement = new MultiCamEditorControl( objectData );
                _uiElement.OnResultEvent += OnResult;
            }
            _object = objectData;
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _uiElement;
            }
        }

        public override string ViewName
        {
            get
            {
                return "MultiCam Editor";
            }
        }

        public override IModel Model
        {
            set
            {
                using ( new GBMess ( DebugUser.Perf.Misc.OpenEditor , "MultiCamEditorView::Model::set ()" ) )
                {
                    // The base model is assigned first because the cast below reads it back
                    // through the Model getter.
                    base.Model = value;

                    // Handlers come off the previous model so a replaced model can no longer call
                    // into this view. If the new value is not a MultiCamEditorModel, `_model`
                    // stays null and nothing is attached.
                    if (_model != null)
                    {
                        // detach event handlers.
                        _model.PropertyChanged -= OnMyModelPropertyChanged;
                        _model.UndoRedoEvent -= OnUndoRedo;
                    }

                    _model = Model as MultiCamEditorModel;

                    if (_model != null)
                    {
                        // set up event handlers
                        _model.PropertyChanged += OnMyModelPropertyChanged;
                        _model.UndoRedoEvent += OnUndoRedo;
                    }

                    // The control is bound to whatever model was set, even one that did not cast.
                    _uiElement.DataContext = Model;
                }
            }
        }

        void OnMyModelPropertyChanged( object sender , System.ComponentModel.PropertyChangedEventArgs e )
        {
            var source = sender;
            var model = _model;
        }

        public override void Initialize( MVCInfo info )
        {
            using ( new GBMess ( DebugUser.Perf.Misc.OpenEditor , "MultiCamEditorView::Initialize" ) )
            {
                base.Initialize( info );

                ISettings settings = PublicInterface.Get<ISettings>();
                if (settings != null)
                {
                    double width = settings.ReadSettingDouble ( "MultiCamEditorView" , "BrowserWidth" , 0.0 );
                }
            }

        }

        public override void Shutdown()
        {
            MemDebug.ShouldCollect ( this , typeof(MultiCamEditorModel).Name , "MultiCamEditorView" );
            MemDebug.ShouldCollect ( _uiElement , typeof ( MultiCamEditorModel ).Name , "MultiCamEditorControl" );

            // The play handler and the browser child are removed only when a media library view
            // was attached, but the field is cleared in every case.
            if (_mediaLibraryView != null)
            {
                _mediaLibraryView.ItemPlayStarting -= OnItemPlayStarting;
                _uiElement.BrowserBorder.Child = null;
            }

            _mediaLibraryView = null;

            ISettings settings = PublicInterface.Get<ISettings>();

            if (mediaLibraryView != null)
            {
                mediaLibraryView.DeleteChildViews ();
            }

            // The base shutdown runs last, after this view's own hooks are gone.
            base.Shutdown();
        }

        // SDK call
        private delegate void MultiCamCallbackDelegate ( MULTICAM_DB_PARAM multiCamSDKParam, string importLocation);

        /// <summary>
        /// Runs from the dispatcher queue after OnResult has returned. The SDK call sits between
        /// the two trace calls. Conversion happens only when the SDK reports ExeOk and lists at
        /// least one output XML file; the import location is passed through even when it is empty.
        /// </summary>
        void MultiCamCallback( MULTICAM_DB_PARAM multiCamSDKParam, string importLocation)
        {
            var model = Model as MultiCamEditorModel;

            var command = model.CreateCommand<IMultiCamSDKCommand> ();
            command.Param = multiCamSDKParam;

            UEIPCS.UEIPAdapter.Trace ( "MultiCam edit window - SDK" , "Open");
            command.OpenMultiCamSDK ();
            UEIPCS.UEIPAdapter.Trace ( "MultiCam edit window - SDK" , "Close" );

            if (command.Param.result == MultiCamResult.ExeOk && command.Param.szOutputXMLFiles.Count > 0)
            {
                var am = new MultiCameraConversion();

                am.CreateMultiCamera ( command.Param.szOutputXMLFiles, true, importLocation );
            }
        }

        

        void OnResult( MultiCamEditorControl.ResultEventParam param )
        {
            if (param.Result == true)
            {
                var model = Model as MultiCamEditorModel;

                // The model is saved and closed before the SDK parameters are built.
                model.SaveAndClose ( false );

                // run the MultiCam SDK
                MULTICAM_DB_PARAM multiCamSDKParam = new MULTICAM_DB_PARAM ();
                multiCamSDKParam.hwnd = JalreVia.GetActiveWindow ();
                var myPix = PublicInterface.Get<IPixieHandler>();

                // give the sdk requirements based on the sku
                switch ( myPix.SKU )
                {
                    // The ISA SKU gets 4 video tracks and camera capabilities 2.
                    case PixieSKUCode.ISA:
                    multiCamSDKParam.videoTrackNum = 4;
                    multiCamSDKParam.dwCameraCapabilities = 2; //ISA
                    break;

                    // The VCH SKU starts at 6 tracks and drops to 4 when the project uses four or
                    // fewer. For example, 3 used tracks give 4, and 5 used tracks give 6.
                    case PixieSKUCode.VCH:
                    multiCamSDKParam.videoTrackNum = 6;
                    multiCamSDKParam.dwCameraCapabilities = 6;

                    if ( param.UsedVideoTrack <= 4 )
                    {
                        multiCamSDKParam.videoTrackNum = 4;
                    }
                    break;

                    // Any other SKU gets 2 tracks and capabilities 1.
                    default:
                    multiCamSDKParam.videoTrackNum = 2;
                    multiCamSDKParam.dwCameraCapabilities = 1;
                    break;
                }
                

                // Tell the SDK the language to use.
                string language = JalreVia.GetLanguage2 ();
                multiCamSDKParam.szLanguage = language;

                multiCamSDKParam.szInputXML = param.MultiCamInputXml;

                // outfile is now varaibles for ISA and VCH due to needing more than one file spit out.
                var fileMgmt = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel> ();
                var fileLocation = fileMgmt.MCEDocumentsFolder;
                // The folder is normalised to backslashes with one trailing backslash so plain
                // concatenation builds paths. For example, "C:/Docs/MCE" becomes "C:\Docs\MCE\",
                // and project "Trip" gives the output "C:\Docs\MCE\Trip.xml". A missing folder is
                // created first.
                fileLocation = fileLocation.Replace('/', '\\');
                if (!fileLocation.EndsWith ( "\\" ))
                {
                    fileLocation += "\\";
                }
                if (!System.IO.Directory.Exists(fileLocation))
                {
                    System.IO.Directory.CreateDirectory(fileLocation);
                }
                multiCamSDKParam.szWorkingFolder = fileLocation; //this is new for VCH.

                multiCamSDKParam.szOutputXML = fileLocation + param.ProjectName + ".xml";


                // OK, now, for VCH, the SDK changes the file name slightly, so this will need to be passed into the camera stuff to work with the change.

                // if we are doing an import, set the multiCamImportLocation.  The SDK may change the name, but we just want the final 'folder'
                string importLocation = model.CompactLibraryModel.LibraryModel.CurrentViewFilterPresetLabel;
                // Only a ProjectBins preset whose label contains a colon yields a location: the
                // text after the first colon, trimmed. For example, "Bins: Holiday" gives
                // "Holiday". Every other case gives an empty string.
                if (model.CompactLibraryModel.LibraryModel.CurrentViewFilterPreset.Category == "ProjectBins"
                    && importLocation.Split(':').Length > 1)
                {
                    importLocation = importLocation.Remove(0, (importLocation.IndexOf(':')+1)).Trim(); 
                }
                else
                {
                    importLocation = "";
                }

                // sigh, the name might not get there, just make it blank.
                if (param.MultiCamImportLocation != null)
                {
                    // When the control supplied an import location that does not contain the
                    // derived name, the name is dropped. A null location from the control leaves
                    // the derived name as it is.
                    if (importLocation.Length > 0)
                    {
                        if (!param.MultiCamImportLocation.Contains(importLocation))
                        {
                            importLocation = "";
                        }
                    }
                }
                

                var d = new MultiCamCallbackDelegate ( MultiCamCallback );
                // BeginInvoke queues the SDK run on the control's dispatcher instead of running it
                // inside this event. The return keeps the success path away from CancelAndClose
                // below.
                param.Dispatcher.BeginInvoke(d,multiCamSDKParam,importLocation);
                return;
            }

            // Reached only when the result is not true.
            var source = Model as MultiCamEditorModel;
            source.CancelAndClose ();
        }

        void OnItemPlayStarting( object sender , BrowserItemPlayEventArgs e )
        {

        }

        public void OnDeleteSelectItems( object deleteData )
        {
            // Deletion of selected library items is handled entirely by the control.
            _uiElement.OnLibDeleteSelectItems( deleteData );
        }

        // return false if ok (share function with MediaLibrary)
        bool OnUndoRedo( Braveren.TaltaNia.MultiCamTrackParam para, bool IsUndo)
        {
            // Subscribed to the model's UndoRedoEvent in the Model setter; the control's answer is
            // returned unchanged.
            return _uiElement.OnUndoRedo( para ,IsUndo );

        }
    }
}
